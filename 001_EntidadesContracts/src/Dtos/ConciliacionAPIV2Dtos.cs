/*
 * Defines the data shapes exchanged by the bank reconciliation API. These cover requests to match,
 * confirm, unmatch or ignore bank statement rows, to create movements or adjustment entries from
 * them, to save a reconciliation, to change its state or attach a PDF, and the results, catalogs,
 * diagnostic rows and report tables sent back. Apart from the IdempotencyKey accessors in
 * ConciliacionGuardarInputDto, ConciliacionEvidenciaPdfInputDto and ConciliacionEstadoInputDto,
 * the types hold no logic and every other member is a plain auto-property or field. Request types
 * carry a company code, and most also carry an IdempotencyKey. Several result types share Success
 * or ok, Code, TraceId and Retryable so callers can tell failures apart. Most strings start as ""
 * and lists as empty collections, so readers get empty values rather than null unless a member has
 * no initializer.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Counters for each outcome of one matching run. ok starts as true, so a result built without
    /// touching it reports success, and a failing run has to set ok to false explicitly.
    /// </summary>
    public class EjecutarMatchResultDto
    {
        public int exactos { get; set; }
        public int porFecha { get; set; }
        public int grupos { get; set; }
        public int autoConfirmados { get; set; }
        public int sinMatch { get; set; }
        public int ambiguos { get; set; }
        public int yaResueltos { get; set; }
        public bool ok { get; set; } = true;
        public string mensaje { get; set; } = "";
    }

    /// <summary>
    /// Confirms one pairing of coditem with codmovbanco. All strings default to "", so an omitted
    /// motivo, soporte or usuario arrives empty rather than null.
    /// </summary>
    public class ConfirmarMatchInputDto
    {
        public int codempresa { get; set; }
        public int coditem { get; set; }
        public int codmovbanco { get; set; }
        public bool manual { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string motivo { get; set; } = "";
        public string soporte { get; set; } = "";
        public string usuario { get; set; } = "";
    }

    /// <summary>
    /// Group variant of ConfirmarMatchInputDto: it names a single anchor movement in
    /// codmovbancoAncla instead of one codmovbanco, and it has no manual flag.
    /// </summary>
    public class ConfirmarMatchGrupoInputDto
    {
        public int codempresa { get; set; }
        public int coditem { get; set; }
        public int codmovbancoAncla { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string motivo { get; set; } = "";
        public string soporte { get; set; } = "";
        public string usuario { get; set; } = "";
    }

    /// <summary>
    /// Smallest request in this set: the item to unmatch, the company, the key and the user, with
    /// no reason or support text.
    /// </summary>
    public class DesmatchInputDto
    {
        public int codempresa { get; set; }
        public int coditem { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string usuario { get; set; } = "";
    }

    /// <summary>
    /// When the caller omits resolucion, it stays at its initializer of 4, the value the summary
    /// labels A_VERIFICAR; categoria, motivo and soporte default to empty.
    /// </summary>
    public class IgnorarFilaInputDto
    {
        public int codempresa { get; set; }
        public int coditem { get; set; }
        public string IdempotencyKey { get; set; } = "";
        /// <summary>1=A_CREAR, 2=DESCARTADO, 3=OTRO, 4=A_VERIFICAR.</summary>
        public int resolucion { get; set; } = 4;
        public string categoria { get; set; } = "";
        public string motivo { get; set; } = "";
        public string soporte { get; set; } = "";
        public string usuario { get; set; } = "";
    }

    /// <summary>
    /// Turns one statement item into a movement. codctabco, codtipo and codcuentaingresoegreso are
    /// plain strings with no validation here, so an omitted one arrives as "".
    /// </summary>
    public class CrearMovDesdeExtractoInputDto
    {
        public int codempresa { get; set; }
        public int coditem { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string codctabco { get; set; } = "";
        public string codtipo { get; set; } = "";
        public string codcuentaingresoegreso { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string usuario { get; set; } = "";
    }

    /// <summary>
    /// Adjustment entry request. codcentrocostos and codproyecto start empty;
    /// CuentaContableAjusteDto carries per-account requiereCentroCosto and requiereProyecto flags
    /// that sit alongside them.
    /// </summary>
    public class ContabilizarAjusteExtractoInputDto
    {
        public int codempresa { get; set; }
        public int coditem { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string codctabco { get; set; } = "";
        public string codtipo { get; set; } = "";
        public string codcuentacontrapartida { get; set; } = "";
        public string codcentrocostos { get; set; } = "";
        public string codproyecto { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string usuario { get; set; } = "";
        public string pc { get; set; } = "";
    }

    /// <summary>
    /// One catalog entry of movement types; operacion holds the D/C letter as a string and is empty
    /// when unset.
    /// </summary>
    public class TipoMovimientoAjusteDto
    {
        public string codtipo { get; set; } = "";
        public string nombre { get; set; } = "";
        public string operacion { get; set; } = "";  // D/C
    }

    /// <summary>
    /// Account entry in the adjustment catalog; both requiere flags default to false when not set.
    /// </summary>
    public class CuentaContableAjusteDto
    {
        public string codcuenta { get; set; } = "";
        public string descripcion { get; set; } = "";
        public bool requiereCentroCosto { get; set; }
        public bool requiereProyecto { get; set; }
    }

    /// <summary>
    /// ok defaults to false here, unlike EjecutarMatchResultDto, so a successful lookup must set
    /// it. tipos and cuentas start empty, so a failed lookup still returns empty lists rather than
    /// null.
    /// </summary>
    public class CatalogoAjusteExtractoDto
    {
        public bool ok { get; set; }
        public string mensaje { get; set; } = "";
        public string codcuentabanco { get; set; } = "";
        public string descripcionCuentaBanco { get; set; } = "";
        public List<TipoMovimientoAjusteDto> tipos { get; set; } = new List<TipoMovimientoAjusteDto>();
        public List<CuentaContableAjusteDto> cuentas { get; set; } = new List<CuentaContableAjusteDto>();
    }

    /// <summary>
    /// mensaje and the account strings start as "", but Code and TraceId have no initializer and
    /// stay null until assigned. Retryable defaults to false.
    /// </summary>
    public class ConciliacionAsistidaResultDto
    {
        public bool ok { get; set; }
        public string mensaje { get; set; } = "";
        public string operacion { get; set; } = "";
        public string cuentaDebe { get; set; } = "";
        public string cuentaHaber { get; set; } = "";
        public int codmovimiento { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public int numerocomprobante { get; set; }
        public int resolucion { get; set; }
        public decimal monto { get; set; }
    }

    /// <summary>
    /// encontrado defaults to false. In that state saldo is 0, codlote is 0 and fechamov is
    /// DateTime.MinValue, so readers should check encontrado before using them.
    /// </summary>
    public class SaldoFinalExtractoDto
    {
        public bool encontrado { get; set; }
        public string mensaje { get; set; } = "";
        public string nombrearchivo { get; set; } = "";
        public decimal saldo { get; set; }
        public DateTime fechamov { get; set; }
        public int codlote { get; set; }
        public string ordensaldo { get; set; } = "";
    }

    /// <summary>
    /// Generic table: Columnas holds the header names and each inner list of Filas is one row of
    /// untyped cells. Nothing in the type forces a row to have as many cells as there are columns.
    /// </summary>
    public class ConciliacionAsistidaTablaDto
    {
        public List<string> Columnas { get; set; } = new List<string>();
        public List<List<object>> Filas { get; set; } = new List<List<object>>();
    }

    /// <summary>
    /// Reconciliation header with its amounts held as double. codlote is nullable, so "no lot" is
    /// null rather than 0. The three signature names start as "", while codctabco has no
    /// initializer and starts null.
    /// </summary>
    public class ConciliacionBancariaDto
    {
        public int codconciliacion { get; set; }
        public string codctabco { get; set; }
        public double saldoConciliado { get; set; }
        public DateTime fecha { get; set; }
        public int codempresa { get; set; }
        public double saldoBancos { get; set; }
        public double saldoMayor { get; set; }
        public double extractoBco { get; set; }
        public int estado { get; set; }
        public int version { get; set; }
        public int? codlote { get; set; }
        // Firma de revisor (v3)
        public string elaboradoPor { get; set; } = "";
        public string revisadoPor { get; set; } = "";
        public string aprobadoPor { get; set; } = "";
    }

    /// <summary>
    /// Listing view holding a subset of the ConciliacionBancariaDto fields, with the same double
    /// amounts.
    /// </summary>
    public class ConciliacionBancariaListaDto
    {
        public int codconciliacion { get; set; }
        public string codctabco { get; set; }
        public DateTime fecha { get; set; }
        public double saldoConciliado { get; set; }
        public double saldoBancos { get; set; }
        public double saldoMayor { get; set; }
    }

    // --- v2 reportes ---
    public class ConciliacionBancariaReporteFechasResultDto
    {
        /// <summary>
        /// Both tables are created up front, so a report with no data still returns non-null
        /// Detalle and Resumen.
        /// </summary>
        public GalvefenTablaDto Detalle { get; set; } = new GalvefenTablaDto();
        public GalvefenTablaDto Resumen { get; set; } = new GalvefenTablaDto();
    }

    public class ConciliacionBancariaTablasResultDto
    {
        /// <summary>
        /// Tablas starts empty, so callers can enumerate it without a null check.
        /// </summary>
        public List<GalvefenTablaDto> Tablas { get; set; } = new List<GalvefenTablaDto>();
    }

    // --- Vincular: el "es distinto" enlaza al registro real ---
    public class ConciliacionBancariaVincularInputDto
    {
        public int nroComprobante { get; set; }              // comp. conciliado actual (ORIGEN)
        public int codmovimiento { get; set; }               // fila del extracto
        public int codempresa { get; set; }
        public string nuevoOrigen { get; set; }              // 'I'cobro 'C'pago 'T'traspaso
        /// <summary>
        /// nuevaFecha is a non-nullable DateTime, so a request that omits it carries
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime nuevaFecha { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string usuario { get; set; } = "";
        public string detalle { get; set; } = "";
        public string pc { get; set; } = "";
    }

    /// <summary>
    /// Identifies the comprobante by number plus mesActual and anioActual. Unlike the Vincular
    /// request, it has no IdempotencyKey, usuario or pc.
    /// </summary>
    public class ConciliacionBancariaCorregirFechaComprobanteInputDto
    {
        public int nroComprobante { get; set; }
        public int mesActual { get; set; }
        public int anioActual { get; set; }
        public DateTime nuevaFecha { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Neither account string has an initializer, so an omitted cuentaOrigen or cuentaDestino
    /// arrives as null, not "".
    /// </summary>
    public class ConciliacionBancariaCorregirCuentaComprobanteInputDto
    {
        public int nroComprobante { get; set; }
        public string cuentaOrigen { get; set; }             // cuenta actual a quitar
        public string cuentaDestino { get; set; }            // cuenta correcta a poner
        public int codempresa { get; set; }
    }

    // --- concbanco_simple: botones manuales ---
    public class ConcSimpleResultDto
    {
        /// <summary>
        /// Success defaults to false and PasoQueFallo stays null until assigned, while
        /// IdempotencyKey starts as "".
        /// </summary>
        public bool Success { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string PasoQueFallo { get; set; }
    }

    // --- GuardarConciliacionV3 ---
    public class ConciliacionMovItemDto
    {
        /// <summary>
        /// Each item gives both the previous and the new reconciliation state of one codmovimiento,
        /// along with amount, dates and linking data. ConciliacionAvanceMovDto carries the same
        /// state pair without any of those extras.
        /// </summary>
        public int codmovimiento { get; set; }
        public decimal monto { get; set; }             // magnitud (neto con signo via Tipos.operacion)
        public int conciliadoOld { get; set; }          // estado previo (4=pendiente banco)
        public int conciliadoNew { get; set; }          // 1 concil / 2 tránsito / 3 sol.retiro
        public DateTime fechaConcil { get; set; }       // fecha de la conciliación
        public DateTime fecha { get; set; }             // fecha del movimiento (toma de vigencia)
        public string operacion { get; set; } = "";    // D/C del tipo de movimiento
        public string tipo { get; set; } = "";          // multi-tipo (CO/MBC/...) para el whitelist de vínculo
        public string documento { get; set; } = "";     // nrocomprobante (bridge) → resuelve registro real
        public string descripcion { get; set; } = "";
    }

    /// <summary>
    /// Save request for one reconciliation: header amounts as decimal, the borrador and exists
    /// flags, start and continuity exceptions, log data and the list of movement changes.
    /// </summary>
    public class ConciliacionGuardarInputDto
    {
        public int codempresa { get; set; }
        public string codctabco { get; set; } = "";
        public int codconciliacion { get; set; }
        public DateTime fecha { get; set; }
        public bool chkborrador { get; set; }          // borrador: no tocar bancodetalle/migración
        public bool existConciliacion { get; set; }    // ya existe → UPDATE
        public decimal saldoConciliado { get; set; }
        public decimal saldoBancos { get; set; }
        public decimal saldoMayor { get; set; }
        public decimal extractoBco { get; set; }
        /// <summary>
        /// Two stores hold the key: the private _idempotencyKey filled by this setter, and the
        /// public idempotencyKey field that can also be assigned directly. The getter prefers the
        /// private one and falls back to the field.
        /// </summary>
        public string IdempotencyKey
        {
            get
            {
                // A key of only blanks counts as absent, so "  " in the private store makes the
                // getter fall through to the public field.
                if (!string.IsNullOrWhiteSpace(_idempotencyKey))
                    return _idempotencyKey;
                // The ?? "" covers the public field having been set to null directly, so the
                // getter never returns null.
                return idempotencyKey ?? "";
            }
            // Writes the same value to both stores and turns null into "". Example: setting "K1"
            // leaves both at "K1". If the field alone is later set to "K2", the getter still
            // returns "K1", because a non-blank private value wins.
            set => _idempotencyKey = idempotencyKey = value ?? "";
        }
        /// <summary>
        /// Each of these two flags travels with its own free-text field: arranqueMotivo for the
        /// start flag and continuidadDetalle for the continuity one. Both texts default to "".
        /// </summary>
        public bool arranqueAceptaPendientesAnteriores { get; set; }
        public string arranqueMotivo { get; set; } = "";
        public bool continuidadExcepcion { get; set; }
        public string continuidadDetalle { get; set; } = "";
        /// <summary>
        /// Only the IdempotencyKey setter writes this field; it stays "" when a caller fills just
        /// the public field.
        /// </summary>
        private string _idempotencyKey = "";
        public string idempotencyKey = ""; // v4 JSON puede venir en minúsculas; unificamos con as_registrar_idempotencia
        public string usuario { get; set; } = "";
        public string accionLog { get; set; } = "";    // nueva/editada/eliminada (log)
        public string pc { get; set; } = "";
        /// <summary>
        /// Starts empty, so a save carrying no movement changes sends an empty list rather than
        /// null.
        /// </summary>
        public List<ConciliacionMovItemDto> movimientos { get; set; } = new List<ConciliacionMovItemDto>();
    }

    /// <summary>
    /// Save outcome plus recomputed totals and counts. Mensaje, Code, TraceId and PasoQueFallo have
    /// no initializer and are null until assigned, while IdempotencyKey starts as "". Centinela,
    /// EsTemporal and Retryable default to false.
    /// </summary>
    public class ConciliacionGuardarResultDto
    {
        public bool Success { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string PasoQueFallo { get; set; }
        public int CodconciliacionAsignado { get; set; }
        public bool Centinela { get; set; }
        public bool EsTemporal { get; set; }
        public string Mensaje { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public decimal SaldoInicial { get; set; }
        public decimal IngresosConciliados { get; set; }
        public decimal EgresosConciliados { get; set; }
        public decimal NetoConciliado { get; set; }
        public decimal SaldoFinalConciliado { get; set; }
        public decimal Extracto { get; set; }
        public decimal Diferencia { get; set; }
        public int Codlote { get; set; }
        public int Estado { get; set; }
        public int Version { get; set; }
        public int FilasExtracto { get; set; }
        public int FilasPendientes { get; set; }
    }

    /// <summary>
    /// PDF upload request. contenido defaults to the shared empty array, so a length check works
    /// without a null test.
    /// </summary>
    public class ConciliacionEvidenciaPdfInputDto
    {
        public int codempresa { get; set; }
        public int codconciliacion { get; set; }
        public int version { get; set; }
        public byte[] contenido { get; set; } = Array.Empty<byte>();
        public string nombrearchivo { get; set; } = "";
        /// <summary>
        /// Same two-store key as ConciliacionGuardarInputDto: a non-blank value from the setter
        /// wins, otherwise the public field is used, and null becomes "".
        /// </summary>
        public string IdempotencyKey
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_idempotencyKey))
                    return _idempotencyKey;
                return idempotencyKey ?? "";
            }
            set => _idempotencyKey = idempotencyKey = value ?? "";
        }
        private string _idempotencyKey = "";
        public string idempotencyKey = "";
        public string usuario { get; set; } = "";
    }

    /// <summary>
    /// State-change request. accion and motivo default to "" and are not constrained by the type.
    /// </summary>
    public class ConciliacionEstadoInputDto
    {
        public int codempresa { get; set; }
        public int codconciliacion { get; set; }
        /// <summary>
        /// Same key resolution as the other two requests with a private and public key: a non-blank
        /// setter value first, then the public field, and never null.
        /// </summary>
        public string IdempotencyKey
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_idempotencyKey))
                    return _idempotencyKey;
                return idempotencyKey ?? "";
            }
            set => _idempotencyKey = idempotencyKey = value ?? "";
        }
        private string _idempotencyKey = "";
        public string idempotencyKey = "";
        public string accion { get; set; } = "";
        public string motivo { get; set; } = "";
        public string usuario { get; set; } = "";
    }

    /// <summary>
    /// Stored evidence record. codevidencia is long, and esvigente is an int rather than a bool;
    /// contenido starts as an empty array.
    /// </summary>
    public class ConciliacionEvidenciaPdfDto
    {
        public long codevidencia { get; set; }
        public int codempresa { get; set; }
        public int codconciliacion { get; set; }
        public int version { get; set; }
        public int tipo { get; set; }
        public byte[] contenido { get; set; } = Array.Empty<byte>();
        public string nombrearchivo { get; set; } = "";
        public string mime { get; set; } = "";
        public string hashsha256 { get; set; } = "";
        public string usuario { get; set; } = "";
        public DateTime fechageneracion { get; set; }
        public int esvigente { get; set; }
    }

    /// <summary>
    /// Code and TraceId start null, while Mensaje and HashSha256 start as "".
    /// </summary>
    public class ConciliacionEstadoResultDto
    {
        public bool Success { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public int Estado { get; set; }
        public int Version { get; set; }
        public string Mensaje { get; set; } = "";
        public string HashSha256 { get; set; } = "";
    }

    public class ConcFechasFilaInputDto
    {
        /// <summary>
        /// Members are grouped by the action that reads them: a date change, the comprobante
        /// mapping with its seven corregir flags, and the crossed-account swap. Any member left
        /// unset stays 0, false or "".
        /// </summary>
        public int codempresa { get; set; }
        public int codmovimiento { get; set; }
        public DateTime nuevaFecha { get; set; }                   // sql_fecha
        public int codMovPartner { get; set; }                      // >0: (1)/(3); 0: (2)
        public string IdempotencyKey { get; set; } = "";
        // → Botón D: mapeo de comprobante (antes Excel)
        public int nroOrigen { get; set; }                          // comp. del extracto (valida unicidad)
        public int nroDocAdel { get; set; }                         // comp. existente a corregir
        public int nroComprobante { get; set; }                     // asiento contable a corregir
        public int mesComp { get; set; }
        public int anioComp { get; set; }
        // flags (Excel: C=MB,D=MC,E=COBRO,F=PAGO,G=DEPOSITO,H=COMP,I=CUENTACRUZADA)
        public bool corregirMB { get; set; }
        public bool corregirMC { get; set; }
        public bool corregirCobro { get; set; }
        public bool corregirPago { get; set; }
        public bool corregirDeposito { get; set; }
        public bool corregirComprobante { get; set; }
        public bool corregirCuentaCruzada { get; set; }
        // → Botón F: cuenta cruzada
        public string origen { get; set; } = "";                    // sql_origen (T/I/C/D/R/P)
        public string ctaErronea { get; set; } = "";                // sql_ctaerronea (a reemplazar)
        public string ctaBanco { get; set; } = "";                  // sql_ctabco (banco del extracto)
        // Actividad (cbo_tipo) — opcional
        public string usuario { get; set; } = "";
        public string detalleActividad { get; set; } = "";
        public string pc { get; set; } = "";
    }

    /// <summary>
    /// Cancel request for a comprobante number. detalle and pc default to "".
    /// </summary>
    public class ConciliacionBancariaAnularInputDto
    {
        public int nroComprobante { get; set; }               // comprobante CB a anular
        public int codempresa { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string usuario { get; set; } = "";
        public string detalle { get; set; } = "";
        public string pc { get; set; } = "";
    }

    /// <summary>
    /// Carries masked account and routing strings next to the unmasked codcuenta and codbanco.
    /// tipoCuenta keeps the raw value and tipoCuentaEtiqueta its display text.
    /// </summary>
    public class ConciliacionIdentidadCuentaUsaDto
    {
        public string codcuenta { get; set; } = "";
        public string cuentaEnmascarada { get; set; } = "";
        public string codbanco { get; set; } = "";
        public string banco { get; set; } = "";
        public string titular { get; set; } = "";          // opcional
        public string tipoCuenta { get; set; } = "";       // raw
        public string tipoCuentaEtiqueta { get; set; } = "";
        public string routingAbaEnmascarado { get; set; } = "";
        public bool inactiva { get; set; }
    }

    /// <summary>
    /// codconciliacion, mes and anio are nullable, so a log entry can be written without a
    /// reconciliation or period. The strings have no initializer and default to null.
    /// </summary>
    public class ConciliacionBancariaLogInsertarDto
    {
        public int codempresa { get; set; }
        public int? codconciliacion { get; set; }
        public string usuario { get; set; }
        public string accion { get; set; }
        public string detalle { get; set; }
        public string codctabco { get; set; }
        public int? mes { get; set; }
        public int? anio { get; set; }
    }

    /// <summary>Motor de diagnóstico de desvinculación banco↔diario para un rango de fechas.</summary>
    public class ConciliacionBancoDiagnosticoInputDto
    {
        /// <summary>
        /// SoloProblemas defaults to true, so only problem rows are asked for unless the caller
        /// clears it. AnioAbierto has a fixed default and must be set for any other year.
        /// </summary>
        public int Codempresa { get; set; }
        public DateTime Desde { get; set; }
        public DateTime Hasta { get; set; }
        public bool SoloProblemas { get; set; } = true;
        public int AnioAbierto { get; set; } = 2026;
    }

    public class ConciliacionBancoDiarioFilaDto
    {
        /// <summary>
        /// One bank-versus-journal row. Diario and DiarioFecha are nullable, so a bank movement can
        /// appear with no journal entry. DiarioNroorigen is long while MovNroorigen is int.
        /// </summary>
        public int Codempresa { get; set; }
        public int Severidad { get; set; }
        public string Estado { get; set; } = "";
        public bool AnioCerrado { get; set; }
        public int Mov { get; set; }
        public DateTime MovFecha { get; set; }
        public string CtaBanco { get; set; } = "";
        public decimal MontoBanco { get; set; }
        public int MovNroorigen { get; set; }
        public int? Diario { get; set; }
        public DateTime? DiarioFecha { get; set; }
        public long DiarioNroorigen { get; set; }
        public string CtaContable { get; set; } = "";
        public string Codtipo { get; set; } = "";
        public int Lineas { get; set; }
        public decimal Debe { get; set; }
        public decimal Haber { get; set; }
        public decimal NetoEnCta { get; set; }
        public decimal Dif { get; set; }
        public bool CompBasura { get; set; }
        public string MovOrigen { get; set; } = "";
        public string MovDescr { get; set; } = "";
        public string DiarioOrigen { get; set; } = "";
        public string ClaveDedupe { get; set; } = "";
    }

    public class ConciliacionBancoDiagnosticoResultDto
    {
        /// <summary>
        /// Filas and Resumen start empty and Error starts as "", so a failed run still returns both
        /// lists.
        /// </summary>
        public bool Success { get; set; }
        public int Codempresa { get; set; }
        public DateTime Desde { get; set; }
        public DateTime Hasta { get; set; }
        public string Error { get; set; } = "";
        public List<ConciliacionBancoDiarioFilaDto> Filas { get; set; } = new List<ConciliacionBancoDiarioFilaDto>();
        public List<ConciliacionBancoResumenCuentaDto> Resumen { get; set; } = new List<ConciliacionBancoResumenCuentaDto>();
    }

    public class ConciliacionBancoResumenCuentaDto
    {
        /// <summary>
        /// Totals for one CtaBanco and CtaContable pair: a count, the summed difference and the
        /// highest severity.
        /// </summary>
        public string CtaBanco { get; set; } = "";
        public string CtaContable { get; set; } = "";
        public int Hallazgos { get; set; }
        public decimal DifTotal { get; set; }
        public int SeveridadMaxima { get; set; }
    }

    public class ConciliacionAnularHuerfanoInputDto
    {
        /// <summary>
        /// Ejecutar defaults to false. The matching result type reports Simulacion and Aplicado
        /// separately.
        /// </summary>
        public int Codempresa { get; set; }
        public int Codmovimiento { get; set; }
        public bool Ejecutar { get; set; }
        public string Motivo { get; set; } = "";
        public int AnioAbierto { get; set; } = 2026;
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>Resultado tipado de la anulación de asiento huérfano.</summary>
    public class ConciliacionAnularHuerfanoResultDto
    {
        /// <summary>
        /// Unlike most results here, Code and PasoQueFallo start as empty strings rather than null.
        /// </summary>
        public bool Success { get; set; }
        public bool Simulacion { get; set; }
        public bool Aplicable { get; set; }
        public string Error { get; set; } = "";
        public string Code { get; set; } = "";
        public string PasoQueFallo { get; set; } = "";
        public int Comprobante { get; set; }
        public long Nroorigen { get; set; }
        public int Anio { get; set; }
        public int Lineas { get; set; }
        public decimal SaleDelMayor { get; set; }
        public string Veredicto { get; set; } = "";
        public string Origen { get; set; } = "";
        public string CtaContable { get; set; } = "";
        public string Mecanismo { get; set; } = "";
        public bool Aplicado { get; set; }
    }

    /// <summary>Reporte de desincronización entre las marcas de conciliado y los asientos.</summary>
    public class ConciliacionDesincronizacionResultDto
    {
        /// <summary>
        /// Every table starts as a new GalvefenTablaDto, so sections with no cases are empty rather
        /// than null. Code and TraceId have no initializer.
        /// </summary>
        public bool Success { get; set; }
        public string Code { get; set; }                  // OK | ANIO_CERRADO | NO_VIGENTE
        public string TraceId { get; set; }
        public string Mensaje { get; set; } = "";
        public int codempresa { get; set; }
        public int anio { get; set; }
        public int mes { get; set; }                      // 0 = todo el año
        public int TotalCasos { get; set; }
        public string codctabco { get; set; } = "";       // "" = todas
        public GalvefenTablaDto SinMarcar { get; set; } = new GalvefenTablaDto(); // diario asentado + NO marcado + sin mark activa
        public GalvefenTablaDto DetalleAnulado { get; set; } = new GalvefenTablaDto(); // solo reporte: detalle 'A'
        public GalvefenTablaDto MarcadoHuerfano { get; set; } = new GalvefenTablaDto(); // solo reporte: mark vigente con detalle 'A'
        public GalvefenTablaDto FueraDelDetalle { get; set; } = new GalvefenTablaDto(); // solo reporte: diario sin asiento de origen
        public GalvefenTablaDto Cadena { get; set; } = new GalvefenTablaDto();
        public GalvefenTablaDto Duplicados { get; set; } = new GalvefenTablaDto(); // asientos duplicados
        public GalvefenTablaDto Resumen { get; set; } = new GalvefenTablaDto();   // sanidad de la conciliación
        public GalvefenTablaDto MarcasDesactualizacion { get; set; } = new GalvefenTablaDto();
        /// <summary>Semáforo calculado por SQL (VERDE/AMARILLO/ROJO) + texto humano.</summary>
        public string Semaforo { get; set; } = "VERDE";
        /// <summary>
        /// Diagnostico starts empty while Semaforo starts at VERDE, so a result that is never
        /// filled in reads as green with no text.
        /// </summary>
        public string Diagnostico { get; set; } = "";
    }

    public class MovimientoConciliadoDto
    {
        /// <summary>
        /// One movement with the reconciliation it belongs to; the year, month and state fields
        /// describe that reconciliation, not the movement.
        /// </summary>
        public int codmovimiento { get; set; }
        public DateTime fecha { get; set; }
        public decimal monto { get; set; }
        public int codconciliacion { get; set; }
        public int anioConciliacion { get; set; }
        public int mesConciliacion { get; set; }
        public int estadoConciliacion { get; set; }
        public string codcuentabancaria { get; set; } = "";
        public string codtipo { get; set; } = "";
        public string documento { get; set; } = "";
        public string descripcion { get; set; } = "";
    }

    public class MovimientosConciliadosResultDto
    {
        /// <summary>
        /// TieneConciliados is a separate flag set independently of Movimientos, which starts
        /// empty.
        /// </summary>
        public bool Success { get; set; }
        public int codempresa { get; set; }
        public int coddocumento { get; set; }
        public bool TieneConciliados { get; set; }
        public string Mensaje { get; set; } = "";
        public List<MovimientoConciliadoDto> Movimientos { get; set; } = new List<MovimientoConciliadoDto>();
    }

    public class AuditarAnulacionConciliadoInputDto
    {
        /// <summary>
        /// codmovimientos starts empty; origen, motivo, usuario and pc default to "".
        /// </summary>
        public int codempresa { get; set; }
        public int coddocumento { get; set; }
        public List<int> codmovimientos { get; set; } = new List<int>();
        public string origen { get; set; } = "";
        public string motivo { get; set; } = "";
        public string usuario { get; set; } = "";
        public string pc { get; set; } = "";
    }

    public class AuditarAnulacionConciliadoResultDto
    {
        /// <summary>
        /// The three counters default to 0, while Code and TraceId start null.
        /// </summary>
        public bool Success { get; set; }
        public string Code { get; set; }
        public string Mensaje { get; set; } = "";
        public string TraceId { get; set; }
        public int MovimientosAuditados { get; set; }
        public int MarcasCreadas { get; set; }
        public int LogsEscritos { get; set; }
    }

    public class AvisoPeriodoConciliadoDto
    {
        /// <summary>
        /// Hay defaults to false; the other fields only describe a period when it is true.
        /// </summary>
        public bool Hay { get; set; }
        public string codctabco { get; set; } = "";
        public int codconciliacion { get; set; }
        public int anio { get; set; }
        public int mes { get; set; }
        public int estadoConciliacion { get; set; }  // 1=cerrada, 0=abierta
        public string Mensaje { get; set; } = "";
    }

    public class ConciliacionPeriodoConciliableDto
    {
        /// <summary>
        /// Both boolean verdicts default to false. The two month lists start empty, so readers can
        /// iterate them without null checks.
        /// </summary>
        public bool PuedeConciliar { get; set; }
        public bool RequiereConfirmacion { get; set; }
        public bool EsPrimeraDeLaCuenta { get; set; }
        public int Piso { get; set; }
        public int UltimoPeriodo { get; set; }
        public int SiguienteEsperado { get; set; }
        public int PrimerSalteado { get; set; }
        public int PrimerConciliablePendiente { get; set; }
        public int MovimientosPendientesAntes { get; set; }
        public decimal NetoPendientesAntes { get; set; }
        public string Motivo { get; set; } = "";
        public string Mensaje { get; set; } = "";
        public List<int> MesesSalteados { get; set; } = new List<int>();
        public List<int> MesesConPendientesAntes { get; set; } = new List<int>();
    }

    public class ConciliacionResumenReporteDto
    {
        public GalvefenTablaDto Cabecera { get; set; } = new GalvefenTablaDto();
        public GalvefenTablaDto Categorias { get; set; } = new GalvefenTablaDto();
        public GalvefenTablaDto Pendientes { get; set; } = new GalvefenTablaDto();
        public GalvefenTablaDto Movimientos { get; set; } = new GalvefenTablaDto();
    }

    public class ConciliacionAvanceMovDto
    {
        /// <summary>
        /// A conciliadoNew of 0 takes a movement out of the reconciliation, per the values listed
        /// for this field.
        /// </summary>
        public int codmovimiento { get; set; }
        public int conciliadoOld { get; set; } // estado previo (4 = pendiente)
        public int conciliadoNew { get; set; } // 1 = concil., 2 = tránsito, 3 = sol.rets., 0 = quitar
    }

    public class ConciliacionAvanceInputDto
    {
        /// <summary>
        /// Progress request scoped by account, year, month and reconciliation; movimientos starts
        /// empty.
        /// </summary>
        public int codempresa { get; set; }
        public string codctabco { get; set; } = "";
        public int anio { get; set; }
        public int mes { get; set; }
        public int codconciliacion { get; set; }
        public List<ConciliacionAvanceMovDto> movimientos { get; set; } = new List<ConciliacionAvanceMovDto>();
    }

    public class ConciliacionAvanceResultDto
    {
        /// <summary>
        /// Unlike most results here, Code and TraceId start as "" instead of null. The three
        /// counters default to 0.
        /// </summary>
        public bool Success { get; set; }
        public int Marcados { get; set; }       // conciliado=1
        public int Desmarcados { get; set; }    // conciliado=0
        public int SinCambio { get; set; }
        public string Mensaje { get; set; } = "";
        public string Code { get; set; } = "";
        public string TraceId { get; set; } = "";
    }
}
