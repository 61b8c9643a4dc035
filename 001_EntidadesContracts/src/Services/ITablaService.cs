/*
 * Fetches a TablaDto by codtabla and returns a GalvefenTablaDto for a query string.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ITablaService
{
    Task<TablaDto> Top1(string codtabla);
    Task<GalvefenTablaDto> ObtenerValoresTabla(string query);
}
