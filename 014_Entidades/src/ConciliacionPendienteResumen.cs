/*
 * Holds the counts, the open amount and the oldest date that ConciliacionPendiente.Resumen reads.
 */
using System;

namespace Entidades
{
    public sealed class ConciliacionPendienteResumen
    {
        public int      Abiertos            { get; set; }
        public decimal  MontoAbierto        { get; set; }
        public int      Clases              { get; set; }
        public DateTime MasAntiguo          { get; set; }
        public int      AbiertosAnioAbierto { get; set; }
        public int      AbiertosAnioCerrado { get; set; }

        /// <summary>
        /// True only when the open count is positive; the amount and the dates are not checked.
        /// </summary>
        public bool HayAlgoQueAtender
        {
            get
            {
                return Abiertos > 0;
            }
        }
    }
}
