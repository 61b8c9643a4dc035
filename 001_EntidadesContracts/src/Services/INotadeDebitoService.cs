/*
 * Declares the asynchronous contract for a company's debit notes. It covers single and list
 * lookups, paging and search, numbering, create, edit, delete and cancel, checks for related
 * invoices, collections and credit notes, and updates of cash-count, collection and other links.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface INotadeDebitoService
    {
        Task<NotadeDebitoDto> Top1(int codnotadedebito, int codempresa);
        Task<int> CantReg(int codempresa);
	    Task<List<NotadeDebitoDto>> ObtenerTodos(int codempresa);
        Task<List<NotadeDebitoCriterioDto>> ObtenerTodosCriterio(string criterio, int codempresa);
        /// <summary>
        /// paginasolicitada picks the page and registrospagina sets its size.
        /// </summary>
        Task<NotadeDebitoPaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina);
        Task<Boolean> ExisteReg(int codnotadedebito, int codempresa);
        Task Agregar(NotadeDebitoDto input);
        Task<int> ObtenerNumero(int codempresa);
        /// <summary>
        /// Takes registrospagina as well, so the position it returns depends on the page size the
        /// caller uses.
        /// </summary>
        Task<NotadeDebitoPosicionDto> ObtenerPosicion(int codnotadedebito, int codempresa, int registrospagina);
        Task Modificar(NotadeDebitoDto input);
        Task Eliminar(int codnotadedebito, int codempresa);
        Task Anularnotadedebito(int codnotadedebito, int codempresa);
        Task<Boolean> ExisteFacturaRelacionado(int codfactura, int codempresa);
        Task<Boolean> ExisteRegCobroRelacionado(int codcobro, int codempresa);
        /// <summary>
        /// Looked up by origin line and origin number; returns a Double amount.
        /// </summary>
        Task<Double> PendienteDevolverFactura(int renglonorigen, int nroorigen, int codempresa);
        Task<Boolean> ExisteRegNotaCreditoRelacionada(int codnotacredito, int codempresa);
        Task<Boolean> ExisteRegnotadedebitoRelacionada(int codfactura, int codempresa);
        Task ActualizarArqueo(NotadeDebitoActualizarArqueoInputDto input);
        Task ActualizarCobro(NotadeDebitoActualizarCobroInputDto input);
        Task ActualizarOtros(NotadeDebitoActualizarOtrosInputDto input);
        Task<string> ObtenerTipoCorrelativo(string tipodoc,int codempresa);
        /// <summary>
        /// Same as ObtenerTipoCorrelativo but also takes codcaja.
        /// </summary>
        Task<string> ObtenerTipoCajaCorrelativo(string tipodoc, string codcaja, int codempresa);
        /// <summary>
        /// Returns the number as a string, while ObtenerNumero returns an int.
        /// </summary>
        Task<string> Obtenerultimonumero(int codempresa);
        /// <summary>
        /// The single atomic entry point, taking its own input DTO and returning a result DTO.
        /// </summary>
        Task<NotadeDebitoAtomicoResultDto> AgregarStandaloneAtomicoAsync(NotadeDebitoAtomicoInputDto input);
        Task<NotadeDebitoPaginadoTablaDto> ObtenerTodosPaginadoBusqueda(NotadeDebitoPaginadoBusquedaInputDto input);
    }
}
