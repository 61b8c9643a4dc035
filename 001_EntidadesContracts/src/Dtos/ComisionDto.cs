/*
 * Carries fecha, tasa, codvendedor and codempresa; codvendedor has no initializer, so it stays
 * null unless set.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class ComisionDto
    {
        public DateTime fecha { get; set; }
        public Double tasa { get; set; }
        public String codvendedor { get; set; }
        public Int32 codempresa { get; set; }
    }
}
