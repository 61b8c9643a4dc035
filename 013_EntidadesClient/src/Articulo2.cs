/*
 * Gives callers an article object and a set of company-scoped lookups, each of which forwards to
 * ServiceLocator.Articulo2 and turns the reply into a DataTable, a scalar or the object's own
 * properties. Nearly every remote call comes in two forms: an async one that awaits with
 * ConfigureAwait(false), and a blocking twin that waits with GetAwaiter().GetResult(). Reads that
 * return the generic table reply go through TablaToDt, which converts each JSON cell with Unwrap,
 * while the combo-box reads build a fixed two- or three-column table. Loading goes through a
 * constructor or CreateAsync, and then HydrateFrom fills the properties from one article DTO.
 * Saving goes the other way: Agregar or Modificar sends a snapshot built by ToGuardarDto. Most
 * outgoing string arguments and incoming DTO strings have null replaced by an empty string.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Each instance holds one article's fields and also serves as a handle for queries. The query
    /// and delete methods read only their arguments and never the instance properties. Agregar and
    /// Modificar read only the properties and take no arguments.
    /// </summary>
    public class Articulo2
    {
        #region CantReg

        /// <summary>
        /// The service's count is returned unchanged, with no local fallback, so a failed call
        /// surfaces as an exception when the task is awaited.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.Articulo2
                .CantReg(codempresa)
                .ConfigureAwait(false);
        }

        #endregion

        #region ExisteReg

        /// <summary>
        /// Looks up by article code. codarticulo is passed on as given, without the null-to-empty
        /// step that most other methods apply.
        /// </summary>
        public async Task<bool> ExisteRegAsync(string codarticulo, int codempresa)
        {
            return await ServiceLocator.Articulo2
                .ExisteReg(codarticulo, codempresa)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// This three-argument overload checks existence by barcode instead. The leading string
        /// only selects this overload and is not sent, so ExisteRegAsync(null, "123", 1) asks about
        /// barcode 123 in company 1.
        /// </summary>
        public async Task<bool> ExisteRegAsync(string NoAsignarNada, string codbarra, int codempresa)
        {
            return await ServiceLocator.Articulo2
                .ExisteRegPorBarra(codbarra, codempresa)
                .ConfigureAwait(false);
        }

        #endregion

        #region ObtenerTodosCbo

        /// <summary>
        /// Builds a fixed two-column string table for combo boxes instead of using TablaToDt. The
        /// Codigo and Nombre columns therefore exist even when the service returns null or an empty
        /// list.
        /// </summary>
        public async Task<DataTable> ObtenerTodosCboAsync(int codempresa)
        {
            var lista = await ServiceLocator.Articulo2
                .ObtenerTodosCbo(codempresa)
                .ConfigureAwait(false);

            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            // A null list gives the empty table with its columns in place. Null Codigo or Nombre
            // values become empty strings, so these cells are never DBNull.
            if (lista != null)
            {
                foreach (var r in lista)
                    dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "");
            }
            // AcceptChanges marks the added rows as Unchanged, so a caller that checks GetChanges
            // or RowState sees no pending edits in a freshly loaded table.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Same shape as the one-argument overload plus a Barra column, filtered by codimp. A null
        /// codimp is sent as an empty string.
        /// </summary>
        public async Task<DataTable> ObtenerTodosCboAsync(string codimp, int codempresa)
        {
            var lista = await ServiceLocator.Articulo2
                .ObtenerTodosCboPorImp(codimp ?? "", codempresa)
                .ConfigureAwait(false);

            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Barra", typeof(string));
            if (lista != null)
            {
                foreach (var r in lista)
                    dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "", r.Barra ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        #endregion

        #region ObtenerTodosNombre2

        /// <summary>
        /// Like most table reads here, the reply is a generic column/row DTO converted by
        /// TablaToDt. Column names and cell types therefore come from the server reply, not from
        /// this class.
        /// </summary>
        public async Task<DataTable> ObtenerTodosNombre2Async(string nombre, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .ObtenerTodosNombre2(nombre ?? "", codempresa)
                .ConfigureAwait(false));
        }

        #endregion

        #region Buscbarra

        public async Task<DataTable> BuscbarraAsync(string codarticulo, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .Buscbarra(codarticulo ?? "", codempresa)
                .ConfigureAwait(false));
        }

        #endregion

        #region Top1

        /// <summary>
        /// Returns the single-article lookup as a table through Top1Tabla. CreateAsync differs: it
        /// loads an article into the instance properties through Top1.
        /// </summary>
        public async Task<DataTable> Top1Async(string codarticulo, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .Top1Tabla(codarticulo ?? "", codempresa)
                .ConfigureAwait(false));
        }

        #endregion

        #region ObtenerTodos_gridControl

        public async Task<DataTable> ObtenerTodos_gridControlAsync(int codempresa)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .ObtenerTodosGridControl(codempresa)
                .ConfigureAwait(false));
        }

        #endregion

        #region ObtenerTodos_gridControl_OC

        public async Task<DataTable> ObtenerTodos_gridControl_OCAsync(int codempresa)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .ObtenerTodosGridControlOC(codempresa)
                .ConfigureAwait(false));
        }

        #endregion

        #region ObtenerStockTodosAlmacenesNombre

        /// <summary>
        /// codempresaPermiso is forwarded as a separate argument alongside codempresa, and both
        /// integers reach the service as given. Null codarticulo and usuario are sent as empty
        /// strings.
        /// </summary>
        public async Task<DataTable> ObtenerStockTodosAlmacenesNombreAsync(string codarticulo, string usuario, int codempresa, int codempresaPermiso)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .ObtenerStockTodosAlmacenesNombre(codarticulo ?? "", usuario ?? "", codempresa, codempresaPermiso)
                .ConfigureAwait(false));
        }

        #endregion

        #region ObtenerDUC

        /// <summary>
        /// A null reply becomes the string "0", so a successful call gives callers "0" rather than
        /// null. The value stays text and is not parsed.
        /// </summary>
        public async Task<string> ObtenerDUCAsync(string codarticulo, int codempresa)
        {
            return await ServiceLocator.Articulo2
                .ObtenerDUC(codarticulo ?? "", codempresa)
                .ConfigureAwait(false) ?? "0";
        }

        #endregion

        #region ObtenerDUV

        public async Task<string> ObtenerDUVAsync(string codarticulo, int codempresa)
        {
            return await ServiceLocator.Articulo2
                .ObtenerDUV(codarticulo ?? "", codempresa)
                .ConfigureAwait(false) ?? "0";
        }

        #endregion

        #region ObtenerDSC

        /// <summary>
        /// Uses the same null-to-"0" fallback as ObtenerDUCAsync and ObtenerDUVAsync.
        /// </summary>
        public async Task<string> ObtenerDSCAsync(string codarticulo, int codempresa)
        {
            return await ServiceLocator.Articulo2
                .ObtenerDSC(codarticulo ?? "", codempresa)
                .ConfigureAwait(false) ?? "0";
        }

        #endregion

        #region ObtenerAuxiliar

        /// <summary>
        /// The two overloads reach different endpoints. This one calls ObtenerAuxiliarValor; the
        /// overload with an int tipo1 calls ObtenerAuxiliarNombre.
        /// </summary>
        public async Task<DataTable> ObtenerAuxiliarAsync(string codarticulo, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .ObtenerAuxiliarValor(codarticulo ?? "", codempresa)
                .ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerAuxiliarAsync(string codarticulo, int tipo1, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .ObtenerAuxiliarNombre(codarticulo ?? "", tipo1, codempresa)
                .ConfigureAwait(false));
        }

        #endregion

        #region ObtenerTodos_gridControl_FINAL_Todos

        /// <summary>
        /// aut and codempresa are forwarded untouched. This method and the grid reads after it
        /// differ only in which service method they call; each result is shaped by TablaToDt.
        /// </summary>
        public async Task<DataTable> ObtenerTodos_gridControl_FINAL_TodosAsync(int aut, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .ObtenerTodosGridControlFinalTodos(aut, codempresa)
                .ConfigureAwait(false));
        }

        #endregion

        #region ObtenerTodos_gridControl_Eliminados_Todos

        public async Task<DataTable> ObtenerTodos_gridControl_Eliminados_TodosAsync(int aut, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .ObtenerTodosGridControlEliminadosTodos(aut, codempresa)
                .ConfigureAwait(false));
        }

        #endregion

        #region ObtenerTodos_gridControl_FINAL_Homo

        public async Task<DataTable> ObtenerTodos_gridControl_FINAL_HomoAsync(int aut, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .ObtenerTodosGridControlFinalHomo(aut, codempresa)
                .ConfigureAwait(false));
        }

        #endregion

        #region ObtenerTodos_gridControl_FINAL_NoHomo

        public async Task<DataTable> ObtenerTodos_gridControl_FINAL_NoHomoAsync(int aut, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .ObtenerTodosGridControlFinalNoHomo(aut, codempresa)
                .ConfigureAwait(false));
        }

        #endregion

        #region ObtenerTodos_gridControl_FINAL_SinMovimientos

        public async Task<DataTable> ObtenerTodos_gridControl_FINAL_SinMovimientosAsync(int aut, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .ObtenerTodosGridControlFinalSinMovimientos(aut, codempresa)
                .ConfigureAwait(false));
        }

        #endregion

        #region ObtenerTodos_gridControl_FINAL_NoComprados

        public async Task<DataTable> ObtenerTodos_gridControl_FINAL_NoCompradosAsync(int aut, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .ObtenerTodosGridControlFinalNoComprados(aut, codempresa)
                .ConfigureAwait(false));
        }

        #endregion

        #region ObtenerTodos_gridControl_FINAL_NoVendidos

        public async Task<DataTable> ObtenerTodos_gridControl_FINAL_NoVendidosAsync(int aut, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .ObtenerTodosGridControlFinalNoVendidos(aut, codempresa)
                .ConfigureAwait(false));
        }

        #endregion

        #region ObtenerTodos_gridControl_FINAL_PoseFracciones

        public async Task<DataTable> ObtenerTodos_gridControl_FINAL_PoseFraccionesAsync(int aut, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .ObtenerTodosGridControlFinalPoseFracciones(aut, codempresa)
                .ConfigureAwait(false));
        }

        #endregion

        #region ObtenerTodos_gridControl_FINAL_NOPoseFracciones

        public async Task<DataTable> ObtenerTodos_gridControl_FINAL_NOPoseFraccionesAsync(int aut, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .ObtenerTodosGridControlFinalNoPoseFracciones(aut, codempresa)
                .ConfigureAwait(false));
        }

        #endregion

        #region ObtenerTodos

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .ObtenerTodos(codempresa)
                .ConfigureAwait(false));
        }

        #endregion

        #region ObtenerStockUnAlmacen

        /// <summary>
        /// The service's numeric result is returned as a double with no fallback value. Null
        /// article and warehouse codes are sent as empty strings.
        /// </summary>
        public async Task<double> ObtenerStockUnAlmacenAsync(string codarticulo, string codalmacen, int codempresa)
        {
            return await ServiceLocator.Articulo2
                .ObtenerStockUnAlmacen(codarticulo ?? "", codalmacen ?? "", codempresa)
                .ConfigureAwait(false);
        }

        #endregion

        #region ObtenerStockComprometidoUnAlmacen

        public async Task<double> ObtenerStockComprometidoUnAlmacenAsync(string codarticulo, string codalmacen, int codempresa)
        {
            return await ServiceLocator.Articulo2
                .ObtenerStockComprometidoUnAlmacen(codarticulo ?? "", codalmacen ?? "", codempresa)
                .ConfigureAwait(false);
        }

        #endregion

        #region ExistenMovimientosYarticulo

        public async Task<DataTable> ExistenMovimientosYarticuloAsync(string codarticulo, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .ExistenMovimientosYarticulo(codarticulo ?? "", codempresa)
                .ConfigureAwait(false));
        }

        #endregion

        #region ObtenerImagenesLocales

        /// <summary>
        /// Here both codigo and tipo1 are strings, unlike ObtenerAuxiliarAsync, where tipo1 is an
        /// int.
        /// </summary>
        public async Task<DataTable> ObtenerImagenesLocalesAsync(string codigo, string tipo1, int codempresa)
        {
            return TablaToDt(await ServiceLocator.Articulo2
                .ObtenerImagenesLocales(codigo ?? "", tipo1 ?? "", codempresa)
                .ConfigureAwait(false));
        }

        #endregion

        #region Agregar

        /// <summary>
        /// Sends a snapshot of the current properties built by ToGuardarDto, so set them, or load
        /// the instance, before calling. The snapshot is taken before the first await, so property
        /// changes made while the call runs are not included.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.Articulo2
                .Agregar(ToGuardarDto())
                .ConfigureAwait(false);
        }

        #endregion

        #region Modificar

        /// <summary>
        /// Uses the same snapshot as AgregarAsync. stockactual, costoFOB, stockcero, duc and duv
        /// are not in it, so edits to those properties are not sent by a save.
        /// </summary>
        public async Task ModificarAsync()
        {
            await ServiceLocator.Articulo2
                .Modificar(ToGuardarDto())
                .ConfigureAwait(false);
        }

        #endregion

        #region Eliminar

        /// <summary>
        /// Deletes the article named by the arguments, not the one held in this instance's
        /// codarticulo and codempresa.
        /// </summary>
        public async Task EliminarAsync(string codarticulo, int codempresa)
        {
            await ServiceLocator.Articulo2
                .Eliminar(codarticulo ?? "", codempresa)
                .ConfigureAwait(false);
        }

        #endregion

        #region ActualizaDUC

        /// <summary>
        /// Wraps the three values in one Articulo2ActualizaDucDto. fecha is sent exactly as passed,
        /// with no placeholder substitution.
        /// </summary>
        public async Task ActualizaDUCAsync(string codarticulo, DateTime fecha, int codempresa)
        {
            await ServiceLocator.Articulo2
                .ActualizaDUC(new Articulo2ActualizaDucDto
                {
                    codarticulo = codarticulo ?? "",
                    fecha = fecha,
                    codempresa = codempresa
                })
                .ConfigureAwait(false);
        }

        #endregion

        #region ActualizaDatosAuxiliar

        /// <summary>
        /// All seven values go into one Articulo2DatosAuxiliarDto. Only the string fields get the
        /// null-to-empty step; the numbers pass through unchanged.
        /// </summary>
        public async Task ActualizaDatosAuxiliarAsync(
            string codigo, string nombre, int tipo1, string tipo2,
            double valor1, double valor2, int codempresa)
        {
            await ServiceLocator.Articulo2
                .ActualizaDatosAuxiliar(new Articulo2DatosAuxiliarDto
                {
                    codigo = codigo ?? "",
                    nombre = nombre ?? "",
                    tipo1 = tipo1,
                    tipo2 = tipo2 ?? "",
                    valor1 = valor1,
                    valor2 = valor2,
                    codempresa = codempresa
                })
                .ConfigureAwait(false);
        }

        #endregion

        #region CrearArticuloH

        /// <summary>
        /// Sends two article codes in one request. A null in either one becomes an empty string.
        /// </summary>
        public async Task CrearArticuloHAsync(string codarticulo, string codarticuloH, int codempresa)
        {
            await ServiceLocator.Articulo2
                .CrearArticuloH(new Articulo2CrearArticuloHDto
                {
                    codarticulo = codarticulo ?? "",
                    codarticuloH = codarticuloH ?? "",
                    codempresa = codempresa
                })
                .ConfigureAwait(false);
        }

        #endregion

        #region ActualizarStock

        /// <summary>
        /// The parameters come company first, then article code, which is the reverse of most
        /// methods in this class, so positional calls must follow this order.
        /// </summary>
        public async Task ActualizarStockAsync(int codempresa, string codarticulo)
        {
            await ServiceLocator.Articulo2
                .ActualizarStock(new Articulo2ActualizarStockDto
                {
                    codempresa = codempresa,
                    codarticulo = codarticulo ?? ""
                })
                .ConfigureAwait(false);
        }

        #endregion

        #region RegistrarImagen

        /// <summary>
        /// principal is an int forwarded as is. url and tipo1 become empty strings when null.
        /// </summary>
        public async Task RegistrarImagenAsync(string codarticulo, int codempresa, string url, int principal, string tipo1)
        {
            await ServiceLocator.Articulo2
                .RegistrarImagen(new Articulo2RegistrarImagenDto
                {
                    codarticulo = codarticulo ?? "",
                    codempresa = codempresa,
                    url = url ?? "",
                    principal = principal,
                    tipo1 = tipo1 ?? ""
                })
                .ConfigureAwait(false);
        }

        #endregion

        #region CreateAsync

        /// <summary>
        /// Fetches one article by code and copies it into this instance. codarticulo is sent as
        /// given. If the article is not found, HydrateFrom changes nothing and the instance keeps
        /// the values it already had.
        /// </summary>
        private async Task InitializeFromApiAsync1(string codarticulo, int codempresa)
        {
            var dto = await ServiceLocator.Articulo2
                .Top1(codarticulo, codempresa)
                .ConfigureAwait(false);
            HydrateFrom(dto);
        }

        /// <summary>
        /// Async factory that does the same work as the blocking Articulo2(codarticulo, codempresa)
        /// constructor. The parameterless constructor sets defaults first, then the fetch
        /// overwrites them. If the service reports no article, the result still comes back, with
        /// codarticulo left as "", so check that property.
        /// </summary>
        public static async Task<Articulo2> CreateAsync(string codarticulo, int codempresa)
        {
            var instance = new Articulo2();
            await instance.InitializeFromApiAsync1(codarticulo, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Barcode variant of the loader: only codbarra and codempresa reach Top1PorBarra.
        /// </summary>
        private async Task InitializeFromApiAsync2(string NoAsignarNada, string codbarra, int codempresa)
        {
            var dto = await ServiceLocator.Articulo2
                .Top1PorBarra(codbarra, codempresa)
                .ConfigureAwait(false);
            HydrateFrom(dto);
        }

        /// <summary>
        /// The leading string tells this factory apart from the code-based one, so a call looks
        /// like CreateAsync(null, barcode, company). A barcode that is not found leaves the
        /// instance at its constructor defaults.
        /// </summary>
        public static async Task<Articulo2> CreateAsync(string NoAsignarNada, string codbarra, int codempresa)
        {
            var instance = new Articulo2();
            await instance.InitializeFromApiAsync2(NoAsignarNada, codbarra, codempresa).ConfigureAwait(false);
            return instance;
        }

        #endregion

        #region Campos publicos de la instancia

        /// <summary>
        /// These public properties mirror one article record. The parameterless constructor sets
        /// every string to "" and every date to a fixed early value, and numbers start at 0.
        /// </summary>
        public string codarticulo { get; set; }
        public string nombre { get; set; }
        public string modelo { get; set; }
        public string codgrupo { get; set; }
        public string codsubgrupo { get; set; }
        public string codmedida { get; set; }
        public string tipoarticulo { get; set; }
        public DateTime fechaingreso { get; set; }
        /// <summary>
        /// stockactual is filled by HydrateFrom but is not sent by Agregar or Modificar. Stock on
        /// the service side is touched through ActualizarStock instead.
        /// </summary>
        public double stockactual { get; set; }
        public double precio1 { get; set; }
        public double precio2 { get; set; }
        public double costo1 { get; set; }
        public double costo2 { get; set; }
        /// <summary>
        /// costoFOB is loaded from the DTO but is not part of the save payload.
        /// </summary>
        public double costoFOB { get; set; }
        public string observacion { get; set; }
        public int codempresa { get; set; }
        public string codigobarra { get; set; }
        public double stockmin { get; set; }
        public double stockmax { get; set; }
        public string codimp { get; set; }
        public string nropieza { get; set; }
        public double stockreposicion { get; set; }
        public string codproveedor1 { get; set; }
        public string codproveedor2 { get; set; }
        public string codmarca { get; set; }
        public string estado { get; set; }
        public string categoria1 { get; set; }
        public double packstandard { get; set; }
        public double media { get; set; }
        public string codalmacen { get; set; }
        public int catalogo1 { get; set; }
        public int catalogo2 { get; set; }
        public string codICE { get; set; }
        /// <summary>
        /// stockcero, duc and duv are loaded but not saved by Agregar or Modificar. duc has its own
        /// ActualizaDUC call.
        /// </summary>
        public DateTime stockcero { get; set; }
        public DateTime duc { get; set; }
        public DateTime duv { get; set; }
        public string codauxiliar1 { get; set; }
        public string codauxiliar2 { get; set; }
        public double rentabilidad1 { get; set; }
        public double rentabilidad2 { get; set; }
        public double costopro1 { get; set; }
        public double costopro2 { get; set; }

        #endregion

        #region Constructores 
        /// <summary>
        /// A lookup that finds nothing leaves these defaults in place, so an empty codarticulo
        /// marks an instance that holds no loaded article.
        /// </summary>
        public Articulo2()
        {
            codarticulo = "";
            nombre = "";
            modelo = "";
            codgrupo = "";
            codsubgrupo = "";
            codmedida = "";
            tipoarticulo = "";
            observacion = "";
            codigobarra = "";
            codimp = "";
            nropieza = "";
            codproveedor1 = "";
            codproveedor2 = "";
            codmarca = "";
            estado = "";
            categoria1 = "";
            codalmacen = "";
            codICE = "";
            codauxiliar1 = "";
            codauxiliar2 = "";
            // Dates start at a fixed early value rather than DateTime.MinValue. Loading an article
            // replaces all four dates with the DTO's values.
            fechaingreso = new DateTime(1901, 1, 1);
            stockcero = new DateTime(1901, 1, 1);
            duc = new DateTime(1901, 1, 1);
            duv = new DateTime(1901, 1, 1);
        }

        /// <summary>
        /// Blocking counterpart of CreateAsync(codarticulo, codempresa). It chains to the
        /// parameterless constructor for defaults, then waits on Top1 with
        /// GetAwaiter().GetResult(). That call rethrows the service's exception directly rather
        /// than wrapped in an AggregateException.
        /// </summary>
        public Articulo2(string codarticulo, int codempresa) : this()
        {
            var dto = ServiceLocator.Articulo2
                .Top1(codarticulo, codempresa)
                .GetAwaiter().GetResult();
            HydrateFrom(dto);
        }

        /// <summary>
        /// Barcode form of the blocking constructor: only codbarra and codempresa reach
        /// Top1PorBarra.
        /// </summary>
        public Articulo2(string NoAsignarNada, string codbarra, int codempresa) : this()
        {
            var dto = ServiceLocator.Articulo2
                .Top1PorBarra(codbarra, codempresa)
                .GetAwaiter().GetResult();
            HydrateFrom(dto);
        }
        #endregion
        #region HydrateFrom(Articulo2Dto) -> campos

        /// <summary>
        /// Copies the DTO into the properties one field at a time. Null strings become "", while
        /// numbers and dates are copied as they are.
        /// </summary>
        private void HydrateFrom(Articulo2Dto dto)
        {
            // On a miss, codarticulo is not set to the requested code either, so an instance built
            // for code X still reports "" afterwards.
            if (dto == null || !dto.existe)
            {
                // Si no existe (o no hay DTO), dejamos los valores por defecto
                // ya inicializados por el constructor.
                return;
            }

            codarticulo = dto.codarticulo ?? "";
            nombre = dto.nombre ?? "";
            codauxiliar1 = dto.codauxiliar1 ?? "";
            codauxiliar2 = dto.codauxiliar2 ?? "";
            modelo = dto.modelo ?? "";
            codgrupo = dto.codgrupo ?? "";
            codsubgrupo = dto.codsubgrupo ?? "";
            codmedida = dto.codmedida ?? "";
            tipoarticulo = dto.tipoarticulo ?? "";
            // Dates have no placeholder fallback, so a default DateTime inside the DTO replaces
            // the constructor's early date.
            fechaingreso = dto.fechaingreso;
            stockactual = dto.stockactual;
            precio1 = dto.precio1;
            precio2 = dto.precio2;
            costo1 = dto.costo1;
            costo2 = dto.costo2;
            costoFOB = dto.costoFOB;
            observacion = dto.observacion ?? "";
            codempresa = dto.codempresa;
            codigobarra = dto.codigobarra ?? "";
            stockmin = dto.stockmin;
            stockmax = dto.stockmax;
            codimp = dto.codimp ?? "";
            nropieza = dto.nropieza ?? "";
            stockreposicion = dto.stockreposicion;
            codproveedor1 = dto.codproveedor1 ?? "";
            codproveedor2 = dto.codproveedor2 ?? "";
            codmarca = dto.codmarca ?? "";
            estado = dto.estado ?? "";
            categoria1 = dto.categoria1 ?? "";
            packstandard = dto.packstandard;
            media = dto.media;
            codalmacen = dto.codalmacen ?? "";
            catalogo1 = dto.catalogo1;
            catalogo2 = dto.catalogo2;
            codICE = dto.codICE ?? "";
            stockcero = dto.stockcero;
            duc = dto.duc;
            duv = dto.duv;
            rentabilidad1 = dto.rentabilidad1;
            rentabilidad2 = dto.rentabilidad2;
            costopro1 = dto.costopro1;
            costopro2 = dto.costopro2;
        }

        #endregion
        #region Métodos Sync

        /// <summary>
        /// Blocking versions of the async methods above, with matching arguments and null handling.
        /// Each waits with GetAwaiter().GetResult(), so the calling thread is held until the
        /// service replies or throws.
        /// </summary>
        public int CantReg(int codempresa)
        {
            return ServiceLocator.Articulo2.CantReg(codempresa).GetAwaiter().GetResult();
        }
        public bool ExisteReg(string codarticulo, int codempresa)
        {
            return ServiceLocator.Articulo2.ExisteReg(codarticulo, codempresa).GetAwaiter().GetResult();
        }
        public bool ExisteReg(string NoAsignarNada, string codbarra, int codempresa)
        {
            return ServiceLocator.Articulo2.ExisteRegPorBarra(codbarra, codempresa).GetAwaiter().GetResult();
        }
        /// <summary>
        /// Repeats the async combo-table logic line for line, so a change to the columns has to be
        /// made in both copies.
        /// </summary>
        public DataTable ObtenerTodosCbo(int codempresa)
        {
            var lista = ServiceLocator.Articulo2.ObtenerTodosCbo(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
                foreach (var r in lista) dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "");
            dt.AcceptChanges();
            return dt;
        }
        /// <summary>
        /// Three-column form filtered by codimp, matching ObtenerTodosCboAsync(codimp, codempresa).
        /// </summary>
        public DataTable ObtenerTodosCbo(string codimp, int codempresa)
        {
            var lista = ServiceLocator.Articulo2.ObtenerTodosCboPorImp(codimp ?? "", codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Barra", typeof(string));
            if (lista != null)
                foreach (var r in lista) dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "", r.Barra ?? "");
            dt.AcceptChanges();
            return dt;
        }
        public DataTable ObtenerTodosNombre2(string nombre, int codempresa)
        {
            return TablaToDt(ServiceLocator.Articulo2.ObtenerTodosNombre2(nombre ?? "", codempresa).GetAwaiter().GetResult());
        }
        public DataTable Buscbarra(string codarticulo, int codempresa)
        {
            return TablaToDt(ServiceLocator.Articulo2.Buscbarra(codarticulo ?? "", codempresa).GetAwaiter().GetResult());
        }
        /// <summary>
        /// Despite the name, this returns a table through Top1Tabla and leaves the instance
        /// properties untouched.
        /// </summary>
        public DataTable Top1(string codarticulo, int codempresa)
        {
            return TablaToDt(ServiceLocator.Articulo2.Top1Tabla(codarticulo ?? "", codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObtenerTodos_gridControl(int codempresa)
        {
            return TablaToDt(ServiceLocator.Articulo2.ObtenerTodosGridControl(codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObtenerTodos_gridControl_OC(int codempresa)
        {
            return TablaToDt(ServiceLocator.Articulo2.ObtenerTodosGridControlOC(codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObtenerStockTodosAlmacenesNombre(string codarticulo, string usuario, int codempresa, int codempresaPermiso)
        {
            return TablaToDt(ServiceLocator.Articulo2.ObtenerStockTodosAlmacenesNombre(codarticulo ?? "", usuario ?? "", codempresa, codempresaPermiso).GetAwaiter().GetResult());
        }
        /// <summary>
        /// As in the async forms, a null reply from any of these three date readers comes back as
        /// "0".
        /// </summary>
        public string ObtenerDUC(string codarticulo, int codempresa)
        {
            return ServiceLocator.Articulo2.ObtenerDUC(codarticulo ?? "", codempresa).GetAwaiter().GetResult() ?? "0";
        }
        public string ObtenerDUV(string codarticulo, int codempresa)
        {
            return ServiceLocator.Articulo2.ObtenerDUV(codarticulo ?? "", codempresa).GetAwaiter().GetResult() ?? "0";
        }
        public string ObtenerDSC(string codarticulo, int codempresa)
        {
            return ServiceLocator.Articulo2.ObtenerDSC(codarticulo ?? "", codempresa).GetAwaiter().GetResult() ?? "0";
        }
        public DataTable ObtenerAuxiliar(string codarticulo, int codempresa)
        {
            return TablaToDt(ServiceLocator.Articulo2.ObtenerAuxiliarValor(codarticulo ?? "", codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObtenerAuxiliar(string codarticulo, int tipo1, int codempresa)
        {
            return TablaToDt(ServiceLocator.Articulo2.ObtenerAuxiliarNombre(codarticulo ?? "", tipo1, codempresa).GetAwaiter().GetResult());
        }
        /// <summary>
        /// Turns the generic table DTO into a DataTable whose column names come from Columnas.
        /// Every column is typed object, so each cell keeps the CLR type that Unwrap produces. A
        /// null DTO gives an empty table with no columns at all, unlike the combo methods, which
        /// always add their own.
        /// </summary>
        private static DataTable TablaToDt(Articulo2TablaDto t)
        {
            var dt = new DataTable();
            if (t == null) return dt;
            foreach (var col in t.Columnas) dt.Columns.AddDedup(col, typeof(object));
            foreach (var fila in t.Filas)
            {
                var dr = dt.NewRow();
                // The loop stops at the shorter of the column list and the row. A row with 2
                // values under 3 columns leaves the third cell at its default, DBNull; a row with
                // 4 values under 3 columns drops the fourth value.
                for (int i = 0; i < t.Columnas.Count && i < fila.Count; i++)
                    dr[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(dr);
            }
            // All rows leave here as Unchanged, the same state the combo tables end in.
            dt.AcceptChanges();
            return dt;
        }
        /// <summary>
        /// Converts one cell of the deserialized reply into a plain CLR value. Anything that is not
        /// a JsonElement, such as a value already typed by the deserializer, is returned unchanged.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null: return null;
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.String:
                        // Strings that TryGetDateTime accepts (its ISO 8601 form) become DateTime.
                        // A text column whose values look like such dates in some rows therefore
                        // holds DateTime in those rows and string in the others.
                        if (je.TryGetDateTime(out var dtt)) return dtt;
                        return je.GetString();
                    case System.Text.Json.JsonValueKind.Number:
                        // Integer is tried first, then decimal, then double. For example, 42
                        // becomes long 42, while 3.5 fails Int64 and becomes decimal 3.5, so one
                        // column can mix long and decimal cells. A number that none of the three
                        // accepts is returned as its raw text.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDecimal(out var d)) return d;
                        if (je.TryGetDouble(out var dbl)) return dbl;
                        return je.GetRawText();
                    // Objects, arrays and any other kind come back as their raw JSON text, not as
                    // nested tables.
                    default:
                        return je.GetRawText();
                }
            }
            return v;
        }
        public DataTable ObtenerTodos_gridControl_FINAL_Todos(int aut, int codempresa)
        {
            return TablaToDt(ServiceLocator.Articulo2.ObtenerTodosGridControlFinalTodos(aut, codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObtenerTodos_gridControl_Eliminados_Todos(int aut, int codempresa)
        {
            return TablaToDt(ServiceLocator.Articulo2.ObtenerTodosGridControlEliminadosTodos(aut, codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObtenerTodos_gridControl_FINAL_Homo(int aut, int codempresa)
        {
            return TablaToDt(ServiceLocator.Articulo2.ObtenerTodosGridControlFinalHomo(aut, codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObtenerTodos_gridControl_FINAL_NoHomo(int aut, int codempresa)
        {
            return TablaToDt(ServiceLocator.Articulo2.ObtenerTodosGridControlFinalNoHomo(aut, codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObtenerTodos_gridControl_FINAL_SinMovimientos(int aut, int codempresa)
        {
            return TablaToDt(ServiceLocator.Articulo2.ObtenerTodosGridControlFinalSinMovimientos(aut, codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObtenerTodos_gridControl_FINAL_NoComprados(int aut, int codempresa)
        {
            return TablaToDt(ServiceLocator.Articulo2.ObtenerTodosGridControlFinalNoComprados(aut, codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObtenerTodos_gridControl_FINAL_NoVendidos(int aut, int codempresa)
        {
            return TablaToDt(ServiceLocator.Articulo2.ObtenerTodosGridControlFinalNoVendidos(aut, codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObtenerTodos_gridControl_FINAL_PoseFracciones(int aut, int codempresa)
        {
            return TablaToDt(ServiceLocator.Articulo2.ObtenerTodosGridControlFinalPoseFracciones(aut, codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObtenerTodos_gridControl_FINAL_NOPoseFracciones(int aut, int codempresa)
        {
            return TablaToDt(ServiceLocator.Articulo2.ObtenerTodosGridControlFinalNoPoseFracciones(aut, codempresa).GetAwaiter().GetResult());
        }
        public DataTable ObtenerTodos(int codempresa)
        {
            return TablaToDt(ServiceLocator.Articulo2.ObtenerTodos(codempresa).GetAwaiter().GetResult());
        }
        public double ObtenerStockUnAlmacen(string codarticulo, string codalmacen, int codempresa)
        {
            return ServiceLocator.Articulo2.ObtenerStockUnAlmacen(codarticulo ?? "", codalmacen ?? "", codempresa).GetAwaiter().GetResult();
        }
        public double ObtenerStockComprometidoUnAlmacen(string codarticulo, string codalmacen, int codempresa)
        {
            return ServiceLocator.Articulo2.ObtenerStockComprometidoUnAlmacen(codarticulo ?? "", codalmacen ?? "", codempresa).GetAwaiter().GetResult();
        }
        public DataTable ExistenMovimientosYarticulo(string codarticulo, int codempresa)
        {
            return TablaToDt(ServiceLocator.Articulo2.ExistenMovimientosYarticulo(codarticulo ?? "", codempresa).GetAwaiter().GetResult());
        }
        /// <summary>
        /// This method has only an async form. It returns the service's Task&lt;int&gt; directly,
        /// without awaiting or ConfigureAwait, so the int is whatever the service reports and any
        /// fault surfaces when the caller awaits.
        /// </summary>
        public Task<int> EliminarSiSinMovimientosAsync(string codarticulo, int codempresa)
        {
            return ServiceLocator.Articulo2.EliminarSiSinMovimientos(
                new ArticuloEliminarInputDto
                {
                    Codarticulo = codarticulo ?? "",
                    Codempresa = codempresa
                });
        }
        public DataTable ObtenerImagenesLocales(string codigo, string tipo1, int codempresa)
        {
            return TablaToDt(ServiceLocator.Articulo2.ObtenerImagenesLocales(codigo ?? "", tipo1 ?? "", codempresa).GetAwaiter().GetResult());
        }
        /// <summary>
        /// Blocking save of the ToGuardarDto snapshot; the property values at the moment of the
        /// call are what gets sent.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.Articulo2.Agregar(ToGuardarDto()).GetAwaiter().GetResult();
        }
        public void Modificar()
        {
            ServiceLocator.Articulo2.Modificar(ToGuardarDto()).GetAwaiter().GetResult();
        }
        /// <summary>
        /// As with EliminarAsync, the target comes from the arguments, not from the instance.
        /// </summary>
        public void Eliminar(string codarticulo, int codempresa)
        {
            ServiceLocator.Articulo2.Eliminar(codarticulo ?? "", codempresa).GetAwaiter().GetResult();
        }
        public void ActualizaDUC(string codarticulo, DateTime fecha, int codempresa)
        {
            ServiceLocator.Articulo2.ActualizaDUC(new Articulo2ActualizaDucDto { codarticulo = codarticulo ?? "", fecha = fecha, codempresa = codempresa }).GetAwaiter().GetResult();
        }
        public void ActualizaDatosAuxiliar(string codigo, string nombre, int tipo1, string tipo2, double valor1, double valor2, int codempresa)
        {
            ServiceLocator.Articulo2.ActualizaDatosAuxiliar(new Articulo2DatosAuxiliarDto { codigo = codigo ?? "", nombre = nombre ?? "", tipo1 = tipo1, tipo2 = tipo2 ?? "", valor1 = valor1, valor2 = valor2, codempresa = codempresa }).GetAwaiter().GetResult();
        }
        public void CrearArticuloH(string codarticulo, string codarticuloH, int codempresa)
        {
            ServiceLocator.Articulo2.CrearArticuloH(new Articulo2CrearArticuloHDto { codarticulo = codarticulo ?? "", codarticuloH = codarticuloH ?? "", codempresa = codempresa }).GetAwaiter().GetResult();
        }
        /// <summary>
        /// Takes the same company-first argument order as ActualizarStockAsync.
        /// </summary>
        public void ActualizarStock(int codempresa, string codarticulo)
        {
            ServiceLocator.Articulo2.ActualizarStock(new Articulo2ActualizarStockDto { codempresa = codempresa, codarticulo = codarticulo ?? "" }).GetAwaiter().GetResult();
        }
        public void RegistrarImagen(string codarticulo, int codempresa, string url, int principal, string tipo1)
        {
            ServiceLocator.Articulo2.RegistrarImagen(new Articulo2RegistrarImagenDto { codarticulo = codarticulo ?? "", codempresa = codempresa, url = url ?? "", principal = principal, tipo1 = tipo1 ?? "" }).GetAwaiter().GetResult();
        }
        #endregion
        #region ToGuardarDto
        /// <summary>
        /// Rebuilt on every save, so each call reflects the properties at that moment. The
        /// null-to-empty step also covers properties that a caller set to null after construction,
        /// since the setters accept null.
        /// </summary>
        private Articulo2GuardarDto ToGuardarDto()
        {
            return new Articulo2GuardarDto
            {
                codarticulo = codarticulo ?? "",
                nombre = nombre ?? "",
                modelo = modelo ?? "",
                codgrupo = codgrupo ?? "",
                codsubgrupo = codsubgrupo ?? "",
                codmedida = codmedida ?? "",
                tipoarticulo = tipoarticulo ?? "",
                fechaingreso = fechaingreso,
                precio1 = precio1,
                precio2 = precio2,
                costo1 = costo1,
                costo2 = costo2,
                observacion = observacion ?? "",
                codempresa = codempresa,
                codigobarra = codigobarra ?? "",
                stockmin = stockmin,
                stockmax = stockmax,
                codimp = codimp ?? "",
                nropieza = nropieza ?? "",
                stockreposicion = stockreposicion,
                codproveedor1 = codproveedor1 ?? "",
                codproveedor2 = codproveedor2 ?? "",
                codmarca = codmarca ?? "",
                estado = estado ?? "",
                categoria1 = categoria1 ?? "",
                costopro1 = costopro1,
                costopro2 = costopro2,
                rentabilidad1 = rentabilidad1,
                rentabilidad2 = rentabilidad2,
                packstandard = packstandard,
                media = media,
                catalogo1 = catalogo1,
                catalogo2 = catalogo2,
                codICE = codICE ?? "",
                codauxiliar1 = codauxiliar1 ?? "",
                codauxiliar2 = codauxiliar2 ?? "",
                codalmacen = codalmacen ?? ""
            };
        }
        #endregion
    }
}
