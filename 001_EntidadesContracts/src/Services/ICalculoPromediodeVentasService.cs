/*
 * Declares add and modify calls that share one input DTO type, plus an existence check that takes
 * only codempresa.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ICalculoPromediodeVentasService
{
    Task Agregar(CalculoPromediodeVentasAgregarDto input);
    Task Modificar(CalculoPromediodeVentasAgregarDto input);
    Task<bool> ExisteReg(int codempresa);
}
