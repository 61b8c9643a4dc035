/*
 * Carries a codempresa and a list of codpago values, which starts empty rather than null.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class DetallePagoFormaPlanificadoInputDto
    {
        public int codempresa { get; set; }
        public List<int> Codpagos { get; set; } = new List<int>();
    }
}
