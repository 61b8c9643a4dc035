/*
 * Declares an asynchronous contract for cost-center types and a matrix, both looked up by company
 * code. GuardarTipo, Marcar, GuardarEnlace and FamiliaCrear all return the same
 * PlanCentrosResultadoDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IPlanContableCentrosService
    {
        Task<List<TipoCentroContableDto>> Tipos(int codempresa);

        Task<PlanCentrosResultadoDto> GuardarTipo(TipoCentroGuardarInputDto input);

        Task<PlanCentrosMatrizDto> Matriz(int codempresa);

        Task<PlanCentrosResultadoDto> Marcar(PlanCentrosMarcarInputDto input);

        Task<PlanCentrosResultadoDto> GuardarEnlace(SucursalCentroGuardarInputDto input);

        Task<PlanCentrosFamiliaPropuestaDto> FamiliaVistaPrevia(int codempresa, string tipoCentro, string cuentaBase);

        /// <summary>
        /// Takes the same input DTO as FamiliaCrear, but returns a proposal DTO like
        /// FamiliaVistaPrevia instead of a result DTO.
        /// </summary>
        Task<PlanCentrosFamiliaPropuestaDto> FamiliaRevisar(PlanCentrosFamiliaCrearInputDto input);

        Task<PlanCentrosResultadoDto> FamiliaCrear(PlanCentrosFamiliaCrearInputDto input);
    }
}
