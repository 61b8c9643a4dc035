/*
 * Declares per-company air-guide operations: lookups, counts, listings, combo lists, weight
 * totals, add, modify, delete, search and atomic master save. Top1Async selects by the guia
 * string, while ExisteRegAsync and EliminarAsync select by the int codigo. Listings return
 * GalvefenTablaDto tables.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IGuiaAereaService
{
    Task<GuiaAereaDto> Top1Async(string guia, int codempresa);
    Task<int> CantRegAsync(int codempresa);
    Task<bool> ExisteRegAsync(int codigo, int codempresa);
    Task<GalvefenTablaDto> ConsultaGuiaAsync(string guia, int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosPendientesAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerAereoLineasAsync(int codempresa);
    /// <summary>
    /// Selects by month, year, company and an estado string.
    /// </summary>
    Task<GalvefenTablaDto> LibrasPorGuiasAsync(int mes, int year, int codempresa, string estado);
    Task<GalvefenTablaDto> CboAsync(int codempresa);
    Task<GalvefenTablaDto> CboTodasAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerMastersApiPendientesAsync(int codempresa);
    Task AgregarAsync(GuiaAereaDto input);
    Task ModificarAsync(GuiaAereaDto input);
    Task EliminarAsync(int codigo, int codempresa);
    /// <summary>
    /// Searches by airline code and guide code after the company.
    /// </summary>
    Task<GalvefenTablaDto> BuscarPorAerolineaYGuiaAsync(int codempresa, string codaerolinea, string codguia);
    /// <summary>
    /// Saves a master guide through dedicated atomic input and result DTOs.
    /// </summary>
    Task<GuiaMasterAtomicoResultDto> GuardarGuiaMasterAtomicoAsync(
        GuiaMasterAtomicoDto input);
}
