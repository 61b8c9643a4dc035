/*
 * Declares async loan operations: catalogs, an unpaged summary list, and detail by id. Registrar,
 * Actualizar and Anular all return PrestamoUsaResultDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IPrestamoUsaService
    {
        Task<PrestamoUsaCatalogosDto> Catalogos();
        Task<List<PrestamoUsaResumenDto>> Listado();
        Task<PrestamoUsaDetalleDto> Obtener(int idPrestamo);
        Task<PrestamoUsaResultDto> Registrar(PrestamoUsaRegistrarInputDto input);
        Task<PrestamoUsaResultDto> Actualizar(PrestamoUsaActualizarInputDto input);
        Task<PrestamoUsaResultDto> Anular(PrestamoUsaAnularInputDto input);
    }
}
