/*
 * Implements IArticuloProv3Service as an HTTP client. Each method builds a relative URL under
 * api/articulo-prov3, escaping string query values and turning null strings into empty ones, then
 * sends the request and lets EnsureSuccessStatusCode turn any non-success status into an
 * HttpRequestException. Agregar, Eliminar, AgregarLote and EliminarFactura go through
 * EscrituraJsonAsync and EscrituraAsync, which hand each request to IdempotencyScope.Aplicar
 * together with a fingerprint. The two homologation calls and ImportarXmlLote attach keys through
 * IdempotencyKeyHelper instead. Most table reads share GetTablaAsync, and every call uses _http
 * except ImportarXmlLote, which uses _httpLote.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Flat record of a company code, a key, three account strings and a centro. Its string
    /// properties start empty, so a fresh instance serializes with no null text.
    /// </summary>
    public class ArticuloProv3CuentaItem
    {
        public int codempresa { get; set; }
        public string clave { get; set; } = "";
        public string cuenta { get; set; } = "";
        public string cuenta2 { get; set; } = "";
        public string cuenta3 { get; set; } = "";
        public string centro { get; set; } = "";
    }

    public class ArticuloProv3ApiClient : IArticuloProv3Service
    {
        /// <summary>
        /// Client used by every request except the batch XML import.
        /// </summary>
        private readonly HttpClient _http;
        /// <summary>
        /// Used only by ImportarXmlLote. It is the same object as _http unless the parameterless
        /// constructor replaces it.
        /// </summary>
        private readonly HttpClient _httpLote;

        /// <summary>
        /// The chained constructor runs first and sets _httpLote to the shared instance. The body
        /// then overwrites it with HttpFactory.LongInstance, so this order must stay for the batch
        /// import to use the separate client.
        /// </summary>
        public ArticuloProv3ApiClient() : this(HttpFactory.Instance)
        {
            _httpLote = HttpFactory.LongInstance;
        }
        /// <summary>
        /// Rejects a null client. With this constructor both fields point at the same HttpClient,
        /// so the batch import shares its settings.
        /// </summary>
        public ArticuloProv3ApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _httpLote = _http;
        }

        public async Task Agregar(ArticuloProv3Dto input)
        {
            // Goes through EscrituraJsonAsync, so the serialized JSON of input is the fingerprint
            // given to IdempotencyScope.Aplicar. Two calls with equal DTOs therefore produce the
            // same fingerprint.
            await EscrituraJsonAsync("api/articulo-prov3/agregar", input).ConfigureAwait(false);
        }

        public async Task Eliminar(string pc, string usuario, int codempresa)
        {
            // The POST has no body, so the full URL serves both as the request target and as the
            // fingerprint. Because pc and usuario are escaped after null is mapped to empty, a
            // null becomes an empty parameter.
            var url = $"api/articulo-prov3/eliminar?pc={Uri.EscapeDataString(pc ?? "")}&usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}";
            await EscrituraAsync(url, null, url).ConfigureAwait(false);
        }

        public async Task<ArticuloProv3TablaDto> ObtenerTodos(string pc, string usuario, int codempresa)
        {
            // Unlike GetTablaAsync, a 404 or 400 here throws. Only a JSON null body falls back to
            // an empty table.
            using (var resp = await _http.GetAsync($"api/articulo-prov3/obtener-todos?pc={Uri.EscapeDataString(pc ?? "")}&usuario={Uri.EscapeDataString(usuario ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<ArticuloProv3TablaDto>().ConfigureAwait(false) ?? new ArticuloProv3TablaDto();
            }
        }

        public async Task<ArticuloParametrizadoConDatosDto> ObtenerArticuloParametrizado_ConDatos(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/articulo-prov3/articulo-parametrizado-con-datos?codempresa={codempresa}").ConfigureAwait(false))
            {
                // A 404 or 400 yields null, so callers must null-check the result. Other failures
                // throw, and a JSON null body also returns null.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<ArticuloParametrizadoConDatosDto>().ConfigureAwait(false);
            }
        }

        public async Task AgregarArticuloParametrizado(ArticuloParametrizadoDto input)
        {
            // Posts with PostAsJsonAsync, which attaches no idempotency data, unlike Agregar.
            using (var message = await _http.PostAsJsonAsync("api/articulo-prov3/agregar-articulo-parametrizado", input).ConfigureAwait(false))
                message.EnsureSuccessStatusCode();
        }

        public async Task Bloquear(int bloqueo, string clave, int codempresa)
        {
            // Every argument travels in the query string and the body is null. A null clave is
            // sent as an empty value.
            using (var resp = await _http.PostAsync($"api/articulo-prov3/bloquear?bloqueo={bloqueo}&clave={Uri.EscapeDataString(clave ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task CargarCuentas(ArticuloProv3CargarCuentasInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/articulo-prov3/cargar-cuentas", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task AgregarLote(ArticuloProv3AgregarLoteInputDto input)
        {
            // Uses the same fingerprinting as Agregar, with the whole batch DTO as the
            // fingerprint, so a change in any item changes it.
            await EscrituraJsonAsync("api/articulo-prov3/agregar-lote", input).ConfigureAwait(false);
        }

        public async Task<ArticuloProv3PrepararHomologacionResultDto> PrepararHomologacion(ArticuloProv3PrepararHomologacionInputDto input)
        {
            using (var req = new HttpRequestMessage(HttpMethod.Post, "api/articulo-prov3/preparar-homologacion"))
            {
                req.Content = JsonContent.Create(input);
                // The key is applied after the content is set and before SendAsync. Apply receives
                // only the request, whereas ImportarXmlLote passes an explicit key.
                IdempotencyKeyHelper.Apply(req);
                using (var resp = await _http.SendAsync(req).ConfigureAwait(false))
                {
                    resp.EnsureSuccessStatusCode();
                    // A JSON null body becomes a result with Estado "sin-respuesta" instead of
                    // null, so callers can read Estado without a null check.
                    return await resp.Content.ReadFromJsonAsync<ArticuloProv3PrepararHomologacionResultDto>().ConfigureAwait(false)
                        ?? new ArticuloProv3PrepararHomologacionResultDto { Estado = "sin-respuesta", Mensaje = "El servidor no devolvio respuesta." };
                }
            }
        }

        public async Task<ArticuloProv3PrepararHomologacionResultDto> PrepararHomologacionDesdeTexto(ArticuloProv3PrepararHomologacionXmlInputDto input)
        {
            using (var req = new HttpRequestMessage(HttpMethod.Post, "api/articulo-prov3/preparar-homologacion-xml"))
            {
                // Follows the same flow as PrepararHomologacion, sent to the XML endpoint with the
                // text-based input DTO.
                req.Content = JsonContent.Create(input);
                IdempotencyKeyHelper.Apply(req);
                using (var resp = await _http.SendAsync(req).ConfigureAwait(false))
                {
                    resp.EnsureSuccessStatusCode();
                    return await resp.Content.ReadFromJsonAsync<ArticuloProv3PrepararHomologacionResultDto>().ConfigureAwait(false)
                        ?? new ArticuloProv3PrepararHomologacionResultDto { Estado = "sin-respuesta", Mensaje = "El servidor no devolvio respuesta." };
                }
            }
        }

        public async Task CargarCuentasLote(ArticuloProv3CargarCuentasLoteInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/articulo-prov3/cargar-cuentas-lote", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task<ArticuloParametrizadoDto> ObtenerArticuloParametrizado(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/articulo-prov3/articulo-parametrizado?codempresa={codempresa}").ConfigureAwait(false))
            {
                // Same rule as ObtenerArticuloParametrizado_ConDatos: a 404 or 400 gives null, and
                // other errors throw.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<ArticuloParametrizadoDto>().ConfigureAwait(false);
            }
        }

        public async Task<int> RevisarEstadoFactura(string ClaveAac, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/articulo-prov3/revisar-estado-factura?ClaveAac={Uri.EscapeDataString(ClaveAac ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // The body must be a bare JSON number. A JSON null or non-numeric body makes
                // ReadFromJsonAsync throw a JsonException instead of returning zero.
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        public async Task DeleteProv4(string Documento)
        {
            using (var resp = await _http.PostAsync($"api/articulo-prov3/delete-prov4?Documento={Uri.EscapeDataString(Documento ?? "")}", null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task DeleteProv4All(ArticuloProv3DeleteProv4AllInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/articulo-prov3/delete-prov4-all", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task Delete(int codempresa, string documento, string ruc)
        {
            using (var resp = await _http.PostAsync($"api/articulo-prov3/delete?codempresa={codempresa}&documento={Uri.EscapeDataString(documento ?? "")}&ruc={Uri.EscapeDataString(ruc ?? "")}", null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarFactura(string factura, int codempresa)
        {
            var url = $"api/articulo-prov3/eliminar-factura?factura={Uri.EscapeDataString(factura ?? "")}&codempresa={codempresa}";
            // As in Eliminar, the URL doubles as the fingerprint, so two calls with the same
            // factura and codempresa share it.
            await EscrituraAsync(url, null, url).ConfigureAwait(false);
        }

        public async Task ActualizayElimina(int codempresa)
        {
            using (var resp = await _http.PostAsync($"api/articulo-prov3/actualiza-y-elimina?codempresa={codempresa}", null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task<ArticuloProv3TablaDto> ObtenerProv4(int codempresa, string comprobante)
        {
            // This and the other Prov and retention reads delegate to GetTablaAsync, so a 404 or
            // 400 comes back as an empty table rather than an exception.
            return await GetTablaAsync($"api/articulo-prov3/obtener-prov4?codempresa={codempresa}&comprobante={Uri.EscapeDataString(comprobante ?? "")}").ConfigureAwait(false);
        }

        public async Task<ArticuloProv3TablaDto> ObtenerProv5(int codempresa, string comprobante)
        {
            return await GetTablaAsync($"api/articulo-prov3/obtener-prov5?codempresa={codempresa}&comprobante={Uri.EscapeDataString(comprobante ?? "")}").ConfigureAwait(false);
        }

        public async Task<ArticuloProv3TablaDto> ObtenerProv_Compras(int codempresa, string comprobante)
        {
            return await GetTablaAsync($"api/articulo-prov3/obtener-prov-compras?codempresa={codempresa}&comprobante={Uri.EscapeDataString(comprobante ?? "")}").ConfigureAwait(false);
        }

        public async Task<ArticuloProv3TablaDto> ObtenerProv_Compras_PorRangoFechas(int codempresa, string comprobante, DateTime fechaDesde, DateTime fechaHasta)
        {
            // FormattableString.Invariant formats the dates with the invariant culture's Gregorian
            // calendar, whatever the current culture is. Only the date part is sent, so any time
            // inside fechaDesde and fechaHasta is dropped.
            return await GetTablaAsync(FormattableString.Invariant($"api/articulo-prov3/obtener-prov-compras-rango?codempresa={codempresa}&comprobante={Uri.EscapeDataString(comprobante ?? "")}&fechaDesde={fechaDesde:yyyy-MM-dd}&fechaHasta={fechaHasta:yyyy-MM-dd}")).ConfigureAwait(false);
        }

        public async Task<ArticuloProv3TablaDto> ObtenerProv4_PorRangoFechas(int codempresa, string comprobante, DateTime fechaDesde, DateTime fechaHasta)
        {
            return await GetTablaAsync(FormattableString.Invariant($"api/articulo-prov3/obtener-prov4-rango?codempresa={codempresa}&comprobante={Uri.EscapeDataString(comprobante ?? "")}&fechaDesde={fechaDesde:yyyy-MM-dd}&fechaHasta={fechaHasta:yyyy-MM-dd}")).ConfigureAwait(false);
        }

        public async Task<string> ObtenerNombre(string ruc)
        {
            using (var resp = await _http.GetAsync($"api/articulo-prov3/obtener-nombre?ruc={Uri.EscapeDataString(ruc ?? "")}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body yields "0" rather than null. The response must be a JSON
                // string; a plain-text body fails to deserialize.
                return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
            }
        }

        public async Task<ArticuloProv3TablaDto> ObtenerSimilares(int codempresa, string pc = "", string usuario = "")
        {
            // When pc and usuario are omitted, they default to empty strings and are still sent as
            // empty parameters.
            return await GetTablaAsync($"api/articulo-prov3/obtener-similares?codempresa={codempresa}&pc={Uri.EscapeDataString(pc ?? "")}&usuario={Uri.EscapeDataString(usuario ?? "")}").ConfigureAwait(false);
        }

        public async Task<string> ObtenerXML(string ClaveAac, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/articulo-prov3/obtener-xml?ClaveAac={Uri.EscapeDataString(ClaveAac ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // Uses the same "0" fallback for a JSON null body as ObtenerNombre.
                return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
            }
        }

        public async Task<ArticuloProv3TablaDto> ObtenerRetencion(string factura, string tipoRetencion, int codempresa)
        {
            return await GetTablaAsync($"api/articulo-prov3/obtener-retencion?factura={Uri.EscapeDataString(factura ?? "")}&tipoRetencion={Uri.EscapeDataString(tipoRetencion ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task AgregarProv4(ArticuloProv4InsertDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/articulo-prov3/agregar-prov4", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task<ArticuloProv5ResultDto> AgregarProv5(ArticuloProv5InsertDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/articulo-prov3/agregar-prov5", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body yields Resultado -1 with an empty Mensaje, so callers get a
                // failure code instead of null.
                return await resp.Content.ReadFromJsonAsync<ArticuloProv5ResultDto>().ConfigureAwait(false) ?? new ArticuloProv5ResultDto { Resultado = -1, Mensaje = "" };
            }
        }

        public async Task<ArticuloProv3ImportarXmlLoteResultDto> ImportarXmlLote(ArticuloProv3ImportarXmlLoteInputDto input)
        {
            // A null input is replaced with an empty DTO, so the request is still sent.
            input = input ?? new ArticuloProv3ImportarXmlLoteInputDto();
            // Si la clave no es un Guid valido se genera una antes del envio.
            if (!Guid.TryParse(input.IdempotencyKey, out _)) input.IdempotencyKey = Guid.NewGuid().ToString("D");
            using (var req = new HttpRequestMessage(HttpMethod.Post, "api/articulo-prov3/importar-xml-lote"))
            {
                req.Content = JsonContent.Create(input);
                // The same key sits in the body and goes to ApplyExact. Because it is written back
                // into the caller's DTO, resending that DTO reuses the key instead of generating a
                // new one.
                IdempotencyKeyHelper.ApplyExact(req, input.IdempotencyKey);
                // Sent on _httpLote, which is HttpFactory.LongInstance when the object was built
                // with the parameterless constructor.
                using (var resp = await _httpLote.SendAsync(req).ConfigureAwait(false))
                {
                    resp.EnsureSuccessStatusCode();
                    // A JSON null body still returns a result carrying the key that was sent.
                    return await resp.Content.ReadFromJsonAsync<ArticuloProv3ImportarXmlLoteResultDto>().ConfigureAwait(false)
                        ?? new ArticuloProv3ImportarXmlLoteResultDto { IdempotencyKey = input.IdempotencyKey };
                }
            }
        }

        public async Task<ArticuloProv5ResultDto> AgregarProvEMI(ArticuloProv5InsertDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/articulo-prov3/agregar-prov-emi", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // Identical to AgregarProv5 apart from the endpoint, including the -1 fallback.
                return await resp.Content.ReadFromJsonAsync<ArticuloProv5ResultDto>().ConfigureAwait(false) ?? new ArticuloProv5ResultDto { Resultado = -1, Mensaje = "" };
            }
        }

        /// <summary>
        /// Shared by every method returning ArticuloProv3TablaDto except ObtenerTodos. It never
        /// returns null: besides the 404 and 400 case, a JSON null body also becomes an empty
        /// table, and any other non-success status throws.
        /// </summary>
        private async Task<ArticuloProv3TablaDto> GetTablaAsync(string url)
        {
            // 404 y 400 se tratan como resultado vacio.
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return new ArticuloProv3TablaDto();
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<ArticuloProv3TablaDto>().ConfigureAwait(false) ?? new ArticuloProv3TablaDto();
            }
        }

        private async Task EscrituraJsonAsync<TInput>(string url, TInput input)
        {
            // Serializes once, so the exact string sent is also the fingerprint.
            // JsonSerializer.Serialize runs with default options here, keeping property names as
            // declared, whereas the PostAsJsonAsync and JsonContent paths use web defaults with
            // camel-case names.
            var json = JsonSerializer.Serialize(input);
            using (var contenido = new StringContent(json, Encoding.UTF8, "application/json"))
                await EscrituraAsync(url, contenido, json).ConfigureAwait(false);
        }

        private async Task EscrituraAsync(string url, HttpContent contenido, string huella)
        {
            // huella is the JSON body for content posts or the URL for bodiless ones. The scope is
            // applied after the content is attached and before sending.
            using (var req = new HttpRequestMessage(HttpMethod.Post, url))
            {
                req.Content = contenido;
                IdempotencyScope.Aplicar(req, url, huella);
                using (var resp = await _http.SendAsync(req).ConfigureAwait(false))
                    resp.EnsureSuccessStatusCode();
            }
        }
    }
}
