/*
 * Declares the request and result contracts that carry cash-movement saves and annulments, edits
 * to the origin movement of a collection or payment, account-nature checks, accounting-period
 * confirmation, navigation permissions and US payroll employee and parameter data. Every type is a
 * plain property bag with no behavior: the only logic is in initializers, which start some strings
 * as empty and every list as empty, while other reference fields start as null. Mutating
 * operations pair an input DTO carrying an IdempotencyKey with a result DTO that has a field of
 * the same name. Failures are reported through Success and Error, plus optional diagnostic fields
 * such as Code, TraceId, Retryable and PasoQueFallo.
 */
namespace Entidades.Contracts.Dtos
{
    using System;
    using System.Collections.Generic;

    // Lote 6.7 (Contrato F3B) - DTOs para POST /api/MovimientoCaja/GuardarAtomico.

    /// <summary>
    /// Parametros posicionales del cobro venta normal o ajuste de caja,
    /// mas PeriodoFuturoConfirmado y AdjuntosDurablesEsperados
    /// mas el bloque opcional de NCR (crearNotaCredito + Ncr).
    /// </summary>
    public class MovimientoCajaGuardarAtomicoInputDto
    {
        // Conducta / control
        public bool EsModificacion { get; set; }
        /// <summary>
        /// Int company code. Like every value-type field in these DTOs, it is 0 when the sender
        /// leaves it out.
        /// </summary>
        public int Codempresa { get; set; }
        /// <summary>
        /// A bool defaults to false, so a request that omits this flag arrives as not confirmed.
        /// </summary>
        public bool PeriodoFuturoConfirmado { get; set; }
        /// <summary>
        /// Initialized to an empty string, so a newly built instance never holds null here. The
        /// other strings in this class start as null unless they are set.
        /// </summary>
        public string IdempotencyKey { get; set; } = "";

        // Datos del movimiento
        public int codmovimiento { get; set; }
        public string codcaja { get; set; }
        public string codtipo { get; set; }
        /// <summary>
        /// Non-nullable DateTime: a request that leaves it out arrives as default(DateTime), not
        /// null.
        /// </summary>
        public DateTime fecha { get; set; }
        public string descripcion { get; set; }
        public string documento { get; set; }
        /// <summary>
        /// Amounts in this class are double, while the origin-movement and nature DTOs use decimal.
        /// Moving a value between them needs an explicit cast in C#.
        /// </summary>
        public double monto { get; set; }
        public string origen { get; set; }
        public int nroorigen { get; set; }
        public string codcuentaingresoegreso { get; set; }
        public int anulado { get; set; }
        public string dui { get; set; }
        public string gasto { get; set; }
        public string centro { get; set; }
        public string codruta { get; set; }
        /// <summary>
        /// billete and cambio are also double, with the same precision as monto.
        /// </summary>
        public double billete { get; set; }
        public double cambio { get; set; }
        public string codsucursal { get; set; }
        public string aux { get; set; }
        public string cliente { get; set; }
        public int NC { get; set; }
        public string factura { get; set; }
        public int codfactura { get; set; }
        public string usuarioArqueo { get; set; }
        public int vOrigenTemp { get; set; }
        public string codtipocomprobante { get; set; }
        public string codcentrocostos { get; set; }

        // Auditoria
        public string Usuario { get; set; }
        public string Pc { get; set; }

        /// <summary>
        /// Código de dieta ('AJUST' para ajustes, '' o null para ventas).
        /// </summary>
        public string Motivo { get; set; }

        // Adjuntos durables esperados.
        public int AdjuntosDurablesEsperados { get; set; }

        // Bloque NCR opcional (si crearNotaCredito true). Cuando se omite, modo cobro clasico.
        public bool crearNotaCredito { get; set; }
        /// <summary>
        /// Has no initializer, so a new instance holds null here. Read it only after checking
        /// crearNotaCredito or testing for null.
        /// </summary>
        public MovimientoCajaNcrInputDto Ncr { get; set; }

        /// <summary>
        /// These three caja chica strings default to empty, unlike the earlier strings in this
        /// class. The result DTO initializes its caja chica fields the same way.
        /// </summary>
        public string NaturalezaCajaChica { get; set; } = "";
        public string SustentoTipo { get; set; } = "";
        public string SustentoReferencia { get; set; } = "";
    }

