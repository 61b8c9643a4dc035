/*
 * Summarises a batch payment save: counts of processed and failed payments, plus one result per
 * payment holding its outcome, error details and the codes created for it.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Resultado del guardado masivo atomico de pagos.
    /// Best effort: si un pago falla, los demas pueden procesarse exitosamente.
    /// </summary>
    public class PagoGlobalAtomicoResultDto
    {
        public int Procesados { get; set; }
        public int Fallidos { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public List<PagoGlobalItemResultDto> Resultados { get; set; } = new List<PagoGlobalItemResultDto>();
    }

    public class PagoGlobalItemResultDto
    {
        /// <summary>
        /// Index that ties this result to an entry of the batch's payment list.
        /// </summary>
        public int Indice { get; set; }
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public ErrorUsuarioDto ErrorUsuario { get; set; }
        public int CodpagoAsignado { get; set; }
        public string IdempotencyKey { get; set; } = "";
        /// <summary>
        /// Both movement lists start empty, so readers get an empty list rather than null unless a
        /// sender sets them to null.
        /// </summary>
        public List<int> CodmovimientosBanco { get; set; } = new();
        public List<int> CodmovimientosCaja { get; set; } = new();
        public ContabilizacionResultDto Contabilizacion { get; set; }
    }
}
