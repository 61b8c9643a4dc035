/*
 * Input with the same header fields, types and empty-string defaults as `DocumccAgregarInputDto`,
 * kept as a separate type.
 */
namespace Entidades.Contracts.Dtos
{
    public class DocumccModificarInputDto
    {
        public int numero { get; set; }
        public string tipodoc { get; set; } = "";
        /// <summary>
        /// An unset `fecemis` or `fecvenc` arrives as `DateTime.MinValue` because both are
        /// non-nullable.
        /// </summary>
        public System.DateTime fecemis { get; set; }
        public System.DateTime fecvenc { get; set; }
        public string codcliente { get; set; } = "";
        public string codvendedor { get; set; } = "";
        public string status { get; set; } = "";
        public string tipodocaso { get; set; } = "";
        public int numerodocaso { get; set; }
        public string numerocontrol { get; set; } = "";
        public string numerocomp { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string codimp { get; set; } = "";
        /// <summary>
        /// The totals, `porcimp` and `saldo` are decimals, and nothing here ties `totalneto` to the
        /// other amounts.
        /// </summary>
        public decimal totalexento { get; set; }
        public decimal totalimponible { get; set; }
        public decimal porcimp { get; set; }
        public decimal totalimpuesto { get; set; }
        public decimal totalneto { get; set; }
        public decimal saldo { get; set; }
        public string numeroplanillaexp { get; set; } = "";
        public string impuestostring { get; set; } = "";
        public string nroautorizacion { get; set; } = "";
        public string codcorrelativo { get; set; } = "";
        /// <summary>
        /// `codempresa` is a plain int, so it is 0 when omitted.
        /// </summary>
        public int codempresa { get; set; }
    }
}
