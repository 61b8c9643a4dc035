/*
 * Declares async queries that return either one ActividadesDto or an ActividadesTablaDto, and two
 * inserts that return only a Task.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IActividadesService
{
    Task<ActividadesDto> Top1(string tipodoc, int numero, string usuario, int codempresa);
    Task<ActividadesTablaDto> ObtenerTodos(int codempresa);
    Task<ActividadesTablaDto> ObtenerTodosporUsuario(ActividadesObtenerPorUsuarioInputDto input);
    /// <summary>
    /// ObtenerXdoc takes numero before tipodoc, the reverse of the order in Top1, so positional
    /// callers must watch the argument order.
    /// </summary>
    Task<ActividadesTablaDto> ObtenerXdoc(int numero, string tipodoc, int codempresa);
    Task Agregar(ActividadesAgregarInputDto input);
    Task AgregarProcedure(ActividadesAgregarProcedureInputDto input);
}
