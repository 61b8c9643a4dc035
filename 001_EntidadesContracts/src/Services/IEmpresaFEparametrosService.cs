/*
 * Declares reading and saving of one company's FE parameter set, read by codempresa.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IEmpresaFEparametrosService
    {
        Task<EmpresaFEparametrosDto> Obtener(int codempresa);
        Task Guardar(EmpresaFEparametrosDto dto);
    }
}
