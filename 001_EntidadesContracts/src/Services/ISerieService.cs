/*
 * Contract for a company's document series. It covers CRUD, combo lists filtered by document kind
 * or branch, in-use checks against invoices, credit notes and retentions, and per-series number
 * readers and updaters for each document type. Most members take the series code together with
 * codempresa.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface ISerieService
    {
        /// <summary>
        /// The result is nullable, so callers must handle a missing series.
        /// </summary>
        Task<SerieDto?> Top1(string codSerie, int codempresa);
        Task<int> CantReg(int codempresa);
        Task<List<SerieListaDto>> ObtenerTodos(int codempresa);
        Task<List<SerieBusquedaDto>> ObtenerTodosBusqueda(SerieBusquedaInputDto input);
        Task<List<SerieListaDto>> ObtenerTop1(string codserie, int codempresa);
        /// <summary>
        /// Both confirmation queries take the series and an already formatted number string, and
        /// return a list of strings.
        /// </summary>
        Task<List<string>> ObtenerLIQ_confirmacion(string serie, string numeroFormateado, int codempresa);
        Task<List<string>> ObtenerRETEN_confirmacion(string serie, string numeroFormateado, int codempresa);
        Task<SerieImpresoraDto?> ObtenerImpresora(string serie, int codempresa);
        Task<List<SerieCboDto>> ObtenerTodosCbo(int codempresa);
        Task<List<SerieCboDto>> ObtenerTodosCboRetencion(int codempresa);
        Task<List<SerieCboDto>> ObtenerTodosCboFactura(int codempresa);
        Task<List<SerieCboDto>> ObtenerCboSucursal(int codempresa, string sucursal);
        Task<List<SerieCboDto>> ObtenerCboSucursalRetencion(int codempresa, string sucursal);
        Task<List<SerieCboDto>> ObtenerCboFacturaSucursal(int codempresa, string sucursal);
        Task<bool> ExisteReg(string codSerie, int codempresa);
        Task<bool> SerieEnUsoFactura(string codSerie, int codempresa);
        Task<bool> SerieEnUsoNcredito(string codSerie, int codempresa);
        Task<bool> SerieEnUsoRetencion(string codSerie, int codempresa);
        Task Agregar(SerieAgregarInputDto input);
        Task Modificar(SerieAgregarInputDto input);
        Task ModificarImpresoras(SerieModificarImpresorasInputDto input);
        /// <summary>
        /// Unlike Modificar, this takes branch code, series and company as separate values instead
        /// of a DTO.
        /// </summary>
        Task ModificarSerie(string codsucursal, string serie, int codempresa);
        Task Eliminar(string codSerie, int codempresa);
        /// <summary>
        /// Updaters differ in inputs: ActualizaFijo, ActualizaRet and ActualizaGuia take a number
        /// to store, while ActualizaLiq takes only the series and company.
        /// </summary>
        Task ActualizaFijo(int numero, string codSerie, int codempresa);
        Task<SerieTipoFacturacionDto?> ObtenerTipoFacturacion(string serie, int codempresa);
        /// <summary>
        /// Takes only the company and returns a string, unlike the number readers below, which take
        /// a series.
        /// </summary>
        Task<string> ObtenerSerie(int codempresa);
        Task<int> ObtenerFactura(string serie, int codempresa);
        Task<int> ObtenerGuia(string serie, int codempresa);
        Task<int> ObtenerNcre(string serie, int codempresa);
        Task<int> ObtenerNdeb(string serie, int codempresa);
        Task<int> ObtenerLq(string serie, int codempresa);
        Task<int> ObtenerReten(string serie, int codempresa);
        Task ActualizaRet(int numero, string codSerie, int codempresa);
        Task ActualizaLiq(string codSerie, int codempresa);
        Task ActualizaGuia(int numero, string codSerie, int codempresa);
        Task<int> ObtenerReten_n(string serie, int codempresa);
        /// <summary>
        /// The Atomico readers share the signature of ObtenerReten and ObtenerNcre, so callers
        /// choose between them by name alone.
        /// </summary>
        Task<int> ObtenerRetenAtomico(string serie, int codempresa);
        Task<int> ObtenerNcreAtomico(string serie, int codempresa);
    }
}
