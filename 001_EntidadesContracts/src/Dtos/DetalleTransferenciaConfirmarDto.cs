/*
 * Carries one transfer line being confirmed, keeping the quantity sent and the quantity received
 * as separate values, with a recibido flag, an observation text and the line cost.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class DetalleTransferenciaConfirmarDto
    {
        public Int32 registro { get; set; }
        public string codarticulo { get; set; }
        public string nombrearticulo { get; set; }
        public string codmedida { get; set; }
        public double cantidad_enviada { get; set; }
        public double cantidad_recibida { get; set; }
        public bool recibido { get; set; }
        public string observacion { get; set; }
        public double costo { get; set; }
    }
}
