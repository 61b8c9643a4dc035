/*
 * Outcome of a single payment save. It holds a success flag with error, code, trace id, retry hint
 * and failed step, the assigned payment and withholding codes, and the bank and cash movement
 * codes, which start as empty lists.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class PagoStandaloneAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public int CodpagoAsignado { get; set; }
        public int CodRetencionAsignado { get; set; }
        public List<int> CodmovimientosBanco { get; set; } = new();
        public List<int> CodmovimientosCaja { get; set; } = new();
        public ContabilizacionResultDto Contabilizacion { get; set; }
        public ErrorUsuarioDto ErrorUsuario { get; set; }
    }
}
