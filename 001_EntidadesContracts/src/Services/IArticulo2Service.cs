/*
 * Declares the asynchronous contract for articulo records, keyed by a string codarticulo or
 * codbarra within an int codempresa, plus an envase section with its own DTOs. Many reads return
 * the shared Articulo2TablaDto, so callers read different result shapes through one type. Other
 * reads return typed lists, flags, counts, strings or doubles. Every write returns a result DTO
 * instead of a bare Task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IArticulo2Service
{
    /// <summary>
    /// Top1 and Top1PorBarra return nullable DTOs, so a lookup by either key can come back empty.
    /// </summary>
    Task<Articulo2Dto?> Top1(string codarticulo, int codempresa);
    Task<Articulo2Dto?> Top1PorBarra(string codbarra, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<bool> ExisteReg(string codarticulo, int codempresa);
    Task<bool> ExisteRegPorBarra(string codbarra, int codempresa);
    Task<List<Articulo2CboDto>> ObtenerTodosCbo(int codempresa);
    Task<List<Articulo2CboImpDto>> ObtenerTodosCboPorImp(string codimp, int codempresa);
    /// <summary>
    /// Articulo2TablaDto is the common return for these table-style queries, so the DTO's shape
    /// does not show which columns each query fills.
    /// </summary>
    Task<Articulo2TablaDto> ObtenerTodosNombre2(string nombre, int codempresa);
    Task<Articulo2TablaDto> Buscbarra(string codarticulo, int codempresa);
    Task<Articulo2TablaDto> Top1Tabla(string codarticulo, int codempresa);
    Task<Articulo2TablaDto> ObtenerTodosGridControl(int codempresa);
    Task<Articulo2TablaDto> ObtenerTodosGridControlOC(int codempresa);
    /// <summary>
    /// Takes two company ids plus a usuario. Codempresa and codempresaPermiso are separate
    /// parameters, so callers must pass each one deliberately.
    /// </summary>
    Task<Articulo2TablaDto> ObtenerStockTodosAlmacenesNombre(string codarticulo, string usuario, int codempresa, int codempresaPermiso);
    /// <summary>
    /// These three reads return strings rather than typed values.
    /// </summary>
    Task<string> ObtenerDUC(string codarticulo, int codempresa);
    Task<string> ObtenerDUV(string codarticulo, int codempresa);
    Task<string> ObtenerDSC(string codarticulo, int codempresa);
    Task<Articulo2TablaDto> ObtenerAuxiliarValor(string codarticulo, int codempresa);
    Task<Articulo2TablaDto> ObtenerAuxiliarNombre(string codarticulo, int tipo1, int codempresa);
    Task<Articulo2TablaDto> ObtenerTodos(int codempresa);
    /// <summary>
    /// Stock quantities come back as double, so fractional amounts are representable.
    /// </summary>
    Task<double> ObtenerStockUnAlmacen(string codarticulo, string codalmacen, int codempresa);
    Task<double> ObtenerStockComprometidoUnAlmacen(string codarticulo, string codalmacen, int codempresa);
    Task<Articulo2TablaDto> ExistenMovimientosYarticulo(string codarticulo, int codempresa);
    /// <summary>
    /// Returns an int and takes an input DTO, unlike Eliminar, which takes the key pair and returns
    /// Articulo2WriteResultDto.
    /// </summary>
    Task<int> EliminarSiSinMovimientos(ArticuloEliminarInputDto input);
    Task<Articulo2TablaDto> ObtenerImagenesLocales(string codigo, string tipo1, int codempresa);
    /// <summary>
    /// Each GridControlFinal variant takes the same int aut and codempresa pair and differs only in
    /// which article subset it names.
    /// </summary>
    Task<Articulo2TablaDto> ObtenerTodosGridControlFinalTodos(int aut, int codempresa);
    Task<Articulo2TablaDto> ObtenerTodosGridControlEliminadosTodos(int aut, int codempresa);
    Task<Articulo2TablaDto> ObtenerTodosGridControlFinalHomo(int aut, int codempresa);
    Task<Articulo2TablaDto> ObtenerTodosGridControlFinalNoHomo(int aut, int codempresa);
    Task<Articulo2TablaDto> ObtenerTodosGridControlFinalSinMovimientos(int aut, int codempresa);
    Task<Articulo2TablaDto> ObtenerTodosGridControlFinalNoComprados(int aut, int codempresa);
    Task<Articulo2TablaDto> ObtenerTodosGridControlFinalNoVendidos(int aut, int codempresa);
    Task<Articulo2TablaDto> ObtenerTodosGridControlFinalPoseFracciones(int aut, int codempresa);
    Task<Articulo2TablaDto> ObtenerTodosGridControlFinalNoPoseFracciones(int aut, int codempresa);
    /// <summary>
    /// Agregar and Modificar share one Articulo2GuardarDto, so both operations take the same input
    /// shape.
    /// </summary>
    Task<Articulo2WriteResultDto> Agregar(Articulo2GuardarDto input);
    Task<Articulo2WriteResultDto> Modificar(Articulo2GuardarDto input);
    Task<Articulo2WriteResultDto> Eliminar(string codarticulo, int codempresa);
    Task<Articulo2WriteResultDto> ActualizaDUC(Articulo2ActualizaDucDto input);
    Task<Articulo2WriteResultDto> ActualizaDatosAuxiliar(Articulo2DatosAuxiliarDto input);
    Task<Articulo2WriteResultDto> CrearArticuloH(Articulo2CrearArticuloHDto input);
    Task<Articulo2WriteResultDto> ActualizarStock(Articulo2ActualizarStockDto input);
    Task<Articulo2WriteResultDto> RegistrarImagen(Articulo2RegistrarImagenDto input);

    /// <summary>
    /// The envase members use their own DTO family. ObtenerEnvase returns null when nothing
    /// matches, and the list filters tipoEnvase and estado are nullable.
    /// </summary>
    Task<List<EnvaseGrupoDto>> ObtenerGruposEnvase(int codempresa);
    Task<List<EnvaseRetornableDto>> ObtenerEnvases(int codempresa, string? tipoEnvase, string? estado);
    Task<EnvaseRetornableDto?> ObtenerEnvase(string codarticulo, int codempresa);
    /// <summary>
    /// AgregarEnvase and ModificarEnvase share EnvaseGuardarDto, and every envase write returns
    /// EnvaseWriteResultDto.
    /// </summary>
    Task<EnvaseWriteResultDto> AgregarEnvase(EnvaseGuardarDto input);
    Task<EnvaseWriteResultDto> ModificarEnvase(EnvaseGuardarDto input);
    Task<EnvaseWriteResultDto> EliminarEnvase(string codarticulo, int codempresa);
    Task<EnvaseWriteResultDto> CambiarEstadoEnvase(EnvaseCambiarEstadoDto input);
    /// <summary>
    /// Bulk import takes one DTO and reports through its own result type rather than
    /// EnvaseWriteResultDto.
    /// </summary>
    Task<EnvaseImportarResultDto> ImportarEnvases(EnvaseImportarDto input);

    /// <summary>
    /// Compras are looked up by free text and their lines by the int codcompra, which feeds
    /// RegistrarEnvasesDesdeCompra.
    /// </summary>
    Task<List<EnvaseCompraDto>> BuscarComprasEnvases(int codempresa, string texto);
    Task<List<EnvaseCompraLineaDto>> ObtenerLineasCompraEnvases(int codempresa, int codcompra);
    Task<EnvaseRegistrarDesdeCompraResultDto> RegistrarEnvasesDesdeCompra(EnvaseRegistrarDesdeCompraDto input);
    Task<EnvaseResumenDto> ObtenerResumenEnvases(int codempresa);
    Task<List<EnvaseGuiaTransitoDto>> ObtenerGuiasEnTransitoEnvases(int codempresa);

    /// <summary>
    /// Each filter is a nullable string that can be left out. Pagina and tamanoPagina choose the
    /// page, and the result is a page DTO rather than a list.
    /// </summary>
    Task<EnvaseInventarioPaginaDto> ObtenerInventarioEnvases(int codempresa, string? tipoEnvase, string? ubicacion, string? estado, string? texto, int pagina, int tamanoPagina);
}
