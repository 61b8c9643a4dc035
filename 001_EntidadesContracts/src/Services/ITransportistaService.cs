using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ITransportistaService
{
    Task<TransportistaDto?> Top1(string codtransportista, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<List<TransportistaListaDto>> ObtenerTodos(int codempresa);
    Task<List<TransportistaCboDto>> Cbo(int codempresa);
    Task<bool> ExisteReg(string codtransportista, int codempresa);
    Task<string> ObtenerUltnum(int codempresa);
    Task<string> ObtenerCodPorIdentificacion(string identificacion, string codExcluir, int codempresa);
    Task Agregar(TransportistaDto input);
    Task Modificar(TransportistaDto input);
    Task Eliminar(string codtransportista, int codempresa);
    Task<List<TransportistaListaDto>> Buscar(TransportistaBuscarInputDto input);
}
