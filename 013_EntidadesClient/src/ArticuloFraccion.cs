/*
 * Turns the article-fraction service calls into DataTables or a filled object for forms that
 * expect ADO-style data. Most ArticuloFraccion operations come in two forms, one async and one
 * blocking through GetAwaiter().GetResult(), and both call ServiceLocator.ArticuloFraccion.
 * Results are shaped by NewDetalleDt/AppendDetalle, by MedidaToDt, or by inline two-column tables.
 * An instance also holds one fraction's values: CreateAsync or the three-argument constructor fill
 * it from Top1, and Agregar/Modificar send those values back through ToUpsertDto.
 * ArticuloFraccionApiClient implements the contract over HttpClient, where not-found and
 * bad-request answers become null or empty lists in Top1 and the list calls, and GuardarAtomico
 * reports failures as a result object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Motor de DT para formularios que esperan DataTable: consumen IArticuloFraccionService (HTTP).
    /// </summary>
    public class ArticuloFraccion
    {
        /// <summary>
        /// Returns a table with the detalle schema holding zero or one row, so a missing record
        /// gives an empty table with its columns rather than null.
        /// </summary>
        public async Task<DataTable> Top1Async(string codarticulo, string codmedida, int codempresa)
        {
            var dto = await ServiceLocator.ArticuloFraccion.Top1(codarticulo, codmedida, codempresa).ConfigureAwait(false);
            var dt = NewDetalleDt();
            if (dto != null)
                AppendDetalle(dt, dto);
            return dt;
        }

        /// <summary>
        /// error: true makes any call to this overload a compile error, so the body cannot be
        /// reached from code that builds.
        /// </summary>
        [Obsolete("Usar CatalogoArticulosCache (una sola descarga por sesion, fase C.2.9)", error: true)]
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var lista = await ServiceLocator.ArticuloFraccion.ObtenerTodos(codempresa).ConfigureAwait(false);
            var dt = NewDetalleDt();
            if (lista != null)
                foreach (var d in lista)
                    AppendDetalle(dt, d);
            return dt;
        }

        /// <summary>
        /// One detalle row per fraction of the given article, and a null list yields an empty
        /// table.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(string codarticulo, int codempresa)
        {
            var lista = await ServiceLocator.ArticuloFraccion.ObtenerTodosByArticulo(codarticulo, codempresa).ConfigureAwait(false);
            var dt = NewDetalleDt();
            if (lista != null)
                foreach (var d in lista)
                    AppendDetalle(dt, d);
            return dt;
        }

        /// <summary>
        /// The result uses the capitalized MedidaToDt schema (Medida, Factor, Precio1..Precio10,
        /// Costo), not the lowercase detalle columns, so controls bound by column name must match
        /// it.
        /// </summary>
        public async Task<DataTable> ObtenerTodos2Async(string codarticulo, int codempresa)
        {
            var lista = await ServiceLocator.ArticuloFraccion.ObtenerTodos2(codarticulo, codempresa).ConfigureAwait(false);
            return MedidaToDt(lista);
        }

        /// <summary>
        /// Same table shape as ObtenerTodos2Async, and only the service call differs.
        /// </summary>
        public async Task<DataTable> ObtenerTodos_2decimalesAsync(string codarticulo, int codempresa)
        {
            var lista = await ServiceLocator.ArticuloFraccion.ObtenerTodos2Decimales(codarticulo, codempresa).ConfigureAwait(false);
            return MedidaToDt(lista);
        }

        /// <summary>
        /// Two string columns where null codes or descriptions are stored as empty strings.
        /// </summary>
        public async Task<DataTable> ObtenerMedidasAsync(string codarticulo, int codempresa)
        {
            var lista = await ServiceLocator.ArticuloFraccion.ObtenerMedidas(codarticulo, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            if (lista != null)
                foreach (var x in lista)
                    dt.Rows.Add(x.codmedida ?? "", x.descripcion ?? "");
            return dt;
        }

        /// <summary>
        /// Two string columns, Codigo and Nombre, where nulls become empty strings.
        /// </summary>
        public async Task<DataTable> CboFraccionAsync(string codarticulo, int codempresa)
        {
            var lista = await ServiceLocator.ArticuloFraccion.CboFraccion(codarticulo, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
                foreach (var x in lista)
                    dt.Rows.Add(x.Codigo ?? "", x.Nombre ?? "");
            return dt;
        }

        public async Task<bool> ExisteRegAsync(string codarticulo, string codmedida, int codempresa)
            => await ServiceLocator.ArticuloFraccion.ExisteReg(codarticulo, codmedida, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegAlgunoAsync(string codarticulo, int codempresa)
            => await ServiceLocator.ArticuloFraccion.ExisteRegAlguno(codarticulo, codempresa).ConfigureAwait(false);

        public async Task<ArticuloFraccionGuardarAtomicoResultDto> GuardarAtomicoAsync(ArticuloFraccionGuardarAtomicoInputDto input)
            => await ServiceLocator.ArticuloFraccion.GuardarAtomico(input).ConfigureAwait(false);

        /// <summary>
        /// Sends the instance's current property values, so codarticulo, codmedida and codempresa
        /// must already be set, by CreateAsync, a constructor or the setters.
        /// </summary>
        public async Task AgregarAsync()
            => await ServiceLocator.ArticuloFraccion.Agregar(ToUpsertDto()).ConfigureAwait(false);

        public async Task ModificarAsync()
            => await ServiceLocator.ArticuloFraccion.Modificar(ToUpsertDto()).ConfigureAwait(false);

        /// <summary>Congela un snapshot desde el servidor (reemplaza blobs ADO en forms).</summary>
        public static async Task<ArticuloFraccion> CreateAsync(string codarticulo, string codmedida, int codempresa)
        {
            // Async counterpart of the three-argument constructor, and the instance is returned
            // only after the Top1 fetch finishes.
            var instance = new ArticuloFraccion();
            await instance.InitializeFromApiAsync1(codarticulo, codmedida, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// codempresa is stored before the check, so even a skipped fetch keeps it. A blank article
        /// or a company of zero or less returns early and leaves the defaults (empty strings,
        /// zeros). codmedida is passed on without checking.
        /// </summary>
        private async Task InitializeFromApiAsync1(string codarticulo, string codmedida, int codempresa)
        {
            this.codempresa = codempresa;
            if (string.IsNullOrWhiteSpace(codarticulo) || codempresa <= 0)
                return;
            var dto = await ServiceLocator.ArticuloFraccion.Top1(codarticulo, codmedida, codempresa).ConfigureAwait(false);
            if (dto != null)
                CopyFrom(dto);
        }

        /// <summary>
        /// Fourteen columns in a fixed order: codarticulo, codmedida, factor, precio1..precio10 and
        /// costo. Rows.Add in AppendDetalle is positional, so adding, removing or reordering a
        /// column here needs the same change there.
        /// </summary>
        private static DataTable NewDetalleDt()
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string)); dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("factor", typeof(double)); dt.Columns.AddDedup("precio1", typeof(double)); dt.Columns.AddDedup("precio2", typeof(double));
            dt.Columns.AddDedup("precio3", typeof(double)); dt.Columns.AddDedup("precio4", typeof(double)); dt.Columns.AddDedup("precio5", typeof(double));
            dt.Columns.AddDedup("precio6", typeof(double)); dt.Columns.AddDedup("precio7", typeof(double)); dt.Columns.AddDedup("precio8", typeof(double));
            dt.Columns.AddDedup("precio9", typeof(double)); dt.Columns.AddDedup("precio10", typeof(double));
            dt.Columns.AddDedup("costo", typeof(double));
            return dt;
        }

        /// <summary>
        /// The argument order must follow NewDetalleDt's columns exactly. Null strings become empty
        /// strings.
        /// </summary>
        private static void AppendDetalle(DataTable dt, ArticuloFraccionDto d)
        {
            dt.Rows.Add(d.codarticulo ?? "", d.codmedida ?? "", d.factor, d.precio1, d.precio2, d.precio3, d.precio4,
                d.precio5, d.precio6, d.precio7, d.precio8, d.precio9, d.precio10, d.costo);
        }

        /// <summary>
        /// Thirteen columns, Medida, Factor, Precio1..Precio10 and Costo, filled positionally by
        /// the Rows.Add below. A null list yields an empty table.
        /// </summary>
        private static DataTable MedidaToDt(List<ArticuloFraccionMedidaDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("Medida", typeof(string)); dt.Columns.AddDedup("Factor", typeof(double));
            dt.Columns.AddDedup("Precio1", typeof(double)); dt.Columns.AddDedup("Precio2", typeof(double)); dt.Columns.AddDedup("Precio3", typeof(double));
            dt.Columns.AddDedup("Precio4", typeof(double)); dt.Columns.AddDedup("Precio5", typeof(double)); dt.Columns.AddDedup("Precio6", typeof(double));
            dt.Columns.AddDedup("Precio7", typeof(double)); dt.Columns.AddDedup("Precio8", typeof(double)); dt.Columns.AddDedup("Precio9", typeof(double));
            dt.Columns.AddDedup("Precio10", typeof(double));
            dt.Columns.AddDedup("Costo", typeof(double));
            if (lista != null)
                foreach (var x in lista)
                    dt.Rows.Add(x.Medida ?? "", x.Factor, x.Precio1, x.Precio2, x.Precio3, x.Precio4, x.Precio5,
                        x.Precio6, x.Precio7, x.Precio8, x.Precio9, x.Precio10, x.Costo);
            return dt;
        }

        /// <summary>
        /// Copies every value field except codempresa, which the caller has already set. Null codes
        /// become empty strings.
        /// </summary>
        private void CopyFrom(ArticuloFraccionDto d)
        {
            codarticulo = d.codarticulo ?? "";
            codmedida = d.codmedida ?? "";
            factor = d.factor;
            precio1 = d.precio1; precio2 = d.precio2; precio3 = d.precio3; precio4 = d.precio4; precio5 = d.precio5;
            precio6 = d.precio6; precio7 = d.precio7; precio8 = d.precio8; precio9 = d.precio9; precio10 = d.precio10;
            costo = d.costo;
        }

        /// <summary>
        /// String properties start as empty strings, and ToUpsertDto still guards against null in
        /// case a caller assigns null.
        /// </summary>
        public string codarticulo { get; set; } = "";
        public string codmedida { get; set; } = "";
        public int codempresa { get; set; }
        public double factor { get; set; }
        public double precio1 { get; set; }
        public double precio2 { get; set; }
        public double precio3 { get; set; }
        public double precio4 { get; set; }
        public double precio5 { get; set; }
        public double precio6 { get; set; }
        public double precio7 { get; set; }
        public double precio8 { get; set; }
        public double precio9 { get; set; }
        public double precio10 { get; set; }
        public double costo { get; set; }

        /// <summary>
        /// Leaves every value at its default, for callers that set the properties by hand before
        /// Agregar or Modificar.
        /// </summary>
        public ArticuloFraccion() { }

        /// <summary>
        /// Blocking version of InitializeFromApiAsync1 with the same early return on a blank
        /// article or codempresa &lt;= 0. The HTTP call runs inside the constructor, and any
        /// exception from the service comes out of new.
        /// </summary>
        public ArticuloFraccion(string codarticulo, string codmedida, int codempresa)
        {
            this.codempresa = codempresa;
            if (string.IsNullOrWhiteSpace(codarticulo) || codempresa <= 0)
                return;
            var dto = ServiceLocator.ArticuloFraccion.Top1(codarticulo, codmedida, codempresa).GetAwaiter().GetResult();
            if (dto != null)
                CopyFrom(dto);
        }

        /// <summary>
        /// Blocking mirror of Top1Async. GetAwaiter().GetResult() throws the original exception
        /// rather than wrapping it in an AggregateException.
        /// </summary>
        public DataTable Top1(string codarticulo, string codmedida, int codempresa)
        {
            var dto = ServiceLocator.ArticuloFraccion.Top1(codarticulo, codmedida, codempresa).GetAwaiter().GetResult();
            var dt = NewDetalleDt();
            if (dto != null)
                AppendDetalle(dt, dto);
            return dt;
        }

        /// <summary>
        /// Compile-time error like its async twin.
        /// </summary>
        [Obsolete("Usar CatalogoArticulosCache (una sola descarga por sesion, fase C.2.9)", error: true)]
        public DataTable ObtenerTodos(int codempresa)
        {
            var lista = ServiceLocator.ArticuloFraccion.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            var dt = NewDetalleDt();
            if (lista != null)
                foreach (var d in lista)
                    AppendDetalle(dt, d);
            return dt;
        }

        /// <summary>
        /// Blocking mirror of ObtenerTodosAsync(codarticulo, codempresa).
        /// </summary>
        public DataTable ObtenerTodos(string codarticulo, int codempresa)
        {
            var lista = ServiceLocator.ArticuloFraccion.ObtenerTodosByArticulo(codarticulo, codempresa).GetAwaiter().GetResult();
            var dt = NewDetalleDt();
            if (lista != null)
                foreach (var d in lista)
                    AppendDetalle(dt, d);
            return dt;
        }

        /// <summary>
        /// Blocking mirror of ObtenerTodos2Async, with the same MedidaToDt schema.
        /// </summary>
        public DataTable ObtenerTodos2(string codarticulo, int codempresa)
        {
            var lista = ServiceLocator.ArticuloFraccion.ObtenerTodos2(codarticulo, codempresa).GetAwaiter().GetResult();
            return MedidaToDt(lista);
        }

        /// <summary>
        /// Blocking mirror of ObtenerTodos_2decimalesAsync.
        /// </summary>
        public DataTable ObtenerTodos_2decimales(string codarticulo, int codempresa)
        {
            var lista = ServiceLocator.ArticuloFraccion.ObtenerTodos2Decimales(codarticulo, codempresa).GetAwaiter().GetResult();
            return MedidaToDt(lista);
        }

        /// <summary>
        /// Blocking mirror of ObtenerMedidasAsync.
        /// </summary>
        public DataTable ObtenerMedidas(string codarticulo, int codempresa)
        {
            var lista = ServiceLocator.ArticuloFraccion.ObtenerMedidas(codarticulo, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            if (lista != null)
                foreach (var x in lista)
                    dt.Rows.Add(x.codmedida ?? "", x.descripcion ?? "");
            return dt;
        }

        /// <summary>
        /// Blocking mirror of CboFraccionAsync.
        /// </summary>
        public DataTable CboFraccion(string codarticulo, int codempresa)
        {
            var lista = ServiceLocator.ArticuloFraccion.CboFraccion(codarticulo, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            if (lista != null)
                foreach (var x in lista)
                    dt.Rows.Add(x.Codigo ?? "", x.Nombre ?? "");
            return dt;
        }

        public bool ExisteReg(string codarticulo, string codmedida, int codempresa)
            => ServiceLocator.ArticuloFraccion.ExisteReg(codarticulo, codmedida, codempresa).GetAwaiter().GetResult();

        public bool ExisteRegAlguno(string codarticulo, int codempresa)
            => ServiceLocator.ArticuloFraccion.ExisteRegAlguno(codarticulo, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Returns whatever result object the service produces, without checking Success, so
        /// callers must inspect it.
        /// </summary>
        public ArticuloFraccionGuardarAtomicoResultDto GuardarAtomico(ArticuloFraccionGuardarAtomicoInputDto input)
            => ServiceLocator.ArticuloFraccion.GuardarAtomico(input).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking insert of the current property values.
        /// </summary>
        public void Agregar()
            => ServiceLocator.ArticuloFraccion.Agregar(ToUpsertDto()).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking update of the current property values, keyed on whatever codarticulo, codmedida
        /// and codempresa hold now.
        /// </summary>
        public void Modificar()
            => ServiceLocator.ArticuloFraccion.Modificar(ToUpsertDto()).GetAwaiter().GetResult();

        /// <summary>
        /// Builds a snapshot of the current properties for the upsert calls, with null codes sent
        /// as empty strings.
        /// </summary>
        private ArticuloFraccionUpsertDto ToUpsertDto()
            => new ArticuloFraccionUpsertDto
            {
                codarticulo = codarticulo ?? "",
                codmedida = codmedida ?? "",
                codempresa = codempresa,
                factor = factor,
                precio1 = precio1,
                precio2 = precio2,
                precio3 = precio3,
                precio4 = precio4,
                precio5 = precio5,
                precio6 = precio6,
                precio7 = precio7,
                precio8 = precio8,
                precio9 = precio9,
                precio10 = precio10,
                costo = costo
            };
    }

    /// <summary>Cliente HTTP para fracciones (implementa <see cref="IArticuloFraccionService"/>).</summary>
    public class ArticuloFraccionApiClient : IArticuloFraccionService
    {
        /// <summary>
        /// The URLs below are relative paths, so this client needs a BaseAddress for the requests
        /// to resolve.
        /// </summary>
        private readonly System.Net.Http.HttpClient _http;

        /// <summary>
        /// Uses the shared HttpFactory.Instance client.
        /// </summary>
        public ArticuloFraccionApiClient() : this(HttpFactory.Instance) { }
        public ArticuloFraccionApiClient(System.Net.Http.HttpClient http)
        {
            // A null client fails at construction instead of on the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Query values are escaped with Uri.EscapeDataString, and null counts as empty. For
        /// example, codarticulo "A B" is sent as A%20B. A 404 or 400 response returns null, and any
        /// other non-success status throws HttpRequestException.
        /// </summary>
        public async Task<ArticuloFraccionDto> Top1(string codarticulo, string codmedida, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/articulo-fraccion/top1?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codmedida={Uri.EscapeDataString(codmedida ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ArticuloFraccionDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// All the list endpoints go through GetList, which maps 404/400 and a null body to an
        /// empty list.
        /// </summary>
        public Task<List<ArticuloFraccionDto>> ObtenerTodos(int codempresa)
            => GetList<ArticuloFraccionDto>($"api/articulo-fraccion/obtener-todos?codempresa={codempresa}");

        public Task<List<ArticuloFraccionDto>> ObtenerTodosByArticulo(string codarticulo, int codempresa)
            => GetList<ArticuloFraccionDto>($"api/articulo-fraccion/by-articulo?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        public Task<List<ArticuloFraccionMedidaDto>> ObtenerTodos2(string codarticulo, int codempresa)
            => GetList<ArticuloFraccionMedidaDto>($"api/articulo-fraccion/medidas-articulo?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        public Task<List<ArticuloFraccionMedidaDto>> ObtenerTodos2Decimales(string codarticulo, int codempresa)
            => GetList<ArticuloFraccionMedidaDto>($"api/articulo-fraccion/medidas-articulo-decimales?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        public Task<List<ArticuloFraccionMedidaListDto>> ObtenerMedidas(string codarticulo, int codempresa)
            => GetList<ArticuloFraccionMedidaListDto>($"api/articulo-fraccion/medidas?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        public Task<List<ArticuloFraccionCboDto>> CboFraccion(string codarticulo, int codempresa)
            => GetList<ArticuloFraccionCboDto>($"api/articulo-fraccion/cbo?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Unlike Top1, a 404 or 400 here throws instead of returning false.
        /// </summary>
        public async Task<bool> ExisteReg(string codarticulo, string codmedida, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/articulo-fraccion/existe?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codmedida={Uri.EscapeDataString(codmedida ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// Throws on any non-success status, and a success body is read as a JSON boolean.
        /// </summary>
        public async Task<bool> ExisteRegAlguno(string codarticulo, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/articulo-fraccion/existe-alguno?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// The POST goes through HttpFactory.GuardadoPara(_http), not _http directly. The body is
        /// read whatever the status, so an error payload from the server is returned as-is.
        /// </summary>
        public async Task<ArticuloFraccionGuardarAtomicoResultDto> GuardarAtomico(ArticuloFraccionGuardarAtomicoInputDto input)
        {
            HttpResponseMessage resp = null;
            try
            {
                resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/articulo-fraccion/guardar-atomico", input)
                    .ConfigureAwait(false);

                // The empty catch swallows deserialization failures, such as an empty or non-JSON
                // body, so the code falls through to the synthesized HTTP error below.
                ArticuloFraccionGuardarAtomicoResultDto result = null;
                try
                {
                    result = await resp.Content.ReadFromJsonAsync<ArticuloFraccionGuardarAtomicoResultDto>()
                        .ConfigureAwait(false);
                }
                catch { }

                if (result != null)
                    return result;

                // Example: a 500 with an empty body gives Success false, Error "HTTP 500: Internal
                // Server Error" and PasoQueFallo "http_response_sin_body".
                return new ArticuloFraccionGuardarAtomicoResultDto
                {
                    Success = false,
                    Error = $"HTTP {(int)resp.StatusCode}: {resp.ReasonPhrase ?? "respuesta sin cuerpo"}",
                    PasoQueFallo = "http_response_sin_body"
                };
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                // Connection-level failures from the POST, reported as PasoQueFallo
                // "network_error".
                return new ArticuloFraccionGuardarAtomicoResultDto
                {
                    Success = false,
                    Error = "Error de red: " + ex.Message,
                    PasoQueFallo = "network_error"
                };
            }
            catch (TaskCanceledException ex)
            {
                // HttpClient signals a timeout with TaskCanceledException, so this maps to
                // "http_timeout".
                return new ArticuloFraccionGuardarAtomicoResultDto
                {
                    Success = false,
                    Error = "Timeout: " + ex.Message,
                    PasoQueFallo = "http_timeout"
                };
            }
            catch (Exception ex)
            {
                // Any other exception, including one from GuardadoPara, becomes
                // "client_unexpected" instead of propagating.
                return new ArticuloFraccionGuardarAtomicoResultDto
                {
                    Success = false,
                    Error = "Error inesperado: " + ex.Message,
                    PasoQueFallo = "client_unexpected"
                };
            }
            finally
            {
                // The response is disposed here because it has no using. It stays null when the
                // POST threw before returning.
                resp?.Dispose();
            }
        }

        /// <summary>
        /// 404 and 400 give an empty list, and a JSON null body also gives an empty list, so this
        /// path never returns null. Other non-success statuses throw HttpRequestException.
        /// </summary>
        private async Task<List<T>> GetList<T>(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return new List<T>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
        }

        /// <summary>
        /// Throws on a non-success status and reads no response body.
        /// </summary>
        public async Task Agregar(ArticuloFraccionUpsertDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo-fraccion/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Same contract as Agregar, posted to the modificar route.
        /// </summary>
        public async Task Modificar(ArticuloFraccionUpsertDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo-fraccion/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
