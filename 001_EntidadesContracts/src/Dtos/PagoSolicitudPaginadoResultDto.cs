/*
 * One page of payment requests; filas has no initializer and starts null.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class PagoSolicitudPaginadoResultDto
    {
        public int totalPaginas { get; set; }
        public List<PagoSolicitudDto> filas { get; set; }
    }
}
