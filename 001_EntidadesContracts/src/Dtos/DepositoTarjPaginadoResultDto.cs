/*
 * One page of DepositoTarjDto rows plus totalPaginas. filas has no default, so it is null unless
 * set.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class DepositoTarjPaginadoResultDto
    {
        public int totalPaginas { get; set; }
        public List<DepositoTarjDto> filas { get; set; }
    }
}
