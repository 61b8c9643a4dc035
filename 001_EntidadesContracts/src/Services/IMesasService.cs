/*
 * Declares asynchronous operations on mesas records keyed by a mesas code string and, in most
 * members, a company number. The list queries return a nullable generic table DTO rather than
 * typed lists. The existence check, removal and the last-number query take no company number,
 * while the lookup, count, writes and state change do. A state change takes the new estado as a
 * string.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IMesasService
{
    Task<MesasDto?> Top1Async(string codmesas, int codempresa);
    Task<int> CantRegAsync(int codempresa);
    Task<Entidades.Contracts.Dtos.GalvefenTablaDto?> ObtenerTodosAsync(int codempresa);
    Task<Entidades.Contracts.Dtos.GalvefenTablaDto?> ObtenerTodosGridAsync(int codempresa);
    Task<Entidades.Contracts.Dtos.GalvefenTablaDto?> ObtenerTodosSoloPendientesAsync(int codempresa);
    Task<Entidades.Contracts.Dtos.GalvefenTablaDto?> ObtenerTodosOrdenesAsync(int codempresa);
    Task<Entidades.Contracts.Dtos.GalvefenTablaDto?> ObtenerTodosOrdenesConOrdenesAsync(int codempresa);
    Task<Entidades.Contracts.Dtos.GalvefenTablaDto?> CboBancoAsync(int codempresa);
    Task<int> ObtenerUltnumAsync();
    Task<string> ObtenerUltimoCodAsync(int codempresa);
    Task<bool> ExisteRegAsync(string codmesas);
    Task AgregarAsync(MesasDto input);
    Task ModificarAsync(MesasDto input);
    Task ModificarEstadoAsync(string codmesas, string estado, int codempresa);
    Task EliminarAsync(string codmesas);
}
