/*
 * Declares asynchronous operations on production order records keyed by an order number and a
 * company number. One order comes back as a typed DTO, and lists come back as a generic table DTO:
 * the full list, a pending list filtered by a status string, a criterion search and a paged list.
 * Beyond writes and numbering, it ties orders to ajustes: one call creates an ajuste from an
 * order, and another checks whether an ajuste number exists. The lote lookup and the hoja update
 * are keyed by client and article codes instead of an order number.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IOrdenProduccionService
{
    Task<OrdenProduccionDto> Top1Async(int codOrdenProduccion, int codempresa);
    Task<int> CantRegAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerOPpendienteAsync(int codempresa, string status);
    Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosCriterioAsync(string criterio, int codempresa);
    Task<OrdenProduccionPosicionDto> ObtenerPosicionAsync(
        int codOrdenProduccion, int codempresa, int registrospagina);
    Task<bool> ExisteRegAsync(int codOrdenProduccion, int codempresa);
    Task<bool> ExisteRegAjusteAsync(int codajuste, int codempresa);
    Task AgregarAsync(OrdenProduccionDto input);
    Task<int> ObtenerNumeroAsync(int codempresa);
    Task ModificarAsync(OrdenProduccionDto input);
    Task EliminarAsync(int codOrdenProduccion, int codempresa);
    Task CrearAjustePorOrdenProduccionAsync(int codOrdenProduccion, int codempresa);
    Task AnularOrdenProduccionAsync(int codOrdenProduccion, string status, int codempresa);
    Task<string> ObtenerLoteAsync(string codcliente, string codarticulo, int codempresa);
    Task ActualizaHojaProcesadaAsync(string codcliente, string codarticulo, int codempresa);
}
