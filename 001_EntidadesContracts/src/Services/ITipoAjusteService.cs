using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ITipoAjusteService
{
    Task<TipoAjusteDto> Top1(string codtipoajuste, int codempresa);
    Task<List<TipoAjusteDto>> ObtenerTodos(int codempresa);
    Task<List<TipoAjusteDto>> ObtenerTodosPermisos(string usuario, int codempresa);
    Task<List<TipoAjusteCboDto>> ObtenerCbo(int codempresa);
    Task<List<TipoAjusteCboDto>> ObtenerCboPermisos(string usuario, int codempresa);
    Task<List<TipoAjusteDto>> ObtenerTodosByTipo(string tipo, int codempresa);
    Task<bool> ExisteReg(string codtipoajuste, int codempresa);
    Task<List<TipoAjusteBuscarDto>> Buscar(TipoAjusteBuscarInputDto input);
    Task<TipoAjusteGuardarAtomicoResultDto> GuardarAtomico(TipoAjusteGuardarAtomicoInputDto input);
    Task Eliminar(string codtipoajuste, int codempresa);
    Task<int> CantReg(int codempresa);
    Task Agregar(TipoAjusteGuardarAtomicoInputDto input);
    Task AgregarCuenta(TipoAjusteGuardarAtomicoInputDto input);
    Task Modificar(TipoAjusteGuardarAtomicoInputDto input);
}
