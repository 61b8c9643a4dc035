using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Plain data carrier with no behavior: every member is a public auto-property, so a caller can
    /// set any mix of values and nothing here checks that they agree. Two error strings start as
    /// "", while EmpleadoCodigo, EmpleadoStatus, FormaDescuentoAnterior and both nested objects
    /// start as null until assigned.
    /// </summary>
    public class RhMovimientosPrevalidacionContextoDto
    {
        /// <summary>
        /// Starts as "" rather than null, so a reader can compare it to "" without a null check.
        /// The nested EstadoRolMes below gets no such default.
        /// </summary>
        public string EstadoRolMesError { get; set; } = "";
        /// <summary>
        /// Plain int flags default to 0 when unset. Nothing limits them to 0 or 1.
        /// </summary>
        public int PeriodoCerrado { get; set; }
        public int RolCodRol { get; set; }
        public int RolContabilizado { get; set; }
        /// <summary>
        /// Null until assigned. A fresh RhRolEstadoMesDto built with new has Estado equal to
        /// EstadoSinRol, so it reports PermiteMovimientosComunes as true until a state is filled
        /// in.
        /// </summary>
        public RhRolEstadoMesDto EstadoRolMes { get; set; }
        public string EmpleadoCodigo { get; set; }
        public string EmpleadoStatus { get; set; }
        /// <summary>
        /// The bool defaults to false, while MovimientoAnulado next to it is an int. Readers must
        /// treat the two kinds of flag differently.
        /// </summary>
        public bool MovimientoExiste { get; set; }
        public int MovimientoAnulado { get; set; }
        public string FormaDescuentoAnterior { get; set; }
        public RhNominaConfiguracionDto ConfiguracionNomina { get; set; }
        public string ConfiguracionNominaError { get; set; } = "";
        /// <summary>
        /// Nullable bool keeps three states: true, false, and null when the value was never
        /// determined.
        /// </summary>
        public bool? LicenciaMaternidadProtegida { get; set; }
        /// <summary>
        /// Nullable decimal keeps "not set" apart from a real 0. GetValueOrDefault() would merge
        /// the two.
        /// </summary>
        public decimal? SueldoEmpleado { get; set; }
    }

    /// <summary>
    /// Every string starts as "" and every bool as false, so an unfilled instance reads as "nothing
    /// found" with empty account codes rather than nulls.
    /// </summary>
    public class RhMovimientosPrevalidacionTesoreriaDto
    {
        public bool CajaExiste { get; set; }
        public string CajaCuentaContable { get; set; } = "";
        /// <summary>
        /// CajaTieneCuenta and CajaCuentaValida are independent bools. Nothing ties them to
        /// CajaCuentaContable, so whoever fills the object must keep the three consistent.
        /// </summary>
        public bool CajaTieneCuenta { get; set; }
        public bool CajaCuentaValida { get; set; }
        /// <summary>
        /// Each account code is paired with its own existence flag. An empty code with a true flag
        /// is not prevented here.
        /// </summary>
        public string CuentaIngEgrEfectivoCodcuenta { get; set; } = "";
        public bool CuentaIngEgrEfectivoExiste { get; set; }
        public string CuentaIngEgrBancoCodcuenta { get; set; } = "";
        public bool CuentaIngEgrBancoExiste { get; set; }
        public string CuentaBancariaCuentaContable { get; set; } = "";
        public string CuentaDescuentoMulta { get; set; } = "";
        public string CuentaDescuentoInternoDebe { get; set; } = "";
        public string CuentaDescuentoInternoHaber { get; set; } = "";
        public string CuentaDescuentoInternoMensaje { get; set; } = "";
    }

    /// <summary>
    /// The dates and the transition id are nullable, so unset values read as null rather than
    /// DateTime.MinValue or 0. All string members start as "".
    /// </summary>
    public class RhNominaConfiguracionDto
    {
        public int CodEmpresa { get; set; }
        public string Modalidad { get; set; } = "";
        public string Perfil { get; set; } = "";
        public string Estado { get; set; } = "";
        public DateTime? VigenteDesde { get; set; }
        /// <summary>
        /// long? here, while RhNominaCambiarModalidadResultDto.IdTransicion is a non-nullable long
        /// that reads 0 when unset.
        /// </summary>
        public long? IdTransicionActual { get; set; }
        public string BootstrapEstado { get; set; } = "";
        public string BootstrapDetalle { get; set; } = "";
        public string VersionConfiguracion { get; set; } = "";
        public DateTime? FechaActualizacion { get; set; }
    }

    /// <summary>
    /// Flat result object with no constructor. Int members default to 0, so a year or month of 0
    /// means it was never filled; PuedeCambiar defaults to false.
    /// </summary>
    public class RhNominaEvaluacionCambioDto
    {
        public bool PuedeCambiar { get; set; }
        public string Codigo { get; set; } = "";
        public string Mensaje { get; set; } = "";
        public string ModalidadActual { get; set; } = "";
        public string ModalidadDestino { get; set; } = "";
        public int CodEmpresa { get; set; }
        /// <summary>
        /// Year and month travel as separate ints with no range check. A month outside 1–12 is not
        /// rejected here.
        /// </summary>
        public int AnioCorte { get; set; }
        public int MesCorte { get; set; }
        public int AnioVigencia { get; set; }
        public int MesVigencia { get; set; }
        public string PeriodoOrigenEstado { get; set; } = "";
        /// <summary>
        /// Counts are plain ints and can be set negative; nothing here derives them or links them
        /// to PuedeCambiar.
        /// </summary>
        public int PrestamosPendientes { get; set; }
        public int Conflictos { get; set; }
    }

    /// <summary>
    /// Input shape with every string defaulting to "". A request that omits IdempotencyKey or
    /// VersionEsperada therefore carries empty text, not null.
    /// </summary>
    public class RhNominaCambiarModalidadInputDto
    {
        public int CodEmpresa { get; set; }
        public int AnioCorte { get; set; }
        public int MesCorte { get; set; }
        public string ModalidadDestino { get; set; } = "";
        public string Motivo { get; set; } = "";
        public string VersionEsperada { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Result counterpart whose strings default to "" and whose Exito defaults to false. An
    /// instance built and returned without being filled reads as a failure.
    /// </summary>
    public class RhNominaCambiarModalidadResultDto
    {
        public bool Exito { get; set; }
        public string Mensaje { get; set; } = "";
        public long IdTransicion { get; set; }
        public int CodEmpresa { get; set; }
        public int AnioVigencia { get; set; }
        public int MesVigencia { get; set; }
        public string ModalidadAnterior { get; set; } = "";
        public string ModalidadActual { get; set; } = "";
        public string Estado { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Carries both a corte and a vigencia year/month pair as independent ints. Nothing here orders
    /// them or checks that one follows the other.
    /// </summary>
    public class RhNominaResolverBootstrapInputDto
    {
        public int CodEmpresa { get; set; }
        public int AnioCorte { get; set; }
        public int MesCorte { get; set; }
        public int AnioVigencia { get; set; }
        public int MesVigencia { get; set; }
        public string ModalidadElegida { get; set; } = "";
        public string Motivo { get; set; } = "";
        public string VersionEsperada { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// VigenteDesde is nullable while the other scalar fields are not, so only the date can express
    /// "absent".
    /// </summary>
    public class RhNominaResolverBootstrapResultDto
    {
        public bool Exito { get; set; }
        public string Mensaje { get; set; } = "";
        public int CodEmpresa { get; set; }
        public string Modalidad { get; set; } = "";
        public string Perfil { get; set; } = "";
        public string Estado { get; set; } = "";
        public string BootstrapEstado { get; set; } = "";
        public DateTime? VigenteDesde { get; set; }
        public string VersionConfiguracion { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Anio, Mes and Ejercicio are separate ints. Nothing here requires Ejercicio to equal Anio.
    /// </summary>
    public class RhNominaCerrarMesTotalInputDto
    {
        public int CodEmpresa { get; set; }
        public int Anio { get; set; }
        public int Mes { get; set; }
        public int Ejercicio { get; set; }
        public string CodTipoComprobante { get; set; } = "";
        public string CodCentroCostos { get; set; } = "";
        public string Numeracion { get; set; } = "";
        public string AuxiliarC { get; set; } = "";
        public string Usuario { get; set; } = "";
        public string Observacion { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// The four comprobante numbers are plain ints that default to 0. FechaCierre is nullable and
    /// stays null until set.
    /// </summary>
    public class RhNominaCerrarMesTotalResultDto
    {
        public bool Exito { get; set; }
        public string Mensaje { get; set; } = "";
        public long IdPeriodo { get; set; }
        public int CodEmpresa { get; set; }
        public int Anio { get; set; }
        public int Mes { get; set; }
        public string Modalidad { get; set; } = "";
        public string Estado { get; set; } = "";
        public int NumeroComprobanteNomina { get; set; }
        public int NumeroComprobanteProvisiones { get; set; }
        public int NumeroComprobanteQUI { get; set; }
        public int NumeroComprobanteQPR { get; set; }
        public DateTime? FechaCierre { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// PuedeCerrar defaults to false, so a state object left unfilled does not allow closing.
    /// VersionPeriodo is free text like the other version strings.
    /// </summary>
    public class RhNominaCierreEstadoDto
    {
        public long IdPeriodo { get; set; }
        public string Modalidad { get; set; } = "";
        public string Perfil { get; set; } = "";
        public string Estado { get; set; } = "";
        public string Codigo { get; set; } = "";
        public string Mensaje { get; set; } = "";
        public bool PuedeCerrar { get; set; }
        public DateTime? FechaCierre { get; set; }
        public string VersionPeriodo { get; set; } = "";
        public int CodEmpresa { get; set; }
        public int Anio { get; set; }
        public int Mes { get; set; }
    }

    /// <summary>
    /// Lower-case member names are kept as written. fechapago is a non-nullable DateTime, so when
    /// unset it holds DateTime.MinValue rather than null.
    /// </summary>
    public class RhPagoAuxDto
    {
        public string codempleado { get; set; }
        public decimal valor { get; set; }
        public int codempresa { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public DateTime fechapago { get; set; }
        public int codmovimiento { get; set; }
    }

    /// <summary>
    /// Percentages are double, a binary floating type. Values like 0.1 are not stored exactly,
    /// unlike the decimal amounts elsewhere. tipo starts as null.
    /// </summary>
    public class RhPorcentajeMultasDto
    {
        public double porc_multa { get; set; }
        public double fraccionT { get; set; }
        public int codempresa { get; set; }
        public string tipo { get; set; }
    }

    /// <summary>
    /// Holds two tipo values side by side with the company code. Both strings start as null, and
    /// nothing checks that they differ.
    /// </summary>
    public class RhPorcentajeMultasModificarClaveInputDto
    {
        public int codempresa { get; set; }
        public string tipoAnterior { get; set; }
        public string tipoNuevo { get; set; }
    }

    /// <summary>
    /// Rule flags are ints rather than bools, so values other than 0 and 1 are possible. Fechainc
    /// is non-nullable and defaults to DateTime.MinValue.
    /// </summary>
    public class RhReglaAreaDto
    {
        public int Codempresa { get; set; }
        public string CodArea { get; set; }
        public int PermiteExtras { get; set; }
        public int PermiteSuplementarias { get; set; }
        public int DescuentaAlmuerzo { get; set; }
        public int DescuentaMerienda { get; set; }
        public int DescuentaBreakNoct { get; set; }
        public int SabadoComoHoraExtra { get; set; }
        public int DomingoComoHoraExtra { get; set; }
        public int PermiteAusenciaMarcacion { get; set; }
        public int MaxDiasSinMarcacionMes { get; set; }
        /// <summary>
        /// The tope is decimal, matching the monetary fields elsewhere rather than the double
        /// percentages in RhPorcentajeMultasDto.
        /// </summary>
        public decimal TopeSueldoExtras { get; set; }
        public int Activo { get; set; }
        public DateTime Fechainc { get; set; }
        public string Usuario { get; set; }
        public int AplicaRecargoNocturno { get; set; }
        /// <summary>
        /// Defaults to 0.25m. An instance created with new, or deserialized from input that omits
        /// this member, carries 0.25 unless it is set explicitly.
        /// </summary>
        public decimal PorcentajeRecargoNocturno { get; set; } = 0.25m;
    }

    /// <summary>
    /// Table shape of column names plus rows, both null until set. Nothing checks that each row's
    /// length matches Columnas.Count.
    /// </summary>
    public class RhReglaAreaTablaDto
    {
        public List<string> Columnas { get; set; }
        /// <summary>
        /// Rows are List&lt;object&gt;, so cells can mix types and readers must cast each cell
        /// themselves.
        /// </summary>
        public List<List<object>> Filas { get; set; }
    }

    /// <summary>
    /// Single-field input holding only the company code.
    /// </summary>
    public class RhReglaAreaEmpresaInputDto
    {
        public int Codempresa { get; set; }
    }

    /// <summary>
    /// The company code plus CodArea form the lookup pair; CodArea starts as null.
    /// </summary>
    public class RhReglaAreaKeyInputDto
    {
        public int Codempresa { get; set; }
        public string CodArea { get; set; }
    }

    /// <summary>
    /// Reglas starts as an empty list, so a foreach on a fresh instance runs zero times instead of
    /// throwing. Codempresa and Usuario appear both here and on each rule, and nothing here
    /// reconciles them.
    /// </summary>
    public class RhReglaAreaGuardarLoteInputDto
    {
        public int Codempresa { get; set; }
        public string Usuario { get; set; }
        public List<RhReglaAreaDto> Reglas { get; set; } = new List<RhReglaAreaDto>();
    }

    /// <summary>
    /// Entry and exit times and DiasSemana are free strings with no format enforced. The minute
    /// fields are ints with no lower bound.
    /// </summary>
    public class RhReglaTurnoDto
    {
        public int Codempresa { get; set; }
        public string CodArea { get; set; }
        public string CodTurno { get; set; }
        public string HoraEntrada { get; set; }
        public string HoraSalida { get; set; }
        public string DiasSemana { get; set; }
        public int MinutosAlmuerzo { get; set; }
        public int MinutosMerienda { get; set; }
        public int MinutosBreak { get; set; }
        public int ToleranciaAtrasoMin { get; set; }
    }

    /// <summary>
    /// Same column-and-row shape as RhReglaAreaTablaDto, but a separate type, so the two are not
    /// interchangeable in signatures.
    /// </summary>
    public class RhReglaTurnoTablaDto
    {
        public List<string> Columnas { get; set; }
        public List<List<object>> Filas { get; set; }
    }

    public class RhReglaTurnoEmpresaInputDto
    {
        public int Codempresa { get; set; }
    }

    /// <summary>
    /// Three-part lookup: company, area and turno code. Both strings start as null.
    /// </summary>
    public class RhReglaTurnoKeyInputDto
    {
        public int Codempresa { get; set; }
        public string CodArea { get; set; }
        public string CodTurno { get; set; }
    }

    /// <summary>
    /// DiasOn and DiasOff are ints with no check for zero or negative values. HoraInicio is free
    /// text like the turno hours.
    /// </summary>
    public class RhReglaTurnoEspecialDto
    {
        public int Codempresa { get; set; }
        public string CodArea { get; set; }
        public string Tipo { get; set; }
        public int DiasOn { get; set; }
        public int DiasOff { get; set; }
        public string HoraInicio { get; set; }
        public string Observ { get; set; }
    }

    /// <summary>
    /// Same column-and-row table shape again, kept as its own type.
    /// </summary>
    public class RhReglaTurnoEspecialTablaDto
    {
        public List<string> Columnas { get; set; }
        public List<List<object>> Filas { get; set; }
    }

    public class RhReglaTurnoEspecialEmpresaInputDto
    {
        public int Codempresa { get; set; }
    }

    /// <summary>
    /// Lookup pair for special turnos uses Tipo in place of CodTurno.
    /// </summary>
    public class RhReglaTurnoEspecialKeyInputDto
    {
        public int Codempresa { get; set; }
        public string CodArea { get; set; }
        public string Tipo { get; set; }
    }

    /// <summary>
    /// Adds a status and a message to the inherited table. Estado defaults to "OK", so a result
    /// built without setting it reports OK.
    /// </summary>
    public class RhRelojTablaDto : GalvefenTablaDto
    {
        public string Estado { get; set; } = "OK";
        public string Mensaje { get; set; } = "";
    }

    /// <summary>
    /// Both collections start non-null, which lets callers add entries directly. Keys are strings
    /// and values are object, so the content shape is not typed here.
    /// </summary>
    public class RhRelojDashboardHorariosDto
    {
        public string Estado { get; set; } = "OK";
        public string Mensaje { get; set; } = "";
        public Dictionary<string, object> parametros { get; set; } = new Dictionary<string, object>();
        public List<Dictionary<string, object>> dias { get; set; } = new List<Dictionary<string, object>>();
    }

    /// <summary>
    /// Both dates are non-nullable with no check that fechaIni is not after fechaFin.
    /// </summary>
    public class RhRelojCorregirHorasInputDto
    {
        public int codempresa { get; set; }
        public DateTime fechaIni { get; set; }
        public DateTime fechaFin { get; set; }
    }

    /// <summary>
    /// filas starts as an empty list of string-keyed rows. Estado defaults to "OK" here too.
    /// </summary>
    public class RhRelojDashboardAsistenciaDto
    {
        public string Estado { get; set; } = "OK";
        public string Mensaje { get; set; } = "";
        public List<Dictionary<string, object>> filas { get; set; } = new List<Dictionary<string, object>>();
    }

    /// <summary>
    /// EsValido defaults to false and Valor is a double. Desglose starts empty, and nothing keeps
    /// the sum of its Valor entries equal to Valor.
    /// </summary>
    public class RhResultadoCalculoDto
    {
        public bool EsValido { get; set; }
        public string Mensaje { get; set; }
        public double Valor { get; set; }
        public string Concepto { get; set; }
        public List<RhLineaDesgloseDto> Desglose { get; set; } = new List<RhLineaDesgloseDto>();
    }

    /// <summary>
    /// One labelled double line; Etiqueta starts as null.
    /// </summary>
    public class RhLineaDesgloseDto
    {
        public string Etiqueta { get; set; }
        public double Valor { get; set; }
    }

    /// <summary>
    /// activo is a bool here, while similar flags in the rule DTOs are ints.
    /// </summary>
    public class RhRolCuentaParamDto
    {
        public string concepto { get; set; }
        public string nombreCuenta { get; set; }
        public string codcuenta { get; set; }
        public bool activo { get; set; }
    }

    public class RhRolCuentaParamActualizarInputDto
    {
        public int codempresa { get; set; }
        public string concepto { get; set; }
        public string codcuenta { get; set; }
    }

    /// <summary>
    /// contabilizado is an int rather than a bool. fecha is a non-nullable DateTime that defaults
    /// to DateTime.MinValue when unset.
    /// </summary>
    public class RhRolDto
    {
        public int codRol { get; set; }
        public int codempresa { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public int contabilizado { get; set; }
        public DateTime fecha { get; set; }
        public decimal total { get; set; }
        public string tipo { get; set; }
    }

    /// <summary>
    /// Grid is null until assigned; TotalPaginas defaults to 0.
    /// </summary>
    public class RhRolPaginadoResultDto
    {
        public int TotalPaginas { get; set; }
        public GalvefenTablaDto Grid { get; set; }
    }

    /// <summary>
    /// Page and row are plain ints. Whether counting starts at 0 or 1 is not fixed by this type.
    /// </summary>
    public class RhRolPosicionDto
    {
        public int Pagina { get; set; }
        public int Fila { get; set; }
    }

    public class RhRolAgregarInputDto
    {
        public int codRol { get; set; }
        public int codempresa { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public DateTime fecha { get; set; }
        public decimal total { get; set; }
    }

    /// <summary>
    /// detalles has no initializer and is null until set, unlike lists elsewhere.
    /// contabilizarAlGuardar defaults to true, so a request that omits it asks for accounting on
    /// save.
    /// </summary>
    public class RhRolGuardarAtomicoInputDto
    {
        public int codempresa { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public DateTime fecha { get; set; }
        public decimal total { get; set; }
        public bool usarCuotasRetroactivas { get; set; }
        /// <summary>
        /// The two hours-extras dates are nullable, so either can be left out independently.
        /// Nothing here orders them.
        /// </summary>
        public DateTime? fechaDesdeHorasExtras { get; set; }
        public DateTime? fechaCorteHorasExtras { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public bool contabilizarAlGuardar { get; set; } = true;
        public List<RhRolGeneralDto> detalles { get; set; }
    }

    /// <summary>
    /// Result object whose Success defaults to false and whose counters default to 0. Mensaje and
    /// ContabilizacionPendienteMotivo start as null, while IdempotencyKey starts as "".
    /// </summary>
    public class RhRolMensualProcesoResultDto
    {
        public bool Success { get; set; }
        public int CodRol { get; set; }
        public int NumeroComprobante { get; set; }
        public decimal TotalNomina { get; set; }
        public int CuotasPrestamoAplicadas { get; set; }
        public decimal TotalPrestamosDescontado { get; set; }
        public int AdelantosMarcados { get; set; }
        public int RegistrosHorasExtrasAplicados { get; set; }
        public decimal HorasExcepcionalesAplicadas { get; set; }
        public decimal HorasSuplementariasAplicadas { get; set; }
        public DateTime? FechaCorteHorasExtras { get; set; }
        public int RecargoNocturnoAprobacionesAplicadas { get; set; }
        public decimal TotalRecargoNocturno { get; set; }
        public bool RetencionIRValidadaPorMotor { get; set; }
        public decimal TotalRetencionIR { get; set; }
        public string Mensaje { get; set; }
        public bool Contabilizado { get; set; }
        public string ContabilizacionPendienteMotivo { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// tabla is null until set, while huella starts as "".
    /// </summary>
    public class RhRolPropuestaDto
    {
        public GalvefenTablaDto tabla { get; set; }
        public string huella { get; set; } = "";
        public int empleados { get; set; }
    }

    /// <summary>
    /// Pairs a decimal value with an employee code that defaults to "".
    /// </summary>
    public class RhRolIrVistoDto
    {
        public decimal valor { get; set; }
        public string codempleado { get; set; } = "";
    }

    /// <summary>
    /// irVisto is null by default, unlike the string members that start as "". Readers must
    /// null-check it before iterating.
    /// </summary>
    public class RhRolGuardarPorOrdenInputDto
    {
        public int codempresa { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public bool usarCuotasRetroactivas { get; set; }
        public DateTime? fechaDesdeHorasExtras { get; set; }
        public DateTime? fechaCorteHorasExtras { get; set; }
        public int empleadosVistos { get; set; }
        public string huellaVista { get; set; } = "";
        public List<RhRolIrVistoDto> irVisto { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Success defaults to false and the reverso number and counters default to 0 until filled.
    /// </summary>
    public class RhRolEliminarMensualResultDto
    {
        public bool Success { get; set; }
        public int CodRol { get; set; }
        public bool FueAnulacion { get; set; }
        public int NumeroComprobanteReverso { get; set; }
        public int CuotasPrestamoRevertidas { get; set; }
        public decimal TotalPrestamosRevertido { get; set; }
        public string Mensaje { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Comentario and IdempotencyKey default to "". UsarCuotasRetroactivas defaults to false.
    /// </summary>
    public class RhRolMensualOperacionInputDto
    {
        public int Codempresa { get; set; }
        public int CodRol { get; set; }
        public bool UsarCuotasRetroactivas { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string Comentario { get; set; } = "";
    }

    /// <summary>
    /// The three string constants are the shown values for Estado, and Estado starts as
    /// EstadoSinRol.
    /// </summary>
    public class RhRolEstadoMesDto
    {
        public const string EstadoSinRol = "SIN_ROL";
        public const string EstadoRealizado = "REALIZADO";
        public const string EstadoPagado = "PAGADO";

        /// <summary>
        /// Recomputed on every read from Estado using ordinal, case-sensitive ==. For example,
        /// Estado "REALIZADO" gives false and "sin_rol" also gives false; only the exact SIN_ROL
        /// text gives true.
        /// </summary>
        public bool PermiteMovimientosComunes => Estado == EstadoSinRol;
        public int Anio { get; set; }
        public int Mes { get; set; }
        public int CodRol { get; set; }
        public int Contabilizado { get; set; }
        public string Estado { get; set; } = EstadoSinRol;
        /// <summary>
        /// Pagado and PagadoCompletamente are stored bools. Nothing here derives them from
        /// EmpleadosPagados, EmpleadosRol or ValorPagado.
        /// </summary>
        public bool Pagado { get; set; }
        public int PagosVigentes { get; set; }
        public int EmpleadosRol { get; set; }
        public int EmpleadosPagados { get; set; }
        public decimal ValorPagado { get; set; }
        public bool PagadoCompletamente { get; set; }
        public string Mensaje { get; set; } = "";
        public string MensajeRolPagadoCompletamente { get; set; } = "";
    }

    /// <summary>
    /// Every amount is a decimal and nothing is computed. totalPagado is just another stored field,
    /// not a sum of the others.
    /// </summary>
    public class RhRolGeneralDto
    {
        public int ID { get; set; }
        public string codigo { get; set; }
        public string codempleado { get; set; }
        public int codempresa { get; set; }
        public decimal diasTrabajados { get; set; }
        public string jornada { get; set; }
        public decimal Sueldo { get; set; }
        public decimal DTercero { get; set; }
        public decimal DCuarto { get; set; }
        public decimal FReserva { get; set; }
        public decimal Comisiones { get; set; }
        public decimal Bonificaciones { get; set; }
        public decimal Transporte { get; set; }
        public decimal Alimentacion { get; set; }
        public decimal AporteEmpleador { get; set; }
        public decimal HorasExtras { get; set; }
        public decimal HorasSuplementarias { get; set; }
        public decimal Anticipos { get; set; }
        public decimal Quincena { get; set; }
        public decimal PQuirografario { get; set; }
        public decimal PHipotecanio { get; set; }
        public decimal PPersonales { get; set; }
        public decimal RetencionJudicial { get; set; }
        public decimal ImpAlaRenta { get; set; }
        public decimal Comisariato { get; set; }
        public decimal Farmacia { get; set; }
        public decimal AporteTrabajador { get; set; }
        public decimal totalPagado { get; set; }
        public decimal Hipotecarios { get; set; }
        public decimal Quirografarios { get; set; }
        public decimal OtrosDesc { get; set; }
        public decimal IECE { get; set; }
        public decimal SECAP { get; set; }
        public decimal HorasExtrasfijas { get; set; }
        public decimal otrosIngresos { get; set; }
        public decimal Prestamos { get; set; }
        public decimal Vacaciones { get; set; }
        public decimal faltas { get; set; }
        public decimal atrasos { get; set; }
        public decimal ingreso25Porc { get; set; }
    }

    /// <summary>
    /// Every date is non-nullable and defaults to DateTime.MinValue when unset. Avisos starts as an
    /// empty list.
    /// </summary>
    public class RhRolQuincenaDto
    {
        public int codRolQuincena { get; set; }
        public int codempresa { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public int quincena { get; set; }
        public int diaCorte { get; set; }
        public DateTime fechaDesde { get; set; }
        public DateTime fechaHasta { get; set; }
        public DateTime fecha { get; set; }
        public decimal total { get; set; }
        public int contabilizado { get; set; }
        public int numeroComprobante { get; set; }
        public string tipo { get; set; }
        public int anulado { get; set; }
        public string usuario { get; set; }
        public int pagado { get; set; }
        public DateTime fechaPago { get; set; }
        public bool UsaModeloRol { get; set; }
        public List<RhNominaAvisoDto> Avisos { get; set; } = new List<RhNominaAvisoDto>();
    }

    /// <summary>
    /// All strings start as ""; Importe is a decimal defaulting to 0.
    /// </summary>
    public class RhNominaAvisoDto
    {
        public string Codigo { get; set; } = "";
        public string Mensaje { get; set; } = "";
        public string Norma { get; set; } = "";
        public string CodEmpleado { get; set; } = "";
        public decimal Importe { get; set; }
    }

    /// <summary>
    /// Quincena and DiaCorte are ints with no range check.
    /// </summary>
    public class RhRolQuincenaGuardarOperacionInputDto
    {
        public int Codempresa { get; set; }
        public int Mes { get; set; }
        public int Anio { get; set; }
        public int Quincena { get; set; }
        public int DiaCorte { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string Usuario { get; set; } = "";
    }

    /// <summary>
    /// FechaCorte is nullable, so an absent cut date stays null instead of DateTime.MinValue.
    /// </summary>
    public class RhRolQuincenaOperacionInputDto
    {
        public int CodRolQuincena { get; set; }
        public DateTime? FechaCorte { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string Forma { get; set; } = "";
        public string Cuenta { get; set; } = "";
        public string CodCuentaIngresoEgreso { get; set; } = "";
        public string Usuario { get; set; } = "";
    }

    /// <summary>
    /// Avisos and Tablas both start empty and non-null. ContabilizacionPendiente and Success
    /// default to false.
    /// </summary>
    public class RhRolQuincenaOperacionResultDto
    {
        public bool Success { get; set; }
        public int CodRolQuincena { get; set; }
        public bool UsaModeloRol { get; set; }
        public bool ContabilizacionPendiente { get; set; }
        public int NumeroComprobante { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string Mensaje { get; set; } = "";
        public string MensajeContabilizacion { get; set; } = "";
        public List<RhNominaAvisoDto> Avisos { get; set; } = new List<RhNominaAvisoDto>();
        public List<GalvefenTablaDto> Tablas { get; set; } = new List<GalvefenTablaDto>();
    }

    /// <summary>
    /// IdPago defaults to 0 and every string starts as "".
    /// </summary>
    public class RhRolQuincenaPagoDetalleDto
    {
        public int IdPago { get; set; }
        public string FormaPago { get; set; } = "";
        public string Cuenta { get; set; } = "";
        public string Documento { get; set; } = "";
        public string Comentario { get; set; } = "";
    }

    /// <summary>
    /// Detalles starts as an empty list and FechaPago is nullable, so an unfilled request has no
    /// lines and no date.
    /// </summary>
    public class RhRolQuincenaPagoDetalladoRequestDto
    {
        public int CodRolQuincena { get; set; }
        public DateTime? FechaPago { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string CodCuentaIngresoEgreso { get; set; } = "";
        public string Usuario { get; set; } = "";
        public List<RhRolQuincenaPagoDetalleDto> Detalles { get; set; } = new List<RhRolQuincenaPagoDetalleDto>();
    }

    /// <summary>
    /// Puede defaults to false and Motivo to "", so an unfilled validation reads as "not allowed"
    /// with no reason.
    /// </summary>
    public class RhRolQuincenaValidacionDto
    {
        public bool Puede { get; set; }
        public string Motivo { get; set; } = "";
    }
}
