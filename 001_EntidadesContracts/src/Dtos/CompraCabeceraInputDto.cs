/*
 * Holds the purchase header fields that CompraAtomicoInputDto carries in its Compra property; it
 * has no logic of its own.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    // =============================================================================
    // === CLASE: CompraCabeceraInputDto
    // === PROPOSITO: encabezado de la compra para el alta atomica (COMPRA2).
    // =============================================================================
    public class CompraCabeceraInputDto
    {
        /// <summary>
        /// Every string starts as an empty string, so unset text fields are never null when read.
        /// </summary>
        public string codproveedor { get; set; } = "";
        /// <summary>
        /// Dates are non-nullable DateTime, so an unset date is DateTime.MinValue.
        /// </summary>
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public DateTime fecharegistro { get; set; }
        /// <summary>
        /// condpago and GALVEFEN are plain int, so unset values read as 0.
        /// </summary>
        public int condpago { get; set; }
        public string nrocontrol { get; set; } = "";
        public string descripcion { get; set; } = "";
        /// <summary>
        /// Money and rate fields use decimal, which keeps exact decimal fractions, unlike the
        /// Double amounts in the cobro and comanda DTOs.
        /// </summary>
        public decimal porcdescuento { get; set; }
        public decimal descuento { get; set; }
        public decimal subtotal { get; set; }
        public decimal impuesto { get; set; }
        public decimal impuesto5 { get; set; }
        public decimal otro { get; set; }
        public decimal total { get; set; }
        public decimal saldo { get; set; }
        public string impuestostring { get; set; } = "";
        public string serie { get; set; } = "";
        public string nrodoc { get; set; } = "";
        public string status { get; set; } = "";
        public decimal exento { get; set; }
        public decimal tarifaiva { get; set; }
        public decimal tarifaiva5 { get; set; }
        public int GALVEFEN { get; set; }
        public decimal ice { get; set; }
        public decimal irbp { get; set; }
        public string numeroplanillaimp { get; set; } = "";
        public string codsustento { get; set; } = "";
        public string tipodoc { get; set; } = "";
        public string formadepago1 { get; set; } = "";
        // Segunda forma de pago
        public string formadepago2 { get; set; } = "";
        public string usuario { get; set; } = "";
    }
}
