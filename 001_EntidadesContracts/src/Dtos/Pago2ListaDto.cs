/*
 * Payment listing row: fecha is nullable, anulado is a string rather than Pago2Dto's int, and
 * nombreproveedor sits beside codproveedor.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class Pago2ListaDto
    {
        public int codpago { get; set; }
        public string codproveedor { get; set; }
        public DateTime? fecha { get; set; }
        public string descripcion { get; set; }
        public double montototal { get; set; }
        public string anulado { get; set; }
        public string nombreproveedor { get; set; }
    }
}
