/*
 * Declares async lookup, listing, existence check and maintenance of supplier auxiliary records,
 * keyed by supplier code and company code.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IProveedorAuxService
    {
        Task<ProveedorAuxDto> Top1(string codproveedor, int codempresa);
        /// <summary>
        /// Adds a type filter between the supplier and company codes, and returns list DTOs rather
        /// than the single-record DTO.
        /// </summary>
        Task<List<ProveedorAuxListaDto>> ObtenerTodos(string codproveedor, string tipo, int codempresa);
        Task<bool> ExisteRegistro(string codproveedor, int codempresa);
        Task Agregar(ProveedorAuxDto input);
        Task Modificar(ProveedorAuxDto input);
        Task Eliminar(string codproveedor, int codempresa);

        // Valida acuerdos comerciales (activo/bloqueado/vigencia) de
        // proveedores SIN CxPxAcuerdo para una compra nueva.
        Task ValidarAcuerdo(ProveedorAuxValidarAcuerdoInputDto input);
    }
}
