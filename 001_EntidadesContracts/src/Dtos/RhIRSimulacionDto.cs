/*
 * Describes an income tax withholding simulation. The input holds a company, year and month plus a
 * proposed list of monthly earnings per employee. The result echoes company, year and month, and
 * returns one withholding row per employee plus a motorActivo flag. The annual declaration type
 * keeps one employee's yearly values, and several of them, such as the other-employer figures,
 * share names with fields of the result row. The list properties start as empty lists rather than
 * null.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// One employee's proposed earnings for the month, split by component, with transport and food
    /// held apart from the other incomes.
    /// </summary>
    public class RhIRPropuestaEmpleadoDto
    {
        public string codempleado { get; set; }
        public decimal sueldo { get; set; }
        public decimal comisiones { get; set; }
        public decimal bonificaciones { get; set; }
        public decimal horasExtras { get; set; }
        public decimal horasSuplementarias { get; set; }
        public decimal horasExtrasFijas { get; set; }
        public decimal recargoNocturno { get; set; }
        public decimal otrosIngresos { get; set; }
        /// <summary>SRI: el transporte/movilización conforme tabla TRANSPORTE se excluye del IR.</summary>
        public decimal transporte { get; set; }
        /// <summary>SRI: la alimentación se excluye del IR.</summary>
        public decimal alimentacion { get; set; }
        public decimal aporteIessPersonal { get; set; }
        public decimal retencionYaAplicadaMes { get; set; }
    }

    public class RhIRSimulacionInputDto
    {
        public int codempresa { get; set; }
        public int anio { get; set; }
        public int mes { get; set; }
        /// <summary>
        /// Starts as an empty list, so an instance built without setting propuesta can still be
        /// enumerated without a null check.
        /// </summary>
        public List<RhIRPropuestaEmpleadoDto> propuesta { get; set; } = new List<RhIRPropuestaEmpleadoDto>();
    }

    /// <summary>
    /// Per-employee result row; estado is the status text that EsValido tests, and observacion goes
    /// with it.
    /// </summary>
    public class RhIRRetencionResultadoDto
    {
        public string codempleado { get; set; }
        public string estado { get; set; }
        public string observacion { get; set; }
        public int anio { get; set; }
        public int mes { get; set; }
        public decimal gravadoPrevio { get; set; }
        public decimal gravadoMes { get; set; }
        public int mesesFuturos { get; set; }
        public decimal proyeccionMensual { get; set; }
        public decimal proyeccionFutura { get; set; }
        /// <summary>Ingresos declarados por empleador anterior (rol_ing_patrono.valor_ingresos).</summary>
        public decimal ingresosOtrosEmpleadores { get; set; }
        public decimal gravadoAnual { get; set; }
        public decimal exento { get; set; }
        public decimal iessPrevio { get; set; }
        public decimal iessMes { get; set; }
        public decimal iessFuturo { get; set; }
        /// <summary>Aportes IESS personal declarados por empleador anterior.</summary>
        public decimal iessOtrosEmpleadores { get; set; }
        public decimal iessAnual { get; set; }
        /// <summary>
        /// Nullable, so an unknown age is kept apart from zero; porcentajeDiscapacidad below is a
        /// plain int that defaults to zero.
        /// </summary>
        public int? edad { get; set; }
        public int porcentajeDiscapacidad { get; set; }
        /// <summary>Rebaja por 3ª edad sobre la base proyectada (formulario SRI, rebaja periodo).</summary>
        public decimal exoneracionTerceraEdad { get; set; }
        /// <summary>Rebaja por discapacidad sobre la base proyectada (formulario SRI, rebaja periodo).</summary>
        public decimal exoneracionDiscapacidad { get; set; }
        /// <summary>Total de rebajas de exoneración efectivamente aplicadas (suma de componentes).</summary>
        public decimal exoneracion { get; set; }
        public decimal baseImponible { get; set; }
        /// <summary>
        /// The four tramo fields are nullable, so a row can carry no bracket at all rather than
        /// bracket zero with zero values.
        /// </summary>
        public int? tramo { get; set; }
        public decimal? tramoDesde { get; set; }
        public decimal? tramoImpuestoFraccion { get; set; }
        public decimal? tramoPorcentaje { get; set; }
        public decimal impuestoCausado { get; set; }
        public string estadoDeclaracion { get; set; }
        public decimal gastosDeclarados { get; set; }
        public int numeroCargas { get; set; }
        /// <summary>
        /// Nullable like the bracket fields, so an absent limit or potential rebate is kept apart
        /// from a computed zero; rebajaAplicada below is not nullable.
        /// </summary>
        public int? canastas { get; set; }
        public decimal? limiteGastos { get; set; }
        public decimal? gastosAplicables { get; set; }
        public decimal? rebajaPotencial { get; set; }
        public decimal rebajaAplicada { get; set; }
        public decimal impuestoAnual { get; set; }
        public decimal retencionPrevia { get; set; }
        /// <summary>Retención IR ya consumada de múltiples empleadores (rol_ing_patrono.valor_ir; vía declaración A1).</summary>
        public decimal retencionYaAplicadaMes { get; set; }
        public decimal retencionOtrosEmpleadores { get; set; }
        public int mesesRestantes { get; set; }
        /// <summary>
        /// Both monthly withholding figures are nullable, unlike excesoRetenido, so a row with no
        /// computed monthly amount shows null instead of 0.
        /// </summary>
        public decimal? retencionMes { get; set; }
        public decimal? retencionPendienteMes { get; set; }
        public decimal excesoRetenido { get; set; }

        /// <summary>
        /// Ordinal and case-sensitive: estado "OK" gives true, while "ok", " OK" or null give
        /// false.
        /// </summary>
        public bool EsValido => string.Equals(estado, "OK", System.StringComparison.Ordinal);
    }

    public class RhIRSimulacionResultDto
    {
        public int codempresa { get; set; }
        public int anio { get; set; }
        public int mes { get; set; }
        public bool motorActivo { get; set; }
        /// <summary>
        /// Starts empty rather than null, like propuesta in the input.
        /// </summary>
        public List<RhIRRetencionResultadoDto> resultados { get; set; } = new List<RhIRRetencionResultadoDto>();
    }

    /// <summary>
    /// One employee's annual declaration for a company and year; the nullable fields let a value
    /// left unset be kept apart from an explicit zero or false.
    /// </summary>
    public class RhIRDeclaracionAnualDto
    {
        public int codempresa { get; set; }
        public string codempleado { get; set; }
        public int anio { get; set; }
        public bool existeGastosPersonales { get; set; }
        public bool aceptado { get; set; }
        public decimal totalProyectado { get; set; }
        public int? numeroCargasSRI { get; set; }
        public bool? casoEspecialCanastas { get; set; }
        public bool? residenciaGalapagos { get; set; }
        public decimal? ingresosOtrosEmpleadores { get; set; }
        public decimal? iessOtrosEmpleadores { get; set; }
        public decimal? retencionOtrosEmpleadores { get; set; }
        public int? sustitutoPorcDiscapacidad { get; set; }
        public string respaldoDeclaracion { get; set; }
    }
}
