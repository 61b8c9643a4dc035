/*
 * Declares the request and response contracts for supplier withholdings: atomic save, difference
 * prevalidation, status change and correction, plus row shapes for detail, temporary and pending
 * lists, pagination and pending-supplier reports. Input types put length, pattern and range limits
 * in data annotations, so malformed values can be rejected before any work is done. Result types
 * report Success, Code, Error and TraceId, and the write results add Retryable and PasoQueFallo. A
 * prevalidation result reports per-document differences, a Revision string and which resolutions
 * are allowed, while the atomic input's DecisionDiferencia holds a chosen Opcion with its own
 * Revision. Amounts on the write path are decimal, while the listing shapes use double.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Entidades.Contracts.Dtos
{
    // ================================================================
    // RetencionpAtomicoInputDto — entrada para todos los sp_iud_retencionp_atomico*.
    // Los SPs legacy siguen tipando varios campos como varchar/char54;
    // el DTO conserva rechazo antes de consumir capacidad.
    // ================================================================
    public class RetencionpAtomicoInputDto
    {
        /// <summary>
        /// Paired with CodRetencionExistente; no annotation links the two, so keeping them
        /// consistent is left to whoever handles the request.
        /// </summary>
        public bool EsModificacion { get; set; }
        /// <summary>
        /// Unlike the prevalidation and status-change inputs, Codempresa here has no Range
        /// attribute, so zero or negative values pass annotation validation.
        /// </summary>
        public int Codempresa { get; set; }
        public int CodRetencionExistente { get; set; }
        public DateTime fecha { get; set; }

        /// <summary>
        /// Required with AllowEmptyStrings rejects null but lets "" through, and StringLength caps
        /// it at 15 characters; the same pairing recurs on the other string fields below.
        /// </summary>
        [Required(AllowEmptyStrings = true)][StringLength(15)]
        public string nroretencion { get; set; } = "";

        /// <summary>
        /// Accepts empty, 1 to 15 digits, or S followed by 1 to 14 digits, so both branches top out
        /// at the 15-character limit; "S12345" passes, while "s12345" and "12A" fail.
        /// </summary>
        [Required(AllowEmptyStrings = true)][StringLength(15)]
        [RegularExpression(@"^$|^(\d{1,15}|S\d{1,14})$")]
        public string codproveedor { get; set; } = "";

        [Required(AllowEmptyStrings = true)][StringLength(500)]
        public string descripcion { get; set; } = "";

        [Required(AllowEmptyStrings = true)][StringLength(15)]
        public string tipodocaso { get; set; } = "";

        /// <summary>
        /// These numeric fields carry no annotations; total is decimal, so the amount is held
        /// without binary floating-point rounding.
        /// </summary>
        public int numerodocaso { get; set; }
        public int codpago { get; set; }
        public decimal total { get; set; }

        [Required(AllowEmptyStrings = true)][StringLength(20)]
        public string nroautorizacion { get; set; } = "";

        /// <summary>
        /// Three digits, a hyphen, then three digits, for example "001-002", which is exactly 7
        /// characters; an empty string also passes.
        /// </summary>
        [Required(AllowEmptyStrings = true)][StringLength(7)]
        [RegularExpression(@"^$|^\d{3}-\d{3}$")]
        public string codcorrelativo { get; set; } = "";

        /// <summary>
        /// Exactly nine digits or empty; "000000123" passes and "12345" fails.
        /// </summary>
        [Required(AllowEmptyStrings = true)][StringLength(9)]
        [RegularExpression(@"^$|^\d{9}$")]
        public string SerieFiscal { get; set; } = "";

        [Required(AllowEmptyStrings = true)][StringLength(17)]
        public string nrodoc { get; set; } = "";

        /// <summary>
        /// The pattern admits only empty or exactly 49 digits, so it is tighter than the
        /// 54-character length limit.
        /// </summary>
        [Required(AllowEmptyStrings = true)][StringLength(54)]
        [RegularExpression(@"^$|^\d{49}$")]
        public string claveacc { get; set; } = "";

        // UUID v4 del intento; no se acepta como secreto aunque viaje al backend.
        [Required][StringLength(64)]
        [RegularExpression(@"^[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-4[0-9a-fA-F]{3}-[89abAB][0-9a-fA-F]{3}-[0-9a-fA-F]{12}$")]
        public string IdempotencyKey { get; set; } = "";

        /// <summary>
        /// Has no initializer, so it is null when the caller sends no difference decision, and code
        /// reading it must allow for that.
        /// </summary>
        public RetencionpDecisionDiferenciaDto DecisionDiferencia { get; set; }

        /// <summary>
        /// Caps the list at 10000 entries but sets no minimum, so an empty Detalles list passes
        /// annotation validation.
        /// </summary>
        [MaxLength(10000)]
        public List<RetencionpDetalleAtomicoDto> Detalles { get; set; } = new();
    }

    /// <summary>
    /// One line of a withholding being saved; it is shared by the atomic save, prevalidation and
    /// correction inputs and keeps its amounts as decimal.
    /// </summary>
    public class RetencionpDetalleAtomicoDto
    {
        public int numero { get; set; }

        /// <summary>
        /// Allows up to 50 characters, wider than the 15 allowed for nroretencion on the master
        /// input.
        /// </summary>
        [Required(AllowEmptyStrings = true)][StringLength(50)]
        public string nroretencion { get; set; } = "";

        /// <summary>
        /// At most three characters; an empty value passes.
        /// </summary>
        [Required(AllowEmptyStrings = true)][StringLength(3)]
        public string tipodoc { get; set; } = "";

        [Required(AllowEmptyStrings = true)][StringLength(17)]
        public string nrodoc { get; set; } = "";

        /// <summary>
        /// The six amount fields, valor and montoDiferencia are unconstrained decimals, so neither
        /// their signs nor their relationships to each other are checked here.
        /// </summary>
        public decimal montoobjeto { get; set; }
        public decimal montoretenido { get; set; }
        public decimal porcretenido { get; set; }
        public decimal porcimponible { get; set; }
        public decimal montosustraendo { get; set; }
        public decimal montototal { get; set; }

        [Required(AllowEmptyStrings = true)][StringLength(17)]
        public string codconcepto { get; set; } = "";

        [Required(AllowEmptyStrings = true)][StringLength(15)]
        public string retencion { get; set; } = "";

        public decimal valor { get; set; }
        public decimal montoDiferencia { get; set; }
    }

    /// <summary>
    /// The caller's answer when prevalidation reports a difference: the chosen option, a Revision
    /// string, whether it was explicitly confirmed, and optional audit text.
    /// </summary>
    public class RetencionpDecisionDiferenciaDto
    {
        /// <summary>
        /// Defaults to false when omitted; no annotation requires it to be true.
        /// </summary>
        public bool ConfirmacionExpresa { get; set; }

        /// <summary>
        /// Only NOTA_CREDITO_INTERNA, ANTICIPO_RETENCION or empty will match, and matching is
        /// case-sensitive, so lower-case values fail.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [StringLength(40)]
        [RegularExpression(@"^$|^(NOTA_CREDITO_INTERNA|ANTICIPO_RETENCION)$")]
        public string Opcion { get; set; } = "";

        /// <summary>
        /// Empty or exactly 64 hexadecimal characters in either case; 63 or 65 characters fail.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [StringLength(64)]
        [RegularExpression(@"^$|^[0-9a-fA-F]{64}$")]
        public string Revision { get; set; } = "";

        /// <summary>
        /// Has no Required attribute, so null passes; a non-empty value must contain no control
        /// characters, which rules out tabs and line breaks.
        /// </summary>
        [StringLength(500)]
        [RegularExpression(@"^$|^[^\p{Cc}]+$")]
        public string Motivo { get; set; } = "";

        /// <summary>
        /// The first character must be a letter, digit, dot, underscore, hyphen, backslash or #,
        /// and spaces are allowed only after it, so "PC 01" passes and " PC01" fails.
        /// </summary>
        [StringLength(80)]
        [RegularExpression(@"^$|^[A-Za-z0-9._\-\\#][ A-Za-z0-9._\-\\#]*$")]
        public string ClientePc { get; set; } = "";
    }

    /// <summary>
    /// Input for checking a proposed set of details before saving; unlike the atomic input, it
    /// requires a company of at least 1, a non-blank supplier code and between 1 and 10000 details.
    /// </summary>
    public class RetencionpPrevalidarDiferenciaInputDto
    {
        [Range(1, int.MaxValue)]
        public int Codempresa { get; set; }

        [Required]
        [StringLength(15, MinimumLength = 1)]
        public string Codproveedor { get; set; } = "";

        public bool EsModificacion { get; set; }

        /// <summary>
        /// Zero passes and negative values are rejected.
        /// </summary>
        [Range(0, int.MaxValue)]
        public int CodRetencionExistente { get; set; }

        [Required]
        [MinLength(1)]
        [MaxLength(10000)]
        public List<RetencionpDetalleAtomicoDto> Detalles { get; set; } = new();
    }

    /// <summary>
    /// One document's figures in a prevalidation result; the class only carries them, and no member
    /// derives Diferencia or SaldoDisponible from the others.
    /// </summary>
    public class RetencionpDiferenciaDocumentoDto
    {
        public int Registro { get; set; }
        public int Numero { get; set; }
        public string Tipodoc { get; set; } = "";
        public string TipodocOperativo { get; set; } = "";
        public string Nrodoc { get; set; } = "";
        public decimal TotalDocumento { get; set; }
        public decimal PagosPrevios { get; set; }
        public decimal RetencionesPrevias { get; set; }
        public decimal RetencionPropuesta { get; set; }
        public decimal SaldoDisponible { get; set; }
        public decimal MontoAplicado { get; set; }
        public decimal Diferencia { get; set; }
    }

    /// <summary>
    /// RequiereDecision and DiferenciaTotal tell the caller whether a choice is needed, and the two
    /// Puede flags report which resolutions are allowed.
    /// </summary>
    public class RetencionpPrevalidarDiferenciaResultDto
    {
        public bool Success { get; set; }
        /// <summary>
        /// Code, Error and TraceId have no initializer and stay null unless set, while Revision and
        /// Documentos start empty.
        /// </summary>
        public string Code { get; set; }
        public string Error { get; set; }
        public string TraceId { get; set; }
        public bool RequiereDecision { get; set; }
        public decimal DiferenciaTotal { get; set; }
        public bool PuedeNotaCreditoInterna { get; set; }
        public bool PuedeAdelantoRetencion { get; set; }
        public string Revision { get; set; } = "";
        public List<RetencionpDiferenciaDocumentoDto> Documentos { get; set; } = new();
    }

    public class RetencionpDocumentoCompensatorioResultDto
    {
        public string Tipodoc { get; set; } = "";
        public int Numero { get; set; }
        public decimal Monto { get; set; }
        public string Status { get; set; } = "";
    }

    /// <summary>
    /// Holds both the assigned identifiers of an atomic save (code, number, access key, optional
    /// sequential) and its failure details (Code, Error, PasoQueFallo, Retryable).
    /// </summary>
    public class RetencionpAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int CodRetencionAsignado { get; set; }
        public string NroRetencionAsignado { get; set; }
        public string ClaveAccesoAsignada { get; set; }
        /// <summary>
        /// Nullable, so a result can say that no sequential was assigned, which is distinct from
        /// zero.
        /// </summary>
        public int? SecuencialAsignado { get; set; }
        /// <summary>
        /// Reads as Guid.Empty when not set.
        /// </summary>
        public Guid OperationId { get; set; }
        public string IdempotencyKey { get; set; }
        /// <summary>
        /// Reuses the prevalidation result type; both this and DocumentoCompensatorio are null
        /// unless filled.
        /// </summary>
        public RetencionpPrevalidarDiferenciaResultDto PreviewActual { get; set; }
        public RetencionpDocumentoCompensatorioResultDto DocumentoCompensatorio { get; set; }
        public int ComprobanteRetencion { get; set; }
        public string ContabilizacionOmitida { get; set; }
    }

    /// <summary>
    /// Input for changing a withholding's status; both identifiers must be at least 1 and a reason
    /// is mandatory.
    /// </summary>
    public class RetencionpCambiarEstadoInputDto
    {
        [Range(1, int.MaxValue)]
        public int Codempresa { get; set; }
        [Range(1, int.MaxValue)]
        public int CodRetencion { get; set; }
        /// <summary>
        /// Usuario may be empty but not null; Pc has no Required attribute, so null or empty both
        /// pass within 80 characters.
        /// </summary>
        [Required(AllowEmptyStrings = true)][StringLength(30)]
        public string Usuario { get; set; } = "";
        [StringLength(80)]
        public string Pc { get; set; } = "";
        /// <summary>
        /// Required without AllowEmptyStrings rejects empty and whitespace-only text, so "   "
        /// fails even though it meets the length rule.
        /// </summary>
        [Required][StringLength(500, MinimumLength = 1)]
        public string Motivo { get; set; } = "";
        /// <summary>
        /// Same version-4 UUID format as on the atomic input: 8-4-4-4-12 hex groups, with the third
        /// group starting with 4 and the fourth with 8, 9, a or b in either case.
        /// </summary>
        [Required][StringLength(64)]
        [RegularExpression(@"^[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-4[0-9a-fA-F]{3}-[89abAB][0-9a-fA-F]{3}-[0-9a-fA-F]{12}$")]
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Cuadre has no initializer, so it is null unless filled, unlike the list properties on the
    /// other result types.
    /// </summary>
    public class RetencionpCambiarEstadoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int CodRetencion { get; set; }
        public string NroRetencion { get; set; } = "";
        public bool YaEstabaAnulada { get; set; }
        public int NumeroComprobante { get; set; }
        public int NumeroReverso { get; set; }
        public int ComprasRecontabilizadas { get; set; }
        public string ContabilizacionOmitida { get; set; }
        public string IdempotencyKey { get; set; }
        public List<RetencionpCuadreDocumentoDto> Cuadre { get; set; }
        public string TareaSri { get; set; }
    }

    /// <summary>
    /// A per-document balance check; Ok is a stored flag and is not computed here from SaldoDespues
    /// and SaldoEsperado.
    /// </summary>
    public class RetencionpCuadreDocumentoDto
    {
        public string Tipodoc { get; set; } = "";
        public int Numero { get; set; }
        public decimal SaldoAntes { get; set; }
        public decimal SaldoDespues { get; set; }
        public decimal SaldoEsperado { get; set; }
        public decimal MontoAnulado { get; set; }
        public string Detalle { get; set; } = "";
        public bool Ok { get; set; }
    }

    /// <summary>
    /// Correction input: the three new identifiers must each be empty or well-formed, and Detalles
    /// must hold at least one line, with no upper cap, unlike the atomic input.
    /// </summary>
    public class RetencionpCorregirAtomicoInputDto
    {
        public int codRetencion { get; set; }
        public int codempresa { get; set; }

        [Required(AllowEmptyStrings = true)][StringLength(9)]
        [RegularExpression(@"^$|^\d{9}$")]
        public string nuevaSerie { get; set; } = "";

        /// <summary>
        /// Three digits, a hyphen, three digits, a hyphen and nine digits, for example
        /// "001-002-000000123", which is exactly the 17-character limit.
        /// </summary>
        [Required(AllowEmptyStrings = true)][StringLength(17)]
        [RegularExpression(@"^$|^\d{3}-\d{3}-\d{9}$")]
        public string nuevoNroRetencion { get; set; } = "";

        /// <summary>
        /// Empty or exactly 49 digits, the same rule as claveacc on the atomic input.
        /// </summary>
        [Required(AllowEmptyStrings = true)][StringLength(54)]
        [RegularExpression(@"^$|^\d{49}$")]
        public string nuevaClaveAcceso { get; set; } = "";

        public DateTime fechaEmision { get; set; }

        [Required]
        [MinLength(1)]
        public List<RetencionpDetalleAtomicoDto> Detalles { get; set; } = new();

        public bool mantenerNumero { get; set; }
        public int numeroDocumento { get; set; }
        public decimal ajusteSaldo { get; set; }
        public string tipoDocDocumcp { get; set; } = "";

        // Metadata de auditoría sin secreto para actualizar('RETENCION','MAESTRO')
        // y con el uuid4 del intento; el detalle JSON se forma en backend.
        public int actNumero { get; set; }
        /// <summary>
        /// The act fields carry no length or pattern limits, unlike the correction fields above.
        /// </summary>
        public string actUsuario { get; set; } = "";
        /// <summary>
        /// Defaults to RETEN, so a caller that leaves it out still sends that type.
        /// </summary>
        public string actTipodoc { get; set; } = "RETEN";
        public decimal actTotal { get; set; }
        public string actAccion { get; set; } = "";
        public string actDetalles { get; set; } = "";
        public string actPc { get; set; } = "";
    }

    // ================================================================
    // RetencionpDetalleDto — fila de detalle de retención (RhRetenciond).
    // Sirve a: manejoretencionp.sp_ctlgt_retencion_detalle.
    // ================================================================
    public class RetencionpDetalleDto
    {
        /// <summary>
        /// The listing shapes from here on use double amounts and mostly leave strings
        /// uninitialized, so unset text is null rather than empty.
        /// </summary>
        public int codRetencion { get; set; }
        public int codempresa { get; set; }
        public string nroretencion { get; set; }
        public string tipodoc { get; set; }
        public int numero { get; set; }
        public string nrodoc { get; set; }
        public string codconcepto { get; set; }
        public double montoobjeto { get; set; }
        public double montoretenido { get; set; }
        public double porcretenido { get; set; }
        public double porcimponible { get; set; }
        public double montosustraendo { get; set; }
        public double montototal { get; set; }
        public int registro { get; set; }
        public double valor { get; set; }
        public string retencion { get; set; }
    }

    // ================================================================
    // RetencionpDetalleListaDto — aliasing con nombres camelCase que el
    // sp devuelve. Sirve a: manejoretencionp.sp_ctlgt_ret_detalle_por_retencion.
    // ================================================================
    public class RetencionpDetalleListaDto
    {
        /// <summary>
        /// Has the same columns as RetencionpDetalleDto minus codRetencion, codempresa, valor and
        /// retencion.
        /// </summary>
        public string tipodoc { get; set; }
        public string nroretencion { get; set; }
        public int numero { get; set; }
        public string nrodoc { get; set; }
        public string codconcepto { get; set; }
        public double montoobjeto { get; set; }
        public double montoretenido { get; set; }
        public double porcretenido { get; set; }
        public double montosustraendo { get; set; }
        public double montototal { get; set; }
        public int registro { get; set; }
        public double porcimponible { get; set; }
    }

    // ================================================================
    // RetencionpDetalleCompraDto — detalle para cálculo desde compra.
    // Sirve a: manejoretencionp.sp_ctlgt_ret_detalle_calculo_compra.
    // ================================================================
    public class RetencionpDetalleCompraDto
    {
        /// <summary>
        /// tipo is a free string, and its values are not constrained here.
        /// </summary>
        public string codconcepto { get; set; }
        public double montoobjeto { get; set; }
        public double montoretenido { get; set; }
        public int registro { get; set; }
        public string tipo { get; set; }
    }

    // ================================================================
    // RetencionpDetallePendientesDto — facturas pendientes de retener.
    // Sirve a: manejoretencionp.sp_ctlgt_detalle_pendientes.
    // ================================================================
    public class RetencionpDetallePendientesDto
    {
        public int codRetencion { get; set; }
        public int registro { get; set; }
        public string tipodoc { get; set; }
        public int numero { get; set; }
        public string nrodoc { get; set; }
        public string operacion { get; set; }
        /// <summary>
        /// saldo and montototal are double, while fecemis and fecvenc are strings, so the dates
        /// arrive in whatever text form the source gives and are not parsed here.
        /// </summary>
        public double saldo { get; set; }
        public double montototal { get; set; }
        public string fecemis { get; set; }
        public string fecvenc { get; set; }
    }

    // ================================================================
    // RetencionpDetalleTempDto — fila de detalle temporal pre-emisión.
    // Sirve a: manejoretencionp.sp_ctlgt_ret_temp_por_retencion.
    // ================================================================
    public class RetencionpDetalleTempDto
    {
        /// <summary>
        /// Has the same members as RetencionpDetalleDto but is a distinct type, so one cannot be
        /// passed where the other is expected.
        /// </summary>
        public int codRetencion { get; set; }
        public int codempresa { get; set; }
        public string nroretencion { get; set; }
        public string tipodoc { get; set; }
        public int numero { get; set; }
        public string nrodoc { get; set; }
        public string codconcepto { get; set; }
        public double montoobjeto { get; set; }
        public double montoretenido { get; set; }
        public double porcretenido { get; set; }
        public double porcimponible { get; set; }
        public double montosustraendo { get; set; }
        public double montototal { get; set; }
        public int registro { get; set; }
        public double valor { get; set; }
        public string retencion { get; set; }
    }

    // ================================================================
    // RetencionpDetalleTempListaDto — lista temporal con camelCase.
    // Sirve a: manejoretencionp.sp_ctlgt_ret_temp_lista_por_retencion.
    // ================================================================
    public class RetencionpDetalleTempListaDto
    {
        /// <summary>
        /// Same members as RetencionpDetalleListaDto.
        /// </summary>
        public string tipodoc { get; set; }
        public string nroretencion { get; set; }
        public int numero { get; set; }
        public string nrodoc { get; set; }
        public string codconcepto { get; set; }
        public double montoobjeto { get; set; }
        public double montoretenido { get; set; }
        public double porcretenido { get; set; }
        public double montosustraendo { get; set; }
        public double montototal { get; set; }
        public int registro { get; set; }
        public double porcimponible { get; set; }
    }

    // ================================================================
    // RetencionpDetalleTempCompraDto — cálculo de temporal por compra.
    // Sirve a: manejoretencionp.sp_ctlgt_ret_temp_calculo_compra.
    // ================================================================
    public class RetencionpDetalleTempCompraDto
    {
        /// <summary>
        /// Same members as RetencionpDetalleCompraDto.
        /// </summary>
        public string codconcepto { get; set; }
        public double montoobjeto { get; set; }
        public double montoretenido { get; set; }
        public int registro { get; set; }
        public string tipo { get; set; }
    }

    // ================================================================
    // RetencionpDetalleTempPendienteDto — pendientes del temporal.
    // Sirve a: manejoretencionp.sp_ctlgt_ret_temp_detalle_pendientes.
    // ================================================================
    public class RetencionpDetalleTempPendienteDto
    {
        /// <summary>
        /// Same members as RetencionpDetallePendientesDto, with the dates also held as strings.
        /// </summary>
        public int codRetencion { get; set; }
        public int registro { get; set; }
        public string tipodoc { get; set; }
        public int numero { get; set; }
        public string nrodoc { get; set; }
        public string operacion { get; set; }
        public double saldo { get; set; }
        public double montototal { get; set; }
        public string fecemis { get; set; }
        public string fecvenc { get; set; }
    }

    // ================================================================
    // RetencionpDto — maestro de retención p.
    // Sirve a: manejoretencionp.sp_ctlgt_retencion_p, sp_ctlgt_retencion_p_busqueda,
    // sp_ctlgt_ret_reporte_fecha.
    // ================================================================
    public class RetencionpDto
    {
        /// <summary>
        /// Strings start empty rather than null; total is double here while the atomic input uses
        /// decimal, so a value copied between the two goes through a floating-point conversion.
        /// </summary>
        public int codRetencion { get; set; }
        public string nroretencion { get; set; } = "";
        public string codproveedor { get; set; } = "";
        public DateTime fecha { get; set; }
        public string descripcion { get; set; } = "";
        public string tipodocaso { get; set; } = "";
        public int numerodocaso { get; set; }
        public int codpago { get; set; }
        public int codempresa { get; set; }
        public double total { get; set; }
        public string status { get; set; } = "";
        public string nroautorizacion { get; set; } = "";
        public string codcorrelativo { get; set; } = "";
        public string nrodoc { get; set; } = "";
        public string claveacc { get; set; } = "";
        public int provision { get; set; }

        // Flag auxiliar para el manejador de búsqueda con TOP 1 (sp_ctlgt_retencion_p_busqueda).
        public bool Top1Found { get; set; }
    }

    // ================================================================
    // RetencionpTablaDto — respuesta tabular genérica devuelta por los SPs
    // de control de paginación. Refleja columnas + filas tipadas.
    // ================================================================
    public class RetencionpTablaDto
    {
        /// <summary>Nombres de columnas en orden (mismos que el DataTable).</summary>
        public List<string> Columnas { get; set; } = new();
        /// <summary>Filas en orden; cada fila es un vector de valores ligados a Columnas.</summary>
        public List<List<object>> Filas { get; set; } = new();
    }

    // ================================================================
    // RetencionpAgregarInputDto — entrada para sp_iud_retencionp_Agregar.
    // Sirve a: manejoretencionp.sp_iud_retencionp_Agregar.
    // ================================================================
    public class RetencionpAgregarInputDto
    {
        /// <summary>
        /// Has no annotations, so nothing here limits the length or format of its fields.
        /// </summary>
        public int codRetencion { get; set; }
        public string nroretencion { get; set; } = "";
        public string codproveedor { get; set; } = "";
        public DateTime fecha { get; set; }
        public string descripcion { get; set; } = "";
        public string tipodocaso { get; set; } = "";
        public int numerodocaso { get; set; }
        public int codpago { get; set; }
        public int codempresa { get; set; }
        public double total { get; set; }
        public string nroautorizacion { get; set; } = "";
        public string codcorrelativo { get; set; } = "";
        public string nrodoc { get; set; } = "";
        public string claveacc { get; set; } = "";
    }

    // ================================================================
    // RetencionpModificarInputDto — entrada para sp_iud_retencionp_Modificar.
    // Sirve a: manejoretencionp.sp_iud_retencionp_Modificar.
    // ================================================================
    public class RetencionpModificarInputDto
    {
        /// <summary>
        /// Compared with the add input it lacks codcorrelativo and claveacc, so those two cannot be
        /// sent through it.
        /// </summary>
        public int codRetencion { get; set; }
        public string nroretencion { get; set; } = "";
        public string codproveedor { get; set; } = "";
        public DateTime fecha { get; set; }
        public string descripcion { get; set; } = "";
        public string tipodocaso { get; set; } = "";
        public int numerodocaso { get; set; }
        public int codpago { get; set; }
        public int codempresa { get; set; }
        public double total { get; set; }
        public string nroautorizacion { get; set; } = "";
        public string nrodoc { get; set; } = "";
    }

    // ================================================================
    // RetencionpActualizarRetencionInputDto — entrada para
    // sp_iud_RetencionpActualizarRetencion (re-correlaciona número).
    // Sirve a: manejoretencionp.sp_iud_RetencionpActualizarRetencion.
    // ================================================================
    public class RetencionpActualizarRetencionInputDto
    {
        /// <summary>
        /// Has no annotations, so serie and retencion are not format-checked here, unlike
        /// nuevaSerie and nuevoNroRetencion on the atomic correction input.
        /// </summary>
        public int codretencion { get; set; }
        public int codempresa { get; set; }
        public string serie { get; set; } = "";
        public string retencion { get; set; } = "";
        public string nroautorizacion { get; set; } = "";
    }

    // ================================================================
    // RetencionpCorregirInputDto — entrada para sp_ctlgt_ret_corregir_numero_doc.
    // Sirve a: manejoretencionp.sp_ctlgt_ret_corregir_numero_doc.
    // ================================================================
    public class RetencionpCorregirInputDto
    {
        /// <summary>
        /// An unannotated counterpart of the atomic correction's three identifier fields, carrying
        /// no detail lines.
        /// </summary>
        public int codRetencion { get; set; }
        public int codempresa { get; set; }
        public string nuevaSerie { get; set; } = "";
        public string nuevoNroRetencion { get; set; } = "";
        public string nuevaClaveAcceso { get; set; } = "";
    }

    // ================================================================
    // RetencionpPosicionDto — resultado de navegar por id (siguiente/anterior).
    // ================================================================
    public class RetencionpPosicionDto
    {
        /// <summary>
        /// Both read 0 when not set; this class does not fix whether numbering starts at 0 or 1.
        /// </summary>
        public int pagina { get; set; }
        public int fila { get; set; }
    }

    // ================================================================
    // RetencionpPaginadoResultDto — resultado del paginado con totalPaginas.
    // ================================================================
    public class RetencionpPaginadoResultDto
    {
        /// <summary>
        /// Tabla starts as an empty table, so a result with no rows still has Columnas and Filas
        /// lists to read.
        /// </summary>
        public int TotalPaginas { get; set; }
        public RetencionpTablaDto Tabla { get; set; } = new();
    }

    // ================================================================
    // RetencionVincularInputDto — entrada para sp_ctlgt_retencion_vincular_factura.
    // Vincula una retención (codigo manual) a su factura por número de factura.
    // ================================================================
    public class RetencionVincularInputDto
    {
        /// <summary>
        /// id and codfactura read 0 when unset, and usuario reads null.
        /// </summary>
        public int id { get; set; }
        public int codfactura { get; set; }
        public string usuario { get; set; }
        public int codempresa { get; set; }
    }

    public class RetencionVincularResultDto
    {
        /// <summary>
        /// The meanings of particular resultado values are not defined in this class.
        /// </summary>
        public int resultado { get; set; }
        public string mensaje { get; set; }
    }

    /// <summary>
    /// Compra/preimpresión sin comprobante de retención activo. La identidad
    /// es explícita; no se ordena o pagina leyendo las tablas fuera de su
    /// proveedor canónico.
    /// </summary>
    public sealed class RetencionProveedorPendienteDto
    {
        /// <summary>
        /// origen, numeroOrigen and identificadorOrigen describe the source row; numeroOrigen is a
        /// long, wider than the int codes used elsewhere.
        /// </summary>
        public int codempresa { get; set; }
        public string origen { get; set; }
        public long numeroOrigen { get; set; }
        public string identificadorOrigen { get; set; }
        public string codproveedor { get; set; }
        public string rucProveedor { get; set; }
        public string nombreProveedor { get; set; }
        public string documento { get; set; }
        public string claveAcceso { get; set; }
        public DateTime fechaEmision { get; set; }
        /// <summary>
        /// Stored as given; it is not computed here from fechaEmision.
        /// </summary>
        public int diasTranscurridos { get; set; }
        public string estado { get; set; }
    }

    public sealed class RetencionProveedorPendientePaginaDto
    {
        public int pagina { get; set; }
        public int tamanoPagina { get; set; }
        /// <summary>
        /// totalRegistros is a long while the three category counts are int.
        /// </summary>
        public long totalRegistros { get; set; }
        public int totalRegistradosSinRetencion { get; set; }
        public int totalPendientesRegistroYRetencion { get; set; }
        public int totalExcluidosNotificacion { get; set; }
        public DateTime fechaCorte { get; set; }
        public int diasGracia { get; set; }
        /// <summary>
        /// items starts empty, so a page with no rows serializes as an empty list.
        /// </summary>
        public List<RetencionProveedorPendienteDto> items { get; set; } = new();
    }

    public sealed class RetencionProveedorPendienteResumenDto
    {
        public int codempresa { get; set; }
        public DateTime fechaCorte { get; set; }
        public int diasGracia { get; set; }
        public long totalRegistros { get; set; }
        public int registradosSinRetencion { get; set; }
        public int pendientesRegistroYRetencion { get; set; }
        public int excluidosNotificacion { get; set; }
        /// <summary>
        /// Recomputed on every read as the sum of the two notifiable categories, leaving
        /// excluidosNotificacion out; for example, 5 registered without a withholding plus 3
        /// pending gives 8, whatever the excluded count.
        /// </summary>
        public int totalNotificables =>
            registradosSinRetencion + pendientesRegistroYRetencion;
    }

    public sealed class ProveedorRetencionNotificacionDto
    {
        public int codempresa { get; set; }
        public string codproveedor { get; set; }
        /// <summary>
        /// Reads false when not set.
        /// </summary>
        public bool notificarRetencionesPendientes { get; set; }
    }
    /// <summary>
    /// Has the same members as RetencionpDto minus Top1Found, but its strings are not initialized,
    /// so unset text is null rather than empty.
    /// </summary>
    public class RetencionpTempDto
    {
        public int codRetencion { get; set; }
        public string nroretencion { get; set; }
        public string codproveedor { get; set; }
        public DateTime fecha { get; set; }
        public string descripcion { get; set; }
        public string tipodocaso { get; set; }
        public int numerodocaso { get; set; }
        public int codpago { get; set; }
        public int codempresa { get; set; }
        public double total { get; set; }
        public string status { get; set; }
        public string nroautorizacion { get; set; }
        public string codcorrelativo { get; set; }
        public string nrodoc { get; set; }
        public string claveacc { get; set; }
        public int provision { get; set; }
    }
}
