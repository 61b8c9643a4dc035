/*
 * Adds asynchronous factories that build a DetalleEjercicio and fill it from the API, since a
 * constructor cannot await. Each factory first runs the parameterless constructor, which sets
 * every property to zero or empty. It then awaits a private initializer that overwrites properties
 * only when the service returns a record; on null, the instance keeps those defaults.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public partial class DetalleEjercicio
    {
        public static async Task<DetalleEjercicio> CreateAsync(int codempresa)
        {
            var instance = new DetalleEjercicio();
            await instance.InitializeFromApiAsync(codempresa).ConfigureAwait(false);
            return instance;
        }
        private async Task InitializeFromApiAsync(int codempresa)
        {
            var act = await ServiceLocator.DetalleEjercicio.ObtenerActivo(codempresa).ConfigureAwait(false);
            if (act is not null)
            {
                ejercicioactivo = act.ejercicio;
                mesactivo = act.mes;
                añoactivo = act.anio;
            }
        }

        public static async Task<DetalleEjercicio> CreateAsync(int registro, int ejercicio, int codempresa)
        {
            var instance = new DetalleEjercicio();
            await instance.InitializeFromApiAsync(registro, ejercicio, codempresa).ConfigureAwait(false);
            return instance;
        }
        private async Task InitializeFromApiAsync(int registro, int ejercicio, int codempresa)
        {
            var d = await ServiceLocator.DetalleEjercicio.Top1(registro, ejercicio, codempresa).ConfigureAwait(false);
            if (d is not null)
            {
                // The key fields are copied from the arguments, not from the DTO, and only when a
                // row came back, so a missing row leaves registro, ejercicio and codempresa at
                // zero.
                this.registro = registro;
                this.ejercicio = ejercicio;
                this.codempresa = codempresa;
                this.mes = d.mes;
                this.año = d.anio;
                this.numerocomprobante = d.numerocomprobante;
                this.status = d.status ?? "";
                this.indicador = d.indicador ?? "";
            }
        }
    }
}
