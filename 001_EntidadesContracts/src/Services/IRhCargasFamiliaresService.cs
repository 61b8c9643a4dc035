/*
 * Async contract for RhCargasFamiliaresDto rows keyed by employee, numreg and company. It provides
 * a single fetch, existence checks, per-employee, active-only and company-wide GalvefenTablaDto
 * queries, an active count, and add, modify and delete.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhCargasFamiliaresService
{
    Task<RhCargasFamiliaresDto> Top1Async(string codempleado, int numreg, int codempresa);
    Task<bool> ExisteRegAsync(string codempleado, int numreg, int codempresa);
    /// <summary>
    /// Besides the ci and company, takes the code of an employee to leave out of the ci search.
    /// </summary>
    Task<bool> ExisteCIAsync(string ci, int codempresa, string codempleadoExcluir);
    /// <summary>
    /// Returns an int numreg for one employee; numreg is the key part used by Top1Async,
    /// ExisteRegAsync and EliminarAsync.
    /// </summary>
    Task<int> SiguienteNumregAsync(string codempleado, int codempresa);
    Task<GalvefenTablaDto> ObtenerPorEmpleadoAsync(string codempleado, int codempresa);
    Task<GalvefenTablaDto> ObtenerActivosPorEmpleadoAsync(string codempleado, int codempresa);
    Task<int> ContarActivosPorEmpleadoAsync(string codempleado, int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
    Task AgregarAsync(RhCargasFamiliaresDto input);
    Task ModificarAsync(RhCargasFamiliaresDto input);
    Task EliminarAsync(string codempleado, int numreg, int codempresa);
}
