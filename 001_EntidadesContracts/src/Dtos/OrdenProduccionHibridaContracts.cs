/*
 * Data shapes for the Oph order flow. They cover an atomic input and result, the order row with
 * real and budget costs, and inputs and rows for requisitions, hours, staff assignment, pool
 * hours, reversal, activity drivers, alerts, contribution-margin analysis and manual material
 * costing. Inputs carry usuario, and several also carry a clave string. Row DTOs add ids and,
 * where cancellable, an anulada flag with its date, user and reason. OphFilaDto is the one class
 * with logic: read-only properties derive total, unit, budget and variance figures from its stored
 * cost fields.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>Entrada atómica del flujo automático OPH.</summary>
    public class OphAtomicoInputDto
    {
        public int Codempresa { get; set; }
        public int Ordenid { get; set; }
        public string Modo { get; set; } = "";
        /// <summary>
        /// Null until set; the other input fields default to empty strings or 0.
        /// </summary>
        public OphCabeceraDto Cabecera { get; set; }

        public string IdempotencyKey { get; set; } = "";
    }

    public class OphCabeceraDto
    {
        public string codarticulo { get; set; } = "";
        public string codalmacenpt { get; set; } = "";
        public decimal cantidadplanificada { get; set; }
        public string descripcion { get; set; } = "";
        public string usuario { get; set; } = "";
        public DateTime? fechacosto { get; set; }
    }

    public class OphAtomicoResultDto
    {
        public bool Success { get; set; }
        public int Ordenid { get; set; }
        public string Numero { get; set; }
        public int Recetaid { get; set; }
        public string Estado { get; set; }
        /// <summary>
        /// Starts as an empty list, so a result with no alerts still exposes a non-null Alertas.
        /// </summary>
        public List<OphAlertaDto> Alertas { get; set; } = new List<OphAlertaDto>();

        // Trazabilidad tipada (Clean Code / Testable Code)
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int SqlNumber { get; set; }

        // Smart Backend — contabilización automática
        public bool ContabilizadoOk { get; set; }
        public int? NumeroComprobante { get; set; }
        public string ContabError { get; set; }
    }

    /// <summary>
    /// Stores the order header, the real cost parts, the per-unit budget parts and the accounting
    /// state. The properties at the end recompute from those on every read and have no setters, so
    /// they cannot be assigned and always reflect the current stored values.
    /// </summary>
    public class OphFilaDto
    {
        public int codempresa { get; set; }
        public int ordenid { get; set; }
        public string numero { get; set; } = "";
        public int recetaid { get; set; }
        public string codarticulo { get; set; } = "";
        public decimal cantidadplanificada { get; set; }
        public decimal cantidadproducida { get; set; }
        public string estado { get; set; } = "";
        public DateTime? fechaapertura { get; set; }
        public DateTime? fechacierre { get; set; }
        public string codalmacenpt { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string usuario { get; set; } = "";

        // Costo real — capa 2
        public decimal costorealmateriales { get; set; }
        public decimal costorealmod { get; set; }
        public decimal costorealcif { get; set; }
        /// <summary>
        /// Added to costorealcif by costorealcifajustado. It is a signed decimal, so a negative
        /// adjustment lowers the adjusted CIF.
        /// </summary>
        public decimal ajustecif { get; set; }
        /// <summary>
        /// Example: costorealcif 150 and ajustecif −50 give 100.
        /// </summary>
        public decimal costorealcifajustado { get { return costorealcif + ajustecif; } }
        public DateTime? fechacosto { get; set; }
        public long planversioncifid { get; set; }

        // Presupuesto — capa 3
        public decimal cifpresupuesto { get; set; }
        public decimal costopresupuestomaterialesunit { get; set; }
        public decimal costopresupuestomodunit { get; set; }
        public decimal costopresupuestocifunit { get; set; }
        public decimal horasmodpresupuestounit { get; set; }
        public decimal tarifamodpresupuestounit { get; set; }

        // Contabilización — smart backend
        public DateTime? fecha { get; set; }
        public bool contabilizada { get; set; }
        public int? numerocomprobante { get; set; }

        // Calculados
        public decimal costorealtotal { get { return costorealmateriales + costorealmod + costorealcifajustado; } }
        /// <summary>
        /// costorealtotal is costorealmateriales + costorealmod + costorealcifajustado, and this
        /// property divides it by cantidadproducida. Example: 600 + 200 + 100 = 900, and with 10
        /// produced the unit cost is 90. When cantidadproducida is 0 or negative it returns 0, so
        /// no division by zero occurs.
        /// </summary>
        public decimal costorealunit
        {
            get { return cantidadproducida > 0 ? costorealtotal / cantidadproducida : 0m; }
        }
        public decimal costopresupuestounit
        {
            // Sums the three per-unit budget parts, e.g. 50 + 20 + 10 = 80.
            // horasmodpresupuestounit, tarifamodpresupuestounit and cifpresupuesto do not enter
            // this sum.
            get { return costopresupuestomaterialesunit + costopresupuestomodunit + costopresupuestocifunit; }
        }
        public decimal costopresupuestototal
        {
            // Multiplies the unit budget by cantidadproducida once it is positive, and by
            // cantidadplanificada otherwise. Example: 80 × 10 = 800, or with nothing produced and
            // 12 planned, 80 × 12 = 960. Before production the budget is therefore nonzero even
            // though costorealunit is 0.
            get { return costopresupuestounit * (cantidadproducida > 0 ? cantidadproducida : cantidadplanificada); }
        }
        /// <summary>
        /// Positive when real cost exceeds budget, e.g. 900 − 800 = 100; negative when it comes in
        /// under.
        /// </summary>
        public decimal varianzacosto { get { return costorealtotal - costopresupuestototal; } }
        public decimal varianzapct
        {
            // Variance as a percentage of the budget total: 100 / 800 × 100 = 12.5. A zero budget
            // returns 0 instead of dividing, so a result of 0 covers both a zero budget and an
            // exact match.
            get { return costopresupuestototal != 0 ? (varianzacosto / costopresupuestototal) * 100m : 0m; }
        }
    }

    public class OphRequisicionInputDto
    {
        public string codarticulo { get; set; } = "";
        public string codalmacen { get; set; } = "";
        public decimal cantidad { get; set; }
        public string usuario { get; set; } = "";
        public decimal costo { get; set; }
        public string clave { get; set; } = "";
    }

    public class OphRequisicionDto
    {
        public int codempresa { get; set; }
        public int requisicionid { get; set; }
        public int ordenid { get; set; }
        public string codarticulo { get; set; } = "";
        public string codalmacen { get; set; } = "";
        public decimal cantidad { get; set; }
        public decimal costounitariokardex { get; set; }
        /// <summary>
        /// Stored as given, not derived from cantidad and costounitariokardex in this class, unlike
        /// OphFilaDto's totals.
        /// </summary>
        public decimal costototal { get; set; }
        public DateTime? fecha { get; set; }
        public string usuario { get; set; } = "";
        /// <summary>
        /// anulada travels with fechaanula, usuarioanula and motivoanula. Those start null or empty
        /// for rows that are not cancelled.
        /// </summary>
        public bool anulada { get; set; }
        public DateTime? fechaanula { get; set; }
        public string usuarioanula { get; set; } = "";
        public string motivoanula { get; set; } = "";
    }

    public class OphHorasInputDto
    {
        public string codempleado { get; set; } = "";
        public decimal horas { get; set; }
        public decimal tarifahora { get; set; }
        public DateTime? fechatrabajo { get; set; }
        public string usuario { get; set; } = "";
        public string clave { get; set; } = "";
    }

    public class OphHorasDto
    {
        public int codempresa { get; set; }
        public int registroid { get; set; }
        public int ordenid { get; set; }
        public string codempleado { get; set; } = "";
        public decimal horas { get; set; }
        public decimal tarifahora { get; set; }
        public decimal costototal { get; set; }
        public DateTime? fecha { get; set; }
        public DateTime? fechatrabajo { get; set; }
        public string usuario { get; set; } = "";
        public bool anulada { get; set; }
        public DateTime? fechaanula { get; set; }
        public string usuarioanula { get; set; } = "";
        public string motivoanula { get; set; } = "";
    }

    /// <summary>Entrada para crear o actualizar la asignación de personal a una orden.</summary>
    public class OphPersonalInputDto
    {
        public string codempleado { get; set; } = "";
        /// <summary>
        /// A new input defaults to rol "OPERADOR" and activo true, so a caller that omits them gets
        /// those values.
        /// </summary>
        public string rol { get; set; } = "OPERADOR";
        public decimal horasplan { get; set; }
        public bool activo { get; set; } = true;
        public string usuario { get; set; } = "";
    }

    public class OphPersonalDto
    {
        public long asignacionid { get; set; }
        public int ordenid { get; set; }
        public string codempleado { get; set; } = "";
        public string nombre { get; set; } = "";
        public string rol { get; set; } = "";
        public decimal horasplan { get; set; }
        public decimal horasreales { get; set; }
        public bool activo { get; set; }
    }

    /// <summary>Registro de hora trabajada con trazabilidad a pool CIF.</summary>
    public class OphHorasCifInputDto
    {
        public string codempleado { get; set; } = "";
        public int poolid { get; set; }
        public DateTime? fecha { get; set; }
        public decimal horas { get; set; }
        public decimal tarifahora { get; set; }
        /// <summary>
        /// Defaults to true, so an hour entry counts as productive unless the caller sets it false.
        /// </summary>
        public bool esproductiva { get; set; } = true;
        public string observacion { get; set; } = "";
        public string clave { get; set; } = "";
        public string usuario { get; set; } = "";
    }

    public class OphHorasCifDto
    {
        public long registroid { get; set; }
        public int ordenid { get; set; }
        public string codempleado { get; set; } = "";
        public string nombre { get; set; } = "";
        public int poolid { get; set; }
        public string nombrepool { get; set; } = "";
        public DateTime? fecha { get; set; }
        public decimal horas { get; set; }
        public decimal tarifahora { get; set; }
        public decimal costoreferencia { get; set; }
        public bool esproductiva { get; set; }
        /// <summary>
        /// Defaults to "SUPERVISOR", which differs from the "OPERADOR" default in
        /// OphPersonalInputDto.
        /// </summary>
        public string rol { get; set; } = "SUPERVISOR";
        public string observacion { get; set; } = "";
        public bool anulada { get; set; }
    }

    /// <summary>Entrada para revertir un lote producido.</summary>
    public class OphReversoInputDto
    {
        public string usuario { get; set; } = "";
        public string motivo { get; set; } = "";
    }

    /// <summary>Entrada para consumir driver de actividad en una OF.</summary>
    public class OphDriverInputDto
    {
        public int poolid { get; set; }
        public decimal cantidaddriver { get; set; }
        public string usuario { get; set; } = "";
    }

    /// <summary>DTO con el driver registrado y el CIF asignado.</summary>
    public class OphDriverDto
    {
        public int codempresa { get; set; }
        public int consumoid { get; set; }
        public int ordenid { get; set; }
        public int poolid { get; set; }
        public string nombrepool { get; set; } = "";
        public decimal cantidaddriver { get; set; }
        public decimal tasaaplicada { get; set; }
        public decimal cifasignado { get; set; }
        public int drivertipo { get; set; }
        public bool esvariable { get; set; }
        public int aniocosto { get; set; }
        public int mescosto { get; set; }
        /// <summary>
        /// The version ids are long while consumoid and poolid are int. aniocosto and mescosto hold
        /// the cost period as separate integers.
        /// </summary>
        public long poolversionid { get; set; }
        public long planversionid { get; set; }
        public DateTime? fecha { get; set; }
        public string usuario { get; set; } = "";
    }

    public class OphAlertaDto
    {
        public int codempresa { get; set; }
        public int alertaid { get; set; }
        public int ordenid { get; set; }
        public string codarticulo { get; set; } = "";
        public int tipo { get; set; }
        public decimal desviacionpct { get; set; }
        public decimal costodesviacion { get; set; }
        public DateTime? fecha { get; set; }
        public bool atendida { get; set; }
        public DateTime? fechaatiende { get; set; }
        public string usuarioatiende { get; set; } = "";
        public string observacionatiende { get; set; } = "";
    }

    public class OphAtenderAlertaInputDto
    {
        public string usuario { get; set; } = "";
        public string observacion { get; set; } = "";
    }

    // ── Análisis CVU — Margen de Contribución ──────────────────────────────
    public class OphMargenContribucionDto
    {
        /// <summary>
        /// Every figure here is a stored value. Nothing in the class derives mcunit, ratiomc,
        /// mctotal, peunidades or pevalor from the others, so they agree only as far as the
        /// producer of the DTO makes them agree.
        /// </summary>
        public string codarticulo       { get; set; } = "";
        public string descripcion       { get; set; } = "";
        public decimal unidades         { get; set; }
        public decimal precioventaunit  { get; set; }
        public decimal costovariableunit { get; set; }
        public decimal mcunit           { get; set; }
        public decimal ratiomc          { get; set; }
        public decimal mctotal          { get; set; }
        public decimal costosfijos      { get; set; }
        public decimal peunidades       { get; set; }
        public decimal pevalor          { get; set; }
    }

    // ── Cálculo manual — catálogo de materiales ──
    public class OphMaterialRequeridoDto
    {
        public string codarticulo { get; set; } = "";
        public string nombre { get; set; } = "";
        public string codmedida { get; set; } = "";
        public decimal cantidadporunidad { get; set; }
        public decimal requerido { get; set; }
        public decimal consumido { get; set; }
        /// <summary>
        /// Stored, not computed from requerido and consumido in this class.
        /// </summary>
        public decimal pendiente { get; set; }
        /// <summary>
        /// Defaults to true, so a row counts as in the recipe unless set false.
        /// </summary>
        public bool enreceta { get; set; } = true;

        public decimal stockalmacen { get; set; }
        /// <summary>
        /// Nullable, so a missing average cost stays null and is not mistaken for 0.
        /// preciopresupuesto and stockalmacen are non-nullable and default to 0.
        /// </summary>
        public decimal? costopromedio { get; set; }
        public decimal preciopresupuesto { get; set; }
    }

    public class OphCostoManualDto
    {
        public string codarticulo { get; set; } = "";
        public decimal costo { get; set; }
    }

    public class OphVistaPreviaMaterialesDto
    {
        public int recetaid { get; set; }
        public int version { get; set; }
        public decimal rendimiento { get; set; }
        /// <summary>
        /// Starts as an empty list, so a preview with no materials still exposes a non-null
        /// Materiales.
        /// </summary>
        public List<OphMaterialRequeridoDto> Materiales { get; set; } = new List<OphMaterialRequeridoDto>();
    }

    public class OphConsumirPendienteInputDto
    {
        public string usuario { get; set; } = "";
        public string clave { get; set; } = "";
        public string codalmacen { get; set; } = "";
        /// <summary>
        /// Starts empty. Each entry pairs a codarticulo with a manual costo, so the list can supply
        /// costs per article alongside usuario, clave and codalmacen.
        /// </summary>
        public List<OphCostoManualDto> costos { get; set; } = new List<OphCostoManualDto>();
    }
}
