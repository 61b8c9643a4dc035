/*
 * Client-side holder for one calculation row whose fields are all strings. It forwards count,
 * existence check, insert and delete to ServiceLocator.RequisicionCalculo, each in an async and a
 * blocking form. Agregar sends a ToDto snapshot of the current properties; ExisteReg sends only
 * its arguments, and CantReg and Eliminar send none.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class Requisicion_Calculo
    {
        public async System.Threading.Tasks.Task<int> CantRegAsync(int codempresa)
            => await ServiceLocator.RequisicionCalculo.CantReg().ConfigureAwait(false);
        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(string codarticulo, int codempresa)
            => await ServiceLocator.RequisicionCalculo.ExisteReg(codarticulo, codempresa).ConfigureAwait(false);
        public async System.Threading.Tasks.Task AgregarAsync()
            => await ServiceLocator.RequisicionCalculo.Agregar(ToDto()).ConfigureAwait(false);
        public async System.Threading.Tasks.Task EliminarAsync()
            => await ServiceLocator.RequisicionCalculo.Eliminar().ConfigureAwait(false);
        public string codarticulo { get; set; }
        public string codmedida { get; set; }
        public string requerido { get; set; }
        public string cob2 { get; set; }
        public string codfabricante { get; set; }
        public string cotizacion { get; set; }
        public string paquete { get; set; }
        public string totalmasiva { get; set; }
        public string stock { get; set; }
        public string media { get; set; }
        public string cob1 { get; set; }
        public string duv { get; set; }
        public string codproveedor1 { get; set; }
        public string codproveedor2 { get; set; }
        public string total { get; set; }
        /// <summary>
        /// Every property starts as an empty string, so an instance that is never filled still
        /// sends empty values rather than nulls.
        /// </summary>
        public Requisicion_Calculo()
        {
            codarticulo = ""; codmedida = ""; requerido = ""; cob2 = ""; codfabricante = "";
            cotizacion = ""; paquete = ""; totalmasiva = ""; stock = ""; media = "";
            cob1 = ""; duv = ""; codproveedor1 = ""; codproveedor2 = ""; total = "";
        }
        public Requisicion_Calculo(string noasignar) : this() { }
        /// <summary>
        /// Blocking wrappers wait with GetAwaiter().GetResult(). The calling thread is held until
        /// the service task completes, and any exception is rethrown as is.
        /// </summary>
        public int CantReg(int codempresa)
            => ServiceLocator.RequisicionCalculo.CantReg().GetAwaiter().GetResult();
        public bool ExisteReg(string codarticulo, int codempresa)
            => ServiceLocator.RequisicionCalculo.ExisteReg(codarticulo, codempresa).GetAwaiter().GetResult();
        public void Agregar()
            => ServiceLocator.RequisicionCalculo.Agregar(ToDto()).GetAwaiter().GetResult();
        public void Eliminar()
            => ServiceLocator.RequisicionCalculo.Eliminar().GetAwaiter().GetResult();

        /// <summary>
        /// Each property passes through ?? "", so a property set to null after construction is
        /// still sent as an empty string.
        /// </summary>
        private RequisicionCalculoDto ToDto() => new RequisicionCalculoDto
        {
            codarticulo = codarticulo ?? "", codmedida = codmedida ?? "", requerido = requerido ?? "",
            cob2 = cob2 ?? "", codfabricante = codfabricante ?? "", cotizacion = cotizacion ?? "",
            paquete = paquete ?? "", totalmasiva = totalmasiva ?? "", stock = stock ?? "",
            media = media ?? "", cob1 = cob1 ?? "", duv = duv ?? "",
            codproveedor1 = codproveedor1 ?? "", codproveedor2 = codproveedor2 ?? "", total = total ?? ""
        };
    }
}
