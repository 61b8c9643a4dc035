/*
 * Bundles a whole inventory adjustment for one atomic call and returns its outcome. The input
 * holds header, auxiliary data, detail lines and activity. The result reports success, failure
 * details, the assigned adjustment code and accounting-posting status.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>Entrada atómica del ajuste de inventario: cabecera, auxiliar, detalles y
    /// actividad en una sola operación.</summary>
    public class AjusteAtomicoInputDto
    {
        /// <summary>
        /// Nullable here, unlike the advance inputs, whose key defaults to an empty string.
        /// </summary>
        public string? IdempotencyKey { get; set; }
        /// <summary>
        /// Defaults are false and 0, so a request that sets neither field reads as a new adjustment
        /// with no existing code.
        /// </summary>
        public bool EsModificacion { get; set; } = false;
        public int Codempresa { get; set; }
        public int CodajusteExistente { get; set; } = 0;
        public AjusteAgregarDto? Cabecera { get; set; }
        public AjusteAgregarAuxDto? Aux { get; set; }
        public List<DetalleAjusteAgregarDto> Detalles { get; set; } = new List<DetalleAjusteAgregarDto>();
        public ActividadInputDto? Actividad { get; set; }
    }

    public class AjusteAtomicoResultDto
    {
        public bool Success { get; set; }
        public string? IdempotencyKey { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public string? PasoQueFallo { get; set; }
        public int CodajusteAsignado { get; set; }

        public long PendienteContabilizacionId { get; set; }
        public System.Guid VersionContabilizacion { get; set; }
        public string? EstadoContabilizacion { get; set; }
        public string? MensajeContabilizacion { get; set; }
        public string? CodigoContabilizacion { get; set; }
        public int? Numerocomprobante { get; set; }
    }
}
