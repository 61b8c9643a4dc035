/*
 * Payment header shapes. Pago2Dto and PagoDto share their core fields, while PagoDto adds
 * esAdelanto and Top1Found and defaults its strings to empty instead of null. In both classes,
 * anulado carries the NoBind attribute from the project's Attributes namespace.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    // DTO para el encabezado de pago
    public class Pago2Dto
    {
        public int codpago { get; set; }
        public DateTime fecha { get; set; }
        public string codproveedor { get; set; }
        public string descripcion { get; set; }
        public double montototal { get; set; }
        public int codempresa { get; set; }
        [Attributes.NoBind] public int anulado { get; set; }
        public int multiplesFacturas { get; set; }
        public double excedente { get; set; }  // excedente sin asignar
    }

    // DTO para el pago
    public class PagoDto
    {
        public int codpago { get; set; }
        public DateTime fecha { get; set; }
        public string codproveedor { get; set; } = "";
        public string descripcion { get; set; } = "";
        public double montototal { get; set; }
        public int codempresa { get; set; }
        [Attributes.NoBind] public int anulado { get; set; }
        public int esAdelanto { get; set; }
        public int multiplesFacturas { get; set; }
        public double excedente { get; set; }  // excedente sin asignar
        /// <summary>
        /// Like esAdelanto, it has no counterpart in Pago2Dto; it defaults to false.
        /// </summary>
        public bool Top1Found { get; set; }
    }
}
