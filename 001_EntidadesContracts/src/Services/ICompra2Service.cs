/*
 * Declares the asynchronous contract for purchases carried as Compra2Dto. It offers lookups by
 * code or access key, counts, and full, criteria, paginated and grid listings. It checks whether
 * related orders, receptions and requisitions exist, and its writes add, modify, delete, annul,
 * revert an annulment, and update balance, retention and prices. Almost every member takes a
 * company code to scope the call, while Agregar, Modificar, ActualizarSaldo and
 * ActualizarRetencion take only a DTO.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface ICompra2Service
    {
        Task<Compra2Dto> Top1ByCodigo(int codcompra, int codempresa);
        Task<Compra2Dto> Top1ByClaveAcceso(string claveacceso, int codempresa);
        Task<int> CantReg(int codempresa);
        Task<List<Compra2Dto>> ObtenerTodos(int codempresa);
        Task<List<Compra2CriterioDto>> ObtenerTodosCriterio(string criterio, int codempresa);
        /// <summary>
        /// The page request carries both a requested page number and a separate start value
        /// alongside the page size.
        /// </summary>
        Task<Compra2PaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, int inicio);
        Task<bool> ExisteOrdenRelacionado(int codorden, int codempresa);
        Task<bool> ExisteRecepcionRelacionado(int codrecepcion, int codempresa);
        Task<bool> ExisteRequisicionRelacionado(int codrequisicion, int codempresa);
        Task<bool> ExisteReg(int codcompra, int codempresa);
        Task Agregar(Compra2Dto input);
        Task<int> ObtenerNumero(int codempresa);
        /// <summary>
        /// The position query needs the page size as well as the purchase code.
        /// </summary>
        Task<Compra2PosicionDto> ObtenerPosicion(int codcompra, int codempresa, int registrospagina);
        Task Modificar(Compra2Dto input);
        Task Eliminar(int codcompra, int codempresa);
        Task ActualizarCompraDocumento(int codcompra, int codempresa);
        Task<bool> ExisteRegCompra(string codproveedor, string documento, int codempresa);
        /// <summary>
        /// Annulment and its reversal share the same key pair, purchase code and company.
        /// </summary>
        Task AnularCompra(int codcompra, int codempresa);
        Task AnularCompra_Revertir(int codcompra, int codempresa);
        Task ActualizarSaldo(Compra2ActualizarSaldoInputDto input);
        Task<string> ObtenerRetencion(string nrocompra, int codempresa);
        Task<string> ObtenerCodCompra(string nrocompra, int codempresa);
        Task ActualizarRetencion(Compra2ActualizarRetencionInputDto input);
        Task ActualizaPrecios(int codcompra, int codempresa);
        /// <summary>
        /// Starting a purchase yields only an int here.
        /// </summary>
        Task<int> IniciaCompra(int codempresa);
        Task<List<Compra2GridDto>> ObtenerTodosGrid(int codempresa);
    }
}
