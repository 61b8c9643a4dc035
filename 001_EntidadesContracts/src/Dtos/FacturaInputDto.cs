/*
 * Carries the invoice header used by CobroAtomicoInputDto.Factura. It covers dates, client and
 * seller, payment terms, discounts, subtotal, two tax amounts with their rates, totals and
 * balance, control and authorization numbers, cost, ICE, IRBP and cash handling. Every amount is a
 * decimal and every string starts empty, while dates and numbers take their type defaults.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class FacturaInputDto
    {
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public string codcliente { get; set; } = "";
        public string ruccliente { get; set; } = "";
        public string codvendedor { get; set; } = "";
        public int condpago { get; set; }
        public decimal porcdescuento { get; set; }
        public decimal descuento { get; set; }
        public decimal descuentoAj { get; set; }
        public decimal subtotal { get; set; }
        /// <summary>
        /// impuesto and impuesto5 are two separate tax amounts, each with its own rate field,
        /// tarifaiva and tarifaiva5.
        /// </summary>
        public decimal impuesto { get; set; }
        public decimal impuesto5 { get; set; }
        public decimal otro { get; set; }
        public decimal total { get; set; }
        public decimal saldo { get; set; }
        public decimal exento { get; set; }
        public decimal tarifaiva { get; set; }
        public decimal tarifaiva5 { get; set; }
        /// <summary>
        /// nrocontrol, numeroplanillaexp and nroautorizacion each have a matching Asignado field in
        /// CobroAtomicoResultDto.
        /// </summary>
        public string nrocontrol { get; set; } = "";
        public decimal montocredito { get; set; }
        public decimal costo { get; set; }
        public decimal ice { get; set; }
        public string descripcion { get; set; } = "";
        public string impuestostring { get; set; } = "";
        public string ordencompra { get; set; } = "";
        public string status { get; set; } = "";
        public string numeroplanillaexp { get; set; } = "";
        public string codlista { get; set; } = "";
        public string nroautorizacion { get; set; } = "";
        public decimal irbp { get; set; }
        public string formadepago { get; set; } = "";
        public decimal SubtotalSinDesc { get; set; }
        /// <summary>
        /// Efectivo and Cambio are plain decimals; nothing in this type derives one from the other
        /// or from total.
        /// </summary>
        public decimal Efectivo { get; set; }
        public decimal Cambio { get; set; }
        public string codcorrelativo { get; set; } = "";
        public string autorizado { get; set; } = "";
        public string usuario { get; set; } = "";
    }
}
