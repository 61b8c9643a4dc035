/*
 * Holds two unrelated shapes: a list row for sub-guides and a selection row shaped like an invoice
 * line. GuiaSubListaDto uses decimal weights and non-nullable dates, while GuiaSubSeleccionDto
 * carries article, warehouse, quantity, price, discount and total fields.
 */
using System;

namespace Entidades.Contracts.Dtos
{
   public class GuiaSubListaDto
    {
        public int codigo { get; set; }
        public string? Guia { get; set; }
        public decimal lbtotal { get; set; }
        public decimal lbpendientes { get; set; }
        public decimal totalVenta { get; set; }
        public string? estado { get; set; }
        /// <summary>
        /// The three dates are not nullable, so an unset one reads as DateTime.MinValue.
        /// </summary>
        public DateTime emision { get; set; }
        public DateTime final { get; set; }
        public string? invoice { get; set; }
        public DateTime fechainvoice { get; set; }
        public string? codaerolinea { get; set; }
        public string? codguiaM { get; set; }
    }

   public class GuiaSubSeleccionDto
    {
        public int registro { get; set; }
        public int codfactura { get; set; }
        public string codarticulo { get; set; }
        public string Nombre { get; set; }
        public string codalmacen { get; set; }
        public string codmedida { get; set; }
        /// <summary>
        /// cantidad is an int, so fractional quantities cannot be carried; price, discount,
        /// discount percent and total are independent and not recomputed here.
        /// </summary>
        public int cantidad { get; set; }
        public string codimp { get; set; }
        public decimal preciosec { get; set; }
        public decimal descuento { get; set; }
        public decimal totalsec { get; set; }
        public string codvendedordetalle { get; set; }
        public string descripciondetalle { get; set; }
        public decimal porcdescuento { get; set; }
        public string codlista { get; set; }
    }
}
