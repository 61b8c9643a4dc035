/*
 * Declares async employee loan records with a catalog fetch, paged listing, lookup by id, save and
 * cancel; Guardar and Anular share one result DTO.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IPrestamoEmpleadoUsaService
    {
        Task<PrestamoEmpleadoUsaCatalogosDto> Catalogos();
        /// <summary>
        /// Filters by a state string and an employee id, and pages with a page number and page
        /// size.
        /// </summary>
        Task<PrestamoEmpleadoUsaPaginaDto> Listar(string estado, int idEmpleadoUSA, int pagina, int tamanoPagina);
        Task<PrestamoEmpleadoUsaDto> Obtener(int idPrestamoUSA);
        Task<PrestamoEmpleadoUsaResultDto> Guardar(PrestamoEmpleadoUsaGuardarInputDto input);
        Task<PrestamoEmpleadoUsaResultDto> Anular(PrestamoEmpleadoUsaAnularInputDto input);
    }
}
