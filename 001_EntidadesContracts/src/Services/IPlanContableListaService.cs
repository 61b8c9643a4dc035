/*
 * Declares async lookup and maintenance of account-list entries; each write takes a whole
 * PlanContableListaDto and returns no value.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IPlanContableListaService
    {
        Task<PlanContableListaDto> Top1(int codempresa, string codcuenta, string codlista);
        /// <summary>
        /// Takes the list code first and the company code second, the reverse of Top1's order, so
        /// positional callers must match it.
        /// </summary>
        Task<List<PlanContableListaDto>> ObtenerTodos(string codlista, int codempresa);
        Task Agregar(PlanContableListaDto input);
        Task Modificar(PlanContableListaDto input);
        Task Eliminar(PlanContableListaDto input);
    }
}
