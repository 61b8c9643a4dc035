/*
 * Data shapes for the chart of accounts: the account record, next-code and child-account
 * proposals, search and existence-check inputs, account-list links, and a reorganisation report
 * with its per-account changes and anomalies. The reorganisation types set every string to
 * string.Empty and every list to an empty list. PlanContableDto and the search inputs leave
 * strings null.
 */
using System.Collections.Generic;


namespace Entidades.Contracts.Dtos
{
    public class PlanContableDto
    {
        public string codcuenta { get; set; }
        public string descripcion { get; set; }
        /// <summary>
        /// inutilizado, exc_pat and manejaauxiliar are ints rather than bools, so a
        /// default-constructed record holds zero for each.
        /// </summary>
        public int inutilizado { get; set; }
        public int exc_pat { get; set; }
        public string monetario { get; set; }
        public string tipo_pat { get; set; }
        public string centro { get; set; }
        public int codempresa { get; set; }
        public int manejaauxiliar { get; set; }
        public string naturaleza { get; set; }
        /// <summary>
        /// naturalezaExcepcion is a nullable bool with three states: true, false, or null when no
        /// value was given.
        /// </summary>
        public bool? naturalezaExcepcion { get; set; }
        public string naturalezaGrupo { get; set; }
        public string tipoCentro { get; set; }
        public string tipoCentroNombre { get; set; }
    }




    public class PlanContableSiguienteCuentaDto
    {
        public string madre { get; set; }
        public string codcuenta { get; set; }
        /// <summary>
        /// code and mensaje are returned alongside madre and codcuenta. No field here marks success
        /// on its own, so callers read these strings to judge the outcome.
        /// </summary>
        public string code { get; set; }  
        public string mensaje { get; set; }
    }

    public class PlanContablePropuestaCuentaHijaDto
    {
        public bool PuedeCrear { get; set; }
        public string Tipo { get; set; }
        public string PadreSugerido { get; set; }
        public string PadreSugeridoDescripcion { get; set; }
        public string MotivoSugerencia { get; set; }
        public string Padre { get; set; }
        public string CodigoPropuesto { get; set; }
        public int AnchoSufijo { get; set; }
        public int CodigosLibres { get; set; }
        /// <summary>
        /// PuedeCrear defaults to false, the int counters to zero, and Padres starts as an empty
        /// list, so it is never null after construction.
        /// </summary>
        public List<PlanContableCodigoNombreDto> Padres { get; set; } = new List<PlanContableCodigoNombreDto>();
        public string Code { get; set; }
        public string Mensaje { get; set; }
    }

    public class PlanContableCodigoNombreDto
    {
        public string codigo { get; set; }
        public string nombre { get; set; }
    }

    public class PlanContableBuscarInputDto
    {
        public int codempresa { get; set; }
        public string codigo { get; set; }
        public string nombre { get; set; }
        public bool descripcionContiene { get; set; }
    }

    /// <summary>
    /// Four separate account codes, numbered 1 to 4, go with one company in a single input.
    /// </summary>
    public class PlanContableExisteCuenta4InputDto
    {
        public string codcuenta1 { get; set; }
        public string codcuenta2 { get; set; }
        public string codcuenta3 { get; set; }
        public string codcuenta4 { get; set; }
        public int codempresa { get; set; }
    }

    public class PlanContableListaDto
    {
        public string codcuenta { get; set; } = "";
        public string codlista { get; set; } = "";
        public string lista { get; set; } = "";
        public int codempresa { get; set; }
    }

    public class PlanContableReorganizarDto
    {
        public string mensaje { get; set; } = string.Empty;
        public int cambios { get; set; }
        public int anomalias { get; set; }
        public bool aplicado { get; set; }
        public string niveles { get; set; } = string.Empty;
        public string regla { get; set; } = string.Empty;
        /// <summary>
        /// nivelesValidos is a flag separate from aplicado. The int counts cambios and anomalias
        /// sit beside listaCambios and listaAnomalias, and nothing here keeps each count equal to
        /// its list's length.
        /// </summary>
        public bool nivelesValidos { get; set; }
        public List<PlanContableReorganizarCambioDto> listaCambios { get; set; } = new List<PlanContableReorganizarCambioDto>();
        public List<PlanContableReorganizarAnomaliaDto> listaAnomalias { get; set; } = new List<PlanContableReorganizarAnomaliaDto>();
    }

    public class PlanContableReorganizarCambioDto
    {
        public string codcuenta { get; set; } = string.Empty;
        public string descripcion { get; set; } = string.Empty;
        public string clase { get; set; } = string.Empty;
        public string monetarioActual { get; set; } = string.Empty;
        public string monetarioNuevo { get; set; } = string.Empty;
        public string tipoPatActual { get; set; } = string.Empty;
        public string tipoPatNuevo { get; set; } = string.Empty;
    }

    public class PlanContableReorganizarAnomaliaDto
    {
        public string codcuenta { get; set; } = string.Empty;
        public string descripcion { get; set; } = string.Empty;
        public string anomalia { get; set; } = string.Empty;
        public string detalle { get; set; } = string.Empty;
    }
}
