/*
 * Defines the request and response for saving a purchase atomically. The input nests the
 * CompraCabeceraInputDto header together with detail lines, an optional centro de costo
 * distribution, declared payment forms, and a payment with its forms. It also carries a retention
 * with its detail rows, actividades, contabilización and several boolean flags. The result reports
 * Success, the assigned Codcompra and CodRetencion, error data including SqlNumber and
 * PasoQueFallo, and the assigned liquidación serie, number and key. It also nests results for
 * contabilización, post-proceso and pago.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    // =============================================================================
    // === CLASE: CompraAtomicoInputDto
    // === PROPOSITO: DTO de entrada para crear/modificar una compra de forma atomica
    // === INCLUYE: Encabezado, detalle, distribucion de centro de costo, pago,
    // ===          retencion, actividades y contabilizacion.
    // =============================================================================
    public class CompraAtomicoInputDto
    {
        /// <summary>
        /// TipoDoc defaults to Compra when the caller leaves it out.
        /// </summary>
        public string TipoDoc { get; set; } = "Compra";
        public string IdempotencyKey { get; set; } = "";
        /// <summary>
        /// EsModificacion, Codempresa and CodcompraExistente are value types, so unset ones read as
        /// false and 0.
        /// </summary>
        public Boolean EsModificacion { get; set; }
        public Int32 Codempresa { get; set; }
        public Int32 CodcompraExistente { get; set; }
        /// <summary>
        /// Initialized with null!, so Compra is null until assigned even though it is declared
        /// non-nullable.
        /// </summary>
        public CompraCabeceraInputDto Compra { get; set; } = null!;
        public List<CompraDetalleInputDto> Detalles { get; set; } = new();
        /// <summary>
        /// Declared nullable, so null (not sent) can be told apart from an empty list. Detalles and
        /// RetencionDetalles, by contrast, start as empty lists.
        /// </summary>
        public List<CompraCentroCostoDistribuidoInputDto>? CentroCostoDistribuciones { get; set; }
        public List<CompraFormaPagoDeclaradaDto>? FormasPagoDeclaradas { get; set; }
        public DocumentoPagoInputDto? Pago { get; set; }
        public CompraRetencionInputDto? Retencion { get; set; }
        public List<CompraRetencionDetalleInputDto> RetencionDetalles { get; set; } = new List<CompraRetencionDetalleInputDto>();
        /// <summary>
        /// Plain Int32, so 0 is also what an unset value reads as.
        /// </summary>
        public Int32 EliminarRetencionCod { get; set; }
        public CompraActividadInputDto? Actividad { get; set; }
        public CompraActividadInputDto? ActividadRetencion { get; set; }
        public CompraContabilizarInputDto? Contabilizacion { get; set; }
        /// <summary>
        /// These booleans default to false unless the caller sets them.
        /// </summary>
        public bool AvanzarSerieLiquidacion { get; set; }
        public bool MarcarOCProcesada { get; set; }
        public bool ActualizarCentroCosto { get; set; }
        public bool EjecutarActualizaPrecios { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime FechaClaveLiquidacion { get; set; }
    }

    public class CompraAtomicoResultDto
    {
        /// <summary>
        /// Reads as Guid.Empty until a value is assigned.
        /// </summary>
        public Guid OperationId { get; set; }
        public bool Success { get; set; }
        public Int32 Codcompra { get; set; }
        public Int32? CodRetencion { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public Int32? SqlNumber { get; set; }
        public string? PasoQueFallo { get; set; }
        public ErrorUsuarioDto? ErrorUsuario { get; set; }
        public string? SerieLiqAsignada { get; set; }
        public string? NrodocLiqAsignado { get; set; }
        public string? ClaveLiqAsignada { get; set; }
        public CompraContabilizacionResultDto? Contabilizacion { get; set; }
        public CompraPostProcesoResultDto? PostProceso { get; set; }
        public DocumentoPagoResultDto? Pago { get; set; }
        /// <summary>
        /// Pending-posting fields appear both here and in the nested Contabilizacion and Pago
        /// results. The DTO has no logic keeping them in step.
        /// </summary>
        public long PendienteContabilizacionId { get; set; }
        public bool ContabilizacionPendiente { get; set; }
        /// <summary>
        /// These strings default to empty rather than null, unlike Error and Code above.
        /// </summary>
        public string AccionContabilizacionSugerida { get; set; } = "";
        public string MotivoContabilizacionPendiente { get; set; } = "";
        public bool RequiereConfiguracionContable { get; set; }
        public bool SePermitioConAdvertencias { get; set; }
        public PrevalidacionContableResultDto? Prevalidacion { get; set; }
    }

    // ─────────────────────────────────────────────────────────────────
    // Post-proceso de la compra: Ok = false si algun efecto secundario
    // fallo, con el detalle en Incidentes.
    // ─────────────────────────────────────────────────────────────────
    public class CompraPostProcesoResultDto
    {
        /// <summary>
        /// Ok starts true, so a fresh result reads as successful until something sets it to false.
        /// Both lists start empty.
        /// </summary>
        public bool Ok { get; set; } = true;
        public List<string> Advertencias { get; set; } = new List<string>();
        public List<CompraPostProcesoIncidenteDto> Incidentes { get; set; } = new List<CompraPostProcesoIncidenteDto>();
    }

    /// <summary>
    /// Holds the Paso, Error, Code, TraceId and Retryable data for one entry of
    /// CompraPostProcesoResultDto.Incidentes.
    /// </summary>
    public class CompraPostProcesoIncidenteDto
    {
        public string? Paso { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
    }

    // =============================================================================
    // === CLASE: CompraContabilizacionResultDto
    // === PROPOSITO: Resultado de la contabilizacion automatica de la compra
    // =============================================================================
    public class CompraContabilizacionResultDto
    {
        /// <summary>
        /// Ok defaults to false, the opposite of CompraPostProcesoResultDto.Ok, so a freshly
        /// created instance has Ok false.
        /// </summary>
        public bool Ok { get; set; }
        public string? Error { get; set; }
        public string Motivo { get; set; } = "";
        public string AccionSugerida { get; set; } = "";
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public Boolean ContabilizacionPendiente { get; set; }
        /// <summary>
        /// Int64, matching the long PendienteContabilizacionId and pendienteId fields elsewhere
        /// here.
        /// </summary>
        public Int64 PendienteId { get; set; }
        public string? Asiento { get; set; }
        public bool ContabilidadDiferida { get; set; }
    }

    // =============================================================================
    // === CLASE: CompraFormaPagoDeclaradaDto
    // === PROPOSITO: una forma de pago/plazo declarada manualmente para una compra
    // =============================================================================
    public class CompraFormaPagoDeclaradaDto
    {
        public string codigoSri { get; set; } = "";
        public decimal montoDeclarado { get; set; }
        public int plazo { get; set; }
        /// <summary>
        /// Defaults are unidadTiempo DIAS, origen MANUAL and activo true. A declared form built
        /// with only codigoSri, montoDeclarado and plazo therefore still carries these values.
        /// </summary>
        public string unidadTiempo { get; set; } = "DIAS";
        public string observacion { get; set; } = "";
        public string origen { get; set; } = "MANUAL";
        public int registro { get; set; }
        public bool activo { get; set; } = true;
    }

    // =============================================================================
    // === CLASE: DocumentoPagoInputDto
    // === PROPOSITO: datos del pago de la compra con sus formas de pago
    // =============================================================================
    public class DocumentoPagoInputDto
    {
        public DateTime fecha { get; set; }
        public string descripcion { get; set; } = "";
        /// <summary>
        /// formas starts empty; each DocumentoPagoFormaInputDto carries its own fecha and monto
        /// besides the payment's fecha.
        /// </summary>
        public List<DocumentoPagoFormaInputDto> formas { get; set; } = new List<DocumentoPagoFormaInputDto>();
    }

    public class DocumentoPagoFormaInputDto
    {
        public int registro { get; set; }
        public string tipo { get; set; } = "";
        public DateTime fecha { get; set; }
        /// <summary>
        /// decimal, matching DocumentoPagoResultDto.monto.
        /// </summary>
        public decimal monto { get; set; }
        public string nrodocumento { get; set; } = "";
        public string nrotarjeta { get; set; } = "";
        public string codcaja { get; set; } = "";
        public string codcuenta { get; set; } = "";
        public string codbanco { get; set; } = "";
        public int movimiento { get; set; }
    }

    // =============================================================================
    // === CLASE: DocumentoPagoResultDto
    // === PROPOSITO: resultado del pago y de su contabilizacion
    // =============================================================================
    public class DocumentoPagoResultDto
    {
        public int codpago { get; set; }
        public decimal monto { get; set; }
        public bool ok { get; set; }
        /// <summary>
        /// All strings here default to empty and use lowercase names.
        /// CompraContabilizacionResultDto instead has nullable Error, Code and TraceId, so callers
        /// check for empty here rather than null.
        /// </summary>
        public string asiento { get; set; } = "";
        public bool contabilizacionPendiente { get; set; }
        public string motivo { get; set; } = "";
        public string accionSugerida { get; set; } = "";
        public long pendienteId { get; set; }
        public string error { get; set; } = "";
        public string code { get; set; } = "";
        public string traceId { get; set; } = "";
        public bool retryable { get; set; }
        public bool contabilidadDiferida { get; set; }
    }
}
