/*
 * Wraps the article endpoints of a REST API behind IArticuloService. Each method turns its
 * arguments into a GET or POST on a fixed relative path under api/articulo and reads the JSON
 * reply. Most reads go through small private helpers that treat 404 and 400 as an empty or
 * negative answer and throw on any other failure. Writes go through PostBoolAsync, which passes
 * the request to IdempotencyScope.Aplicar before sending, and several POSTs turn a 409 into an
 * InvalidOperationException. The three atomic saves never throw and report every failure inside
 * their result DTO.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// All paths are relative, so the HttpClient given to this class needs a BaseAddress;
    /// HttpClient rejects a relative request URI without one.
    /// </summary>
    public class ArticuloApiClient : IArticuloService
    {
        /// <summary>
        /// Client used by every call except ObtenerTodosPos and a stock preview that has no article
        /// code, which use _httpCatalogo instead.
        /// </summary>
        private readonly HttpClient _http;
        // los CATALOGOS van por la conexión LARGA (su último bajón fue de 4'44",
        // y los 30s de la conexión corta los tiraban a media descarga). Los
        // movimientos y todo lo demás siguen por la corta.
        private readonly HttpClient _httpCatalogo;

        /// <summary>
        /// The chained constructor runs first and sets both fields to HttpFactory.Instance, then
        /// this body replaces only the catalog client with HttpFactory.LongInstance. Only this
        /// parameterless path gets a separate client for catalog traffic.
        /// </summary>
        public ArticuloApiClient() : this(HttpFactory.Instance)
            => _httpCatalogo = HttpFactory.LongInstance;
        /// <summary>
        /// With a caller-supplied client there is one client for everything, so catalog downloads
        /// run under that client's timeout like every other call.
        /// </summary>
        public ArticuloApiClient(HttpClient http)
        {
            // A null client fails here at construction instead of with a NullReferenceException at
            // the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
            // Defaults the catalog client to the same instance, so it is never null; the
            // parameterless constructor overwrites this afterwards.
            _httpCatalogo = _http;
        }

        // GET /api/articulo/top1?codarticulo=X&codempresa=N  -> 200 ArticuloDto / 404
        public Task<ArticuloDto> Top1(string codarticulo, int codempresa)
            => GetSingleAsync($"api/articulo/top1?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Same contract as Top1: the result is null when the server answers 404 or 400, even
        /// though the declared type is not nullable.
        /// </summary>
        public Task<ArticuloDto> Top2(string codarticulo, int codempresa)
            => GetSingleAsync($"api/articulo/top2?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Uri.EscapeDataString throws on null, so a null barcode is sent as an empty value
        /// (codbarra=) instead. Reserved characters are percent-encoded, so a code such as A&amp;B
        /// goes out as A%26B and does not split the query.
        /// </summary>
        public Task<ArticuloDto> PorCodigoBarra(string codbarra, int codempresa)
            => GetSingleAsync($"api/articulo/by-codbarra?codbarra={Uri.EscapeDataString(codbarra ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// GetListAsync gives an empty list for 404, 400 or a JSON null body, so callers can
        /// iterate the result without a null check.
        /// </summary>
        public Task<List<ArticuloDto>> ObtenerTodos(int codempresa)
            => GetListAsync($"api/articulo/obtener-todos?codempresa={codempresa}");

        /// <summary>
        /// Same list contract as ObtenerTodos, on the cbo path.
        /// </summary>
        public Task<List<ArticuloDto>> ObtenerTodosCbo(int codempresa)
            => GetListAsync($"api/articulo/cbo?codempresa={codempresa}");

        /// <summary>
        /// Calls the API directly instead of through GetBoolAsync, so a 404 or 400 here throws
        /// HttpRequestException instead of returning false.
        /// </summary>
        public async Task<bool> ExisteReg(string codarticulo, int codempresa)
        {
            var url = $"api/articulo/existe?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body must be a JSON true or false; an empty body makes the JSON reader throw.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// Goes through GetBoolAsync, so a 404 or 400 reads as "does not exist" instead of an
        /// error.
        /// </summary>
        public Task<bool> ExisteRegPorCodbarra(string codbarra, int codempresa)
            => GetBoolAsync($"api/articulo/existe-codbarra?codbarra={Uri.EscapeDataString(codbarra ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// A null name is sent as an empty value; spaces in the name are encoded as %20.
        /// </summary>
        public Task<bool> ExisteRegXnombre(string nombre, int codempresa)
            => GetBoolAsync($"api/articulo/existe-xnombre?nombre={Uri.EscapeDataString(nombre ?? "")}&codempresa={codempresa}");

        public Task<bool> ExisteRegPropiedades(string codarticulo, int codempresa)
            => GetBoolAsync($"api/articulo/existe-propiedades?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        public Task<bool> ExisteRegHomologado(string codarticuloH, int codempresa)
            => GetBoolAsync($"api/articulo/existe-homologado?codarticuloH={Uri.EscapeDataString(codarticuloH ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// False for 404 or 400; any other non-success status throws.
        /// </summary>
        public Task<bool> ExistenMovimientos(string codarticulo, int codempresa)
            => GetBoolAsync($"api/articulo/existen-movimientos?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Shared by the Existe* wrappers. A 409 is not special-cased here and throws
        /// HttpRequestException like any other failure.
        /// </summary>
        private async Task<bool> GetBoolAsync(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // Both statuses count as a plain no; a 401 or 500 still reaches
            // EnsureSuccessStatusCode and throws.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return false;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns null for 404 or 400, and also when the body is the JSON literal null.
        /// </summary>
        private async Task<ArticuloDto?> GetSingleAsync(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // Status check before EnsureSuccessStatusCode, otherwise a missing article would throw
            // instead of returning null.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ArticuloDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// List version of GetSingleAsync: never returns null.
        /// </summary>
        private async Task<List<ArticuloDto>> GetListAsync(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<ArticuloDto>();
            resp.EnsureSuccessStatusCode();
            // A JSON null body is replaced with an empty list, matching the 404/400 branch.
            return await resp.Content.ReadFromJsonAsync<List<ArticuloDto>>().ConfigureAwait(false) ?? new List<ArticuloDto>();
        }

        // ---------------- Paginado ----------------

        public async Task<ArticuloPaginadoResultDto> ObtenerPaginadoAsync(ArticuloPaginadoInputDto input)
        {
            // A null input is replaced with a default-constructed DTO, so the server always
            // receives an object and never the JSON literal null.
            using var resp = await _http.PostAsJsonAsync("api/articulo/obtener-paginado", input ?? new ArticuloPaginadoInputDto()).ConfigureAwait(false);
            // No 404/400 mapping here: any non-success status throws.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ArticuloPaginadoResultDto>().ConfigureAwait(false) ?? new ArticuloPaginadoResultDto();
        }

        // ---------------- Frm_Articulo_n (queries pesados de cabecera) ----------------

        public Task<List<GalvefenTablaDto>> FrmArticuloN_LoadAsync(int codempresa, string usuario, string permiso1, string permiso2, string permiso3)
            => GetTablasAsync($"api/articulo/frmarticulon-load?codempresa={codempresa}&usuario={Uri.EscapeDataString(usuario ?? "")}&permiso1={Uri.EscapeDataString(permiso1 ?? "")}&permiso2={Uri.EscapeDataString(permiso2 ?? "")}&permiso3={Uri.EscapeDataString(permiso3 ?? "")}");

        /// <summary>
        /// codempresaPermiso is sent as its own parameter beside codempresa; the user name is
        /// escaped, the integers are written as-is.
        /// </summary>
        public Task<List<GalvefenTablaDto>> FrmArticuloN_CargarArticuloAsync(string codarticulo, int codempresa, string usuario, int codempresaPermiso)
            => GetTablasAsync($"api/articulo/frmarticulon-cargar?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}&usuario={Uri.EscapeDataString(usuario ?? "")}&codempresaPermiso={codempresaPermiso}");

        /// <summary>
        /// A null group code is sent as an empty value; 404 or 400 gives an empty list.
        /// </summary>
        public Task<List<GalvefenTablaDto>> FrmArticuloN_ActualizarCombosAsync(int codempresa, string codgrupo)
            => GetTablasAsync($"api/articulo/frmarticulon-combos?codempresa={codempresa}&codgrupo={Uri.EscapeDataString(codgrupo ?? "")}");

        /// <summary>
        /// Unlike the GET table helpers, a 404 or 400 here throws instead of returning an empty
        /// list.
        /// </summary>
        public async Task<List<GalvefenTablaDto>> FrmArticuloN_EliminarArticuloAsync(string codarticulo, int codempresa)
        {
            var url = $"api/articulo/frmarticulon-eliminar?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}";
            // POST with no body: the article code and company travel only in the query string.
            using var resp = await _http.PostAsync(url, content: null).ConfigureAwait(false);
            // Must run before EnsureSuccessStatusCode. Otherwise a 409 would throw a generic
            // HttpRequestException and the server's explanation would be lost.
            await LanzarSiRechazoAsync(resp).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<GalvefenTablaDto>>().ConfigureAwait(false) ?? new List<GalvefenTablaDto>();
        }

        /// <summary>
        /// List-of-tables version of GetTablaAsync. An empty list stands for 404, 400 or a JSON
        /// null body.
        /// </summary>
        private async Task<List<GalvefenTablaDto>> GetTablasAsync(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<GalvefenTablaDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<GalvefenTablaDto>>().ConfigureAwait(false) ?? new List<GalvefenTablaDto>();
        }

        // ---------------- Atómicos (cabecera Frm_Articulo_n) ----------------

        public async Task<ArticuloAtomicoResultDto> AgregarArticuloAtomico(ArticuloAtomicoInputDto input)
        {
            // Declared outside the try so the finally block can dispose whichever response was
            // received; it stays null if the POST itself threw.
            HttpResponseMessage? resp = null;
            try
            {
                // The save is sent through the client returned by HttpFactory.GuardadoPara for
                // _http, not through _http directly.
                resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/articulo/guardar-atomico", input).ConfigureAwait(false);
                ArticuloAtomicoResultDto? result = null;
                try
                {
                    // EnsureSuccessStatusCode is never called, so the body is read whatever the
                    // status. A failure DTO that the server sends with a 4xx or 5xx still reaches
                    // the caller with its own Error and PasoQueFallo.
                    result = await resp.Content.ReadFromJsonAsync<ArticuloAtomicoResultDto>().ConfigureAwait(false);
                }
                catch
                {
                    // cuerpo ilegible: se informa el status HTTP abajo
                }
                // A parsed result is returned as is, even if the HTTP status was an error.
                if (result != null) return result;
                // Reached when the body could not be parsed or was JSON null. For example, a 502
                // with an HTML body yields "HTTP 502: Bad Gateway", and "respuesta sin cuerpo" is
                // used when ReasonPhrase is null.
                return new ArticuloAtomicoResultDto
                {
                    Success = false,
                    Error = $"HTTP {(int)resp.StatusCode}: {resp.ReasonPhrase ?? "respuesta sin cuerpo"}",
                    PasoQueFallo = "http_response_sin_body"
                };
            }
            catch (HttpRequestException ex)
            {
                // Only the send can raise this here, such as a refused connection, because
                // exceptions while reading the body are swallowed by the inner catch.
                return new ArticuloAtomicoResultDto
                {
                    Success = false,
                    Error = "Error de red: " + ex.Message,
                    PasoQueFallo = "network_error"
                };
            }
            catch (TaskCanceledException ex)
            {
                // HttpClient reports an elapsed Timeout as TaskCanceledException. It is caught
                // before the general handler so it gets its own step code, http_timeout.
                return new ArticuloAtomicoResultDto
                {
                    Success = false,
                    Error = "Timeout: " + ex.Message,
                    PasoQueFallo = "http_timeout"
                };
            }
            catch (Exception ex)
            {
                // Any other exception also becomes a failure result, so callers of this method
                // only ever inspect Success and never need a try block.
                return new ArticuloAtomicoResultDto
                {
                    Success = false,
                    Error = "Error inesperado: " + ex.Message,
                    PasoQueFallo = "client_unexpected"
                };
            }
            finally
            {
                // Runs after the result object is built, so disposing the response cannot affect
                // what is returned.
                resp?.Dispose();
            }
        }

        // Atómico para la secuencia "maestro + familia" de Frm_Articulo_n
        // (save de cabecera + fn_articulofamilia_guardar batch a servidor).
        public async Task<ArticuloMaestroAtomicoResultDto> GuardarArticuloMaestroAtomico(ArticuloMaestroAtomicoInputDto input)
        {
            // Same pattern as AgregarArticuloAtomico, so callers can handle PasoQueFallo the same
            // way for all three atomic saves.
            HttpResponseMessage? resp = null;
            try
            {
                // Uses the same GuardadoPara client as the other atomic saves.
                resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/articulo/guardar-maestro-atomico", input).ConfigureAwait(false);
                ArticuloMaestroAtomicoResultDto? result = null;
                try
                {
                    result = await resp.Content.ReadFromJsonAsync<ArticuloMaestroAtomicoResultDto>().ConfigureAwait(false);
                }
                catch
                {
                    // cuerpo ilegible: se informa el status HTTP abajo
                }
                // A parsed result wins over the HTTP status; only an unreadable or null body falls
                // through to the synthesized HTTP error.
                if (result != null) return result;
                return new ArticuloMaestroAtomicoResultDto
                {
                    Success = false,
                    Error = $"HTTP {(int)resp.StatusCode}: {resp.ReasonPhrase ?? "respuesta sin cuerpo"}",
                    PasoQueFallo = "http_response_sin_body"
                };
            }
            catch (HttpRequestException ex)
            {
                return new ArticuloMaestroAtomicoResultDto
                {
                    Success = false,
                    Error = "Error de red: " + ex.Message,
                    PasoQueFallo = "network_error"
                };
            }
            catch (TaskCanceledException ex)
            {
                return new ArticuloMaestroAtomicoResultDto
                {
                    Success = false,
                    Error = "Timeout: " + ex.Message,
                    PasoQueFallo = "http_timeout"
                };
            }
            catch (Exception ex)
            {
                return new ArticuloMaestroAtomicoResultDto
                {
                    Success = false,
                    Error = "Error inesperado: " + ex.Message,
                    PasoQueFallo = "client_unexpected"
                };
            }
            finally
            {
                resp?.Dispose();
            }
        }

        // Atómico al que cae el path final "guardar todo" de
        // Frm_Articulo_n. Backend agrega nombrecomercial + carpeta-lic
        // bookkeeping sobre el atómico base
        // (handler ArticuloConListasAtomicoHandler).
        public async Task<ArticuloConListasAtomicoResultDto> GuardarArticuloConListasAtomico(ArticuloConListasAtomicoInputDto input)
        {
            // Third copy of the atomic pattern; a change to error handling in one of these three
            // methods has to be made in all of them to keep the step codes consistent.
            HttpResponseMessage? resp = null;
            try
            {
                // Body read regardless of status, as in the other two atomic saves.
                resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/articulo/guardar-con-listas-atomico", input).ConfigureAwait(false);
                ArticuloConListasAtomicoResultDto? result = null;
                try
                {
                    result = await resp.Content.ReadFromJsonAsync<ArticuloConListasAtomicoResultDto>().ConfigureAwait(false);
                }
                catch
                {
                    // cuerpo ilegible: se informa el status HTTP abajo
                }
                if (result != null) return result;
                return new ArticuloConListasAtomicoResultDto
                {
                    Success = false,
                    Error = $"HTTP {(int)resp.StatusCode}: {resp.ReasonPhrase ?? "respuesta sin cuerpo"}",
                    PasoQueFallo = "http_response_sin_body"
                };
            }
            catch (HttpRequestException ex)
            {
                return new ArticuloConListasAtomicoResultDto
                {
                    Success = false,
                    Error = "Error de red: " + ex.Message,
                    PasoQueFallo = "network_error"
                };
            }
            catch (TaskCanceledException ex)
            {
                return new ArticuloConListasAtomicoResultDto
                {
                    Success = false,
                    Error = "Timeout: " + ex.Message,
                    PasoQueFallo = "http_timeout"
                };
            }
            catch (Exception ex)
            {
                return new ArticuloConListasAtomicoResultDto
                {
                    Success = false,
                    Error = "Error inesperado: " + ex.Message,
                    PasoQueFallo = "client_unexpected"
                };
            }
            finally
            {
                resp?.Dispose();
            }
        }

        // ---------------- Busquedas y datos derivados ----------------

        public Task<GalvefenTablaDto> BuscarConAlmacen(string nombre, int codempresa, string codalmacen)
            => GetTablaAsync($"api/articulo/buscar?nombre={Uri.EscapeDataString(nombre ?? "")}&codempresa={codempresa}&codalmacen={Uri.EscapeDataString(codalmacen ?? "")}");

        // "Buscar" sin filtro de almacén: codalmacen='' = todos los almacenes.
        public Task<GalvefenTablaDto> BuscarSimple(string nombre, int codempresa)
            => GetTablaAsync($"api/articulo/buscar-simple?nombre={Uri.EscapeDataString(nombre ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// 404 or 400 yields an empty table DTO, not null.
        /// </summary>
        public Task<GalvefenTablaDto> Buscbarra(string cod, int codempresa)
            => GetTablaAsync($"api/articulo/buscbarra?cod={Uri.EscapeDataString(cod ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosGrupo(string codgrupo, int codempresa)
            => GetTablaAsync($"api/articulo/obtener-todos-grupo?codgrupo={Uri.EscapeDataString(codgrupo ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Unlike the table lookups, a 404 here throws rather than giving a default.
        /// </summary>
        public async Task<string> ObtenerNombreArt(string codarticulo, int codempresa)
        {
            var url = $"api/articulo/obtener-nombre-art?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body is turned into "0", so callers get a string and never null.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        /// <summary>
        /// Both texts are escaped separately; for example the condition a=b becomes a%3Db, so its
        /// equals sign does not end the parameter.
        /// </summary>
        public Task<GalvefenTablaDto> BuscarExtendido(string condicion, string nombre, int codempresa)
            => GetTablaAsync($"api/articulo/buscar-extendido?condicion={Uri.EscapeDataString(condicion ?? "")}&nombre={Uri.EscapeDataString(nombre ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> BuscarNombre2(string nombre, int codempresa)
            => GetTablaAsync($"api/articulo/buscar-nombre2?nombre={Uri.EscapeDataString(nombre ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> BuscarRelacionados(string codarticulo, int codempresa)
            => GetTablaAsync($"api/articulo/buscar-relacionados?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> BuscarConStockAB(string nombre, int codempresa)
            => GetTablaAsync($"api/articulo/buscar-stock-ab?nombre={Uri.EscapeDataString(nombre ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> BuscarMFact(string nombre, int codempresa)
            => GetTablaAsync($"api/articulo/buscar-mfact?nombre={Uri.EscapeDataString(nombre ?? "")}&codempresa={codempresa}");

        /// <summary>M_Facturacion s/Activos (desde codartImp en adelante) + almacenfac N°1 + precioglobal.</summary>
        public Task<GalvefenTablaDto> BuscarPOS(string nombre, int codempresa)
            => GetTablaAsync($"api/articulo/buscar-pos?nombre={Uri.EscapeDataString(nombre ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Four parameters: two escaped strings and two integers written as-is.
        /// </summary>
        public Task<GalvefenTablaDto> StockAlmacenes(string codarticulo, string usuario, int codempresa, int codempresaPermiso)
            => GetTablaAsync($"api/articulo/stock-almacenes?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}&codempresaPermiso={codempresaPermiso}");

        // Stock disponible de UN artículo en UN almacén — el diálogo de
        // presupuesto requiere qty<=stock en el renglón. Devuelve la fila
        // "stock" del legacy (sStuct = snT1+snT3+snT5-TotalComprometidoEnAlmacen).
        public Task<GalvefenTablaDto> StockUnAlmacenTabla(string codarticulo, string codalmacen, int codempresa)
            => GetTablaAsync($"api/articulo/stock-un-almacen-tabla?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codalmacen={Uri.EscapeDataString(codalmacen ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> DetalleLista(string codarticulo, int codempresa)
            => GetTablaAsync($"api/articulo/detalle-lista?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> Propiedades2(string codarticulo, int codempresa)
            => GetTablaAsync($"api/articulo/propiedades2?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerCodarticuloProximo(string codarticulo, int codempresa)
            => GetTablaAsync($"api/articulo/obtener-codarticulo-proximo?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> CodigoBarra(string codarticulo, int codempresa, string codmedida)
            => GetTablaAsync($"api/articulo/codigo-barra?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}&codmedida={Uri.EscapeDataString(codmedida ?? "")}");

        /// <summary>
        /// fecha is sent as given after escaping, with no parsing or reformatting on the client; a
        /// slash in it is encoded as %2F.
        /// </summary>
        public Task<GalvefenTablaDto> ObtenerRotacion(int codempresa, string fecha, int anio, string codarticulo)
            => GetTablaAsync($"api/articulo/rotacion?codempresa={codempresa}&fecha={Uri.EscapeDataString(fecha ?? "")}&anio={anio}&codarticulo={Uri.EscapeDataString(codarticulo ?? "")}");

        /// <summary>
        /// Plain double read; a 404 throws rather than returning 0, and a body that is not a JSON
        /// number throws.
        /// </summary>
        public async Task<double> StockUnAlmacen(string codarticulo, string codalmacen, int codempresa)
        {
            var url = $"api/articulo/stock-un-almacen?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codalmacen={Uri.EscapeDataString(codalmacen ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        /// <summary>
        /// Same contract as StockUnAlmacen, on the stock-comprometido path.
        /// </summary>
        public async Task<double> StockComprometidoUnAlmacen(string codarticulo, string codalmacen, int codempresa)
        {
            var url = $"api/articulo/stock-comprometido-un-almacen?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codalmacen={Uri.EscapeDataString(codalmacen ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        public Task<GalvefenTablaDto> StockTodosAlmacenes(string codarticulo, int codempresa)
            => GetTablaAsync($"api/articulo/stock-todos-almacenes?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> StockTodosAlmacenesUsuario(string codarticulo, string usuario, int codempresa)
            => GetTablaAsync($"api/articulo/stock-todos-almacenes-usuario?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> StockTodosAlmacenesNombre(string codarticulo, string usuario, int codempresa, int codempresaPermiso)
            => GetTablaAsync($"api/articulo/stock-todos-almacenes-nombre?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}&codempresaPermiso={codempresaPermiso}");

        /// <summary>
        /// Returned as a string; a JSON null body becomes "0".
        /// </summary>
        public async Task<string> Costo(string codarticulo, int codempresa)
        {
            var url = $"api/articulo/costo?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        public Task<GalvefenTablaDto> ObtenerImp(string codarticulo, string codlista, int codempresa)
            => GetTablaAsync($"api/articulo/obtener-imp?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codlista={Uri.EscapeDataString(codlista ?? "")}&codempresa={codempresa}");

        /// <summary>
        /// Same pattern as Costo, but a JSON null body becomes "0-0".
        /// </summary>
        public async Task<string> Medida(string codarticulo, int codempresa)
        {
            var url = $"api/articulo/medida?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0-0";
        }

        /// <summary>
        /// JSON null body becomes "0"; any non-success status throws.
        /// </summary>
        public async Task<string> TipoArticulo(string codarticulo, int codempresa)
        {
            var url = $"api/articulo/tipo-articulo?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        /// <summary>
        /// JSON null body becomes "0"; DUV below follows the same pattern.
        /// </summary>
        public async Task<string> DUC(string codarticulo, int codempresa)
        {
            var url = $"api/articulo/duc?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        public async Task<string> DUV(string codarticulo, int codempresa)
        {
            var url = $"api/articulo/duv?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        /// <summary>
        /// The text goes in the request body, not the query string, so its length is not limited by
        /// the URL.
        /// </summary>
        public async Task<GalvefenTablaDto> BuscarFiltro(string sql)
        {
            // Serialized as a JSON string literal, so quotes and backslashes in it are escaped; a
            // null text is sent as the empty string "".
            using var resp = await _http.PostAsJsonAsync("api/articulo/buscar-filtro", sql ?? "").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false) ?? new GalvefenTablaDto();
        }

        public Task<GalvefenTablaDto> ObtenerPropiedades(string codarticulo, int codempresa)
            => GetTablaAsync($"api/articulo/propiedades?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerAuxiliarTipo1(int tipo1, int codempresa)
            => GetTablaAsync($"api/articulo/auxiliar-tipo1?tipo1={tipo1}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerUbicacion(int codempresa)
            => GetTablaAsync($"api/articulo/ubicacion?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerUrlImagenes(int codempresa)
            => GetTablaAsync($"api/articulo/url-imagenes?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerImagenesLocales(string codigo, string tipo1, int codempresa)
            => GetTablaAsync($"api/articulo/imagenes-locales?codigo={Uri.EscapeDataString(codigo ?? "")}&tipo1={Uri.EscapeDataString(tipo1 ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerMovimientosArticuloAlmacen(string codarticulo, string codalmacen, int codempresa)
            => GetTablaAsync($"api/articulo/movimientos-almacen?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codalmacen={Uri.EscapeDataString(codalmacen ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerMovimientosArticuloTransferencias(string codarticulo, int codempresa)
            => GetTablaAsync($"api/articulo/movimientos-transferencias?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerVentasporMes(string codarticulo, int codempresa)
            => GetTablaAsync($"api/articulo/ventas-por-mes?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosTabla(int codempresa)
            => GetTablaAsync($"api/articulo/obtener-todos-tabla?codempresa={codempresa}");

        /// <summary>
        /// The only read on the catalog client; the other table reads go through the one-argument
        /// overload and therefore _http.
        /// </summary>
        public Task<GalvefenTablaDto> ObtenerTodosPos(int codempresa)
            => GetTablaAsync($"api/articulo/obtener-todos-pos?codempresa={codempresa}", _httpCatalogo);

        public Task<GalvefenTablaDto> ObtenerTodosCboTabla(int codempresa)
            => GetTablaAsync($"api/articulo/cbo-tabla?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosCboImp(string codimp, int codempresa)
            => GetTablaAsync($"api/articulo/cbo-imp?codimp={Uri.EscapeDataString(codimp ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosCboProduccion(int codempresa)
            => GetTablaAsync($"api/articulo/cbo-produccion?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosProduccionTabla(int codempresa)
            => GetTablaAsync($"api/articulo/obtener-todos-produccion?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosFactura(int codempresa)
            => GetTablaAsync($"api/articulo/obtener-todos-factura?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerTodosFacturaTEMPORAL(int codempresa)
            => GetTablaAsync($"api/articulo/obtener-todos-factura-temporal?codempresa={codempresa}");

        /// <summary>
        /// paginasolicitada and registrospagina travel as pag and regs; page 3 of 50 rows ends the
        /// URL with &amp;pag=3&amp;regs=50.
        /// </summary>
        public Task<List<GalvefenTablaDto>> ObtenerPaginadoTabla(int codempresa, int paginasolicitada, int registrospagina)
            => GetTablasAsync($"api/articulo/paginado?codempresa={codempresa}&pag={paginasolicitada}&regs={registrospagina}");

        /// <summary>
        /// The search text goes in the query string, escaped, together with the paging values.
        /// </summary>
        public Task<List<GalvefenTablaDto>> ObtenerPaginadoBusquedaTabla(string strsql, int codempresa, int paginasolicitada, int registrospagina)
            => GetTablasAsync($"api/articulo/paginado-busqueda?strsql={Uri.EscapeDataString(strsql ?? "")}&codempresa={codempresa}&pag={paginasolicitada}&regs={registrospagina}");

        /// <summary>
        /// Returns a single table instead of a list, unlike the two paging methods above.
        /// </summary>
        public Task<GalvefenTablaDto> ObtenerPaginadoNombTabla(int codempresa, int paginasolicitada, int registrospagina)
            => GetTablaAsync($"api/articulo/paginado-nomb?codempresa={codempresa}&pag={paginasolicitada}&regs={registrospagina}");

        public Task<GalvefenTablaDto> ObtenerPaginadoBusquedaNombTabla(string strsql, int codempresa, int paginasolicitada, int registrospagina)
            => GetTablaAsync($"api/articulo/paginado-busqueda-nomb?strsql={Uri.EscapeDataString(strsql ?? "")}&codempresa={codempresa}&pag={paginasolicitada}&regs={registrospagina}");

        // Ubicación física (grilla inferior): ArticuloUbicacion del artículo
        // + columna derivada "Familia" (auxiliar con codtablas='Familia';
        // fallback a al.codal). Grilla PLANA (NO 3 niveles).
        public Task<GalvefenTablaDto> UbicacionPaginadoTabla(string codarticulo, int codempresa, int registrospagina)
            => GetTablaAsync($"api/articulo/ubicacion-paginado?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}&regs={registrospagina}");

        // Ubicación física enriquecida (grilla inferior de DevExpress):
        // ArticuloUbicacion + derivadas Familia, ProveedorCS, UbicacionCS,
        // IdentifMovTransfergs. codarticulo vacío = modo builder.
        public Task<GalvefenTablaDto> UbicacionPaginadoDevExpTabla(string codarticulo, int codempresa, int registrospagina)
            => GetTablaAsync($"api/articulo/ubicacion-paginado-devexp?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}&regs={registrospagina}");

        /// <summary>
        /// Same query as the other ubicacion paging calls, on the -nomb path; a null article code
        /// is sent as an empty value.
        /// </summary>
        public Task<GalvefenTablaDto> UbicacionPaginadoNombTabla(string codarticulo, int codempresa, int registrospagina)
            => GetTablaAsync($"api/articulo/ubicacion-paginado-nomb?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}&regs={registrospagina}");

        /// <summary>
        /// Takes the page size as regs, the same parameter name the paging calls use.
        /// </summary>
        public Task<GalvefenTablaDto> TotalPaginasTabla(int codempresa, int registrospagina)
            => GetTablaAsync($"api/articulo/total-paginas?codempresa={codempresa}&regs={registrospagina}");

        /// <summary>
        /// Binds the regular client; all table reads except ObtenerTodosPos come through here.
        /// </summary>
        private Task<GalvefenTablaDto> GetTablaAsync(string url) => GetTablaAsync(url, _http);

        /// <summary>
        /// The client is a parameter so the same status handling applies whether _http or
        /// _httpCatalogo is used.
        /// </summary>
        private async Task<GalvefenTablaDto> GetTablaAsync(string url, HttpClient http)
        {
            using var resp = await http.GetAsync(url).ConfigureAwait(false);
            // 404 and 400 become an empty table so grids can bind to it without a null check.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new GalvefenTablaDto(); // vacía
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false) ?? new GalvefenTablaDto();
        }

        /// <summary>
        /// Both article-type texts are escaped separately and sent even when empty.
        /// </summary>
        public Task<GalvefenTablaDto> ObtenerTodosCriterioCParaFormulaAsync(int codempresa, string tipoarticulo, string tipoarticulo2)
            => GetTablaAsync($"api/articulo/criterio-formula-c?codempresa={codempresa}&tipoarticulo={Uri.EscapeDataString(tipoarticulo ?? "")}&tipoarticulo2={Uri.EscapeDataString(tipoarticulo2 ?? "")}");

        public Task<GalvefenTablaDto> ObtenerTodosCriterio2ParaFormulaAsync(int codempresa, string codalmacen)
            => GetTablaAsync($"api/articulo/criterio-formula-2?codempresa={codempresa}&codalmacen={Uri.EscapeDataString(codalmacen ?? "")}");

        // ---------------- CUD simples ----------------

        public Task<bool> AgregarPropiedades(ArticuloPropiedadesInputDto input)
            => PostBoolAsync("api/articulo/agregar-propiedades", input);

        /// <summary>
        /// Via PostBoolAsync, so a 409 surfaces as InvalidOperationException with the server's
        /// text.
        /// </summary>
        public Task<bool> ModificarPropiedades(ArticuloPropiedadesInputDto input)
            => PostBoolAsync("api/articulo/modificar-propiedades", input);

        public Task<bool> EliminarPropiedades(ArticuloEliminarPropiedadesInputDto input)
            => PostBoolAsync("api/articulo/eliminar-propiedades", input);

        public Task<bool> RegistrarImagen(ArticuloRegistrarImagenInputDto input)
            => PostBoolAsync("api/articulo/registrar-imagen", input);

        public Task<bool> CrearArticuloH(ArticuloHInputDto input)
            => PostBoolAsync("api/articulo/crear-articuloh", input);

        public Task<bool> RevertirArticuloH(ArticuloHInputDto input)
            => PostBoolAsync("api/articulo/revertir-articuloh", input);

        /// <summary>
        /// The simple delete endpoint; the full removal is EliminarArticuloCompleto below, after
        /// RevisarBorradoCompleto.
        /// </summary>
        public Task<bool> EliminarArticulo(ArticuloEliminarInputDto input)
            => PostBoolAsync("api/articulo/eliminar", input);

        /// <summary>
        /// Any non-success status, including 404, throws; a JSON null body comes back as null.
        /// </summary>
        public async Task<ArticuloBorradoRevisionDto> RevisarBorradoCompleto(string codarticulo, int codempresa)
        {
            var url = $"api/articulo/revisar-borrado-completo?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ArticuloBorradoRevisionDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the same input DTO as EliminarArticulo but posts to eliminar-completo.
        /// </summary>
        public Task<bool> EliminarArticuloCompleto(ArticuloEliminarInputDto input)
            => PostBoolAsync("api/articulo/eliminar-completo", input);

        public Task<bool> EliminarArticuloH(ArticuloEliminarInputDto input)
            => PostBoolAsync("api/articulo/eliminar-h", input);

        public Task<bool> EliminarArticuloHistorico(ArticuloEliminarInputDto input)
            => PostBoolAsync("api/articulo/eliminar-historico", input);

        public Task<bool> ActualizarStock(ArticuloActualizarStockInputDto input)
            => PostBoolAsync("api/articulo/actualizar-stock", input);

        public async Task<ArticuloStockPrevisualizacionDto> PrevisualizarActualizarStock(ArticuloActualizarStockInputDto input)
        {
            // A null or empty article code, or a null input, selects the catalog client; a
            // specific code uses the regular one.
            var http = string.IsNullOrEmpty(input?.Codarticulo) ? _httpCatalogo : _http;
            using var resp = await http.PostAsJsonAsync("api/articulo/actualizar-stock/previsualizar", input).ConfigureAwait(false);
            // Checked before EnsureSuccessStatusCode so a 409 raises InvalidOperationException
            // with the server's message.
            await LanzarSiRechazoAsync(resp).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body is replaced with an empty preview DTO.
            return await resp.Content.ReadFromJsonAsync<ArticuloStockPrevisualizacionDto>().ConfigureAwait(false)
                ?? new ArticuloStockPrevisualizacionDto();
        }

        /// <summary>
        /// Shares PostBoolAsync with the other simple writes: serialized once, passed to
        /// IdempotencyScope.Aplicar, then sent.
        /// </summary>
        public Task<bool> ActualizaCosto(ArticuloActualizaCostoInputDto input)
            => PostBoolAsync("api/articulo/actualiza-costo", input);

        public Task<bool> AgregaMedBase(ArticuloAgregaMedBaseInputDto input)
            => PostBoolAsync("api/articulo/agrega-med-base", input);

        public Task<bool> UpdateMarca(ArticuloUpdateMarcaInputDto input)
            => PostBoolAsync("api/articulo/update-marca", input);

        public Task<bool> ActualizaDatosArt(ArticuloActualizaDatosArtInputDto input)
            => PostBoolAsync("api/articulo/actualiza-datos-art", input);

        public Task<bool> GuardarMaestro(ArticuloMaestroGuardarInputDto input)
            => PostBoolAsync("api/articulo/guardar-maestro", input);

        public Task<bool> ModificarHistorico(ArticuloModificarHistoricoInputDto input)
            => PostBoolAsync("api/articulo/modificar-historico", input);

        /// <summary>
        /// Builds the request by hand instead of calling PostAsJsonAsync, so the exact JSON text is
        /// available before sending.
        /// </summary>
        private async Task<bool> PostBoolAsync<TInput>(string url, TInput input)
        {
            // Serialized once, so the body sent and the text passed to Aplicar are the same
            // string. JsonSerializer.Serialize with no options keeps property names as declared,
            // while PostAsJsonAsync elsewhere uses camelCase web defaults.
            var json = System.Text.Json.JsonSerializer.Serialize(input);
            using var req = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json")
            };
            // Must run before SendAsync so anything it sets on the request goes out with it.
            IdempotencyScope.Aplicar(req, url, json);
            using var resp = await _http.SendAsync(req).ConfigureAwait(false);
            // A 409 throws InvalidOperationException; any other failure throws
            // HttpRequestException on the next line.
            await LanzarSiRechazoAsync(resp).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The reply must be a JSON boolean; any other body throws.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// Turns only a 409 into an exception carrying the server's text; every other status
        /// returns without effect and is left to the caller.
        /// </summary>
        private static async Task LanzarSiRechazoAsync(HttpResponseMessage resp)
        {
            // Leaves success and other error statuses for the caller's EnsureSuccessStatusCode.
            if (resp.StatusCode != HttpStatusCode.Conflict) return;
            var problema = await ApiErrorHelper.LeerProblemaAsync(resp).ConfigureAwait(false);
            // Only the second item of the tuple read by ApiErrorHelper.LeerProblemaAsync becomes
            // the exception message.
            throw new InvalidOperationException(problema.Item2);
        }
    }
}
