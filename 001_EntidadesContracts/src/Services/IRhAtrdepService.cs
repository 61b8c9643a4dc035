/*
 * Async contract for RhAtrdepDto records keyed by employee code, year and company: a single fetch,
 * an existence check, add, modify and delete. Year-wide queries, the list of available years and
 * generation from the rol return GalvefenTablaDto tables, alongside a count and a bulk delete by
 * year.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhAtrdepService
{
    Task<RhAtrdepDto> Top1Async(string codempleado, int anio, int codempresa);
    Task<bool> ExisteRegAsync(string codempleado, int anio, int codempresa);
    Task<GalvefenTablaDto> ObtenerPorAnioAsync(int anio, int codempresa);
    Task<GalvefenTablaDto> AniosDisponiblesAsync(int codempresa);
    Task<int> ContarRegistrosAsync(int anio, int codempresa);
    Task AgregarAsync(RhAtrdepDto input);
    Task ModificarAsync(RhAtrdepDto input);
    Task EliminarAsync(string codempleado, int anio, int codempresa);
    Task EliminarPorAnioAsync(int anio, int codempresa);
    Task<GalvefenTablaDto> GenerarDesdeRolAsync(int anio, int codempresa, string usuario);
    /// <summary>
    /// Parameter order here is company then year, the reverse of every other year-and-company
    /// member in this interface.
    /// </summary>
    Task<RhAtrdepXmlResultDto> GenerarXmlAsync(int codempresa, int anio);
}
