using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IVendedorService
{
    Task<VendedorDto?> Top1(string codvendedor, int codempresa);
    Task<VendedorDto?> PorUsuario(string usuario, int codempresa);
    Task<List<VendedorDto>> ObtenerTodos(int codempresa);
    Task<List<VendedorCboDto>> ObtenerTodosCbo(int codempresa);
    Task<List<VendedorDto>> ObtenerTodosNombre(string termino, int codempresa);
    Task<bool> ExisteReg(string codvendedor, int codempresa);
    Task<bool> ExisteRegUsuario(string usuario, int codempresa);
    Task<string> ObtenerUnVendedor(int codempresa);
    Task<string> ObtenerVendedorPorUsuario(string usuario, int codempresa);
    Task<List<VendedorBuscarDto>> Buscar(VendedorBuscarInputDto input);
    Task Agregar(VendedorDto dto);
    Task Modificar(VendedorDto dto);
    Task Eliminar(string codvendedor, int codempresa);
    Task<int> ObtenerUltnum(int codempresa);
}
