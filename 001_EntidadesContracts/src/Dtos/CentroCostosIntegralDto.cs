/*
 * Defines the data shapes for centros de costos in this namespace: a search input and its result
 * row, a full read record and a narrower write record, an inactivation request, a resolver input
 * and result, and an audit report. The audit result CciAuditoriaDto is built from three lists of
 * the coverage, usage and shadow-summary rows declared below. version_cci appears in the read,
 * write and inactivation shapes. Both request types that change data carry an IdempotencyKey. None
 * of the types holds logic, so every rule about these values lives in the code that fills or reads
 * them.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class CentroCostosBuscarInputDto
    {
        public int codempresa { get; set; }
        public string termino { get; set; }
    }

    public class CentroCostosBuscarDto
    {
        public string codcentrocostos { get; set; }
        public string descripcion { get; set; }
        public string dui { get; set; }
    }

    /// <summary>
    /// Read shape: alongside idcci_padre it carries the parent's codigo_padre and nombre_padre,
    /// plus the creation and modification user and date fields that the write shape lacks.
    /// </summary>
    public class CentroCostosIntegralDto
    {
        public int idcci { get; set; }
        public string codcentrocostos { get; set; }
        public string descripcion { get; set; }
        public int codempresa { get; set; }
        public string nombre_corto { get; set; }
        /// <summary>
        /// Nullable, so a record can carry no parent id at all.
        /// </summary>
        public int? idcci_padre { get; set; }
        public string codigo_padre { get; set; }
        public string nombre_padre { get; set; }
        public string tipo_cci { get; set; }
        public bool permite_imputacion { get; set; }
        public bool permite_distribucion { get; set; }
        public bool recibe_distribucion { get; set; }
        public string responsable { get; set; }
        public string estado_cci { get; set; }
        public DateTime vigente_desde { get; set; }
        /// <summary>
        /// Only the end of validity is nullable; vigente_desde always holds a DateTime, and is
        /// DateTime.MinValue if never set.
        /// </summary>
        public DateTime? vigente_hasta { get; set; }
        public string usuario_creacion_cci { get; set; }
        public DateTime fecha_creacion_cci { get; set; }
        public string usuario_modificacion_cci { get; set; }
        public DateTime? fecha_modificacion_cci { get; set; }
        public DateTime version_cci { get; set; }
    }

    /// <summary>
    /// Write shape: the same editable fields as the read record, without the parent code and name
    /// or the audit user and date columns.
    /// </summary>
    public class CentroCostosIntegralWriteDto
    {
        public int idcci { get; set; }
        public string codcentrocostos { get; set; }
        public string descripcion { get; set; }
        public int codempresa { get; set; }
        public string nombre_corto { get; set; }
        public int? idcci_padre { get; set; }
        public string tipo_cci { get; set; }
        public bool permite_imputacion { get; set; }
        public bool permite_distribucion { get; set; }
        public bool recibe_distribucion { get; set; }
        public string responsable { get; set; }
        public string estado_cci { get; set; }
        public DateTime vigente_desde { get; set; }
        public DateTime? vigente_hasta { get; set; }
        public DateTime version_cci { get; set; }
        /// <summary>
        /// Defaults to an empty string, so a caller that never sets it sends "" and not null.
        /// </summary>
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Names the centro by idcci together with codempresa and carries a motivo, the version_cci and
    /// its own IdempotencyKey, which also defaults to "".
    /// </summary>
    public class CciCentroInactivarDto
    {
        public int idcci { get; set; }
        public int codempresa { get; set; }
        public string motivo { get; set; }
        public DateTime version_cci { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Resolver input: a codempresa and fecha, an optional manual idcci, and many optional string
    /// keys (account, branch, warehouse, employee, article, project, order and others) plus a
    /// requerido flag and document references.
    /// </summary>
    public class CciResolverInputDto
    {
        public int codempresa { get; set; }
        public DateTime fecha { get; set; }
        /// <summary>
        /// Nullable, so a request can leave it unset and give only the other keys.
        /// </summary>
        public int? idcci_manual { get; set; }
        public string origen { get; set; }
        public string tipo_documento { get; set; }
        public string codcuenta { get; set; }
        public string codsucursal { get; set; }
        public string codalmacen { get; set; }
        public string codempleado { get; set; }
        public string codarea { get; set; }
        public string codcentrotrabajo { get; set; }
        public string codarticulo { get; set; }
        public string codgrupo { get; set; }
        public string codproyecto { get; set; }
        public string codorden { get; set; }
        public bool requerido { get; set; }
        public string numero_documento { get; set; }
        public int? registro_documento { get; set; }
    }

    /// <summary>
    /// Resolver result: both idcci and idregla_cci are nullable, so a result can carry estado and
    /// mensaje without any centro or rule. idregla_cci is a long while idcci is an int.
    /// </summary>
    public class CciResolverResultDto
    {
        public int? idcci { get; set; }
        public string cci_origen { get; set; }
        public long? idregla_cci { get; set; }
        public string estado { get; set; }
        public string mensaje { get; set; }
        public string codcentrocostos { get; set; }
        public string descripcion { get; set; }
    }

    /// <summary>
    /// One coverage row per origen, with every count held as a long.
    /// </summary>
    public class CciCoberturaDto
    {
        public string origen { get; set; }
        public long lineas { get; set; }
        public long con_cci { get; set; }
        public long sin_cci { get; set; }
        public long manuales { get; set; }
        public long automaticas { get; set; }
        public long heredadas { get; set; }
        public long distribuidas { get; set; }
    }

    public class CciAuditoriaInputDto
    {
        public int codempresa { get; set; }
        public DateTime fechaini { get; set; }
        public DateTime fechafin { get; set; }
    }


    /// <summary>
    /// The three lists start empty, so a new instance has no null list until a setter assigns one.
    /// </summary>
    public class CciAuditoriaDto
    {
        public List<CciCoberturaDto> cobertura { get; set; } = new List<CciCoberturaDto>();
        public List<CentroCostosIntegralUsoDto> centros { get; set; } = new List<CentroCostosIntegralUsoDto>();
        public List<CciSombraResumenDto> sombra { get; set; } = new List<CciSombraResumenDto>();
    }

    /// <summary>
    /// Shadow summary row keyed by origen and estado, with line, resolved and unresolved counts.
    /// </summary>
    public class CciSombraResumenDto
    {
        public string origen { get; set; }
        public string estado { get; set; }
        public long lineas { get; set; }
        public long resueltas { get; set; }
        public long sin_resolver { get; set; }
    }

    /// <summary>
    /// Usage row: a centro's type, state and three imputation and distribution flags, plus a long
    /// movimientos count.
    /// </summary>
    public class CentroCostosIntegralUsoDto
    {
        public int idcci { get; set; }
        public string codcentrocostos { get; set; }
        public string descripcion { get; set; }
        public string tipo_cci { get; set; }
        public string estado_cci { get; set; }
        public bool permite_imputacion { get; set; }
        public bool permite_distribucion { get; set; }
        public bool recibe_distribucion { get; set; }
        public long movimientos { get; set; }
    }

}
