using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ITomaService
{
    Task<TomaDto> Top1Async(int codtoma, int codempresa);
    Task<int> CantRegAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa, int paginasolicitada, int registrospagina);
    Task<TomaPosicionDto> ObtenerPosicionAsync(int codtoma, int codempresa, int registrospagina);
    Task<bool> ExisteRegAsync(int codtoma, int codempresa);
    Task<bool> ExisteRegAjusteAsync(int codajuste, int codempresa);
    Task AgregarAsync(TomaDto input);
    Task<int> ObtenerNumeroAsync(int codempresa);
    Task ModificarAsync(TomaDto input);
    Task EliminarAsync(int codtoma, int codempresa);
    Task<TomaCrearAjusteResultDto> CrearAjustePorTomaAsync(int codtoma, int codempresa);
}
