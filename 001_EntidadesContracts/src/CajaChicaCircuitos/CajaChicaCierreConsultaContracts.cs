/*
 * Declares a read service for the latest closure of a fund, the relative routes of the petty-cash
 * endpoints, and the closure state names as uppercase strings. The routes have no leading slash.
 * The first two sit under api/ordenpago, and the rest sit under api/caja-chica.
 */
using System.Threading.Tasks;

namespace Entidades.Contracts.CajaChicaCircuitos;

public interface ICajaChicaCierreConsultaService
{
    /// <summary>
    /// Keyed by company number and fund code, the same pair that identifies a fund in the other
    /// contracts.
    /// </summary>
    Task<CajaChicaCierreDto> ObtenerUltimoCierreAsync(int codempresa, string codcaja);
}

/// <summary>Rutas estables.</summary>
public static class CajaChicaRutas
{
    /// <summary>
    /// Constants let server and client share one string per endpoint, so a route changes in one
    /// place.
    /// </summary>
    public const string OrdenesPendientesAutorizacion =
        "api/ordenpago/caja-chica/pendientes";

    public const string OrdenesAutorizar =
        "api/ordenpago/caja-chica/autorizar";

    public const string ReposicionesGastosElegibles =
        "api/caja-chica/reposiciones/gastos-elegibles";

    public const string ReposicionesListar =
        "api/caja-chica/reposiciones/listar";

    public const string ReposicionesObtener =
        "api/caja-chica/reposiciones/obtener";

    public const string ReposicionesRegistrar =
        "api/caja-chica/reposiciones/registrar";

    public const string ReposicionesAutorizar =
        "api/caja-chica/reposiciones/autorizar";

    public const string ReposicionesAnular =
        "api/caja-chica/reposiciones/anular";

    /// <summary>
    /// Grouped by area: reposiciones, cierres and panel each share a path prefix.
    /// </summary>
    public const string CierresUltimo =
        "api/caja-chica/cierres/ultimo";

    public const string PanelFilas =
        "api/caja-chica/panel/filas";

    public const string PanelPolitica =
        "api/caja-chica/panel/politica";

    public const string PanelEstadoFondo =
        "api/caja-chica/panel/estado-fondo";

    public const string PanelMovimientos =
        "api/caja-chica/panel/movimientos";
}

/// <summary>
/// String values as stored or sent. They are the same kind of text as the Estado fields of other
/// contracts.
/// </summary>
public static class CajaChicaCierreEstado
{
    public const string Abierto = "ABIERTO";
    public const string EnArqueo = "EN_ARQUEO";
    public const string Cerrado = "CERRADO";
    public const string Reabierto = "REABIERTO";
}
