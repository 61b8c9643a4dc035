/*
 * Inventory count data. TomaDto is the header, and TomaAtomicoInputDto sends a header with its
 * detail lines as one atomic request, either new or a modification. TomaAtomicoResultDto reports
 * the outcome, including the assigned count and adjustment codes and a pending accounting entry.
 * The count header carries codajuste, and TomaCrearAjusteResultDto returns one.
 */
using System;
using System.Collections.Generic;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Dtos
{
    public class TomaDto
    {
        public int codtoma { get; set; }
        public DateTime fecemis { get; set; }
        public string? descripcion { get; set; }
        public int codempresa { get; set; }
        public string? codtipoajusteentrada { get; set; }
        public string? codtipoajustesalida { get; set; }
        public int codajuste { get; set; }
    }

    public class TomaPosicionDto
    {
        public int Pagina { get; set; }
        public int Fila { get; set; }
    }

    public class TomaAtomicoInputDto
    {
        /// <summary>
        /// IdempotencyKey is echoed back in the result. A resent request can reuse it so it is
        /// recognized as the same operation.
        /// </summary>
        public string? IdempotencyKey { get; set; }
        public bool EsModificacion { get; set; }
        public int Codempresa { get; set; }
        /// <summary>
        /// CodTomaExistente is relevant together with EsModificacion. A new count has nothing to
        /// point at, so this stays at its default of 0.
        /// </summary>
        public int CodTomaExistente { get; set; }
        public TomaDto Cabecera { get; set; }
        /// <summary>
        /// Detalles starts as an empty list, so a request without lines still has a non-null
        /// collection.
        /// </summary>
        public List<DetalleTomaDto> Detalles { get; set; } = new();
        public string? Usuario { get; set; }
        public ActividadInputDto? Actividad { get; set; }
    }

    public class TomaAtomicoResultDto
    {
        public bool Success { get; set; }
        public string? IdempotencyKey { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public string? PasoQueFallo { get; set; }
        /// <summary>
        /// CodTomaAsignado and CodAjusteAsignado are plain ints. Without a success they keep their
        /// default of 0.
        /// </summary>
        public int CodTomaAsignado { get; set; }
        public int CodAjusteAsignado { get; set; }
        // Pendiente de contabilización creada por el caso (se drena fuera de la transacción).
        public long PendienteContabilizacionId { get; set; }
        /// <summary>
        /// VersionContabilizacion is a Guid that defaults to Guid.Empty when not set. The nullable
        /// status, message, code and number fields describe the accounting entry and may be null.
        /// </summary>
        public Guid VersionContabilizacion { get; set; }
        public string? EstadoContabilizacion { get; set; }
        public string? MensajeContabilizacion { get; set; }
        public string? CodigoContabilizacion { get; set; }
        public int? Numerocomprobante { get; set; }
    }

    public class TomaCrearAjusteResultDto
    {
        public int codajuste { get; set; }
    }
}
