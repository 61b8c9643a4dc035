/*
 * Declares async access to usuario assignments per company. It offers lookup by usuario, listing,
 * existence checks, single adds and a replace operation that returns a result DTO.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
namespace Entidades.Contracts.Services
{
    public interface IAsignacionUsuarioService
    {
        Task<AsignacionUsuarioDto?> Top1(string usuario, int codempresa);
        Task<List<AsignacionUsuarioDto>> ObtenerTodos(int codempresa);
        Task<bool> ExisteReg(string usuario, int codempresa);
        Task Agregar2(AsignacionUsuarioAgregar2Dto input);
        /// <summary>
        /// Takes only the company number, with no usuario key.
        /// </summary>
        Task Eliminar(int codempresa);

        /// <summary>
        /// Agregar and Agregar2 take the same input type.
        /// </summary>
        Task Agregar(AsignacionUsuarioAgregar2Dto input);
        Task<AsignacionUsuarioReemplazarAtomicoResultDto> ReemplazarAtomico(AsignacionUsuarioReemplazarAtomicoInputDto input);
    }
}
