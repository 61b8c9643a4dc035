/*
 * Input that changes a payment's date. CorregirMov_Si_NO is an int passed together with codempresa
 * and codpago.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class PagoModificarFechaInputDto
    {
        public int codempresa { get; set; }
        public int codpago { get; set; }
        public DateTime fecha { get; set; }
        public int CorregirMov_Si_NO { get; set; }
    }
}
