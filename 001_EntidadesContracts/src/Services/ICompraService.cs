/*
 * Declares the asynchronous contract for purchases in two shapes. CompraDto serves single-record
 * construction and plain writes, while CompraTablaDto serves tabular results such as listings,
 * grids, supplier sales and starting data. Beside single-step writes it offers atomic add, delete
 * and state-change calls, each taking an input DTO and returning a result DTO. Paginated queries
 * are driven either by input DTOs or by company, page number, page size and start. Most members
 * take a company code.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface ICompraService
    {
        /// <summary>
        /// The Ctor lookups return CompraDto, while Top1 and Top2 return CompraTablaDto for the
        /// same code and company.
        /// </summary>
        Task<CompraDto> Top1Ctor(int codcompra, int codempresa);
        Task<CompraDto> Top1CtorPorClaveAcceso(string claveacceso, int codempresa);
        Task<CompraTablaDto> Top1(int codcompra, int codempresa);
        Task<CompraTablaDto> Top2(int codcompra, int codempresa);
        Task<int> CantReg(int codempresa);
        Task<CompraTablaDto> ObtenerTodos(int codempresa);
        Task<CompraTablaDto> ObtenerTodosCriterio(string criterio, int codempresa);
        Task<bool> ExisteOrdenRelacionado(int codorden, int codempresa);
        Task<bool> ExisteRecepcionRelacionado(int codrecepcion, int codempresa);
        Task<bool> ExisteRequisicionRelacionado(int codrequisicion, int codempresa);
        Task<bool> ExisteReg(int codcompra, int codempresa);
        Task<bool> ExisteRegCompra(string codproveedor, string documento, int codempresa);
        Task Agregar(CompraDto input);
        Task<int> ObtenerNumero(int codempresa);
        Task<CompraPosicionDto> ObtenerPosicion(int codcompra, int codempresa, int registrospagina);
        Task Modificar(CompraDto input);
        Task Eliminar(int codcompra, int codempresa);
        Task AnularCompra(int codcompra, int codempresa);
        Task AnularCompra_Revertir(int codcompra, int codempresa);
        Task<string> ObtenerRetencion(string nrocompra, int codempresa);
        Task<string> ObtenerCodCompra(string nrocompra, int codempresa);
        /// <summary>
        /// Unlike the DTO-based counterpart on the Compra2 contract, this retention update takes
        /// the retention number and keys as separate ints.
        /// </summary>
        Task ActualizarRetencion(int retencion, int codcompra, int codempresa);
        Task<CompraTablaDto> VentasPorProveedor(int codempresa, string codproveedor);
        Task ActualizaPrecios(int codcompra, int codempresa);
        Task<CompraTablaDto> IniciaCompra(int codempresa);
        Task<CompraTablaDto> ObtenerTodosGrid(int codempresa);
        /// <summary>
        /// Three grid variants share one parameter, the company, and differ only in the table they
        /// produce.
        /// </summary>
        Task<CompraTablaDto> ObtenerTodosGrid_olap(int codempresa);
        Task<CompraTablaDto> ObtenerTodosGrid_OLD(int codempresa);
        /// <summary>
        /// ActualizarStatusSRI identifies the record by a parameter named codnotacredito, while the
        /// next method identifies it by an access key string.
        /// </summary>
        Task ActualizarStatusSRI(string status, int codnotacredito, int codempresa);
        Task ActualizarStatusSRIPorClave(string status, string clave, int codempresa);
        /// <summary>
        /// Takes an invoice code, not a purchase code, and returns a table.
        /// </summary>
        Task<CompraTablaDto> InfoSerie_TipoFacturacion(int codfactura, int codempresa);
        Task<CompraPaginadoResultDto> ObtenerPaginadoAsync(CompraPaginadoInputDto input);
        Task<CompraPaginadoResultDto> ObtenerPaginadoOlapAsync(CompraPaginadoInputDto input);
        /// <summary>
        /// Each atomic call pairs its own input DTO with its own result DTO for add, delete and
        /// state change.
        /// </summary>
        Task<CompraAtomicoResultDto> AgregarCompraAtomica(CompraAtomicoInputDto input);
        Task<CompraEliminarAtomicoResultDto> EliminarCompraAtomica(CompraEliminarAtomicoInputDto input);
        Task<CompraLifecycleAtomicoResultDto> CambiarEstadoCompraAtomica(CompraLifecycleAtomicoInputDto input);
        Task<List<CompraFormaPagoDeclaradaDto>> ObtenerFormasPagoDeclaradas(int codcompra, int codempresa);
        Task<CompraPaginadoTablaDto> ObtenerTodosPaginadoBusqueda(CompraPaginadoBusquedaInputDto input);
        /// <summary>
        /// The start value is passed alongside page number and size, as in the search variant's DTO
        /// counterpart.
        /// </summary>
        Task<CompraPaginadoTablaDto> ObtenerTodosPaginadoInicio(int codempresa, int paginasolicitada, int registrospagina, int inicio);
    }
}
