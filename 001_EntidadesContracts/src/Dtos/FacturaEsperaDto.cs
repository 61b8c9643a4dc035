/*
 * Holds a flat set of auto-properties in FacturaEsperaDto and pairs one such record with a list of
 * DetalleFacturaEsperaDto lines in a single input object. Amounts use double, and the dates are
 * non-nullable DateTime, so an unset date reads as DateTime.MinValue. Strings have no initializer
 * and stay null until set.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class FacturaEsperaDto
    {
        public int codfactura { get; set; }
        public string codcliente { get; set; }
        public string nombre { get; set; }
        public string codvendedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public string ordencompra { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public string numeroplanillaexp { get; set; }
        public string usuario { get; set; }
    }

    /// <summary>
    /// Both cabecera and detalles start null. When detalles is omitted, a consumer receives null,
    /// not an empty list.
    /// </summary>
    public class FacturaEsperaGuardarAtomicoInputDto
    {
        public FacturaEsperaDto cabecera { get; set; }
        public List<DetalleFacturaEsperaDto> detalles { get; set; }
    }
}
