/*
 * Declares the asynchronous contract for remisiones keyed by a long codremision and an int
 * codempresa: reads, paging and position, numbering, plain and atomic saves, SRI status updates,
 * and cancellation. GuardarAtomicoAsync accepts an optional idempotencyKey that defaults to null,
 * so callers may leave it out.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services;

public interface IRemisionService
{
    Task<RemisionDto> Top1Async(long codremision, int codempresa);
    Task<int> CantRegAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa, int paginasolicitada, int registrospagina);
    Task<RemisionPaginadoBusquedaResultDto> ObtenerTodosPaginadoBusquedaAsync(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina);
    Task<RemisionPosicionDto> ObtenerPosicionAsync(long codremision, int codempresa, int registrospagina);
    Task<bool> ExisteRegAsync(long codremision, int codempresa);
    /// <summary>
    /// ExisteRegSerAsync checks by a serie string, and ExisteGuiaAsync returns a string instead of
    /// a bool.
    /// </summary>
    Task<bool> ExisteRegSerAsync(string serie, int codempresa);
    Task AgregarAsync(RemisionDto input);
    Task<int> ObtenerNumeroAsync(int codempresa);
    Task ModificarAsync(RemisionDto input);
    Task EliminarAsync(long codremision, int codempresa);
    Task<string> ExisteGuiaAsync(int codempresa, string nrocomp);
    /// <summary>
    /// Unlike the lookups above, CrearAjustePorGuiaAsync takes codremision as an int, so a long
    /// value must be converted and fit in the int range to be passed.
    /// </summary>
    Task CrearAjustePorGuiaAsync(int codremision, int codempresa);
    /// <summary>
    /// SRI status can be set either by a clave string or by an int identifier, each within one
    /// codempresa.
    /// </summary>
    Task ActualizarStatusSRIPorClaveAsync(string status, string clave, int codempresa);
    Task ActualizarStatusSRIPorIdAsync(string status, int codnotacredito, int codempresa);
    Task ActualizarGuiaAsync(int codretencion, int codempresa, string serie, string retencion, string nroautorizacion);
    Task<GalvefenTablaDto> InfoSerie_TipoFacturacionAsync(int codguia, int codempresa);

    /// <summary>Guarda una guía de remisión completa (cabecera y detalles) de forma atómica.</summary>
    Task<RemisionResultadoGuardadoDto> GuardarAtomicoAsync(RemisionGuardarDto dto, string idempotencyKey = null);

    /// <summary>Crea y emite una guía de remisión desde el cliente móvil.</summary>
    Task<RemisionResultadoGuardadoDto> CrearEmitirMobileAsync(RemisionGuardarDto dto);

    /// <summary>Listado paginado de remisiones para el grid.</summary>
    Task<RemisionPaginadoResultDto> ObtenerTodoGridControlPaginadoAsync(RemisionPaginadoFiltroDto filtro, int codempresa);

    /// <summary>Información de las facturas vinculadas a la remisión.</summary>
    Task<string> ObtenerFacturaVinculadaInfoAsync(int codempresa, long codremision);

    /// <summary>Anula una remisión.</summary>
    Task<RemisionAnularResultDto> AnularRemisionAsync(int codempresa, long codremision, string usuario);
}
