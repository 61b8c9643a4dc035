/*
 * Declares the asynchronous contract for EmpleadoUSA records: catalogs, a listing filtered by text
 * and status and paged by page number and size, detail by id, save, inactivation and a separate
 * identification reveal.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IEmpleadoUsaService
    {
        Task<EmpleadoUsaCatalogosDto> Catalogos();
        Task<EmpleadoUsaPaginaDto> Listar(string texto, string status, int pagina, int tamanoPagina);
        Task<EmpleadoUsaDetalleDto> Obtener(int idEmpleadoUSA);
        Task<EmpleadoUsaResultDto> Guardar(EmpleadoUsaGuardarInputDto input);
        Task<EmpleadoUsaResultDto> Inactivar(EmpleadoUsaInactivarInputDto input);
        Task<EmpleadoUsaRevelarResultDto> RevelarIdentificacion(int idEmpleadoUSA);
    }
}
