/*
 * Contract for general payroll-role records, addressed either by integer id or by code, employee
 * code and company. Besides count, listing and CRUD, it also returns the table used by the role
 * report.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IRhRolGeneralService
    {
        Task<RhRolGeneralDto> Top1ByIdAsync(int id);
        Task<RhRolGeneralDto> Top1ByClaveAsync(string codigo, string codempleado, int codempresa);
        Task<int> CantRegAsync(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
        Task<bool> ExisteRegAsync(int id);
        Task AgregarAsync(RhRolGeneralDto input);
        Task ModificarAsync(RhRolGeneralDto input);
        /// <summary>
        /// Deletion takes the company code as well as the id, while lookup and existence checks use
        /// the id alone.
        /// </summary>
        Task EliminarAsync(int id, int codempresa);

        // Reporte Rol (Crystal)
        Task<GalvefenTablaDto> ObtenerRolAsync(int rol, int codempresa);
    }
}
