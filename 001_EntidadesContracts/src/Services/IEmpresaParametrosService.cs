/*
 * Declares the asynchronous contract for a company's parameter records. Reads are keyed by
 * codempresa, and targeted updates each change one setting or one group of settings.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IEmpresaParametrosService
    {
        // ====== Queries de lectura ======
        Task<EmpresaParametrosDto> Top1(int codempresa);
        /// <summary>
        /// Top1AsList returns the same EmpresaParametrosDto type as Top1, wrapped in a list.
        /// </summary>
        Task<List<EmpresaParametrosDto>> Top1AsList(int codempresa);
        Task<List<EmpresaParametros2Dto>> Top2(int codempresa);
        Task<List<EmpresaParametrosAtajoDto>> Atajos(int codempresa);

        // ====== Mutaciones atómicas ======
        Task ActualizarContabilidadEnLinea(int valor, int codempresa);
        Task ActualizarLogo2(EmpresaParametrosActualizarLogoInputDto input);
        Task ActualizarParametros(EmpresaParametrosActualizarParametrosInputDto input);
        Task ActualizarOrdenDiarios(int ordenDiarios, int codempresa);
    }
}
