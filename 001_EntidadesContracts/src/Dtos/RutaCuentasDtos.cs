/*
 * Request and response shapes for the route, agent and account parametrization panel.
 * RutaCuentaEstadoDto gathers parameters, routes, agents, concept mappings and two account
 * catalogs into one snapshot. RutaCuentaResultDto returns a success flag, error fields and such a
 * snapshot after an operation. RutaCuentaParametroGuardarDto has no contabilizarPorRuta field, and
 * the only other boolean input, encender, sits alone in RutaCuentaContabilizacionDto. Assignments
 * and concept mappings each have their own input type.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    // Parametrizacion ruta-agente-cuenta.

    public class RutaCuentaParametroDto
    {
        public bool existe { get; set; }
        public bool editable { get; set; }
        public bool raizIngresoExiste { get; set; }
        public bool raizCxCExiste { get; set; }
        public int digitosRuta { get; set; }
        public int digitosAgente { get; set; }
        public int digitosCxC { get; set; }
        public bool nivelesValidos { get; set; }
        public bool crearAutomatico { get; set; }
        public bool estructuraEnUso { get; set; }
        public bool contabilizarPorRuta { get; set; }
        public bool interruptorDisponible { get; set; }
        /// <summary>
        /// String members default to empty and the list to an empty list, so a fresh instance holds
        /// no nulls in them.
        /// </summary>
        public string raizIngreso { get; set; } = string.Empty;
        public string nombreRaizIngreso { get; set; } = string.Empty;
        public string raizCxC { get; set; } = string.Empty;
        public string nombreRaizCxC { get; set; } = string.Empty;
        public string niveles { get; set; } = string.Empty;
        /// <summary>
        /// The activation date travels as a string, not a DateTime, so any date handling on it
        /// needs parsing first.
        /// </summary>
        public string fechaActivacion { get; set; } = string.Empty;
        public string usuarioActivacion { get; set; } = string.Empty;
        public List<string> faltantesActivacion { get; set; } = new List<string>();
        public string advertencia { get; set; } = string.Empty;
    }

    // Guardado del panel: solo configuracion, el interruptor va aparte.
    public class RutaCuentaParametroGuardarDto
    {
        public int digitosRuta { get; set; }
        public int digitosAgente { get; set; }
        public bool crearAutomatico { get; set; }
        public string raizIngreso { get; set; } = string.Empty;
        public string raizCxC { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to 2 here, while the int digitosCxC on RutaCuentaParametroDto starts at 0, so a
        /// freshly constructed instance of each type carries a different value.
        /// </summary>
        public int digitosCxC { get; set; } = 2;
    }

    public class RutaCuentaRutaDto
    {
        public string codruta { get; set; } = string.Empty;
        public string descripcion { get; set; } = string.Empty;
        public string estado { get; set; } = string.Empty;
        public int agentes { get; set; }
        public int agentesSinCuenta { get; set; }
        public string codcuentaIngreso { get; set; } = string.Empty;
        public string nombreCuentaIngreso { get; set; } = string.Empty;
        public string codcuentaCxC { get; set; } = string.Empty;
        public string nombreCuentaCxC { get; set; } = string.Empty;
    }

    public class RutaCuentaAgenteDto
    {
        public string codcliente { get; set; } = string.Empty;
        public string nombre { get; set; } = string.Empty;
        public string codruta { get; set; } = string.Empty;
        public string codcuentaIngreso { get; set; } = string.Empty;
        public string nombreCuentaIngreso { get; set; } = string.Empty;
    }

    public class RutaCuentaConceptoDto
    {
        public string concepto { get; set; } = string.Empty;
        /// <summary>
        /// A new concept targets AGENTE unless destino is set.
        /// </summary>
        public string destino { get; set; } = "AGENTE";  // AGENTE o RUTA
        public string codcuenta { get; set; } = string.Empty;
        public string nombreCuenta { get; set; } = string.Empty;
    }

    public class RutaCuentaCatalogoDto
    {
        public string codcuenta { get; set; } = string.Empty;
        public string nombre { get; set; } = string.Empty;
    }

    public class RutaCuentaEstadoDto
    {
        /// <summary>
        /// All six members start non-null, so a new instance is an empty but complete snapshot.
        /// </summary>
        public RutaCuentaParametroDto Parametro { get; set; } = new RutaCuentaParametroDto();
        public List<RutaCuentaRutaDto> Rutas { get; set; } = new List<RutaCuentaRutaDto>();
        public List<RutaCuentaAgenteDto> Agentes { get; set; } = new List<RutaCuentaAgenteDto>();
        public List<RutaCuentaConceptoDto> Conceptos { get; set; } = new List<RutaCuentaConceptoDto>();
        /// <summary>
        /// CuentasDetalle and CuentasGrupo share RutaCuentaCatalogoDto, so the two catalogs are
        /// told apart only by which list holds them.
        /// </summary>
        public List<RutaCuentaCatalogoDto> CuentasDetalle { get; set; } = new List<RutaCuentaCatalogoDto>();
        public List<RutaCuentaCatalogoDto> CuentasGrupo { get; set; } = new List<RutaCuentaCatalogoDto>();
    }

    // Asignacion manual o en lote. Una sola operacion cubre los dos
    // modos: tipo RUTA con codruta, o tipo AGENTE con codcliente.
    public class RutaCuentaAsignarDto
    {
        /// <summary>
        /// tipo starts empty, while modo falls back to AUTO when not set.
        /// </summary>
        public string tipo { get; set; } = string.Empty;        // RUTA o AGENTE
        public string modo { get; set; } = "AUTO";              // AUTO o MANUAL
        public string codruta { get; set; } = string.Empty;
        public string codcliente { get; set; } = string.Empty;
        public string codcuenta { get; set; } = string.Empty;  // solo modo MANUAL
    }

    public class RutaCuentaContabilizacionDto
    {
        /// <summary>
        /// This single boolean is the type's only field and is sent apart from the configuration
        /// save.
        /// </summary>
        public bool encender { get; set; }
    }

    public class RutaCuentaConceptosGuardarDto
    {
        public List<RutaCuentaConceptoDto> Conceptos { get; set; } = new List<RutaCuentaConceptoDto>();
    }

    // Resultado de operaciones del panel: estado fresco + datos de la
    // accion cuando aplica.
    public class RutaCuentaResultDto
    {
        public bool Success { get; set; }
        /// <summary>
        /// Code, Error, Campo and Mensaje default to empty strings, not null.
        /// </summary>
        public string Code { get; set; } = string.Empty;
        public string Error { get; set; } = string.Empty;
        public string Campo { get; set; } = string.Empty;
        public string Mensaje { get; set; } = string.Empty;
        /// <summary>
        /// Unlike the other members, Estado has no initializer and stays null until assigned, so
        /// readers must check it.
        /// </summary>
        public RutaCuentaEstadoDto Estado { get; set; }
    }
}
