/*
 * Holds ten renta values for a company, loaded from the ArticuloRent service's Top1. CreateAsync
 * builds an empty instance and awaits the load, while the int constructor does the same load by
 * blocking on the call. When the service returns null, every renta stays 0.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class ArticuloRent
    {
        // Rellena las props legacy desde la DTO devuelta por el backend.
        private async System.Threading.Tasks.Task InitializeFromApiAsync1(int codempresa)
        {
            var dto = await ServiceLocator.ArticuloRent.Top1(codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                renta1 = dto.renta1; renta2 = dto.renta2; renta3 = dto.renta3; renta4 = dto.renta4; renta5 = dto.renta5;
                renta6 = dto.renta6; renta7 = dto.renta7; renta8 = dto.renta8; renta9 = dto.renta9; renta10 = dto.renta10;
            }
        }

        /// <summary>
        /// Uses the parameterless constructor so no request runs during construction, then awaits
        /// the load before handing the instance back.
        /// </summary>
        public static async System.Threading.Tasks.Task<ArticuloRent> CreateAsync(int codempresa)
        {
            var instance = new ArticuloRent();
            await instance.InitializeFromApiAsync1(codempresa).ConfigureAwait(false);
            return instance;
        }
        public double renta1 {get;set;}
        public double renta2 {get;set;}
        public double renta3 {get;set;}
        public double renta4 {get;set;}
        public double renta5 {get;set;}
        public double renta6 {get;set;}
        public double renta7 {get;set;}
        public double renta8 {get;set;}
        public double renta9 {get;set;}
        public double renta10 {get;set;}
        public ArticuloRent()
        {
        }

        public ArticuloRent(int codempresa)
        {
            // Blocks the constructing thread until Top1 completes. Any exception from the service
            // propagates out of the constructor, and a null result leaves the object all zeros.
            var dto = ServiceLocator.ArticuloRent.Top1(codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                renta1 = dto.renta1; renta2 = dto.renta2; renta3 = dto.renta3; renta4 = dto.renta4; renta5 = dto.renta5;
                renta6 = dto.renta6; renta7 = dto.renta7; renta8 = dto.renta8; renta9 = dto.renta9; renta10 = dto.renta10;
            }
        }
    }
}
