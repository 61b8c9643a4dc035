/*
 * Declares the main async contract for article data scoped by company number. It covers nullable
 * single-record lookups, boolean existence checks, paging, stock and cost queries, and writes that
 * each take one input DTO. Many queries return GalvefenTablaDto or lists of it, a generic table
 * shape, so callers read columns rather than typed fields. The typed ArticuloDto appears only in
 * the first lookups and lists. Nullable return types mean callers must check for null. Changing a
 * signature here changes every class that implements it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IArticuloService
    {
        /// <summary>
        /// Top1 and Top2 have identical parameters and return type, so the compiler cannot catch a
        /// call to the wrong one.
        /// </summary>
        Task<ArticuloDto?> Top1(string codarticulo, int codempresa);
        Task<ArticuloDto?> Top2(string codarticulo, int codempresa);
        /// <summary>
        /// Looks up by barcode instead of article code. The nullable result must be checked before
        /// use.
        /// </summary>
        Task<ArticuloDto?> PorCodigoBarra(string codbarra, int codempresa);
        Task<List<ArticuloDto>> ObtenerTodos(int codempresa);
        Task<List<ArticuloDto>> ObtenerTodosCbo(int codempresa);
        /// <summary>
        /// Each existence check returns only a bool and takes one string plus the company number.
        /// They differ in which string they take: article code, barcode, name or the homologated
        /// code.
        /// </summary>
        Task<bool> ExisteReg(string codarticulo, int codempresa);
        Task<bool> ExisteRegPorCodbarra(string codbarra, int codempresa);
        Task<bool> ExisteRegXnombre(string nombre, int codempresa);
        Task<bool> ExisteRegPropiedades(string codarticulo, int codempresa);
        Task<bool> ExisteRegHomologado(string codarticuloH, int codempresa);
        Task<bool> ExistenMovimientos(string codarticulo, int codempresa);

        /// <summary>
        /// Here the paging values travel inside ArticuloPaginadoInputDto. ObtenerPaginadoTabla
        /// below instead takes the page number and page size as separate ints.
        /// </summary>
        Task<ArticuloPaginadoResultDto> ObtenerPaginadoAsync(ArticuloPaginadoInputDto input);
        /// <summary>
        /// These three saves each take one aggregate input DTO and return a result DTO rather than
        /// bool, so callers read the outcome from that result.
        /// </summary>
        Task<ArticuloAtomicoResultDto> AgregarArticuloAtomico(ArticuloAtomicoInputDto input);

        Task<ArticuloMaestroAtomicoResultDto> GuardarArticuloMaestroAtomico(ArticuloMaestroAtomicoInputDto input);

        Task<ArticuloConListasAtomicoResultDto> GuardarArticuloConListasAtomico(ArticuloConListasAtomicoInputDto input);

        /// <summary>
        /// The FrmArticuloN methods return a list of tables, so a single call yields several result
        /// sets that callers reach by index. The load call also takes three permission strings.
        /// </summary>
        Task<List<GalvefenTablaDto>> FrmArticuloN_LoadAsync(int codempresa, string usuario, string permiso1, string permiso2, string permiso3);
        Task<List<GalvefenTablaDto>> FrmArticuloN_CargarArticuloAsync(string codarticulo, int codempresa, string usuario, int codempresaPermiso);
        Task<List<GalvefenTablaDto>> FrmArticuloN_ActualizarCombosAsync(int codempresa, string codgrupo);
        Task<List<GalvefenTablaDto>> FrmArticuloN_EliminarArticuloAsync(string codarticulo, int codempresa);
        Task<GalvefenTablaDto?> BuscarConAlmacen(string nombre, int codempresa, string codalmacen);
        Task<GalvefenTablaDto?> BuscarSimple(string nombre, int codempresa);
        Task<GalvefenTablaDto?> Buscbarra(string cod, int codempresa);
        Task<GalvefenTablaDto?> ObtenerTodosGrupo(string codgrupo, int codempresa);
        Task<string?> ObtenerNombreArt(string codarticulo, int codempresa);
        Task<GalvefenTablaDto?> BuscarExtendido(string condicion, string nombre, int codempresa);
        Task<GalvefenTablaDto?> BuscarNombre2(string nombre, int codempresa);
        Task<GalvefenTablaDto?> BuscarRelacionados(string codarticulo, int codempresa);
        Task<GalvefenTablaDto?> BuscarConStockAB(string nombre, int codempresa);
        Task<GalvefenTablaDto?> BuscarMFact(string nombre, int codempresa);
        Task<GalvefenTablaDto?> BuscarPOS(string nombre, int codempresa);
        /// <summary>
        /// Takes a second company number, codempresaPermiso, separate from codempresa, and callers
        /// must supply both. StockTodosAlmacenesNombre follows the same pattern.
        /// </summary>
        Task<GalvefenTablaDto?> StockAlmacenes(string codarticulo, string usuario, int codempresa, int codempresaPermiso);
        Task<GalvefenTablaDto?> StockUnAlmacenTabla(string codarticulo, string codalmacen, int codempresa);
        Task<GalvefenTablaDto?> DetalleLista(string codarticulo, int codempresa);
        Task<GalvefenTablaDto?> Propiedades2(string codarticulo, int codempresa);
        Task<GalvefenTablaDto?> ObtenerCodarticuloProximo(string codarticulo, int codempresa);
        Task<GalvefenTablaDto?> CodigoBarra(string codarticulo, int codempresa, string codmedida);
        Task<GalvefenTablaDto?> ObtenerRotacion(int codempresa, string fecha, int anio, string codarticulo);
        /// <summary>
        /// Unlike the table-returning stock queries, these two return a single double for one
        /// article and one codalmacen, so there is no null case.
        /// </summary>
        Task<double> StockUnAlmacen(string codarticulo, string codalmacen, int codempresa);
        Task<double> StockComprometidoUnAlmacen(string codarticulo, string codalmacen, int codempresa);
        Task<GalvefenTablaDto?> StockTodosAlmacenes(string codarticulo, int codempresa);
        Task<GalvefenTablaDto?> StockTodosAlmacenesUsuario(string codarticulo, string usuario, int codempresa);
        Task<GalvefenTablaDto?> StockTodosAlmacenesNombre(string codarticulo, string usuario, int codempresa, int codempresaPermiso);
        /// <summary>
        /// These scalar lookups return string?, so callers must check for null before parsing or
        /// displaying the value. Costo returns its value as text, not as a number.
        /// </summary>
        Task<string?> Costo(string codarticulo, int codempresa);
        Task<GalvefenTablaDto?> ObtenerImp(string codarticulo, string codlista, int codempresa);
        Task<string?> Medida(string codarticulo, int codempresa);
        Task<string?> TipoArticulo(string codarticulo, int codempresa);
        Task<string?> DUC(string codarticulo, int codempresa);
        Task<string?> DUV(string codarticulo, int codempresa);
        Task<GalvefenTablaDto?> BuscarFiltro(string sql);
        Task<GalvefenTablaDto?> ObtenerPropiedades(string codarticulo, int codempresa);
        Task<GalvefenTablaDto?> ObtenerAuxiliarTipo1(int tipo1, int codempresa);
        Task<GalvefenTablaDto?> ObtenerUbicacion(int codempresa);
        Task<GalvefenTablaDto?> ObtenerUrlImagenes(int codempresa);
        Task<GalvefenTablaDto?> ObtenerImagenesLocales(string codigo, string tipo1, int codempresa);
        Task<GalvefenTablaDto?> ObtenerMovimientosArticuloAlmacen(string codarticulo, string codalmacen, int codempresa);
        Task<GalvefenTablaDto?> ObtenerMovimientosArticuloTransferencias(string codarticulo, int codempresa);
        Task<GalvefenTablaDto?> ObtenerVentasporMes(string codarticulo, int codempresa);
        Task<GalvefenTablaDto?> ObtenerTodosCriterioCParaFormulaAsync(int codempresa, string tipoarticulo, string tipoarticulo2);
        Task<GalvefenTablaDto?> ObtenerTodosCriterio2ParaFormulaAsync(int codempresa, string codalmacen);
        Task<GalvefenTablaDto?> ObtenerTodosTabla(int codempresa);
        Task<GalvefenTablaDto?> ObtenerTodosPos(int codempresa);
        Task<GalvefenTablaDto?> ObtenerTodosCboTabla(int codempresa);
        Task<GalvefenTablaDto?> ObtenerTodosCboImp(string codimp, int codempresa);
        Task<GalvefenTablaDto?> ObtenerTodosCboProduccion(int codempresa);
        Task<GalvefenTablaDto?> ObtenerTodosProduccionTabla(int codempresa);
        Task<GalvefenTablaDto?> ObtenerTodosFactura(int codempresa);
        Task<GalvefenTablaDto?> ObtenerTodosFacturaTEMPORAL(int codempresa);
        /// <summary>
        /// The page index and page size are passed as the separate ints paginasolicitada and
        /// registrospagina. The result is a list of tables rather than a single table.
        /// </summary>
        Task<List<GalvefenTablaDto>> ObtenerPaginadoTabla(int codempresa, int paginasolicitada, int registrospagina);
        Task<List<GalvefenTablaDto>> ObtenerPaginadoBusquedaTabla(string strsql, int codempresa, int paginasolicitada, int registrospagina);
        Task<GalvefenTablaDto?> ObtenerPaginadoNombTabla(int codempresa, int paginasolicitada, int registrospagina);
        Task<GalvefenTablaDto?> ObtenerPaginadoBusquedaNombTabla(string strsql, int codempresa, int paginasolicitada, int registrospagina);
        Task<GalvefenTablaDto?> UbicacionPaginadoTabla(string codarticulo, int codempresa, int registrospagina);
        Task<GalvefenTablaDto?> UbicacionPaginadoDevExpTabla(string codarticulo, int codempresa, int registrospagina);
        Task<GalvefenTablaDto?> UbicacionPaginadoNombTabla(string codarticulo, int codempresa, int registrospagina);
        /// <summary>
        /// Takes only the company and a page size. Callers should pass the same registrospagina
        /// used by the paged queries so that the page counts line up.
        /// </summary>
        Task<GalvefenTablaDto?> TotalPaginasTabla(int codempresa, int registrospagina);
        /// <summary>
        /// From here on, writes take one input DTO each and report success only as a bool, so the
        /// return value carries no detail about a failure.
        /// </summary>
        Task<bool> AgregarPropiedades(ArticuloPropiedadesInputDto input);
        Task<bool> ModificarPropiedades(ArticuloPropiedadesInputDto input);
        Task<bool> EliminarPropiedades(ArticuloEliminarPropiedadesInputDto input);
        Task<bool> RegistrarImagen(ArticuloRegistrarImagenInputDto input);
        Task<bool> CrearArticuloH(ArticuloHInputDto input);
        Task<bool> RevertirArticuloH(ArticuloHInputDto input);
        Task<bool> EliminarArticulo(ArticuloEliminarInputDto input);
        /// <summary>
        /// Returns a review DTO keyed like the lookups. EliminarArticuloCompleto is a separate
        /// call, and nothing in this interface enforces calling one before the other.
        /// </summary>
        Task<ArticuloBorradoRevisionDto> RevisarBorradoCompleto(string codarticulo, int codempresa);
        Task<bool> EliminarArticuloCompleto(ArticuloEliminarInputDto input);
        Task<bool> EliminarArticuloH(ArticuloEliminarInputDto input);
        Task<bool> EliminarArticuloHistorico(ArticuloEliminarInputDto input);
        /// <summary>
        /// ActualizarStock and PrevisualizarActualizarStock take the same input type, so one input
        /// can be sent to both. Only the second returns a preview DTO instead of a bool.
        /// </summary>
        Task<bool> ActualizarStock(ArticuloActualizarStockInputDto input);
        Task<ArticuloStockPrevisualizacionDto> PrevisualizarActualizarStock(ArticuloActualizarStockInputDto input);
        Task<bool> ActualizaCosto(ArticuloActualizaCostoInputDto input);
        Task<bool> AgregaMedBase(ArticuloAgregaMedBaseInputDto input);
        Task<bool> UpdateMarca(ArticuloUpdateMarcaInputDto input);
        Task<bool> ActualizaDatosArt(ArticuloActualizaDatosArtInputDto input);
        Task<bool> GuardarMaestro(ArticuloMaestroGuardarInputDto input);
        Task<bool> ModificarHistorico(ArticuloModificarHistoricoInputDto input);
    }
}
