/*
 * Input with the documcp header fields except `status`, so an instance carries no status value.
 * Strings default to empty and amounts are decimal.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class DocumcpModificarInputDto
    {
        public int numero { get; set; }
        public string tipodoc { get; set; } = "";
        /// <summary>
        /// An unset date arrives as `DateTime.MinValue` because neither date is nullable.
        /// </summary>
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public string codproveedor { get; set; } = "";
        public string tipodocaso { get; set; } = "";
        public int numerodocaso { get; set; }
        public string numerocontrol { get; set; } = "";
        public string numerodocprov { get; set; } = "";
        public string numerocomp { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string codimp { get; set; } = "";
        public string numeroplanillaimp { get; set; } = "";
        public string numeroexpedienteimp { get; set; } = "";
        /// <summary>
        /// The amounts are independent decimals, and nothing here keeps `totalneto` consistent with
        /// `totalimponible` and `totalimpuesto`.
        /// </summary>
        public decimal totalexento { get; set; }
        public decimal totalimponible { get; set; }
        public decimal porcimp { get; set; }
        public decimal totalimpuesto { get; set; }
        public decimal totalneto { get; set; }
        public decimal saldo { get; set; }
        /// <summary>
        /// `codempresa` is 0 when omitted.
        /// </summary>
        public int codempresa { get; set; }
        public string nroautorizacion { get; set; } = "";
        public string codcorrelativo { get; set; } = "";
    }
}
