/*
 * One transport payment line tied to a company and, through codpago, to a payment. It carries a
 * container count, invoice, month and week labels, several totals, and deductions for fuel, other
 * discounts and monthly fee.
 */
namespace Entidades.Contracts.Dtos
{
    public class PagoTransporteDto
    {
        public int codigo { get; set; }
        public int codempresa { get; set; }
        public int codpago { get; set; }
        public int numContainer { get; set; }
        public string factura { get; set; }
        public string mes { get; set; }
        public string semana { get; set; }
        public string observacion { get; set; }
        public double total { get; set; }
        public double total1 { get; set; }
        public double total2 { get; set; }
        public double total3 { get; set; }
        public double total8 { get; set; }
        public double totalContainer { get; set; }
        public double combustible { get; set; }
        public double otroDescuento { get; set; }
        public double mensualidad { get; set; }
        public double descuentoTotal { get; set; }
    }
}
