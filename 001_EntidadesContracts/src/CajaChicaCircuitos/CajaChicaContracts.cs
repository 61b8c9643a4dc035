/*
 * Holds the data contracts and code tables around a petty-cash decision engine. String constants
 * name decisions, operations, natures, document, authorization and support types, and reason
 * codes, while the DTOs carry engine requests and responses, fund state, pending authorizations,
 * closings, panel rows and configuration changes. Small pure functions chain these tables: an
 * operation maps to a nature through NaturalezaDe, a nature to a cash direction through Sentido,
 * an authorization type to a document type through DocumentoDe, and a reason code to an HTTP
 * status through StatusHttp. CajaChicaDecisionDto.PermiteContinuar delegates to
 * CajaChicaDecision.PermiteContinuar, so both give the same answer for a decision. No state is
 * shared: every member is a constant, a pure static method, an auto-property or one computed
 * property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Entidades.Contracts.CajaChicaCircuitos
{
    /// <summary>
    /// One pending authorization as seen by a given actor: document identity, beneficiary, amounts
    /// and document state, plus ActorPuedeAutorizar and MotivoNoPuedeAutorizar. All string
    /// properties default to "" rather than null.
    /// </summary>
    public class CajaChicaAutorizacionPendienteDto
    {
        public int Codempresa { get; set; }
        public string Codcaja { get; set; } = "";
        public string NombreCaja { get; set; } = "";
        public int Nivel { get; set; }
        public int PoliticaVersion { get; set; }
        public long DocumentoId { get; set; }
        public string DocumentoTipo { get; set; } = "";
        /// <summary>
        /// Fully qualified System.DateTime, the same type as the plain DateTime used further down,
        /// since the file imports System.
        /// </summary>
        public System.DateTime Fecha { get; set; }
        public string Descripcion { get; set; } = "";
        public string BeneficiarioTipo { get; set; } = "";
        public string BeneficiarioCodigo { get; set; } = "";
        public string BeneficiarioNombre { get; set; } = "";
        public string Solicitante { get; set; } = "";
        public decimal MontoBruto { get; set; }
        public decimal MontoRetencion { get; set; }
        public decimal MontoNeto { get; set; }
        public string EstadoDocumento { get; set; } = "";
        /// <summary>
        /// CajaChicaAutorizarOrdenInputDto has a matching HashCondicionesEsperado field, and
        /// CajaChicaAutorizarOrdenResultDto returns a HashCondiciones too. A mismatch between these
        /// values is what the CondicionesCambiaron reason code names.
        /// </summary>
        public string HashCondiciones { get; set; } = "";
        public string Condiciones { get; set; } = "";
        public bool ActorPuedeAutorizar { get; set; }
        public string MotivoNoPuedeAutorizar { get; set; } = "";
    }

    /// <summary>
    /// Request to authorize one order. Codorden is an int, while the pending DTO exposes
    /// DocumentoId as a long, so a caller converting between them has to narrow the value.
    /// </summary>
    public class CajaChicaAutorizarOrdenInputDto
    {
        public int Codempresa { get; set; }
        public int Codorden { get; set; }
        /// <summary>
        /// The result DTO echoes an IdempotencyKey field, so a caller can match a response to the
        /// request it sent.
        /// </summary>
        public string IdempotencyKey { get; set; } = "";
        public string HashCondicionesEsperado { get; set; } = "";
        public string Observacion { get; set; } = "";
    }

    /// <summary>
    /// Outcome of an authorization attempt. Success and Retryable are separate flags, and Error,
    /// Code, TraceId and PasoQueFallo carry diagnostics. Every string defaults to "", so an unset
    /// value serializes as empty text instead of null.
    /// </summary>
    public class CajaChicaAutorizarOrdenResultDto
    {
        public bool Success { get; set; }
        public bool Retryable { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public int Codorden { get; set; }
        public long IdAutorizacion { get; set; }
        public int PoliticaVersion { get; set; }
        public string HashCondiciones { get; set; } = "";
        public string Error { get; set; } = "";
        public string Code { get; set; } = "";
        public string TraceId { get; set; } = "";
        public string PasoQueFallo { get; set; } = "";
        public string EstadoOrden { get; set; } = "";
    }

    /// <summary>
    /// The level constants are consecutive integers, and both range checks depend on that order.
    /// Inserting a level between them, or renumbering one, changes what EsValido and EsCajaChica
    /// accept.
    /// </summary>
    public static class CajaChicaNivel
    {
        public const int Recaudacion = 0;
        public const int Agil        = 1;
        public const int ConTope     = 2;
        public const int Completo    = 3;

        /// <summary>
        /// EsValido accepts 0 through 3. EsCajaChica accepts only 1 through 3, so Recaudacion (0)
        /// is a valid level but not a petty-cash one. For example, 0 gives true and false, 2 gives
        /// true and true, and 4 gives false for both.
        /// </summary>
        public static bool EsValido(int nivel) => nivel >= Recaudacion && nivel <= Completo;
        public static bool EsCajaChica(int nivel) => nivel >= Agil && nivel <= Completo;

        /// <summary>
        /// Unknown levels get the text "Invalido" instead of an exception. For example, Nombre(2)
        /// returns "Con tope" and Nombre(-1) returns "Invalido".
        /// </summary>
        public static string Nombre(int nivel) => nivel switch
        {
            Recaudacion => "Recaudacion",
            Agil        => "Agil",
            ConTope     => "Con tope",
            Completo    => "Completo",
            _           => "Invalido"
        };
    }

    /// <summary>
    /// Decision estructural entregada por el motor. El frente la consume; no
    /// recalcula semantica propia.
    /// </summary>
    public static class CajaChicaDecision
    {
        /// <summary>
        /// Decision texts are compared with ordinal, case-sensitive string equality, so "permitir"
        /// or a value with spaces matches none of them.
        /// </summary>
        public const string NoAplica           = "NO_APLICA";
        public const string Permitir           = "PERMITIR";
        public const string Advertir           = "ADVERTIR";
        public const string RequerirAutorizacion = "REQUERIR_AUTORIZACION";
        public const string Rechazar           = "RECHAZAR";

        /// <summary>Continuar con el registro administrativo (OP o SP) sin habilitar egreso.</summary>
        public static bool PermiteContinuar(string decision)
            => decision == NoAplica || decision == Permitir || decision == Advertir;

        /// <summary>
        /// EsValida accepts all five constants, but only NoAplica, Permitir and Advertir pass
        /// PermiteContinuar. RequerirAutorizacion and Rechazar are therefore valid decisions that
        /// still stop the flow. A null or "" decision fails both checks.
        /// </summary>
        public static bool EsValida(string? decision)
            => decision == NoAplica || decision == Permitir || decision == Advertir
               || decision == RequerirAutorizacion || decision == Rechazar;
    }

    /// <summary>Operaciones con efecto de caja que el motor clasifica.</summary>
    public static class CajaChicaOperacion
    {
        /// <summary>
        /// Operation texts, several of which are identical to the CajaChicaNaturaleza texts. For
        /// example, "PAGO_ORDEN" is both an operation and a nature, which is why NaturalezaDe
        /// returns the same text for the eight operations it maps.
        /// </summary>
        public const string GastoDirecto        = "GASTO_DIRECTO";
        public const string SolicitudOrden      = "SOLICITUD_ORDEN";
        public const string PagoOrden           = "PAGO_ORDEN";
        public const string PagoReembolso       = "PAGO_REEMBOLSO";
        public const string SolicitudReposicion = "SOLICITUD_REPOSICION";
        public const string Reposicion          = "REPOSICION";
        public const string ConstitucionFondo   = "CONSTITUCION_FONDO";
        public const string AmpliacionFondo     = "AMPLIACION_FONDO";
        public const string DisminucionFondo    = "DISMINUCION_FONDO";
        public const string Reintegro           = "REINTEGRO";
        public const string AnulacionEgreso     = "ANULACION_EGRESO";
        public const string AnulacionIngreso    = "ANULACION_INGRESO";

        /// <summary>
        /// Lists all twelve operation constants, so every operation declared above is valid. A new
        /// constant must be added to this pattern as well, or EsValida rejects it.
        /// </summary>
        public static bool EsValida(string? operacion) => operacion is
            GastoDirecto or SolicitudOrden or PagoOrden or Reposicion or PagoReembolso
            or SolicitudReposicion or ConstitucionFondo or AmpliacionFondo or AnulacionEgreso
            or DisminucionFondo or AnulacionIngreso or Reintegro;

        /// <summary>
        /// Five operations count as taking cash out. AnulacionIngreso is one of them even though
        /// NaturalezaDe returns "" for it, so it has no nature. A null argument matches no constant
        /// pattern and gives false. NaturalezaDe below also returns "" for SolicitudOrden,
        /// SolicitudReposicion and AnulacionEgreso, so only eight operations produce a nature.
        /// </summary>
        public static bool SacaEfectivo(string operacion) => operacion is
            GastoDirecto or PagoOrden or PagoReembolso or DisminucionFondo or AnulacionIngreso;

        /// <summary>
        /// Naturaleza que corresponde a la operacion.
        /// Vacio si la operacion no mueve la caja.
        /// </summary>
        public static string NaturalezaDe(string? operacion) => operacion switch
        {
            GastoDirecto     => CajaChicaNaturaleza.GastoDirecto,
            PagoOrden        => CajaChicaNaturaleza.PagoOrden,
            PagoReembolso    => CajaChicaNaturaleza.PagoReembolso,
            Reposicion       => CajaChicaNaturaleza.Reposicion,
            ConstitucionFondo => CajaChicaNaturaleza.ConstitucionFondo,
            AmpliacionFondo  => CajaChicaNaturaleza.AmpliacionFondo,
            DisminucionFondo => CajaChicaNaturaleza.DisminucionFondo,
            Reintegro        => CajaChicaNaturaleza.Reintegro,
            _                => ""
        };
    }

    /// <summary>
    /// Natures of a recorded cash movement. Sentido splits them into four outflows ("E") and four
    /// inflows ("I"), and every other text gets "".
    /// </summary>
    public static class CajaChicaNaturaleza
    {
        public const string GastoDirecto     = "GASTO_DIRECTO";
        public const string PagoOrden        = "PAGO_ORDEN";
        public const string PagoReembolso    = "PAGO_REEMBOLSO";
        public const string DisminucionFondo = "DISMINUCION_FONDO";
        public const string Reposicion       = "REPOSICION";
        public const string ConstitucionFondo = "CONSTITUCION_FONDO";
        public const string AmpliacionFondo  = "AMPLIACION_FONDO";
        public const string Reintegro        = "REINTEGRO";

        /// <summary>
        /// Only three of the four outflow natures count as expenses. DisminucionFondo takes cash
        /// out but is not an expense, so EsGasto("DISMINUCION_FONDO") is false while Sentido gives
        /// "E".
        /// </summary>
        public static bool EsGasto(string? naturaleza)
            => naturaleza == GastoDirecto || naturaleza == PagoOrden || naturaleza == PagoReembolso;

        /// <summary>
        /// Validity is derived from Sentido rather than listed separately. A nature constant that
        /// is not also added to Sentido therefore counts as invalid. For example,
        /// EsValida("REINTEGRO") is true, while EsValida(null) and EsValida("") are false.
        /// </summary>
        public static bool EsValida(string? naturaleza) => !string.IsNullOrEmpty(Sentido(naturaleza));

        /// <summary>"E" si saca efectivo de la caja, "I" si lo repone o constituye. Vacio si invalida.</summary>
        public static string Sentido(string? naturaleza) => naturaleza switch
        {
            GastoDirecto or PagoOrden or PagoReembolso or DisminucionFondo => "E",
            Reposicion or ConstitucionFondo or AmpliacionFondo or Reintegro => "I",
            _ => ""
        };
    }

    /// <summary>
    /// Document types a movement can point to. MovimientoCaja is stored as the shorter text
    /// "MOV_CAJA", unlike the other three, which spell out their names.
    /// </summary>
    public static class CajaChicaDocumentoTipo
    {
        public const string OrdenPago   = "ORDEN_PAGO";
        public const string Reembolso   = "REEMBOLSO";
        public const string Reposicion  = "REPOSICION";
        public const string MovimientoCaja = "MOV_CAJA";

        /// <summary>
        /// Exact, case-sensitive match against the four constants. Null or any other text gives
        /// false.
        /// </summary>
        public static bool EsValido(string? tipo) => tipo
            is OrdenPago or Reembolso or Reposicion or MovimientoCaja;
    }

    /// <summary>
    /// OrdenPago and Reposicion have the same text as the matching CajaChicaDocumentoTipo
    /// constants, and DocumentoDe relies on that. It returns its own constants as document types.
    /// </summary>
    public static class CajaChicaAutorizacionTipo
    {
        public const string OrdenPago = "ORDEN_PAGO";
        public const string Reposicion = "REPOSICION";
        public const string PagoReembolso = "PAGO_REEMBOLSO";
        public const string EquivalenciaReembolso = "EQUIV_REEMBOLSO";

        public static bool EsValido(string? tipo) => tipo is OrdenPago or Reposicion or PagoReembolso or EquivalenciaReembolso;

        /// <summary>
        /// Both reimbursement kinds collapse to one document type. For example, "EQUIV_REEMBOLSO"
        /// and "PAGO_REEMBOLSO" both give "REEMBOLSO", "ORDEN_PAGO" gives "ORDEN_PAGO", and null or
        /// unknown text gives "".
        /// </summary>
        public static string DocumentoDe(string? tipo) => tipo switch
        {
            OrdenPago => OrdenPago,
            Reposicion => Reposicion,
            PagoReembolso or EquivalenciaReembolso => CajaChicaDocumentoTipo.Reembolso,
            _ => ""
        };
    }

    /// <summary>
    /// Kinds of support that can document an expense. The stored texts differ from the constant
    /// names, for example ComprobanteCompra is "COMPRA".
    /// </summary>
    public static class CajaChicaSustentoTipo
    {
        public const string ComprobanteCompra = "COMPRA";
        public const string DocumentoElectronico = "DOC_ELECTRONICO";
        public const string DetalleReembolso = "DET_REEMBOLSO";
        public const string Adjunto = "ADJUNTO";

        /// <summary>
        /// Exact match against the four support kinds. Null and "" give false.
        /// </summary>
        public static bool EsValido(string? tipo) => tipo is ComprobanteCompra or DocumentoElectronico
            or DetalleReembolso or Adjunto;
    }

    /// <summary>
    /// Rangos de persistencia y entrada. Deben calzar con numeric(18,2), varchar(6), varchar(50)
    /// y con los datatypes destino. Se validan antes de abrir transaccion.
    /// </summary>
    public static class CajaChicaLimites
    {
        /// <summary>
        /// Escala and Precision restate the numeric(18,2) shape from the summary above: 18 digits
        /// in total, two of them after the decimal point.
        /// </summary>
        public const int Escala = 2;
        public const int Precision = 18;
        /// <summary>
        /// Matches the varchar(6) column named in the summary. A Codcaja longer than six characters
        /// is out of range for persistence.
        /// </summary>
        public const int LargoCodcaja = 6;
        public const int LargoUsuario = 50;
        /// <summary>
        /// LargoMotivo and LargoReferenciaSustento are input limits without a column named in the
        /// summary.
        /// </summary>
        public const int LargoMotivo = 250;
        public const int LargoReferenciaSustento = 200;

        /// <summary>
        /// Sixteen nines before the point and two after make 18 digits, the largest value
        /// numeric(18,2) can hold. Anything above it cannot be stored in a column of that shape.
        /// </summary>
        public const decimal MontoMaximo = 9999999999999999.99m;
    }

    /// <summary>Entrada del motor.</summary>
    public class CajaChicaSolicitudDto
    {
        /// <summary>
        /// Engine input for one operation on one box. The edit fields below (EsEdicion,
        /// MontoNetoAnterior, CodcajaAnterior) let the same request describe a change to an
        /// existing movement.
        /// </summary>
        public int Codempresa { get; set; }
        public string Codcaja { get; set; } = "";
        public string Operacion { get; set; } = "";
        public decimal MontoBruto { get; set; }
        /// <summary>
        /// Retention is sent separately from the gross amount. The response DTO carries MontoNeto
        /// as well, but this request does not.
        /// </summary>
        public decimal MontoRetencion { get; set; }
        public string DocumentoTipo { get; set; } = "";
        public long DocumentoId { get; set; }
        public string BeneficiarioTipo { get; set; } = "";
        public string BeneficiarioCodigo { get; set; } = "";

        /// <summary>
        /// Initialized to an empty list, so a request without lines has Lineas.Count == 0 unless a
        /// caller sets the property to null.
        /// </summary>
        public List<CajaChicaCondicionLineaDto> Lineas { get; set; } = new();

        /// <summary>true si es una edición y no un registro nuevo.</summary>
        public bool EsEdicion { get; set; }

        /// <summary>true si se está desanulando un movimiento.</summary>
        public bool EsReactivacion { get; set; }

        /// <summary>Neto del movimiento editado antes del cambio. Solo se usa con EsEdicion.</summary>
        public decimal MontoNetoAnterior { get; set; }

        /// <summary>Reposiciones ya aplicadas al movimiento.</summary>
        public decimal MontoRepuestoActual { get; set; }

        /// <summary>
        /// Defaults to "", the same default as Codcaja.
        /// </summary>
        public string CodcajaAnterior { get; set; } = "";
    }
    /// <summary>
    /// A coded amount attached to a request, with just a code and a decimal.
    /// </summary>
    public class CajaChicaCondicionLineaDto
    {
        public string Codigo { get; set; } = "";
        public decimal Monto { get; set; }
    }

    /// <summary>
    /// A warning pair of code and message. A decision can carry several of these in Advertencias.
    /// </summary>
    public class CajaChicaAdvertenciaDto
    {
        public string Codigo { get; set; } = "";
        public string Mensaje { get; set; } = "";
    }

    /// <summary>
    /// Respuesta del motor. Cuando la decisión es REQUERIR_AUTORIZACION el motor debió crear el
    /// pendiente antes de responder: IdAutorizacion viene informado.
    /// </summary>
    public class CajaChicaDecisionDto
    {
        public int Codempresa { get; set; }
        public string Codcaja { get; set; } = "";
        public string Operacion { get; set; } = "";
        public int Nivel { get; set; }
        public int PoliticaVersion { get; set; }
        /// <summary>
        /// Expected to hold one of the CajaChicaDecision texts. The default "" is not one of them,
        /// so an unfilled DTO fails PermiteContinuar.
        /// </summary>
        public string Decision { get; set; } = "";
        public string Codigo { get; set; } = "";
        public string Mensaje { get; set; } = "";
        public decimal MontoBruto { get; set; }
        public decimal MontoRetencion { get; set; }
        public decimal MontoNeto { get; set; }
        public decimal SaldoEfectivo { get; set; }
        public decimal SaldoDisponible { get; set; }
        /// <summary>
        /// LimitePorGasto and UmbralAutorizacion are nullable, so "no limit configured" differs
        /// from a limit of zero.
        /// </summary>
        public decimal? LimitePorGasto { get; set; }
        public decimal? UmbralAutorizacion { get; set; }
        public bool RequiereAutorizacion { get; set; }
        /// <summary>
        /// Nullable. The summary expects it to be set when the decision is REQUERIR_AUTORIZACION.
        /// </summary>
        public long? IdAutorizacion { get; set; }
        public string HashCondiciones { get; set; } = "";
        public List<CajaChicaAdvertenciaDto> Advertencias { get; set; } = new();

        /// <summary>
        /// Computed on every read from Decision and not stored, so it always follows the current
        /// Decision value. For example, "ADVERTIR" gives true, while "REQUERIR_AUTORIZACION" and ""
        /// give false.
        /// </summary>
        public bool PermiteContinuar => CajaChicaDecision.PermiteContinuar(Decision);
    }

    /// <summary>Estado verificable de una caja para el cierre.</summary>
    public class CajaChicaEstadoFondoDto
    {
        /// <summary>
        /// Fund snapshot used at closing. Each pending bucket comes as an amount plus a count, and
        /// the nullable MontoFondo and DiferenciaFondo are left empty when the policy declares no
        /// fund.
        /// </summary>
        public string Codcaja { get; set; } = "";
        public int Codempresa { get; set; }
        public int Nivel { get; set; }
        public int PoliticaVersion { get; set; }
        /// <summary>Indica si el nivel usa el esquema de caja chica. False para recaudación.</summary>
        public bool EsquemaDisponible { get; set; }
        /// <summary>Fondo declarado; null cuando la política no lo exige.</summary>
        public decimal? MontoFondo { get; set; }
        public decimal Efectivo { get; set; }
        /// <summary>Salida autorizada pero todavía sin efecto en caja.</summary>
        public decimal AutorizadoSinPagar { get; set; }
        /// <summary>
        /// Count that goes with AutorizadoSinPagar. The amount and the count are separate
        /// properties, so nothing in this type ties one to the other.
        /// </summary>
        public int AutorizacionesVigentes { get; set; }
        /// <summary>Salidas ya hechas y aún sin sustentar (órdenes pagadas, reembolsos pagados).</summary>
        public decimal PendienteSustento { get; set; }
        public int CantidadPendienteSustento { get; set; }
        /// <summary>Salidas ya hechas y ya sustentadas pero aún sin reponer.</summary>
        public decimal PendienteReposicionElegible { get; set; }
        public int CantidadPendienteReposicionElegible { get; set; }
        /// <summary>Reposiciones pedidas cuyo ingreso de caja aún no se registró.</summary>
        public decimal ReposicionesSolicitadas { get; set; }
        public int CantidadReposicionesSolicitadas { get; set; }
        /// <summary>Efectivo menos fondo. Null cuando la política no declara fondo.</summary>
        public decimal? DiferenciaFondo { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so an unset cut-off reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime FechaCorte { get; set; }
    }

    /// <summary>Un gasto ya registrado que el beneficiario puede documentar.</summary>
    public class CajaChicaGastoElegibleDto
    {
        /// <summary>
        /// A recorded expense that can still take support. MontoNeto, MontoRepuesto and
        /// MontoPendiente are separate stored values, and this type computes none of them.
        /// </summary>
        public int Codempresa { get; set; }
        public int Codmovimiento { get; set; }
        public System.DateTime Fecha { get; set; }
        public string Naturaleza { get; set; } = "";
        public string DocumentoTipo { get; set; } = "";
        /// <summary>
        /// Nullable here, while CajaChicaSolicitudDto.DocumentoId is a plain long, so a movement
        /// may have no linked document.
        /// </summary>
        public long? DocumentoId { get; set; }
        public string Descripcion { get; set; } = "";
        public string Documento { get; set; } = "";
        public string Beneficiario { get; set; } = "";
        public decimal MontoNeto { get; set; }
        public decimal MontoRepuesto { get; set; }
        public decimal MontoPendiente { get; set; }
        public string EstadoSustento { get; set; } = "";
        public string Codcaja { get; set; } = "";
        /// <summary>
        /// Free strings. The values CajaChicaSustentoTipo.EsValido accepts are COMPRA,
        /// DOC_ELECTRONICO, DET_REEMBOLSO and ADJUNTO.
        /// </summary>
        public string SustentoTipo { get; set; } = "";
        public string SustentoReferencia { get; set; } = "";
    }

    /// <summary>Registro de un movimiento de caja a partir de la decisión del motor.</summary>
    public class CajaChicaMovimientoRegistroDto
    {
        /// <summary>
        /// Request to record a movement from an engine decision. A Codmovimiento of zero means a
        /// new record and a positive value means an edit.
        /// </summary>
        public int Codempresa { get; set; }
        public string Codcaja { get; set; } = "";
        public string Naturaleza { get; set; } = "";
        /// <summary>Movimiento ya registrado. 0 = alta nueva; &gt; 0 = edición.</summary>
        public int Codmovimiento { get; set; }
        public string DocumentoTipo { get; set; } = "";
        public long? DocumentoId { get; set; }
        /// <summary>
        /// The engine response is embedded as a whole and may be null.
        /// </summary>
        public CajaChicaDecisionDto? Decision { get; set; }
        public string SustentoTipo { get; set; } = "";
        public string SustentoReferencia { get; set; } = "";
        /// <summary>
        /// Nullable Guid, also present on CajaChicaPoliticaCambioDto. It lets a request carry an
        /// identifier for one logical operation.
        /// </summary>
        public System.Guid? IdOperacionLogica { get; set; }
    }

    /// <summary>Sustento de un gasto ya registrado.</summary>
    public class CajaChicaSustentoDto
    {
        /// <summary>
        /// Minimal payload that attaches support to one movement, identified by company and
        /// movement number.
        /// </summary>
        public int Codempresa { get; set; }
        public int Codmovimiento { get; set; }
        public string SustentoTipo { get; set; } = "";
        public string SustentoReferencia { get; set; } = "";
    }

    /// <summary>Códigos de motivo. Espejo de los <c>CCH_*</c> que emite USP_CCH_DECIDIR_MOVIMIENTO.
    ///   Permiten al llamador distinguir los motivos sin parsear texto.</summary>
    public static class CajaChicaMotivo
    {
        /// <summary>Respuesta de éxito sin restricción.</summary>
        public const string Permitido = "CCH_PERMITIDO";
        /// <summary>
        /// Besides Permitido, this is the only non-warning code StatusHttp maps to 200. A
        /// recaudacion box therefore returns success.
        /// </summary>
        public const string NoAplicaRecaudacion = "CCH_NO_APLICA_RECAUDACION";

        // ---- Aviso (HTTP 200, el llamador decide) ----
        public const string ExcedeLimiteAdvertencia = "CCH_EXCEDE_LIMITE_ADVERTENCIA";
        /// <summary>
        /// SaldoActualInsuficienteAdvertencia maps to 200, while SaldoInsuficiente below falls to
        /// 422. The two balance codes differ in status as well as in text.
        /// </summary>
        public const string SaldoActualInsuficienteAdvertencia = "CCH_SALDO_ACTUAL_INSUFICIENTE";
        public const string AutorizacionValida   = "CCH_AUTORIZACION_VALIDA";
        public const string EquivalenciaValida   = "CCH_EQUIV_OK";

        // ---- Solicitud o resolución inválida ----
        public const string SolicitudInvalida    = "CCH_SOLICITUD_INVALIDA";
        /// <summary>
        /// Most codes in this block are not named in any StatusHttp arm and fall to the default
        /// 422. Examples are OperacionInvalida, MontoInvalido, SobreLimite, SaldoInsuficiente and
        /// RequiereAutorizacion.
        /// </summary>
        public const string OperacionInvalida    = "CCH_OPERACION_INVALIDA";
        public const string MontoInvalido        = "CCH_MONTO_INVALIDO";
        public const string DocumentoInvalido    = "CCH_DOCUMENTO_INVALIDO";
        public const string CajaInexistente      = "CCH_CAJA_INEXISTENTE";
        public const string EmpresaDistinta      = "CCH_EMPRESA_DISTINTA";
        public const string NivelInvalido        = "CCH_NIVEL_INVALIDO";
        public const string CajaInactiva         = "CCH_CAJA_INACTIVA";
        public const string EsquemaPendiente     = "CCH_ESQUEMA_PENDIENTE";
        public const string ConfigSinVersion     = "CCH_CONFIG_SIN_VERSION";
        public const string ConfigInconsistente  = "CCH_CONFIG_INCONSISTENTE";
        public const string ConfigIncompleta     = "CCH_CONFIG_INCOMPLETA";
        public const string ConfigInvalida       = "CCH_CONFIG_INVALIDA";
        public const string SobreLimite          = "CCH_SOBRE_LIMITE";
        public const string RequiereOrdenAutorizada = "CCH_REQUIERE_ORDEN_AUTORIZADA";
        /// <summary>
        /// RequiereAutorizacion maps to 422 through the default arm, even though
        /// REQUERIR_AUTORIZACION is a decision that CajaChicaDecision.EsValida accepts.
        /// </summary>
        public const string RequiereAutorizacion = "CCH_REQUIERE_AUTORIZACION";
        public const string SaldoInsuficiente    = "CCH_SALDO_INSUFICIENTE";
        public const string GastoRepuesto        = "CCH_GASTO_REPUESTO";
        public const string AutorizacionRequerida = "CCH_AUTORIZACION_REQUERIDA";
        public const string AutorizacionNoRequerida = "CCH_AUTORIZACION_NO_REQUERIDA";
        public const string AutorizacionNoVigente = "CCH_AUTORIZACION_NO_VIGENTE";
        public const string AutorizacionOtraCaja = "CCH_AUTORIZACION_OTRA_CAJA";
        public const string AutorizacionOtroDocumento = "CCH_AUTORIZACION_OTRO_DOCUMENTO";
        public const string AutorizacionTipo = "CCH_AUTORIZACION_TIPO";
        public const string AutorizacionVersion = "CCH_AUTORIZACION_VERSION";
        public const string AutorizacionCondiciones = "CCH_AUTORIZACION_CONDICIONES";
        public const string AutorizacionYaVigente = "CCH_AUTORIZACION_YA_VIGENTE";
        public const string CondicionesCambiaron = "CCH_CONDICIONES_CAMBIARON";
        public const string AutorizadorNoAsignado = "CCH_AUTORIZADOR_NO_ASIGNADO";
        /// <summary>
        /// Segregacion is one of the four codes mapped to 403, with EmpresaDistinta,
        /// AutorizadorNoAsignado and ActorInvalido. EquivalenciaSegregacion is not among them and
        /// gets 422.
        /// </summary>
        public const string Segregacion          = "CCH_SEGREGACION";
        public const string SolicitanteDesconocido = "CCH_SOLICITANTE_DESCONOCIDO";
        public const string ActorInvalido        = "CCH_ACTOR_INVALIDO";
        public const string EquivalenciaSinAprobacion = "CCH_EQUIV_SIN_APROBACION";
        public const string EquivalenciaAprobadorNoAsignado = "CCH_EQUIV_APROBADOR_NO_ASIGNADO";
        public const string EquivalenciaSegregacion = "CCH_EQUIV_SEGREGACION";
        public const string EquivalenciaMonto = "CCH_EQUIV_MONTO";
        public const string EquivalenciaBeneficiario = "CCH_EQUIV_BENEFICIARIO";
        public const string EquivalenciaVersion = "CCH_EQUIV_VERSION";
        public const string EquivalenciaEmpresa = "CCH_EQUIV_EMPRESA";
        public const string MovimientoInexistente = "CCH_MOVIMIENTO_INEXISTENTE";
        public const string MovimientoInconsistente = "CCH_MOVIMIENTO_INCONSISTENTE";
        public const string MovimientoYaRegistrado = "CCH_MOVIMIENTO_YA_REGISTRADO";
        public const string MovimientoNoVigente  = "CCH_MOVIMIENTO_NO_VIGENTE";
        public const string DocumentoYaPagado    = "CCH_DOCUMENTO_YA_PAGADO";
        public const string DecisionNoPermite    = "CCH_DECISION_NO_PERMITE";
        public const string SustentoInvalido     = "CCH_SUSTENTO_INVALIDO";
        // ---- Fase A ----
        public const string ARutaCajaChica       = "CCH_A_RUTA_CAJA_CHICA";
        /// <summary>
        /// Within this phase ARutaCajaChica maps to 409, while ANoEsCajaChica and AOrdenInexistente
        /// fall to 422.
        /// </summary>
        public const string ANoEsCajaChica       = "CCH_A_NO_ES_CAJA_CHICA";
        public const string AEstadoOrden         = "CCH_A_ESTADO_ORDEN";
        public const string AOrdenHistoricaConEgreso = "CCH_A_ORDEN_HISTORICA_CON_EGRESO";
        public const string ACambioMedioPago     = "CCH_A_CAMBIO_MEDIO_PAGO";
        public const string AEgresoEnArqueo      = "CCH_A_EGRESO_EN_ARQUEO";
        public const string AAsientoInvalido     = "CCH_A_ASIENTO_INVALIDO";
        public const string AOrdenInexistente    = "CCH_A_ORDEN_INEXISTENTE";
        // ---- Fase B ----
        public const string BRutaLegacyNoPermitida = "CCH_RUTA_LEGACY_NO_PERMITIDA";
        public const string BMovimientoDeDocumento = "CCH_MOVIMIENTO_DE_DOCUMENTO";
        public const string BMovimientoSinClasificacion = "CCH_MOVIMIENTO_SIN_CLASIFICACION";
        public const string BCambioNoPermitido   = "CCH_CAMBIO_NO_PERMITIDO";
        public const string BReposicionEstadoInvalido = "CCH_REP_ESTADO_INVALIDO";
        public const string BReposicionClaveReutilizada = "CCH_REP_CLAVE_REUTILIZADA";
        public const string BFechaEnCierre       = "CCH_FECHA_EN_CIERRE";
        public const string SustentoNoVerificado = "CCH_SUSTENTO_NO_VERIFICADO";
        public const string SustentoYaCompleto   = "CCH_SUSTENTO_YA_COMPLETO";
        public const string SustentoDuplicado    = "CCH_SUSTENTO_DUPLICADO";
        public const string ReactivacionSriNoAdmitida = "CCH_REACTIVACION_SRI_NO_ADMITIDA";
        /// <summary>
        /// StatusHttp below matches exact code texts in three arms: six codes give 200, four give
        /// 403 and a fixed list gives 409. Everything else gives 422, including null, unknown codes
        /// and any code not listed. For example, "CCH_SEGREGACION" gives 403, "CCH_FECHA_EN_CIERRE"
        /// gives 409 and "CCH_SOBRE_LIMITE" gives 422. A new code must be added to an arm, or it
        /// becomes 422.
        /// </summary>
        public const string AsientoInvalido      = "CCH_ASIENTO_INVALIDO";

        /// <summary>Mapeo de código a HTTP.</summary>
        public static int StatusHttp(string? codigo) => codigo switch
        {
            Permitido or NoAplicaRecaudacion
                or ExcedeLimiteAdvertencia or SaldoActualInsuficienteAdvertencia
                or AutorizacionValida or EquivalenciaValida => 200,


            EmpresaDistinta or AutorizadorNoAsignado or Segregacion or ActorInvalido => 403,

            CondicionesCambiaron or MovimientoNoVigente or BReposicionClaveReutilizada or DocumentoYaPagado
                or DecisionNoPermite or ACambioMedioPago or BCambioNoPermitido
                or BReposicionEstadoInvalido or AsientoInvalido or AutorizacionNoVigente or AutorizacionYaVigente or BMovimientoDeDocumento
                or GastoRepuesto or AEstadoOrden or EsquemaPendiente
                or AutorizacionTipo or ARutaCajaChica or ConfigSinVersion or AEgresoEnArqueo
                or AAsientoInvalido or SustentoDuplicado or ConfigInconsistente or AutorizacionVersion or SustentoYaCompleto
                or AutorizacionOtraCaja or MovimientoInexistente or AutorizacionOtroDocumento
                or AutorizacionCondiciones or MovimientoInconsistente or MovimientoYaRegistrado or BRutaLegacyNoPermitida
                or AOrdenHistoricaConEgreso or BMovimientoSinClasificacion or ReactivacionSriNoAdmitida
                or BFechaEnCierre => 409,

            _ => 422
        };
    }

    /// <summary>
    /// Una fila de <c>ING.CAJA_CHICA_CIERRES</c>: el corte de una caja, su fondo,
    /// lo declarado y la auditoría del cierre y la reapertura.
    /// </summary>
    public class CajaChicaCierreDto
    {
        /// <summary>
        /// Closing and reopening times are nullable, with their user fields defaulting to "".
        /// FechaCorte is nullable here, unlike in CajaChicaEstadoFondoDto.
        /// </summary>
        public long IdCierre { get; set; }
        public int Codempresa { get; set; }
        public string Codcaja { get; set; } = "";
        public string Estado { get; set; } = "";
        public DateTime? FechaCorte { get; set; }
        public int PoliticaVersion { get; set; }
        public decimal? MontoFondo { get; set; }
        public decimal EfectivoEsperado { get; set; }
        public decimal EfectivoContado { get; set; }
        /// <summary>
        /// Stored as a separate value next to EfectivoEsperado and EfectivoContado. This type does
        /// not derive it from them.
        /// </summary>
        public decimal Diferencia { get; set; }
        public decimal PendienteSustento { get; set; }
        public decimal PendienteReposicion { get; set; }
        public decimal AutorizadoSinPagar { get; set; }
        public string Responsable { get; set; } = "";
        public DateTime? FechaCierre { get; set; }
        public string UsuarioCierra { get; set; } = "";
        public DateTime? FechaReapertura { get; set; }
        public string UsuarioReabre { get; set; } = "";
        public string MotivoReapertura { get; set; } = "";
        public string Observacion { get; set; } = "";
    }

    /// <summary>Filtro de lectura del panel: una empresa, opcionalmente una caja.</summary>
    public class CajaChicaPanelFiltroDto
    {
        /// <summary>
        /// Codcaja defaults to "" and Nivel is nullable. Because of that, "no level given" stays
        /// distinct from level 0, which is Recaudacion.
        /// </summary>
        public int Codempresa { get; set; }
        public string Codcaja { get; set; } = "";
        public int? Nivel { get; set; }
        public bool IncluirInactivas { get; set; }
    }

    /// <summary>
    /// Una caja completa para el panel de estado.
    /// </summary>
    public class CajaChicaPanelFilaDto
    {
        /// <summary>
        /// One box as the panel shows it: configuration, policy limits, balances, pending buckets,
        /// fund difference and last closing, plus whether the current actor is an authorizer.
        /// </summary>
        public string Codcaja { get; set; } = "";
        public string Nombre { get; set; } = "";
        public int Codempresa { get; set; }
        public int Nivel { get; set; }
        public string NivelNombre { get; set; } = "";
        public bool Inactiva { get; set; }
        public string EstadoConfiguracion { get; set; } = "";
        public int PoliticaVersion { get; set; }
        /// <summary>Fondo asignado. Nulo cuando el nivel no exige fondo.</summary>
        public decimal? MontoFondo { get; set; }
        public decimal? LimitePorGasto { get; set; }
        public decimal? UmbralAutorizacion { get; set; }
        public decimal Efectivo { get; set; }
        /// <summary>Egresos autorizados y todavía sin efecto en caja. NO es gasto.</summary>
        public decimal AutorizadoSinPagar { get; set; }
        /// <summary>Efectivo pagado y aún sin factura/sustento.</summary>
        public decimal PendienteSustento { get; set; }
        /// <summary>Gasto sustentado y aún sin reponer a la caja.</summary>
        public decimal PendienteReposicionElegible { get; set; }
        /// <summary>
        /// Amount only. The panel row does not carry the count that CajaChicaEstadoFondoDto keeps
        /// alongside it.
        /// </summary>
        public decimal ReposicionesSolicitadas { get; set; }
        /// <summary>Efectivo - fondo. Nulo cuando el nivel no exige fondo.</summary>
        public decimal? DiferenciaFondo { get; set; }
        public DateTime? UltimaReposicion { get; set; }
        public DateTime? FechaUltimoCierre { get; set; }
        public string Responsable { get; set; } = "";
        public string EstadoCierre { get; set; } = "";
        public bool ActorEsAutorizador { get; set; }
    }

    /// <summary>
    /// Un movimiento persistido para el panel administrativo.
    /// </summary>
    public class CajaChicaMovimientoReporteDto
    {
        /// <summary>
        /// Report row of a persisted movement. Nroorigen is a plain int, while DocumentoId is a
        /// nullable long, and the flag Anulado sits next to the text EstadoMovimiento.
        /// </summary>
        public int Codempresa { get; set; }
        public string Codcaja { get; set; } = "";
        public int Codmovimiento { get; set; }
        public DateTime Fecha { get; set; }
        public string Codtipo { get; set; } = "";
        public string Operacion { get; set; } = "";
        public string Origen { get; set; } = "";
        public string Naturaleza { get; set; } = "";
        public string DocumentoTipo { get; set; } = "";
        public int Nroorigen { get; set; }
        public long? DocumentoId { get; set; }
        public string Descripcion { get; set; } = "";
        public string Documento { get; set; } = "";
        public string Beneficiario { get; set; } = "";
        public string CentroCosto { get; set; } = "";
        public string CuentaIngresoEgreso { get; set; } = "";
        public decimal Monto { get; set; }
        public decimal MontoRepuesto { get; set; }
        public decimal MontoPendiente { get; set; }
        public string EstadoSustento { get; set; } = "";
        public string EstadoMovimiento { get; set; } = "";
        public bool Anulado { get; set; }
    }

    // ============================================================
    //  Configuración de caja
    // ============================================================

    /// <summary>
    /// Configuración de una caja leída para el panel de administración.
    /// </summary>
    public class CajaChicaPoliticaDto
    {
        /// <summary>
        /// Configuration of a box as read for administration. Version and VigenteDesde identify the
        /// policy version in force, and Asignaciones lists its authorizers.
        /// </summary>
        public int Codempresa { get; set; }
        public string Codcaja { get; set; } = "";
        public string NombreCaja { get; set; } = "";
        public int Nivel { get; set; }
        public bool Inactiva { get; set; }
        /// <summary>
        /// Same kind of number as the PoliticaVersion fields on other DTOs and as VersionAnterior
        /// and VersionNueva in the change result.
        /// </summary>
        public int Version { get; set; }
        public DateTime? VigenteDesde { get; set; }
        public decimal? MontoFondo { get; set; }
        public decimal? LimitePorGasto { get; set; }
        public decimal? UmbralAutorizacion { get; set; }
        /// <summary>
        /// Estado de la caja en su configuración vigente.
        /// </summary>
        public string EstadoConfiguracion { get; set; } = "";
        public string MotivoConfiguracion { get; set; } = "";
        public string Responsable { get; set; } = "";
        /// <summary>
        /// Autorizadores de la caja; vacía = sin autorizador asignado.
        /// </summary>
        public List<CajaChicaAsignacionDto> Asignaciones { get; set; } = new();
    }

    /// <summary>Un usuario que puede autorizar la caja.</summary>
    public class CajaChicaAsignacionDto
    {
        /// <summary>
        /// An authorizer assignment with a role, an active flag and a validity window in which
        /// VigenteHasta is null while the assignment is open.
        /// </summary>
        public long IdAsignacion { get; set; }
        public int Codempresa { get; set; }
        public string Codcaja { get; set; } = "";
        public string Usuario { get; set; } = "";
        public string Rol { get; set; } = "";
        /// <summary>
        /// Kept next to the validity dates. This type does not reconcile the flag with
        /// VigenteHasta.
        /// </summary>
        public bool Activo { get; set; }
        /// <summary>Desde cuándo autoriza.</summary>
        public DateTime VigenteDesde { get; set; }
        /// <summary>Null si sigue vigente.</summary>
        public DateTime? VigenteHasta { get; set; }
    }

    /// <summary>Cambio solicitado desde el panel de administración.</summary>
    public class CajaChicaPoliticaCambioDto
    {
        /// <summary>
        /// Requested configuration change. Limits are nullable so a field can be left without a
        /// value, and Autorizadores is a list of user names rather than assignment records.
        /// </summary>
        public int Codempresa { get; set; }
        public string Codcaja { get; set; } = "";
        public int Nivel { get; set; }
        /// <summary>Responsable de la caja.</summary>
        public string Responsable { get; set; } = "";
        public decimal? MontoFondo { get; set; }
        public decimal? LimitePorGasto { get; set; }
        public decimal? UmbralAutorizacion { get; set; }
        /// <summary>
        /// Usuarios autorizadores que se conservan tras el cambio.
        /// </summary>
        public List<string> Autorizadores { get; set; } = new();
        /// <summary>Explicación del cambio de configuración.</summary>
        public string Motivo { get; set; } = "";
        /// <summary>
        /// Nullable Guid, as in CajaChicaMovimientoRegistroDto, so a change can carry an identifier
        /// for one logical operation.
        /// </summary>
        public Guid? IdOperacionLogica { get; set; }
    }

    /// <summary>Resultado mínimo para experiencia administrativa.</summary>
    public class CajaChicaPoliticaCambioResultDto
    {
        /// <summary>
        /// VersionAnterior and VersionNueva are reported together with CreoVersion. The type itself
        /// does not enforce any relationship between the two numbers.
        /// </summary>
        public int VersionAnterior { get; set; }
        public int VersionNueva { get; set; }
        /// <summary>
        /// Campos que escribió este guardado.
        /// </summary>
        public List<string> CamposCambiados { get; set; } = new();

        /// <summary>
        /// True si se creó una versión nueva de la configuración.
        /// </summary>
        public bool CreoVersion { get; set; }

        /// <summary>True si cambió el responsable de caja.</summary>
        public bool CambioResponsable { get; set; }

        /// <summary>
        /// Autorizaciones pendientes invalidadas por el cambio.
        /// </summary>
        public int AutorizacionesInvalidadas { get; set; }
    }
}
