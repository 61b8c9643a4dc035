/*
 * Holds the request and response for settling a pending bank-transfer refund component. The input
 * identifies the company, the return, the distribution line and the transfer order, and Modo picks
 * how the bank movement is produced, with CREAR_MOVIMIENTO as the default. The result echoes those
 * identifiers and adds the bank movement code, whether a movement was linked, the resulting state
 * and two reconciliation flags. It also carries the common error, trace and retry fields.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    // Contratos operativos de la transferencia pendiente. Cada mensaje de
    // usuario ya viene en español.

    // --- Reembolsar por Transferencia Bancaria Pendiente -----------------

    public class NotaCreditoTransferenciaPendienteInputDto
    {
        public int codempresa { get; set; }
        public int coddevolucionfactura { get; set; }
        public long DistribucionId { get; set; }
        /// <summary>
        /// This is a non-nullable Guid, so a request that omits it binds as Guid.Empty rather than
        /// null.
        /// </summary>
        public Guid OrdenTransferenciaId { get; set; }
        public string Modo { get; set; } = "CREAR_MOVIMIENTO";
        public DateTime? FechaEjecucion { get; set; }
        /// <summary>
        /// Nullable, unlike the required identifiers above, so a request can leave it out.
        /// </summary>
        public int? CodMovimientoBancoExistente { get; set; }
        public string? ReferenciaExterna { get; set; }
        public string? Motivo { get; set; }
        public bool ConfirmacionExplicita { get; set; }
        public string? usuario { get; set; }
        public string? pc { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    public class NotaCreditoTransferenciaPendienteResultDto
    {
        public bool Success { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public string? PasoQueFallo { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public Guid OperationId { get; set; }
        public int coddevolucionfactura { get; set; }
        public long DistribucionId { get; set; }
        public Guid OrdenTransferenciaId { get; set; }
        public int CodMovimientoBanco { get; set; }
        public bool MovimientoVinculado { get; set; }
        public string? Estado { get; set; }
        public DateTime FechaMovimiento { get; set; }
        public bool Conciliado { get; set; }
        public bool ConciliadoDefinitivo { get; set; }
    }
}
