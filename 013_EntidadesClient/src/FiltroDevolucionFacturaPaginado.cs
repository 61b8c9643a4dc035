/*
 * Carries a branch value, fourteen text filters and the paging and sorting settings for one paged
 * query, and maps them to the contracts DTO. Every filter, including amounts and the date, is
 * text. A new instance asks for page 1 of 100 rows, ordered by "Codigo" with direction "DESC".
 */
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class FiltroDevolucionFacturaPaginado
    {
        /// <summary>
        /// Sucursal has no default and travels to the DTO unchanged, null included.
        /// </summary>
        public string Sucursal { get; set; }
        public string FiltroCodigo { get; set; }
        public string FiltroCliente { get; set; }
        public string FiltroFecha { get; set; }
        public string FiltroNCredito { get; set; }
        public string FiltroStatus { get; set; }
        public string FiltroFactura { get; set; }
        public string FiltroDescripcion { get; set; }
        public string FiltroSubtotal { get; set; }
        public string FiltroImpuesto { get; set; }
        public string FiltroTotal { get; set; }
        public string FiltroSaldo { get; set; }
        public string FiltroAutorizacion { get; set; }
        public string FiltroDevolucionEfectivo { get; set; }
        public string FiltroGlobal { get; set; }
        public int Pagina { get; set; } = 1;
        public int TamanoPagina { get; set; } = 100;
        public string OrdenCampo { get; set; } = "Codigo";
        public string OrdenDireccion { get; set; } = "DESC";

        /// <summary>
        /// Assigns all nineteen properties to the same-named DTO members, so a new filter property
        /// needs a matching line here.
        /// </summary>
        internal global::Entidades.Contracts.Dtos.FiltroDevolucionFacturaPaginadoDto ToDto() => new global::Entidades.Contracts.Dtos.FiltroDevolucionFacturaPaginadoDto
        {
            Pagina = Pagina, TamanoPagina = TamanoPagina, OrdenCampo = OrdenCampo, OrdenDireccion = OrdenDireccion,
            Sucursal = this.Sucursal, FiltroCodigo = FiltroCodigo, FiltroCliente = FiltroCliente, FiltroFecha = FiltroFecha,
            FiltroNCredito = FiltroNCredito, FiltroStatus = FiltroStatus, FiltroFactura = FiltroFactura, FiltroDescripcion = FiltroDescripcion,
            FiltroSubtotal = FiltroSubtotal, FiltroImpuesto = FiltroImpuesto, FiltroTotal = FiltroTotal, FiltroSaldo = FiltroSaldo,
            FiltroAutorizacion = FiltroAutorizacion, FiltroDevolucionEfectivo = FiltroDevolucionEfectivo, FiltroGlobal = FiltroGlobal,
        };
    }
}
