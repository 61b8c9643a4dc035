/*
 * Air waybill record with an integer key, a company code, pound totals and money amounts held as
 * double, and three non-nullable DateTime fields.
 */
using System;
namespace Entidades.Contracts.Dtos
{
   public class GuiaAereaDto
    {
        public int codigo { get; set; }
        public string codaerolinea { get; set; }
        public string codguia { get; set; }
        public string tipo { get; set; }
        public int codempresa { get; set; }
        public int importacion { get; set; }
        /// <summary>
        /// lbtotal and lbpendientes are independent doubles; nothing here computes one from the
        /// other.
        /// </summary>
        public double lbtotal { get; set; }
        public double lbpendientes { get; set; }
        public double gastos { get; set; }
        public double ingresos { get; set; }
        /// <summary>
        /// The DateTime fields are not nullable, so an unset date reads as DateTime.MinValue.
        /// </summary>
        public DateTime emision { get; set; }
        public DateTime final { get; set; }
        public string invoice { get; set; }
        public string destino { get; set; }
        public DateTime fechainvoice { get; set; }
    }
}
