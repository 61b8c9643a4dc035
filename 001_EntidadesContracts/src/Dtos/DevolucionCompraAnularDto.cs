/*
 * Defines request and reply shapes for deleting or voiding a purchase return as one operation. The
 * delete input names the return, its credit note, its payment and the total, while the void input
 * has no credit note. Both have an IdempotencyKey and activity user and PC strings that start
 * empty. The result reports success, the error code, the trace id, a retry flag and the failing
 * step. A fourth shape describes a recovered operation with its type and any pending accounting
 * entry.
 */
namespace Entidades.Contracts.Dtos
{
    public class DevolucionCompraEliminarAtomicoInputDto
    {
        public int Codempresa { get; set; }
        public int Coddevolucioncompra { get; set; }

        public int Codnotacredito { get; set; }

        public int Codpago { get; set; }

        public double Total { get; set; }

        public string IdempotencyKey { get; set; } = "";

        public string ActividadUsuario { get; set; } = "";
        public string ActividadPc { get; set; } = "";
    }

    public class DevolucionCompraAnularAtomicoInputDto
    {
        public int Codempresa { get; set; }
        public int Coddevolucioncompra { get; set; }
        public int Codpago { get; set; }

        public double Total { get; set; }

        public string IdempotencyKey { get; set; } = "";
        public string ActividadUsuario { get; set; } = "";
        public string ActividadPc { get; set; } = "";
    }

    public class DevolucionCompraOpResultDto
    {
        public bool Success { get; set; }
        /// <summary>
        /// Error, Code, TraceId and PasoQueFallo are nullable and have no initializer, so they stay
        /// null unless set.
        /// </summary>
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }

        public string? PasoQueFallo { get; set; }

        public string IdempotencyKey { get; set; } = "";
    }

    public class DevolucionCompraOperacionRecuperadaDto
    {
        public bool Success { get; set; }
        public string Error { get; set; } = "";
        public int Coddevolucioncompra { get; set; }
        public int Codnotacredito { get; set; }
        public int Codpago { get; set; }

        public string TipoOperacion { get; set; } = "";

        public string IdempotencyKey { get; set; } = "";

        public long PendienteContabilizacionId { get; set; }

        public bool ContabilizacionPendiente { get; set; }
    }
}