    /// <summary>
    /// Its monto is double like the parent's. codcajaModificar is an int, while codcaja in the
    /// parent is a string.
    /// </summary>
    public class MovimientoCajaNcrInputDto
    {
        public int numero { get; set; }
        public string codcliente { get; set; }
        public string codvendedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public string descripcion { get; set; }
        public double monto { get; set; }
        public string numerocontrol { get; set; }
        public int codcajaModificar { get; set; }
    }

    /// <summary>
    /// EsDescuadre appears only in this result, not in the annulment result. Code, TraceId and
    /// Retryable have no initializer, so they are null or false until set.
    /// </summary>
    public class MovimientoCajaGuardarAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }

        // Metadatos de diagnostico; no sustituyen el texto funcional de Error.
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public bool EsDescuadre { get; set; }
        public string PasoQueFallo { get; set; }

        // Resultados de persistencia
        public int Codmovimiento { get; set; }
        /// <summary>
        /// NumeroComprobante and NumeroNC are 0 when nothing was assigned, so 0 cannot be told
        /// apart from an unset number.
        /// </summary>
        public int NumeroComprobante { get; set; }
        public int NumeroNC { get; set; }
        /// <summary>
        /// MotivoContabilizacionPendiente has no initializer and stays null unless the pending flag
        /// comes with a reason.
        /// </summary>
        public bool ContabilizacionPendiente { get; set; }
        public string MotivoContabilizacionPendiente { get; set; }

        public string IdempotencyKey { get; set; } = "";
        public string DecisionCajaChica { get; set; } = "";
        public string CodigoCajaChica { get; set; } = "";
        public string AdvertenciaCajaChica { get; set; } = "";
    }

    /// <summary>
    /// Carries only the keys of the movement, the reason and audit data. The reason here is
    /// lowercase motivo, unlike Motivo in the save DTO.
    /// </summary>
    public class MovimientoCajaAnularAtomicoInputDto
    {
        public int Codempresa { get; set; }
        public int codmovimiento { get; set; }
        public string motivo { get; set; }
        public string Usuario { get; set; }
        public string Pc { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Same shape as the save result minus EsDescuadre and the NC fields. It adds NumeroReverso
    /// next to the comprobante number.
    /// </summary>
    public class MovimientoCajaAnularAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }

        // Metadatos de diagnostico; no sustituyen el texto funcional de Error.
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }

        // Lote 6.7 - resultados
        public int NumeroComprobante { get; set; }
        public int NumeroReverso { get; set; }

        public string IdempotencyKey { get; set; } = "";
    }

    // --- Recuperación de resultado de operaciones caja -----------------------

    public class MovimientoCajaOperacionRecuperadaDto
    {
        public string IdempotencyKey { get; set; } = "";
        /// <summary>
        /// A free string with no set of values declared in this code. Codmovimiento and
        /// NumeroReverso are both present, and whichever does not apply stays 0.
        /// </summary>
        public string TipoOperacion { get; set; }
        public bool Success { get; set; }
        public string Error { get; set; }
        public int Codmovimiento { get; set; }
        public int NumeroReverso { get; set; }
    }

    // --- Edición / anulación del movimiento origen del cobro/pago -----

    public class MovimientoOrigenCobroPagoConsultaDto
    {
        /// <summary>
        /// The edit and annul DTOs below inherit these three fields, so every request about an
        /// origin movement names company, movement and Ubicacion.
        /// </summary>
        public int Codempresa { get; set; }
        public int Codmovimiento { get; set; }
        public string Ubicacion { get; set; } = "";
    }

    /// <remarks>
    /// Solo viajan intenciones del movimiento origen: fecha o valor.
    /// </remarks>
    public class MovimientoOrigenCobroPagoEditarDto : MovimientoOrigenCobroPagoConsultaDto
    {
        /// <summary>
        /// Each change is a bool flag plus a nullable value, so one request can ask for a date
        /// change, a value change, both or neither. With both flags false, the DTO carries no
        /// change.
        /// </summary>
        public bool CambiarFecha { get; set; }
        public DateTime? FechaNueva { get; set; }
        public bool CambiarValor { get; set; }
        /// <summary>
        /// decimal? is null when no value is sent; a real value of 0 stays distinct from that.
        /// </summary>
        public decimal? ValorNuevo { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string Usuario { get; set; } = "";
        public string Motivo { get; set; } = "";
        /// <summary>
        /// Metadato de auditoría del cliente.
        /// </summary>
        public string Pc { get; set; } = "";
    }

    /// <summary>
    /// Same audit fields as the edit DTO, with no change flags or values.
    /// </summary>
    public class MovimientoOrigenCobroPagoAnularDto : MovimientoOrigenCobroPagoConsultaDto
    {
        public string IdempotencyKey { get; set; } = "";
        public string Usuario { get; set; } = "";
        public string Motivo { get; set; } = "";
        /// <summary>
        /// Metadato de auditoría del cliente.
        /// </summary>
        public string Pc { get; set; } = "";
    }

    /// <summary>
    /// Pairs each Puede bool with a Motivo string, so a false permission can carry its reason.
    /// ValorActual and ValorMaximo are non-nullable decimals and read 0 when not filled in.
    /// </summary>
    public class MovimientoOrigenCobroPagoEstadoDto
    {
        public bool Exito { get; set; }
        public string Mensaje { get; set; } = "";
        public int Codmovimiento { get; set; }
        public string TipoOrigen { get; set; } = "";
        public string Ubicacion { get; set; } = "";
        public bool Aplicado { get; set; }
        public bool TieneComprobante { get; set; }
        public int LineasComprobante { get; set; }
        public int NumeroOrigen { get; set; }
        public int CantidadFormas { get; set; }
        public int CantidadAplicaciones { get; set; }
        public bool PuedeEditarFecha { get; set; }
        public string MotivoEdicionFecha { get; set; } = "";
        public DateTime? FechaActual { get; set; }
        public bool PuedeEditarValor { get; set; }
        public string MotivoEdicionValor { get; set; } = "";
        public decimal ValorActual { get; set; }
        public decimal ValorMaximo { get; set; }
        public bool PuedeAnular { get; set; }
        public string MotivoAnulacion { get; set; } = "";
    }

    /// <summary>
    /// Estado has no initializer, so it is null unless a state is attached. Error, Code, TraceId
    /// and PasoQueFallo start as empty strings.
    /// </summary>
    public class MovimientoOrigenCobroPagoAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; } = "";
        public bool Retryable { get; set; }

        // Metadatos de diagnóstico; no sustituyen el texto funcional de Error.
        public string Code { get; set; } = "";
        public string TraceId { get; set; } = "";

        public MovimientoOrigenCobroPagoEstadoDto Estado { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string PasoQueFallo { get; set; } = "";

        // Solo corresponde a la anulación.
        public int NumeroReverso { get; set; }
    }

    // --- Naturaleza de cuentas ---------------

    /// <summary>
    /// Grupo con su naturaleza. Cuentas = total de cuentas del grupo;
    /// Excepciones = cuantas filas marcadas; Distintas = sus naturalezas distintas.
    /// </summary>
    public class NaturalezaGrupoDto
    {
        public int Grupo { get; set; }
        public string Descripcion { get; set; } = "";
        public string Nomenclatura { get; set; } = "";
        public int Cuentas { get; set; }
        public int Excepciones { get; set; }
        public int Distintas { get; set; }
        /// <summary>
        /// The nature is a free string here; nothing in the type limits which letters it can hold.
        /// </summary>
        public string Naturaleza { get; set; } = "";
    }

    /// <summary>
    /// Naturaleza (D/A) de un grupo. AplicarCuentas propaga la misma naturaleza a las
    /// cuentas del grupo.
    /// </summary>
    public class NaturalezaGrupoGuardarInputDto
    {
        public int Codempresa { get; set; }
        public int Grupo { get; set; }
        public bool AplicarCuentas { get; set; }
        public string Naturaleza { get; set; } = "";
    }

    /// <summary>
    /// Naturaleza de una cuenta.
    /// </summary>
    public class NaturalezaCuentaGuardarInputDto
    {
        public int Codempresa { get; set; }
        public string Codcuenta { get; set; } = "";
        public string Naturaleza { get; set; } = "";
        /// <summary>
        /// Per-account exception flag. NaturalezaAdvertenciaDto carries a flag with the same name
        /// for the account it warns about.
        /// </summary>
        public bool Excepcion { get; set; }
    }

    /// <summary>
    /// Una linea del comprobante que se pretende registrar: la cuenta y el monto.
    /// </summary>
    public class NaturalezaLineaDto
    {
        public string Codcuenta { get; set; } = "";
        /// <summary>
        /// Debe and Haber are separate decimals on one line, both 0 by default, so a line carries
        /// its own debit and credit.
        /// </summary>
        public decimal Debe { get; set; }
        public decimal Haber { get; set; }
    }

    public class NaturalezaPrevalidarInputDto
    {
        public int Codempresa { get; set; }
        public DateTime Fecha { get; set; }
        public int NumeroComprobante { get; set; }
        /// <summary>
        /// Starts as an empty list, so a newly constructed instance can be enumerated without a
        /// null check.
        /// </summary>
        public List<NaturalezaLineaDto> Lineas { get; set; } = new List<NaturalezaLineaDto>();
    }

    /// <summary>
    /// Cuenta cuyo saldo del periodo quedaria contra su naturaleza.
    /// </summary>
    public class NaturalezaAdvertenciaDto
    {
        public string Codcuenta { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public string Naturaleza { get; set; } = "";
        public decimal SaldoAnterior { get; set; }
        public decimal Movimiento { get; set; }
        /// <summary>
        /// SaldoAnterior, Movimiento and SaldoResultante travel as separate decimals; this type
        /// computes none of them.
        /// </summary>
        public decimal SaldoResultante { get; set; }
        public bool Excepcion { get; set; }
        public string Mensaje { get; set; } = "";
    }

    /// <summary>
    /// Resultado de la prevalidacion de naturaleza.
    /// </summary>
    public class NaturalezaPrevalidarResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; } = "";
        /// <summary>
        /// Success and the warning list are independent fields. A successful result may still carry
        /// warnings, and the list starts empty, not null.
        /// </summary>
        public List<NaturalezaAdvertenciaDto> Advertencias { get; set; } = new List<NaturalezaAdvertenciaDto>();
    }

    // --- Periodo contable ------------------

    /// <summary>
    /// Resultado de la validacion de fecha contra el periodo de Contabilidad.
    /// </summary>
    public class PeriodoContableValidacionDto
    {
        /// <summary>
        /// Two separate flags, so a date can come back as permitted but still needing confirmation.
        /// Code and Mensaje default to empty strings.
        /// </summary>
        public bool Permitido { get; set; }
        public bool RequiereConfirmacion { get; set; }
        public string Code { get; set; } = "";
        public string Mensaje { get; set; } = "";
    }

    /// <summary>
    /// Confirmacion de periodo futuro, con el tipodoc y referencia del comprobante.
    /// </summary>
    public class PeriodoContableConfirmacionInputDto
    {
        public int Codempresa { get; set; }
        public DateTime Fecha { get; set; }
        /// <summary>
        /// Tipodoc and Referencia default to empty strings and identify the comprobante the
        /// confirmation applies to.
        /// </summary>
        public string Tipodoc { get; set; } = "";
        public string Referencia { get; set; } = "";
    }

    /// <summary>
    /// The GrantAll flags sit alongside the per-form list, which starts empty. Perfil,
    /// EffectiveRole, PermissionMode and PermissionVersion have no initializer and are null until
    /// set.
    /// </summary>
    public class NavigationMeDto
    {
        public string Perfil { get; set; }
        public string EffectiveRole { get; set; }
        public int Codempresa { get; set; }
        public List<NavigationFormDto> Formularios { get; set; } = new List<NavigationFormDto>();
        public bool GrantAllForms { get; set; }
        public bool GrantAllProcesses { get; set; }
        public bool GrantAllActions { get; set; }
        public string PermissionMode { get; set; }
        public string PermissionVersion { get; set; }
    }

    /// <summary>
    /// Plain code and name pair.
    /// </summary>
    public class NominaUsaOpcionDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>
    /// Pay amounts and dates are strings here, so any parsing or formatting happens outside these
    /// types. Only the masked identification is carried.
    /// </summary>
    public class EmpleadoUsaResumenDto
    {
        public int IdEmpleadoUSA { get; set; }
        public string Codigo { get; set; }
        public string Nombres { get; set; }
        public string Apellidos { get; set; }
        public string Cargo { get; set; }
        public string BasePago { get; set; }
        public string TarifaHora { get; set; }
        public string SueldoSemanal { get; set; }
        public string FormaPagoPreferida { get; set; }
        public string FechaIngreso { get; set; }
        public string FechaSalida { get; set; }
        public string Status { get; set; }
        public string IdentificacionMascara { get; set; }
        public string TipoPersonal { get; set; }
    }

    /// <summary>
    /// The read-side fiscal record exposes IdentificacionMascara and TieneIdentificacion but no
    /// unmasked identification field.
    /// </summary>
    public class EmpleadoUsaFiscalDto
    {
        public int IdFiscal { get; set; }
        public string VigenteDesde { get; set; }
        public string TipoIdentificacion { get; set; }
        public string IdentificacionMascara { get; set; }
        public bool TieneIdentificacion { get; set; }
        public bool RetieneFederal { get; set; }
        public bool RetieneFICA { get; set; }
        public bool RetieneNYS { get; set; }
        public bool RetieneNYC { get; set; }
        public bool DescuentaDBL { get; set; }
        public bool DescuentaPFL { get; set; }
        public bool CalculaPatronal { get; set; }
        public string W4Version { get; set; }
        public string W4EstadoCivil { get; set; }
        public bool W4Step2 { get; set; }
        public string W4Step3 { get; set; }
        public string W4Step4a { get; set; }
        public string W4Step4b { get; set; }
        public string W4Step4c { get; set; }
        public int W4Allowances { get; set; }
        public bool W4Exento { get; set; }
        /// <summary>
        /// Nullable year, so it is null rather than 0 when no exemption year is set.
        /// </summary>
        public int? W4ExentoAnio { get; set; }
        public string NyEstadoCivil { get; set; }
        public int NyAllowances { get; set; }
        public int NycAllowances { get; set; }
        public string NyAdicional { get; set; }
        public string NycAdicional { get; set; }
        public bool ResidenteNYC { get; set; }
        public string AutorizacionTrabajo { get; set; }
        public string AutorizacionVence { get; set; }
        public string AvisoLS54Fecha { get; set; }
        public string AvisoLS54Idioma { get; set; }
        public string MotivoCambio { get; set; }
        public string UsuarioAlta { get; set; }
        public string FechaAltaUtc { get; set; }
        public bool EnUso { get; set; }
    }

    /// <summary>
    /// Unlike the read-side fiscal DTO, this input has Identificacion without a mask, and it has no
    /// EnUso, UsuarioAlta or FechaAltaUtc.
    /// </summary>
    public class EmpleadoUsaFiscalInputDto
    {
        public string VigenteDesde { get; set; }
        public string TipoIdentificacion { get; set; }
        public string Identificacion { get; set; }
        public bool RetieneFederal { get; set; }
        public bool RetieneFICA { get; set; }
        public bool RetieneNYS { get; set; }
        public bool RetieneNYC { get; set; }
        public bool DescuentaDBL { get; set; }
        public bool DescuentaPFL { get; set; }
        /// <summary>
        /// Defaults to true here, while the same field in the read-side fiscal DTO defaults to
        /// false. A new input therefore starts with employer calculation on.
        /// </summary>
        public bool CalculaPatronal { get; set; } = true;
        public string W4Version { get; set; }
        public string W4EstadoCivil { get; set; }
        public bool W4Step2 { get; set; }
        public string W4Step3 { get; set; }
        public string W4Step4a { get; set; }
        public string W4Step4b { get; set; }
        public string W4Step4c { get; set; }
        public int W4Allowances { get; set; }
        public bool W4Exento { get; set; }
        public int? W4ExentoAnio { get; set; }
        public string NyEstadoCivil { get; set; }
        public int NyAllowances { get; set; }
        public int NycAllowances { get; set; }
        public string NyAdicional { get; set; }
        public string NycAdicional { get; set; }
        /// <summary>
        /// Also defaults to true, unlike ResidenteNYC in the read-side DTO.
        /// </summary>
        public bool ResidenteNYC { get; set; } = true;
        public string AutorizacionTrabajo { get; set; }
        public string AutorizacionVence { get; set; }
        public string AvisoLS54Fecha { get; set; }
        public string AvisoLS54Idioma { get; set; }
        public string MotivoCambio { get; set; }
    }

    /// <summary>
    /// The timestamp travels as a string named FechaUtc; its format is not fixed by this type.
    /// </summary>
    public class EmpleadoUsaBitacoraDto
    {
        public string Accion { get; set; }
        public string Detalle { get; set; }
        public string Usuario { get; set; }
        public string FechaUtc { get; set; }
    }

    public class EmpleadoUsaLicenciaDto
    {
        public int IdMovimiento { get; set; }
        public string Tipo { get; set; }
        public string Fecha { get; set; }
        /// <summary>
        /// Nullable, so a leave movement can exist without an associated IdRolUSA.
        /// </summary>
        public int? IdRolUSA { get; set; }
        public string Horas { get; set; }
        public string Saldo { get; set; }
        public string Detalle { get; set; }
        public string Usuario { get; set; }
        public string FechaUtc { get; set; }
    }

    /// <summary>
    /// Historial uses the same type as FiscalVigente. The three lists start empty, while
    /// FiscalVigente and Ficha are null until set.
    /// </summary>
    public class EmpleadoUsaDetalleDto
    {
        public EmpleadoUsaFichaDto Ficha { get; set; }
        public EmpleadoUsaFiscalDto FiscalVigente { get; set; }
        public List<EmpleadoUsaFiscalDto> Historial { get; set; } = new List<EmpleadoUsaFiscalDto>();
        /// <summary>
        /// PuedeRevelar is also present in the catalog DTO.
        /// </summary>
        public bool PuedeRevelar { get; set; }
        public List<EmpleadoUsaBitacoraDto> Bitacora { get; set; } = new List<EmpleadoUsaBitacoraDto>();
        public List<EmpleadoUsaLicenciaDto> Licencia { get; set; } = new List<EmpleadoUsaLicenciaDto>();
        public string SaldoLicencia { get; set; }
        public string LicenciaAcumuladaAnio { get; set; }
        public string TopeLicenciaAnual { get; set; }
    }

    public class EmpleadoUsaCatalogosDto
    {
        public string SalarioMinimoVigente { get; set; }
        public bool PuedeRevelar { get; set; }
        public string FechaHoy { get; set; }
    }

    /// <summary>
    /// IdempotencyKey has no initializer in the payroll DTOs, so it is null when omitted. The caja
    /// and origin-movement DTOs start it as an empty string.
    /// </summary>
    public class EmpleadoUsaGuardarInputDto
    {
        public string IdempotencyKey { get; set; }
        public EmpleadoUsaFichaDto Ficha { get; set; }
        public EmpleadoUsaFiscalInputDto Fiscal { get; set; }
    }

    public class EmpleadoUsaInactivarInputDto
    {
        public string IdempotencyKey { get; set; }
        public int IdEmpleadoUSA { get; set; }
        public string Rv { get; set; }
        public string FechaSalida { get; set; }
        public string Motivo { get; set; }
    }

    /// <summary>
    /// Carries only an idempotency key and no employee identifier.
    /// </summary>
    public class EmpleadoUsaRevelarInputDto
    {
        public string IdempotencyKey { get; set; }
    }

    /// <summary>
    /// All numeric bracket values are strings. CuentaNombre exists only in this read row, not in
    /// the input row.
    /// </summary>
    public class ParametroNominaUsaFilaDto
    {
        public int Orden { get; set; }
        public string TramoDesde { get; set; }
        public string MontoBase { get; set; }
        public string Tasa { get; set; }
        public string Tope { get; set; }
        public string Valor { get; set; }
        public string Codcuenta { get; set; }
        public string CuentaNombre { get; set; }
    }

    /// <summary>
    /// Validity bounds are strings. Filas starts as an empty list.
    /// </summary>
    public class ParametroNominaUsaVersionDto
    {
        public string Concepto { get; set; }
        public string EstadoCivil { get; set; }
        public string VigenteDesde { get; set; }
        public string VigenteHasta { get; set; }
        public bool PendienteRevision { get; set; }
        public string Fuente { get; set; }
        public bool EnUso { get; set; }
        public List<ParametroNominaUsaFilaDto> Filas { get; set; } = new List<ParametroNominaUsaFilaDto>();
    }

    public class ParametroNominaUsaConceptoDto
    {
        public string Concepto { get; set; }
        public string EstadoCivil { get; set; }
        public string Descripcion { get; set; }
        public string Grupo { get; set; }
        public string Tipo { get; set; }
        public bool Anual { get; set; }
        public bool Opcional { get; set; }
        public string Publicacion { get; set; }
        /// <summary>
        /// Vigente and Proxima have no initializer, so a concept can have either version, both or
        /// neither.
        /// </summary>
        public ParametroNominaUsaVersionDto Vigente { get; set; }
        public ParametroNominaUsaVersionDto Proxima { get; set; }
    }

    public class ParametroNominaUsaListadoDto
    {
        public string Fecha { get; set; }
        public int PendientesRevision { get; set; }
        public bool PuedeEditar { get; set; }
        public List<ParametroNominaUsaConceptoDto> Conceptos { get; set; } = new List<ParametroNominaUsaConceptoDto>();
    }

    /// <summary>
    /// Same fields as the read row except CuentaNombre.
    /// </summary>
    public class ParametroNominaUsaFilaInputDto
    {
        public int Orden { get; set; }
        public string TramoDesde { get; set; }
        public string MontoBase { get; set; }
        public string Tasa { get; set; }
        public string Tope { get; set; }
        public string Valor { get; set; }
        public string Codcuenta { get; set; }
    }

    /// <summary>
    /// The Concepto, EstadoCivil and VigenteDesde trio also appears in the version DTO and the
    /// mark-reviewed DTO.
    /// </summary>
    public class ParametroNominaUsaGuardarInputDto
    {
        public string IdempotencyKey { get; set; }
        public string Concepto { get; set; }
        public string EstadoCivil { get; set; }
        public string VigenteDesde { get; set; }
        public string Fuente { get; set; }
        public List<ParametroNominaUsaFilaInputDto> Filas { get; set; } = new List<ParametroNominaUsaFilaInputDto>();
    }

    public class ParametroNominaUsaPrepararInputDto
    {
        public string IdempotencyKey { get; set; }
        public int Anio { get; set; }
    }

    public class ParametroNominaUsaMarcarRevisadoInputDto
    {
        public string IdempotencyKey { get; set; }
        public string Concepto { get; set; }
        public string EstadoCivil { get; set; }
        public string VigenteDesde { get; set; }
        public bool Todos { get; set; }
        public bool SinCambios { get; set; }
    }

    /// <summary>
    /// Campo sits beside Code and Error. Omitidos starts empty and the counters start at 0, so a
    /// result with no work done reads as zero rows.
    /// </summary>
    public class ParametroNominaUsaResultDto
    {
        public bool Success { get; set; }
        public string Code { get; set; }
        public string Error { get; set; }
        public string Campo { get; set; }
        public ParametroNominaUsaVersionDto Version { get; set; }
        public string VigenciaAnteriorCerradaEl { get; set; }
        public int Anio { get; set; }
        public int ConceptosAfectados { get; set; }
        public int FilasAfectadas { get; set; }
        public List<string> Omitidos { get; set; } = new List<string>();
    }

    public class NominaUsaAlertaDto
    {
        public string Tipo { get; set; }
        public string Severidad { get; set; }
        public string Concepto { get; set; }
        public string EstadoCivil { get; set; }
        /// <summary>
        /// Nullable, and every string here may be null, so an alert is not required to name an
        /// employee or a concept.
        /// </summary>
        public int? IdEmpleadoUSA { get; set; }
        public string Empleado { get; set; }
        public string Mensaje { get; set; }
        public string Publicacion { get; set; }
    }

    public class NominaUsaAlertasDto
    {
        public string Fecha { get; set; }
        /// <summary>
        /// Total is its own field; nothing in this type ties it to the number of entries in
        /// Alertas.
        /// </summary>
        public int Total { get; set; }
        public List<NominaUsaAlertaDto> Alertas { get; set; } = new List<NominaUsaAlertaDto>();
    }
}
