/*
 * Locates a delivery by page number and by row within that page.
 */
namespace Entidades.Contracts.Dtos
{
	public class EntregaPosicionDto
	{
		public int Pagina { get; set; }
		public int Fila { get; set; }
	}
}
