/*
 * Declares async comanda reads, an insert, a number query and a status update. Every member name
 * here ends in Async, unlike most interfaces in this namespace.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IComandaService
{
    Task<ComandaTop1Dto> Top1Async(int comanda, int codempresa);
    Task<ComandaTop1CompletoDto> Top1CompletoAsync(int comanda, int codempresa);
    /// <summary>
    /// Takes a codfactura and returns a FacturaTablaDto rather than a comanda DTO.
    /// </summary>
    Task<FacturaTablaDto> Top2Async(int codfactura, int codempresa);
    Task<FacturaTablaDto> ObtenerTodoGridControlSucursalAsync(string vSucursal, int codempresa);
    Task AgregarAsync(ComandaAgregarInputDto input);
    Task<int> ObtenerNumeroAsync(int codempresa);
    Task ActualizarStatusAsync(string status, int codComanda, int codempresa);
}
