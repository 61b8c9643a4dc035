/*
 * Carries one delivery with its detail lines as a single input, and returns success, error, code,
 * trace id, retry flag, failing step and delivery number.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class EntregaAtomicoInputDto
    {
       public int Codempresa { get; set; }
		public bool EsModificacion { get; set; }
        public int CodentregaExistente { get; set; }
        public EntregaDto Entrega { get; set; }
        public List<DetalleEntregaDto> Detalles { get; set; } = new List<DetalleEntregaDto>();
	}

	public class EntregaAtomicoResultDto
	{
		public bool Success { get; set; }
		public string Error { get; set; }
		public string Code { get; set; }
		public string TraceId { get; set; }
		public bool Retryable { get; set; }
		public string PasoQueFallo { get; set; }
		public int Codentrega { get; set; }
	}
}
