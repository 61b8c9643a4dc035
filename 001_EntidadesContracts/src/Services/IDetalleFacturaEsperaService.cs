/*
 * Asynchronous contract over lines of a factura en espera, keyed by invoice code and company. It
 * has no modify operation.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleFacturaEsperaService
{
    Task<DetalleFacturaEsperaDto> Top1(int registro, int codfactura, int codempresa);
    Task<int> CantReg(int codfactura, int codempresa);
    Task<System.Collections.Generic.List<DetalleFacturaEsperaListaDto>> ObtenerTodos(int codfactura, int codempresa);
    /// <summary>
    /// The invoice code is a string here and an int in every other member.
    /// </summary>
    Task<bool> ExisteReg(int registro, string codfactura, int codempresa);
    Task Agregar(DetalleFacturaEsperaDto input);
    Task Eliminar(int codfactura, int codempresa);
}
