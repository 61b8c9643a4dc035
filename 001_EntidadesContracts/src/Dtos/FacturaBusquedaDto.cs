/*
 * Carries invoice search rows, per-line cost details and the input for updating a line's cost.
 * Amounts are doubles, which are binary floating point, so 0.1 + 0.2 yields 0.30000000000000004
 * rather than 0.3, and summed totals can differ from decimal figures in the last digits.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class FacturaBusquedaDto
    {
        public int codfactura { get; set; }
        public string numeroplanillaexp { get; set; }
        public DateTime fecemis { get; set; }
        public string codcliente { get; set; }
        public string nombreCliente { get; set; }
        public double total { get; set; }
        public string status { get; set; }
        public string nroautorizacion { get; set; }
    }

    public class DetalleFacturaCostoDto
    {
        public int registro { get; set; }
        public int codfactura { get; set; }
        public int codempresa { get; set; }
        public string codarticulo { get; set; }
        public string nombreArt { get; set; }
        public double cantidad { get; set; }
        public double precio { get; set; }
        public double costo { get; set; }
        public double costoSugerido { get; set; }
        /// <summary>
        /// Nullable, so an absent date can travel as null instead of DateTime.MinValue.
        /// </summary>
        public DateTime? fechaCompra { get; set; }
    }

    public class ActualizarCostoInputDto
    {
        /// <summary>
        /// Carries the same three keys as DetalleFacturaCostoDto (registro, codfactura,
        /// codempresa), together with the new costo and the usuario and host values.
        /// </summary>
        public int registro { get; set; }
        public int codfactura { get; set; }
        public int codempresa { get; set; }
        public double costo { get; set; }
        public string usuario { get; set; }
        public string host { get; set; }
    }
}
