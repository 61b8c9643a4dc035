/*
 * Declares async reads and writes of category account rows. Reads filter by type string and
 * company, with separate supplier and client lists. Writes add one row, delete by type, or go
 * through GuardarAtomico.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IProveedorCuentaCategoriaService
    {
        Task<List<ProveedorCuentaCategoriaDto>> ObtenerTodos(string tipo, int codempresa);

        Task<List<ProveedorCuentaCategoriaDto>> ObtenerPorCategoria(
            string codigo,
            string tipo,
            int codempresa);

        Task<List<ProveedorCuentaCategoriaListaDto>> ObtenerTodosProv(int codempresa);
        Task<List<ProveedorCuentaCategoriaListaDto>> ObtenerTodosCli(int codempresa);

        Task Agregar(ProveedorCuentaCategoriaDto input);

        /// <summary>
        /// Takes only the type and company code, with no category code, unlike ObtenerPorCategoria.
        /// </summary>
        Task Eliminar(string tipo, int codempresa);

        /// <summary>
        /// Reemplaza por completo las cuentas de una categoria de proveedor o cliente de forma atomica.
        /// </summary>
        Task<ProveedorCuentaCategoriaGuardarAtomicoResultDto> GuardarAtomico(
            ProveedorCuentaCategoriaGuardarAtomicoInputDto input);
    }
}
