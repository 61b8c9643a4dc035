/*
 * Declares async requisition-calculation operations: CantReg, ExisteReg by codarticulo and
 * codempresa, Agregar, and an argument-free Eliminar.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IRequisicionCalculoService
    {
        Task<int> CantReg();
        Task<bool> ExisteReg(string codarticulo, int codempresa);

        Task Agregar(RequisicionCalculoDto input);
        Task Eliminar();
    }
}
