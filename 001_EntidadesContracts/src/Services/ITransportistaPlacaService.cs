using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ITransportistaPlacaService
{
    Task<TransportistaPlacaDto> Top1(string codPlaca, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<List<TransportistaPlacaListaDto>> ObtenerTodos(int codempresa);
    Task<List<TransportistaPlacaCboDto>> Cbo(int codempresa);
    Task<List<TransportistaPlacaCboClienteDto>> CboCliente(string codcliente, int codempresa);
    Task<bool> ExisteReg(string codPlaca, int codempresa);
    Task<string> ObtenerUltnum(int codempresa);
    Task<string> ObtenerCodPorPlaca(string placa, string codExcluir, int codempresa);
    Task Agregar(TransportistaPlacaDto input);
    Task Modificar(TransportistaPlacaDto input);
    Task Eliminar(string codPlaca, int codempresa);
    Task<List<TransportistaPlacaBuscarResultDto>> Buscar(TransportistaPlacaBuscarInputDto input);
}
