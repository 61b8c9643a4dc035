/*
 * Data shapes linking accounting centre types, centres, branches and chart accounts.
 * PlanCentrosMatrizDto bundles one company's whole view: tipos, centros, celdas, sinTipo accounts,
 * tablaAnterior rows, enlaces, violaciones and an etag string. The Marcar and FamiliaCrear inputs
 * send changes, FamiliaPropuesta returns proposed rows, and PlanCentrosResultadoDto reports counts
 * and avisos. Every list property starts as an empty list, so an unfilled section is empty rather
 * than null.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class TipoCentroContableDto
    {
        public int codempresa { get; set; }
        public string tipoCentro { get; set; }
        public string descripcion { get; set; }
        public string rol { get; set; }
        /// <summary>
        /// activo defaults to true, so a type built without setting it counts as active.
        /// TipoCentroGuardarInputDto has the same default, but PlanCentrosCentroDto.activo defaults
        /// to false.
        /// </summary>
        public bool activo { get; set; } = true;
        /// <summary>
        /// cuentas is an int count, not a list of accounts.
        /// </summary>
        public int cuentas { get; set; }
    }

    public class TipoCentroGuardarInputDto
    {
        public int codempresa { get; set; }
        public string tipoCentro { get; set; }
        public string descripcion { get; set; }
        public string rol { get; set; }
        public bool activo { get; set; } = true;
    }

    public class SucursalCentroContableDto
    {
        public int codempresa { get; set; }
        public string codsucursal { get; set; }
        public string sucursal { get; set; }
        public string codcentro { get; set; }
        public string centroNombre { get; set; }
    }

    public class SucursalCentroGuardarInputDto
    {
        public int codempresa { get; set; }
        public string codsucursal { get; set; }
        public string codcentro { get; set; }
    }

    public class PlanCentrosCentroDto
    {
        public string codigo { get; set; }
        public string nombre { get; set; }
        /// <summary>
        /// sucursales is a single string, so several branches have to share one text value rather
        /// than a list.
        /// </summary>
        public string sucursales { get; set; }
        public bool activo { get; set; }
        public bool enUso { get; set; }
    }

    public class PlanCentrosCeldaDto
    {
        public string tipoCentro { get; set; }
        public string centro { get; set; }
        public string codcuenta { get; set; }
        public string descripcion { get; set; }
        /// <summary>
        /// estado is free text, and nothing in this type restricts the values a cell may carry.
        /// </summary>
        public string estado { get; set; }
    }

    public class PlanCentrosCuentaDto
    {
        public string codcuenta { get; set; }
        public string descripcion { get; set; }
        public string centro { get; set; }
        public string tipoCentro { get; set; }
        public bool aceptaMovimiento { get; set; }
        /// <summary>
        /// inutilizado is an int while aceptaMovimiento is a bool, matching the int inutilizado in
        /// PlanContableDto.
        /// </summary>
        public int inutilizado { get; set; }
    }

    public class PlanCentrosTablaAnteriorDto
    {
        public string clave { get; set; }
        public string cuenta { get; set; }
        public string descripcion { get; set; }
    }

    public class PlanCentrosViolacionDto
    {
        public string regla { get; set; }
        public string tipoCentro { get; set; }
        public string centro { get; set; }
        /// <summary>
        /// cuentas is one string, so a violation involving several accounts carries them all in
        /// that text.
        /// </summary>
        public string cuentas { get; set; }
        public string mensaje { get; set; }
    }

    public class PlanCentrosMatrizDto
    {
        public int codempresa { get; set; }
        public string seguroOrigen { get; set; }
        public string seguroMensaje { get; set; }
        /// <summary>
        /// etag is a plain string carried with the matrix; nothing in this type generates or
        /// compares it.
        /// </summary>
        public string etag { get; set; }
        public List<TipoCentroContableDto> tipos { get; set; } = new List<TipoCentroContableDto>();
        public List<PlanCentrosCentroDto> centros { get; set; } = new List<PlanCentrosCentroDto>();
        public List<PlanCentrosCeldaDto> celdas { get; set; } = new List<PlanCentrosCeldaDto>();
        public List<PlanCentrosCuentaDto> sinTipo { get; set; } = new List<PlanCentrosCuentaDto>();
        public List<PlanCentrosTablaAnteriorDto> tablaAnterior { get; set; } = new List<PlanCentrosTablaAnteriorDto>();
        public List<SucursalCentroContableDto> enlaces { get; set; } = new List<SucursalCentroContableDto>();
        public List<PlanCentrosViolacionDto> violaciones { get; set; } = new List<PlanCentrosViolacionDto>();
    }

    public class PlanCentrosMarcarInputDto
    {
        public int codempresa { get; set; }
        public string codcuenta { get; set; }
        public string centro { get; set; }
        public string tipoCentro { get; set; }
    }

    public class PlanCentrosResultadoDto
    {
        public bool ok { get; set; }
        public string mensaje { get; set; }
        public int creadas { get; set; }
        /// <summary>
        /// creadas and marcadas are separate counters, for example 2 created and 5 marked in one
        /// call. avisos is independent of ok, so warnings can accompany either outcome.
        /// </summary>
        public int marcadas { get; set; }
        public List<string> avisos { get; set; } = new List<string>();
    }

    public class PlanCentrosFamiliaFilaDto
    {
        public string centro { get; set; }
        public string centroNombre { get; set; }
        public string codcuenta { get; set; }
        public string descripcion { get; set; }
        public string padre { get; set; }
        public string naturaleza { get; set; }
        public string accion { get; set; }
        public string mensaje { get; set; }
        /// <summary>
        /// The same row type goes out in PlanCentrosFamiliaPropuestaDto and comes back in
        /// PlanCentrosFamiliaCrearInputDto, so each row's accion and confirmar travel both ways.
        /// </summary>
        public bool confirmar { get; set; }
    }

    public class PlanCentrosFamiliaPropuestaDto
    {
        public int codempresa { get; set; }
        public string tipoCentro { get; set; }
        public string cuentaBase { get; set; }
        public string tipoReferencia { get; set; }
        public string mensaje { get; set; }
        public List<PlanCentrosFamiliaFilaDto> filas { get; set; } = new List<PlanCentrosFamiliaFilaDto>();
    }

    public class PlanCentrosFamiliaCrearInputDto
    {
        public int codempresa { get; set; }
        public string tipoCentro { get; set; }
        public string cuentaBase { get; set; }
        public List<PlanCentrosFamiliaFilaDto> filas { get; set; } = new List<PlanCentrosFamiliaFilaDto>();
    }
}
