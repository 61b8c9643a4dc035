/*
 * A page of typed delivery rows with the total page count; Filas starts empty.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
	public class EntregaPaginadoResultDto
	{
		public int TotalPaginas { get; set; }
		public List<EntregaDto> Filas { get; set; } = new List<EntregaDto>();
	}
}
