/*
 * Shapes for pending journal entries. They cover a projection of a pending entry with its origin,
 * totals, exemption status and proposed lines, and a request to record a manual pending entry with
 * its lines, plus its result. They also cover a request, a state check and a result for deleting a
 * voucher atomically. Most strings default to "" and lists to empty.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos;

public class ProyeccionDiarioPendienteDto
{
    public long PendienteId { get; set; }
    public int Codempresa { get; set; }
    public string Origen { get; set; } = "";
    public long Nroorigen { get; set; }
    public string Documento { get; set; } = "";
    public DateTime Fecha { get; set; }
    public string OperationId { get; set; } = "";
    public decimal TotalTransaccion { get; set; }
    public bool Exento { get; set; }
    public string MotivoExento { get; set; } = "";
    /// <summary>
    /// Nullable: null means no existing diario number is recorded, as opposed to a number of zero.
    /// </summary>
    public int? DiarioExistente { get; set; }
    public bool Admite { get; set; }
    public string Descripcion { get; set; } = "";
    public List<LineaProyeccionDiarioDto> Lineas { get; set; } = new();
    public string Nota { get; set; } = "";
}

public class DiarioManualPendienteInputDto
{
    public int Codempresa { get; set; }
    public string IdempotencyKey { get; set; } = "";
    /// <summary>
    /// Declared string? with no initializer, unlike the other strings here, so leaving it out gives
    /// null rather than "".
    /// </summary>
    public string? ExpectedOperationId { get; set; }
    public string Descripcion { get; set; } = "";
    public List<DiarioManualLineaInputDto> Lineas { get; set; } = new();
}

public class DiarioManualLineaInputDto
{
    public string Codcuenta { get; set; } = "";
    public string Descripcion { get; set; } = "";
    /// <summary>
    /// Each line carries both Debe and Haber; nothing in the type stops both from being non-zero or
    /// both from being zero.
    /// </summary>
    public decimal Debe { get; set; }
    public decimal Haber { get; set; }
    public string Codcentrocostos { get; set; } = "";
    public string Auxiliard { get; set; } = "";
}

public class DiarioManualPendienteResultDto
{
    public bool Success { get; set; }
    public string Code { get; set; } = "";
    public string Error { get; set; } = "";
    public long PendienteId { get; set; }
    public int NumeroComprobante { get; set; }
    public decimal TotalTransaccion { get; set; }
    public decimal TotalPropuesto { get; set; }
    public bool Exento { get; set; }
}

public class ComprobanteEliminarAtomicoInputDto
{
    public int NumeroComprobante { get; set; }
    public int Codempresa { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string Motivo { get; set; } = "";
}

/// <summary>
/// Reports whether the voucher exists and how it relates to reversals (ReversadoPor, EsReverso),
/// together with the three Puede flags, plus Code and Mensaje for the reason.
/// </summary>
public class ComprobanteEstadoEdicionDto
{
    public int NumeroComprobante { get; set; }
    public bool Existe { get; set; }
    public string Origen { get; set; } = "";
    public long Nroorigen { get; set; }
    public int ReversadoPor { get; set; }
    public bool EsReverso { get; set; }
    public bool EsManual { get; set; }
    public bool PuedeModificar { get; set; }
    public bool PuedeEliminar { get; set; }
    public bool PuedeReversar { get; set; }
    public string Code { get; set; } = "";
    public string Mensaje { get; set; } = "";
}

public class ComprobanteEliminarAtomicoResultDto
{
    public bool Success { get; set; }
    public string Error { get; set; }
    public string Code { get; set; }
    public string TraceId { get; set; }
    public bool Retryable { get; set; }
    public string PasoQueFallo { get; set; }
    public string IdempotencyKey { get; set; } = "";
}
