/*
 * Declares the asynchronous contract for import purchases. It covers a combo lookup filtered by
 * supplier and DUI, an atomic add, loading by primary key, plain and search-driven paginated
 * listings, and number and position queries. Writes cover add, modify, delete and annul, plus two
 * adjustment creators, one of them driven by DUI data.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface ICompraImpService
    {
        Task<List<CompraImpCboDto>> CboImportaciones(int codempresa, string codproveedor, string dui);
        /// <summary>
        /// Unlike Agregar below, the atomic add returns a result DTO to the caller.
        /// </summary>
        Task<CompraImpAtomicoResultDto> AgregarCompraImpAtomica(CompraImpAtomicoInputDto input);
        Task<CompraImpRowDto> CargarPorPK(int codcompra, int codempresa);
        Task<CompraImpPaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina);
        Task<CompraImpPaginadoResultDto> ObtenerTodosPaginadoBusqueda(CompraImpPaginadoBusquedaInputDto input);
        Task<bool> ExisteReg(int codcompra, int codempresa);
        /// <summary>
        /// Resolves a number from a DUI string within one company.
        /// </summary>
        Task<int> ObtenerNumerodeDUI(string dui, int codempresa);
        Task<int> ObtenerNumero(int codempresa);
        Task<CompraImpUbicacionDto> ObtenerPosicion(int codcompra, int codempresa, int registrospagina);
        /// <summary>
        /// Agregar and Modificar take the same CompraImpGuardarInputDto, so any field added for one
        /// reaches the other.
        /// </summary>
        Task Agregar(CompraImpGuardarInputDto input);
        Task Modificar(CompraImpGuardarInputDto input);
        Task Eliminar(int codcompra, int codempresa);
        Task AnularCompra(int codcompra, int codempresa);
        /// <summary>
        /// The two adjustment calls differ only in their input DTO, one plain and one carrying DUI
        /// data.
        /// </summary>
        Task CrearAjustePorImportaion(CompraImpAjusteInputDto input);
        Task CrearAjustePorImportaionDUI(CompraImpAjusteDuiInputDto input);
    }
}
