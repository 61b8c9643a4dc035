/*
 * Route journal contract. Consultar and Exportar take the same filter DTO and return the same
 * listing type, while Catalogos is per company.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IRutaDiarioService
    {
        Task<RutaDiarioListadoDto> Consultar(RutaDiarioFiltroDto filtro);
        Task<RutaDiarioListadoDto> Exportar(RutaDiarioFiltroDto filtro);
        Task<RutaDiarioCatalogosDto> Catalogos(int codempresa);
    }
}
