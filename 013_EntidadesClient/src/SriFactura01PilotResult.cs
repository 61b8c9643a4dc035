using System;

namespace Entidades.Client
{
    /// <summary>
    /// Application decision after reading the Factura 01 persistent pilot. It
    /// deliberately references no WinForms type so it can be tested headlessly
    /// and composed by any shell.
    /// </summary>
    public sealed class SriFactura01PilotResult
    {
        public SriFactura01PilotState State { get; internal set; }
        public string IdempotencyKey { get; internal set; } = string.Empty;
        public Guid? OperationId { get; internal set; }
        public bool Retryable { get; internal set; }
        public string FailureCode { get; internal set; } = string.Empty;
        public string NextAction { get; internal set; } = string.Empty;
        public string TraceId { get; internal set; } = string.Empty;
        public string UserMessage { get; internal set; } = string.Empty;

        public bool IsApplicable => State != SriFactura01PilotState.NotApplicable;
        public bool RunLegacy => State == SriFactura01PilotState.NotApplicable
            || State == SriFactura01PilotState.LegacyExplicit;
        public bool ApiOwnsDocument => IsApplicable && !RunLegacy;

        /// <summary>Legacy compatibility values projected by ArtemisSRI.</summary>
        public string LegacyStatus
        {
            get
            {
                switch (State)
                {
                    case SriFactura01PilotState.Authorized: return "AUTORIZADO";
                    case SriFactura01PilotState.Rejected: return "DEVUELTA";
                    case SriFactura01PilotState.Pending: return "PROCESANDOSE";
                    case SriFactura01PilotState.Failed: return "ERROR";
                    default: return string.Empty;
                }
            }
        }
    }
}
