/*
 * Wraps the article-measure service reached through ServiceLocator.ArticuloMedida and offers each
 * operation twice: an async method that awaits the service with ConfigureAwait(false), and a
 * synchronous method that blocks on the same call with GetAwaiter().GetResult(). Service lists
 * come back as DataTables with fixed column sets. A null list becomes an empty list, so a table
 * always has its columns even with zero rows, and null strings become "". The instance properties
 * hold one record: CreateAsync or the three-argument constructor fill them through Top1 and
 * CopyFrom, and Agregar/AgregarAsync send them back. The query and delete methods use only their
 * own parameters, never the instance properties.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class ArticuloMedida
    {
        /// <summary>
        /// Falling back to an empty list keeps the loop from failing on a null result and still
        /// returns the ten detail columns. The table shape comes from NewDetalleDt and
        /// AppendDetalle, which ObtenerPreciosFarmaAsync shares, so both methods return tables with
        /// the same columns in the same order.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(string codarticulo, int codempresa)
        {
            var list = (await ServiceLocator.ArticuloMedida.ObtenerTodos(codarticulo, codempresa).ConfigureAwait(false))
                       ?? new List<ArticuloMedidaDto>();
            var dt = NewDetalleDt();
            foreach (var d in list) AppendDetalle(dt, d);
            return dt;
        }

        /// <summary>
        /// Gives a one-column table; a null codmedida in the service data becomes an empty-string
        /// row, not a DBNull cell.
        /// </summary>
        public async Task<DataTable> ObtenerMedidasAsync(string codarticulo, int codempresa)
        {
            var list = (await ServiceLocator.ArticuloMedida.ObtenerMedidas(codarticulo, codempresa).ConfigureAwait(false))
                       ?? new List<ArticuloMedidaListaDto>();
            var dt = new DataTable();
            dt.Columns.AddDedup("codmedida", typeof(string));
            foreach (var d in list) dt.Rows.Add(d.codmedida ?? "");
            return dt;
        }

        /// <summary>
        /// Takes only the company, not an article, so the table holds rows for whatever articles
        /// the service returns for that company.
        /// </summary>
        public async Task<DataTable> ObtenerTodosFacturaAsync(int codempresa)
        {
            var list = (await ServiceLocator.ArticuloMedida.ObtenerTodosFactura(codempresa).ConfigureAwait(false))
                       ?? new List<ArticuloMedidaFacturaDto>();
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("contenido", typeof(double));
            dt.Columns.AddDedup("precio", typeof(double));
            // Rows.Add matches values to columns by position, so this order must stay the same as
            // the AddDedup calls above. For example, swapping contenido and precio here would
            // silently store each value in the other column, because both columns are double.
            foreach (var d in list) dt.Rows.Add(d.codarticulo ?? "", d.codmedida ?? "", d.contenido, d.precio);
            return dt;
        }

        /// <summary>
        /// Passes the service's boolean through unchanged. Through ArticuloMedidaApiClient, a 404
        /// or 400 reply already arrives here as false.
        /// </summary>
        public async Task<bool> ExisteRegAsync(string codarticulo, string codmedida, int codempresa)
            => await ServiceLocator.ArticuloMedida.ExisteReg(codarticulo, codmedida, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegAlgunoAsync(string codarticulo, int codempresa)
            => await ServiceLocator.ArticuloMedida.ExisteRegAlguno(codarticulo, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Builds the widest of the tables, eight columns. Its string columns (codmedida, codimp,
        /// nombre, tipoprecio) are coalesced to "" when each row is added.
        /// </summary>
        public async Task<DataTable> ObtenerPresentacionesAsync(string codarticulo, int codempresa)
        {
            var list = (await ServiceLocator.ArticuloMedida.ObtenerPresentaciones(codarticulo, codempresa).ConfigureAwait(false))
                       ?? new List<ArticuloMedidaPresentacionDto>();
            var dt = new DataTable();
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("contenido", typeof(double));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("precio", typeof(double));
            dt.Columns.AddDedup("cantidad", typeof(double));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("pvu", typeof(double));
            dt.Columns.AddDedup("tipoprecio", typeof(string));
            // The eight positional values must follow the column order declared just above. Adding
            // or moving a column means changing both places, in this method and in the synchronous
            // ObtenerPresentaciones.
            foreach (var d in list)
                dt.Rows.Add(d.codmedida ?? "", d.contenido, d.codimp ?? "", d.precio,
                            d.cantidad, d.nombre ?? "", d.pvu, d.tipoprecio ?? "");
            return dt;
        }

        /// <summary>
        /// Returns the service's string as is, with no parsing. The API client supplies "0" when
        /// the response body is JSON null.
        /// </summary>
        public async Task<string> ObtenerOrdenAsync(string codarticulo, int codempresa)
            => await ServiceLocator.ArticuloMedida.ObtenerOrden(codarticulo, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Four columns. Unlike ObtenerTodosAsync, there are no codarticulo or codempresa columns,
        /// because every row belongs to the requested article.
        /// </summary>
        public async Task<DataTable> ObtenerPreciosAsync(string codarticulo, int codempresa)
        {
            var list = (await ServiceLocator.ArticuloMedida.ObtenerPrecios(codarticulo, codempresa).ConfigureAwait(false))
                       ?? new List<ArticuloMedidaPrecioDto>();
            var dt = new DataTable();
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("contenido", typeof(double));
            dt.Columns.AddDedup("precio", typeof(double));
            dt.Columns.AddDedup("tipoprecio", typeof(string));
            foreach (var d in list) dt.Rows.Add(d.codmedida ?? "", d.contenido, d.precio, d.tipoprecio ?? "");
            return dt;
        }

        /// <summary>
        /// Same shape as ObtenerTodosAsync, because both receive ArticuloMedidaDto lists and go
        /// through NewDetalleDt and AppendDetalle.
        /// </summary>
        public async Task<DataTable> ObtenerPreciosFarmaAsync(string codarticulo, int codempresa)
        {
            var list = (await ServiceLocator.ArticuloMedida.ObtenerPreciosFarma(codarticulo, codempresa).ConfigureAwait(false))
                       ?? new List<ArticuloMedidaDto>();
            var dt = NewDetalleDt();
            foreach (var d in list) AppendDetalle(dt, d);
            return dt;
        }

        /// <summary>
        /// Sends the current property values as they stand, with no checks here. The caller must
        /// set them first, either directly or by loading a record through CreateAsync and then
        /// editing it.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.ArticuloMedida.Agregar(new ArticuloMedidaDto
            {
                codarticulo = codarticulo,
                codmedida = codmedida,
                codempresa = codempresa,
                contenido = contenido,
                valor = valor,
                precio = precio,
                esbase = esbase,
                orden = orden,
                porcrentebilidad = porcrentebilidad,
                tipoprecio = tipoprecio,
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// A null argument is replaced by an empty list, so the service always receives a list
        /// instance.
        /// </summary>
        public async Task<ImportarCatalogoResultDto> ImportarAtomicoAsync(List<ArticuloMedidaImportItemDto> items)
            => await ServiceLocator.ArticuloMedida.ImportarArticuloMedidaAtomico(
                   items ?? new List<ArticuloMedidaImportItemDto>()).ConfigureAwait(false);

        /// <summary>
        /// Two overloads reach different service methods: this one takes only the article and
        /// company, and the next one also takes codmedida.
        /// </summary>
        public async Task EliminarAsync(string codarticulo, int codempresa) =>
            await ServiceLocator.ArticuloMedida.Eliminar(codarticulo, codempresa).ConfigureAwait(false);

        public async Task EliminarAsync(string codarticulo, string codmedida, int codempresa) =>
            await ServiceLocator.ArticuloMedida.Eliminar(codarticulo, codmedida, codempresa).ConfigureAwait(false);

        /// <summary>
        /// A blank article or a company of zero or less skips the call and leaves the defaults:
        /// empty strings, zeros and false. codmedida is not checked and may be blank. A null from
        /// Top1, which the API client returns on a 404 or 400 reply, also leaves the defaults in
        /// place.
        /// </summary>
        private async Task InitializeFromApiAsync(string codarticulo,
                                                  string codmedida, int codempresa)
        {
            if (string.IsNullOrWhiteSpace(codarticulo) || codempresa <= 0) return;
            var d = await ServiceLocator.ArticuloMedida.Top1(codarticulo, codmedida, codempresa).ConfigureAwait(false);
            if (d != null) CopyFrom(d);
        }

        /// <summary>
        /// Async replacement for the three-argument constructor, which cannot await. It creates a
        /// default instance and then fills it, so the caller gets either a loaded record or the
        /// defaults.
        /// </summary>
        public static async Task<ArticuloMedida> CreateAsync(
            string codarticulo, string codmedida, int codempresa)
        {
            var instance = new ArticuloMedida();
            await instance.InitializeFromApiAsync(codarticulo, codmedida, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// These properties mirror the fields of ArticuloMedidaDto. CopyFrom fills them from a DTO,
        /// and Agregar copies them into a new DTO, so a new field has to be added in both places.
        /// </summary>
        public int codempresa { get; set; }
        public double contenido { get; set; }
        public double valor { get; set; }
        public double precio { get; set; }
        public bool esbase { get; set; }
        public int orden { get; set; }
        public double porcrentebilidad { get; set; }
        /// <summary>
        /// The strings start as string.Empty, and CopyFrom keeps them non-null by coalescing, so
        /// readers need no null checks.
        /// </summary>
        public string codarticulo { get; set; } = string.Empty;
        public string codmedida { get; set; } = string.Empty;
        public string tipoprecio { get; set; } = string.Empty;

        /// <summary>
        /// Leaves every property at its default. Use it to build a record for Agregar, or for the
        /// query methods, which ignore instance state.
        /// </summary>
        public ArticuloMedida() { }

        public ArticuloMedida(string codarticulo,
            string codmedida, int codempresa)
        {
            // Constructor: intenta cargar datos de la primera medida del
            // artículo. Si no existen registros, los campos quedan vacíos.
            if (string.IsNullOrWhiteSpace(codarticulo) || codempresa <= 0) return;
            // Blocks the constructing thread until Top1 finishes. GetResult rethrows the task's
            // original exception rather than an AggregateException, so an HTTP failure surfaces
            // directly from the constructor.
            var d = ServiceLocator.ArticuloMedida.Top1(codarticulo, codmedida, codempresa)
                        .GetAwaiter().GetResult();
            if (d != null) CopyFrom(d);
        }

        /// <summary>
        /// The synchronous methods from here on mirror the async ones above call for call and table
        /// for table. A change to any column set must be made in both versions.
        /// </summary>
        public DataTable ObtenerTodos(string codarticulo, int codempresa)
        {
            var list = ServiceLocator.ArticuloMedida
                           .ObtenerTodos(codarticulo, codempresa)
                           .GetAwaiter().GetResult() ?? new List<ArticuloMedidaDto>();
            var dt = NewDetalleDt();
            foreach (var d in list) AppendDetalle(dt, d);
            return dt;
        }

        /// <summary>
        /// One codmedida column, with null values stored as "".
        /// </summary>
        public DataTable ObtenerMedidas(string codarticulo, int codempresa)
        {
            var list = ServiceLocator.ArticuloMedida
                           .ObtenerMedidas(codarticulo, codempresa)
                           .GetAwaiter().GetResult() ?? new List<ArticuloMedidaListaDto>();
            var dt = new DataTable();
            dt.Columns.AddDedup("codmedida", typeof(string));
            foreach (var d in list) dt.Rows.Add(d.codmedida ?? "");
            return dt;
        }

        /// <summary>
        /// All articles for the company, laid out as codarticulo, codmedida, contenido and precio.
        /// </summary>
        public DataTable ObtenerTodosFactura(int codempresa)
        {
            var list = ServiceLocator.ArticuloMedida
                           .ObtenerTodosFactura(codempresa)
                           .GetAwaiter().GetResult() ?? new List<ArticuloMedidaFacturaDto>();
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("contenido", typeof(double));
            dt.Columns.AddDedup("precio", typeof(double));
            foreach (var d in list) dt.Rows.Add(d.codarticulo ?? "", d.codmedida ?? "", d.contenido, d.precio);
            return dt;
        }

        /// <summary>
        /// Blocks on the same service call as ExisteRegAsync.
        /// </summary>
        public bool ExisteReg(string codarticulo, string codmedida, int codempresa)
            => ServiceLocator.ArticuloMedida
                   .ExisteReg(codarticulo, codmedida, codempresa)
                   .GetAwaiter().GetResult();

        public bool ExisteRegAlguno(string codarticulo, int codempresa)
            => ServiceLocator.ArticuloMedida
                   .ExisteRegAlguno(codarticulo, codempresa)
                   .GetAwaiter().GetResult();

        /// <summary>
        /// Same eight-column layout and positional row order as ObtenerPresentacionesAsync.
        /// </summary>
        public DataTable ObtenerPresentaciones(string codarticulo, int codempresa)
        {
            var list = ServiceLocator.ArticuloMedida
                           .ObtenerPresentaciones(codarticulo, codempresa)
                           .GetAwaiter().GetResult() ?? new List<ArticuloMedidaPresentacionDto>();
            var dt = new DataTable();
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("contenido", typeof(double));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("precio", typeof(double));
            dt.Columns.AddDedup("cantidad", typeof(double));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("pvu", typeof(double));
            dt.Columns.AddDedup("tipoprecio", typeof(string));
            foreach (var d in list)
                dt.Rows.Add(d.codmedida ?? "", d.contenido, d.codimp ?? "", d.precio,
                            d.cantidad, d.nombre ?? "", d.pvu, d.tipoprecio ?? "");
            return dt;
        }

        /// <summary>
        /// Blocks and returns the service's string without conversion.
        /// </summary>
        public string ObtenerOrden(string codarticulo, int codempresa)
            => ServiceLocator.ArticuloMedida
                   .ObtenerOrden(codarticulo, codempresa)
                   .GetAwaiter().GetResult();

        /// <summary>
        /// Same four columns as ObtenerPreciosAsync.
        /// </summary>
        public DataTable ObtenerPrecios(string codarticulo, int codempresa)
        {
            var list = ServiceLocator.ArticuloMedida
                           .ObtenerPrecios(codarticulo, codempresa)
                           .GetAwaiter().GetResult() ?? new List<ArticuloMedidaPrecioDto>();
            var dt = new DataTable();
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("contenido", typeof(double));
            dt.Columns.AddDedup("precio", typeof(double));
            dt.Columns.AddDedup("tipoprecio", typeof(string));
            foreach (var d in list) dt.Rows.Add(d.codmedida ?? "", d.contenido, d.precio, d.tipoprecio ?? "");
            return dt;
        }

        /// <summary>
        /// Uses the shared detail table, like ObtenerTodos.
        /// </summary>
        public DataTable ObtenerPreciosFarma(string codarticulo, int codempresa)
        {
            var list = ServiceLocator.ArticuloMedida
                           .ObtenerPreciosFarma(codarticulo, codempresa)
                           .GetAwaiter().GetResult() ?? new List<ArticuloMedidaDto>();
            var dt = NewDetalleDt();
            foreach (var d in list) AppendDetalle(dt, d);
            return dt;
        }

        /// <summary>
        /// Blocking counterpart of AgregarAsync, building the same DTO from the current properties.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.ArticuloMedida
                .Agregar(new ArticuloMedidaDto
                {
                    codarticulo = codarticulo,
                    codmedida = codmedida,
                    codempresa = codempresa,
                    contenido = contenido,
                    valor = valor,
                    precio = precio,
                    esbase = esbase,
                    orden = orden,
                    porcrentebilidad = porcrentebilidad,
                    tipoprecio = tipoprecio,
                })
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Null items become an empty list before the call, exactly as in ImportarAtomicoAsync.
        /// </summary>
        public ImportarCatalogoResultDto ImportarAtomico(List<ArticuloMedidaImportItemDto> items)
            => ServiceLocator.ArticuloMedida
                   .ImportarArticuloMedidaAtomico(items ?? new List<ArticuloMedidaImportItemDto>())
                   .GetAwaiter().GetResult();

        public void Eliminar(string codarticulo, int codempresa) =>
            ServiceLocator.ArticuloMedida
                .Eliminar(codarticulo, codempresa)
                .GetAwaiter().GetResult();

        /// <summary>
        /// Passes codmedida as well, selecting the three-argument service overload rather than the
        /// article-only one.
        /// </summary>
        public void Eliminar(string codarticulo,
                             string codmedida, int codempresa) =>
            ServiceLocator.ArticuloMedida
                .Eliminar(codarticulo, codmedida, codempresa)
                .GetAwaiter().GetResult();

        /// <summary>
        /// Defines the ten detail columns. Their order is the positional contract that
        /// AppendDetalle follows; codempresa and orden are typed int and esbase bool, so a value of
        /// another type at those positions makes Rows.Add throw.
        /// </summary>
        private static DataTable NewDetalleDt()
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("contenido", typeof(double));
            dt.Columns.AddDedup("valor", typeof(double));
            dt.Columns.AddDedup("precio", typeof(double));
            dt.Columns.AddDedup("esbase", typeof(bool));
            dt.Columns.AddDedup("orden", typeof(int));
            dt.Columns.AddDedup("porcrentebilidad", typeof(double));
            dt.Columns.AddDedup("tipoprecio", typeof(string));
            return dt;
        }

        /// <summary>
        /// Appends one row in NewDetalleDt column order. Only the three string fields are coalesced
        /// to "", and the other values are passed as the DTO holds them.
        /// </summary>
        private static void AppendDetalle(DataTable dt, ArticuloMedidaDto d)
        {
            dt.Rows.Add(d.codarticulo ?? "", d.codmedida ?? "", d.codempresa,
                        d.contenido, d.valor, d.precio, d.esbase, d.orden,
                        d.porcrentebilidad, d.tipoprecio ?? "");
        }

        /// <summary>
        /// Overwrites all ten properties from the DTO, including codarticulo and codempresa. The
        /// instance therefore reflects the record returned, not the arguments given to CreateAsync
        /// or the constructor.
        /// </summary>
        private void CopyFrom(ArticuloMedidaDto d)
        {
            codarticulo = d.codarticulo ?? "";
            codmedida = d.codmedida ?? "";
            codempresa = d.codempresa;
            contenido = d.contenido;
            valor = d.valor;
            precio = d.precio;
            esbase = d.esbase;
            orden = d.orden;
            porcrentebilidad = d.porcrentebilidad;
            tipoprecio = d.tipoprecio ?? "";
        }
    }
}
