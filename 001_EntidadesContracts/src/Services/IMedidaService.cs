/*
 * Declares asynchronous operations on medida records keyed by a medida code string and a company
 * number, and Top1 may return null. Other members count and list records, check existence by code
 * or by description, check whether movements exist for a code, resolve a code from a name, write
 * records and search through an input DTO.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IMedidaService
{
    Task<MedidaDto?> Top1(string codmedida, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<List<MedidaListaDto>> ObtenerTodos(int codempresa);
    Task<List<MedidaDto>> ObtenerTodosPOS(int codempresa);
    Task<List<MedidaCboDto>> CboMedida(int codempresa);
    Task<bool> ExisteReg(string codmedida, int codempresa);
    Task<bool> ExisteDescripcion(string descripcion, int codempresa);
    Task<bool> ExistenMovimientos(string codmedida, int codempresa);
    Task<string> ObtenerCodMedida(string nombre, int codempresa);
    Task Agregar(MedidaDto input);
    Task Modificar(MedidaDto input);
    Task Eliminar(string codmedida, int codempresa);
    Task<List<MedidaListaDto>> Buscar(MedidaBuscarInputDto input);
}
