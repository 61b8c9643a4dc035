/*
 * Reports the outcome of the combined invoice and payment operation: the ids and document numbers
 * assigned, failure details, and side results for accounting, remissions, SRI state, printing and
 * promotions won.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class CobroAtomicoResultDto
    {
        public bool Success { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public int Codfactura { get; set; }
        /// <summary>
        /// Codcobro is nullable while Codfactura is not, so a result can hold an invoice id with no
        /// cobro id.
        /// </summary>
        public int? Codcobro { get; set; }
        public string NumeroplanillaexpAsignado { get; set; } = "";
        public string NroautorizacionAsignado { get; set; } = "";
        public string NrocontrolAsignado { get; set; } = "";
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        /// <summary>
        /// Retryable, HttpStatusCode, RetryAfterSeconds and SqlNumber describe a failure; the three
        /// numeric fields are null unless they are set.
        /// </summary>
        public bool Retryable { get; set; }
        public int? HttpStatusCode { get; set; }
        public int? RetryAfterSeconds { get; set; }
        public int? SqlNumber { get; set; }
        public string PasoQueFallo { get; set; }

        public ConflictoCobroDto Conflicto { get; set; }

        public ErrorUsuarioDto ErrorUsuario { get; set; }

        // Resultado de la contabilidad.
        public ContabilizacionResultDto Contabilizacion { get; set; }

        /// <summary>
        /// OperationId is a non-nullable Guid, kept separate from the string IdempotencyKey.
        /// </summary>
        public Guid OperationId { get; set; }

        // Estado del SRI y aviso asociado.
        public string EstadoSri { get; set; }
        public string AvisoSri { get; set; }

        public bool ContabilidadDiferida { get; set; }
        public RemisionesCircuitoResultDto Remisiones { get; set; }

        // Resultado de impresion del comprobante.
        public ResultadoImpresionDto Impresion { get; set; }
        /// <summary>
        /// Starts as an empty list, so a caller can iterate it without a null check when no
        /// promotion was won.
        /// </summary>
        public List<PromocionPremioAvisoDto> PromocionesGanadas { get; set; } = new List<PromocionPremioAvisoDto>();
    }
}
