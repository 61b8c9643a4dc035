/*
 * Contracts for pending postings that can be retried. Each pending item records its source
 * document, state, error details and retry count. Each attempt is logged as its own record, linked
 * back through PendienteId. A retry request carries an idempotency key and an optional expected
 * OperationId. The list result adds MaxReintentos and CantidadAgotados to the items, and the
 * filter narrows by Estado, a date range, Modulo and Origen.
 */
namespace Entidades.Contracts.Dtos;

public class ContabilizacionPendienteDto
{
    /// <summary>
    /// Ids here are longs; PendienteId in the attempt record and Id in the retry input use the same
    /// type.
    /// </summary>
    public long Id { get; set; }
    public int Codempresa { get; set; }
    public string Modulo { get; set; } = "";
    public string Origen { get; set; } = "";
    public long Nroorigen { get; set; }
    public string Documento { get; set; } = "";
    public DateTime FechaDocumento { get; set; }
    public string Estado { get; set; } = "";
    public string Motivo { get; set; } = "";
    public string CodigoError { get; set; } = "";
    public string MensajeUsuario { get; set; } = "";
    public string AccionSugerida { get; set; } = "";
    /// <summary>
    /// Agotado is stored as its own flag; this class does not compute it from Reintentos.
    /// </summary>
    public int Reintentos { get; set; }
    public DateTime FechaCreacion { get; set; }
    /// <summary>
    /// FechaUltimoIntento and FechaResolucion are nullable and can stay unset, while FechaCreacion
    /// is a non-nullable DateTime.
    /// </summary>
    public DateTime? FechaUltimoIntento { get; set; }
    public DateTime? FechaResolucion { get; set; }
    public int? Numerocomprobante { get; set; }
    /// <summary>
    /// A nullable Guid, the same type as ExpectedOperationId in the retry input.
    /// </summary>
    public Guid? OperationId { get; set; }
    public string TraceId { get; set; } = "";
    public string UsuarioCreacion { get; set; } = "";
    public string UsuarioUltimoIntento { get; set; } = "";
    public bool Agotado { get; set; }
}

public class ContabilizacionIntentoDto
{
    public long Id { get; set; }
    public long PendienteId { get; set; }
    public int NumeroIntento { get; set; }
    public DateTime FechaIntento { get; set; }
    public string Resultado { get; set; } = "";
    public string CodigoError { get; set; } = "";
    public string MensajeUsuario { get; set; } = "";
    public int? Numerocomprobante { get; set; }
    /// <summary>
    /// Non-nullable here, unlike OperationId on the pending item; the retry input uses the same
    /// Guid type.
    /// </summary>
    public Guid IdempotencyKey { get; set; }
    public string TraceId { get; set; } = "";
    public string Usuario { get; set; } = "";
}

public class ContabilizacionReintentarInputDto
{
    public long Id { get; set; }
    public int Codempresa { get; set; }
    public Guid IdempotencyKey { get; set; }
    /// <summary>
    /// Nullable, so a retry can be sent without any expected operation id.
    /// </summary>
    public Guid? ExpectedOperationId { get; set; }
}

public class ContabilizacionReintentarResultDto
{
    public bool Success { get; set; }
    public bool ContabilizacionPendiente { get; set; }
    public long PendienteId { get; set; }
    public string Estado { get; set; } = "";
    public string Motivo { get; set; } = "";
    public int? Numerocomprobante { get; set; }
    public string Code { get; set; } = "";
    public string Mensaje { get; set; } = "";
    /// <summary>
    /// Retryable and AccionSugerida sit beside Code and Mensaje in the same result.
    /// </summary>
    public bool Retryable { get; set; }
    public string AccionSugerida { get; set; } = "";
    public string TraceId { get; set; } = "";
}

public class ContabilizacionPendientesResultDto
{
    public int MaxReintentos { get; set; }
    public int CantidadAgotados { get; set; }
    public List<ContabilizacionPendienteDto> Pendientes { get; set; } = new();
}

public class ContabilizacionPendienteFiltroDto
{
    public int Codempresa { get; set; }
    /// <summary>
    /// Estado, Modulo and Origen have no initializer, unlike most strings in this file, so they
    /// start null.
    /// </summary>
    public string Estado { get; set; }
    /// <summary>
    /// FechaDesde and FechaHasta are non-nullable, so an unset range has DateTime.MinValue at both
    /// ends.
    /// </summary>
    public DateTime FechaDesde { get; set; }
    public DateTime FechaHasta { get; set; }
    public string Modulo { get; set; }
    public string Origen { get; set; }
}
