/*
 * Implements the purchase service contract as a client of the "api/compra" HTTP routes, turning
 * each method's arguments into a query string or JSON body and each response into DTOs. Simple
 * reads and writes go through _http and throw on unexpected status codes, although some reads map
 * 404 and 400 to null or an empty table. The atomic save and correction calls send an idempotency
 * key through _atomicHttp. They convert every response, malformed body or transport error into a
 * failed result DTO through a chain of interpreters that label the failing step in PasoQueFallo.
 * Deletion and state changes are stored first in a DurableHttpOperationStore under an operation
 * id, which is reused as the idempotency key. The stored request is resent, and every response or
 * transport failure is recorded so the Reanudar methods can later find and resubmit pending
 * operations.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Text.Json;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Holds two HTTP clients: _http serves ordinary reads and writes, and _atomicHttp serves the
    /// idempotent atomic and durable operations. _durableOperations holds the persisted state of
    /// the durable delete and state-change requests.
    /// </summary>
    public class CompraApiClient : ICompraService
    {
        private readonly HttpClient _http;
        /// <summary>
        /// Used only by AgregarCompraAtomica, CorregirCompraAtomica and
        /// EnviarOperacionDurableAsync; with the one- and two-argument constructors it is the same
        /// instance as _http.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        /// <summary>
        /// Source and sink for every durable operation: created or reused in
        /// PrepararOperacionDurable, updated on each attempt and response, and scanned by the
        /// Reanudar methods.
        /// </summary>
        private readonly DurableHttpOperationStore _durableOperations;

        /// <summary>
        /// Takes HttpFactory.Instance for ordinary calls and HttpFactory.LongInstance for the
        /// atomic calls, so the two kinds of request can be configured separately.
        /// </summary>
        public CompraApiClient()
            : this(
                HttpFactory.Instance,
                HttpFactory.LongInstance,
                new DurableHttpOperationStore())
        {
        }

        /// <summary>
        /// One client serves both roles, and this instance creates its own
        /// DurableHttpOperationStore rather than sharing one.
        /// </summary>
        public CompraApiClient(HttpClient http)
            : this(http, http, new DurableHttpOperationStore())
        {
        }

        public CompraApiClient(HttpClient http, DurableHttpOperationStore durableOperations)
            : this(http, http, durableOperations)
        {
        }

        /// <summary>
        /// All three dependencies are required; a null argument fails at construction instead of at
        /// the first request.
        /// </summary>
        public CompraApiClient(
            HttpClient http,
            HttpClient atomicHttp,
            DurableHttpOperationStore durableOperations)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durableOperations = durableOperations
                ?? throw new ArgumentNullException(nameof(durableOperations));
        }

        /// <summary>
        /// Used only for the manual JsonSerializer calls in the atomic and durable paths. The
        /// ReadFromJsonAsync calls pass no options and use the library's web defaults, which
        /// already match property names case-insensitively.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            PropertyNameCaseInsensitive = true
        };

        /// <summary>
        /// Returns null for 404 or 400 and also when the body is the JSON literal null. Any other
        /// non-success status throws HttpRequestException from EnsureSuccessStatusCode.
        /// </summary>
        public async Task<CompraDto> Top1Ctor(int codcompra, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/compra/top1-ctor?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);

            // 404/400 -> null
            if (resp.StatusCode == HttpStatusCode.NotFound ||
                resp.StatusCode == HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<CompraDto>().ConfigureAwait(false);
            return dto;
        }
        /// <summary>
        /// A null access key is sent as an empty value. The key is escaped so that characters such
        /// as '&amp;' or '=' cannot split the query string.
        /// </summary>
        public async Task<CompraDto> Top1CtorPorClaveAcceso(string claveacceso, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/compra/top1-ctor-clave?claveacceso={Uri.EscapeDataString(claveacceso ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound ||
                resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<CompraDto>().ConfigureAwait(false);
            return dto;
        }

        /// <summary>
        /// Like the other table reads below, this only builds the route and relies on GetTablaAsync
        /// for status handling and the empty-table fallback.
        /// </summary>
        public async Task<CompraTablaDto> Top1(int codcompra, int codempresa)
        {
            return await GetTablaAsync(
                $"api/compra/top1?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<CompraTablaDto> Top2(int codcompra, int codempresa)
        {
            return await GetTablaAsync(
                $"api/compra/top2?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<CompraTablaDto> ObtenerTodos(int codempresa)
        {
            return await GetTablaAsync(
                $"api/compra/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
        }

        /// <summary>
        /// A null criterio is sent as an empty string; escaping keeps spaces and reserved
        /// characters inside the single criterio parameter.
        /// </summary>
        public async Task<CompraTablaDto> ObtenerTodosCriterio(string criterio, int codempresa)
        {
            return await GetTablaAsync(
                $"api/compra/obtener-todos-criterio?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<CompraTablaDto> VentasPorProveedor(int codempresa, string codproveedor)
        {
            return await GetTablaAsync(
                $"api/compra/ventas-proveedor?codempresa={codempresa}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}").ConfigureAwait(false);
        }

        public async Task<CompraTablaDto> IniciaCompra(int codempresa)
        {
            return await GetTablaAsync(
                $"api/compra/inicia-compra?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<CompraTablaDto> ObtenerTodosGrid(int codempresa)
        {
            return await GetTablaAsync(
                $"api/compra/obtener-todos-grid?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<CompraTablaDto> ObtenerTodosGrid_olap(int codempresa)
        {
            return await GetTablaAsync(
                $"api/compra/obtener-todos-grid-olap?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<CompraTablaDto> ObtenerTodosGrid_OLD(int codempresa)
        {
            return await GetTablaAsync(
                $"api/compra/obtener-todos-grid-old?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task<CompraTablaDto> InfoSerie_TipoFacturacion(int codfactura, int codempresa)
        {
            return await GetTablaAsync(
                $"api/compra/info-serie?codfactura={codfactura}&codempresa={codempresa}").ConfigureAwait(false);
        }

        /// <summary>
        /// Shared by all the CompraTablaDto reads, so callers never receive null. A 404, a 400 or a
        /// JSON null body all yield a new empty CompraTablaDto, while other error statuses throw.
        /// </summary>
        private async Task<CompraTablaDto> GetTablaAsync(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);

            // Si el servidor responde 404/400, lo tratamos como tabla vacía
            if (resp.StatusCode == HttpStatusCode.NotFound ||
                resp.StatusCode == HttpStatusCode.BadRequest)
                return new CompraTablaDto();

            resp.EnsureSuccessStatusCode();

            var tabla = await resp.Content
                .ReadFromJsonAsync<CompraTablaDto>()
                .ConfigureAwait(false);

            return tabla ?? new CompraTablaDto();
        }
        /// <summary>
        /// Has no 404/400 mapping: any non-success status throws, and the body must be a bare JSON
        /// number or deserialization fails.
        /// </summary>
        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/compra/cant-reg?codempresa={codempresa}").ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            var valor = await resp.Content
                .ReadFromJsonAsync<int>()
                .ConfigureAwait(false);

            return valor;
        }
        /// <summary>
        /// A non-success status throws instead of being read as false, so callers cannot mistake a
        /// server error for "no related record".
        /// </summary>
        public async Task<bool> ExisteOrdenRelacionado(int codorden, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/compra/existe-orden-rel?codorden={codorden}&codempresa={codempresa}").ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            var result = await resp.Content
                .ReadFromJsonAsync<bool>()
                .ConfigureAwait(false);

            return result;
        }
        /// <summary>
        /// Same contract as ExisteOrdenRelacionado: the body must be a bare JSON boolean, and error
        /// statuses throw.
        /// </summary>
        public async Task<bool> ExisteRecepcionRelacionado(int codrecepcion, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/compra/existe-recepcion-rel?codrecepcion={codrecepcion}&codempresa={codempresa}").ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            var result = await resp.Content
                .ReadFromJsonAsync<bool>()
                .ConfigureAwait(false);

            return result;
        }
        /// <summary>
        /// Same contract as the other Existe checks; only a successful response with a JSON boolean
        /// yields a result.
        /// </summary>
        public async Task<bool> ExisteRequisicionRelacionado(int codrequisicion, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/compra/existe-requisicion-rel?codrequisicion={codrequisicion}&codempresa={codempresa}").ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            var result = await resp.Content
                .ReadFromJsonAsync<bool>()
                .ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Requires a 2xx status and a bare true/false body; errors surface as exceptions.
        /// </summary>
        public async Task<bool> ExisteReg(int codcompra, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/compra/existe?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            var result = await resp.Content
                .ReadFromJsonAsync<bool>()
                .ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Both string keys are escaped independently, and each is sent as an empty string when
        /// null.
        /// </summary>
        public async Task<bool> ExisteRegCompra(string codproveedor, string documento, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/compra/existe-compra?codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&documento={Uri.EscapeDataString(documento ?? "")}&codempresa={codempresa}").ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            var result = await resp.Content
                .ReadFromJsonAsync<bool>()
                .ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Sends the DTO as JSON with default web serialization and reports nothing back; success
        /// is signalled only by the absence of an exception.
        /// </summary>
        public async Task Agregar(CompraDto input)
        {
            using var response = await _http.PostAsJsonAsync("api/compra/agregar", input).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The body must be a bare JSON number; a non-success status throws before reading.
        /// </summary>
        public async Task<int> ObtenerNumero(int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/compra/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            int valor = await resp.Content
                .ReadFromJsonAsync<int>()
                .ConfigureAwait(false);

            return valor;
        }

        /// <summary>
        /// A JSON null body becomes an empty CompraPosicionDto, so callers get an object whenever
        /// the status is successful.
        /// </summary>
        public async Task<CompraPosicionDto> ObtenerPosicion(int codcompra, int codempresa, int registrospagina)
        {
            using var resp = await _http.GetAsync(
                $"api/compra/obtener-posicion?codcompra={codcompra}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            var result = await resp.Content
                .ReadFromJsonAsync<CompraPosicionDto>()
                .ConfigureAwait(false);

            return result ?? new CompraPosicionDto();
        }

        /// <summary>
        /// Same request shape as Agregar on a different route; any non-success status throws.
        /// </summary>
        public async Task Modificar(CompraDto input)
        {
            using var response = await _http.PostAsJsonAsync("api/compra/modificar", input).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The identifiers travel in the query string and the POST carries no body.
        /// </summary>
        public async Task Eliminar(int codcompra, int codempresa)
        {
            using var response = await _http.PostAsync(
                $"api/compra/eliminar?codcompra={codcompra}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Unlike the other body-less POSTs, this request goes through the client that
        /// HttpFactory.GuardadoPara returns for _http, not through _http directly.
        /// </summary>
        public async Task AnularCompra(int codcompra, int codempresa)
        {
            using var response = await HttpFactory.GuardadoPara(_http).PostAsync(
                $"api/compra/anular?codcompra={codcompra}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }
        /// <summary>
        /// Uses the same HttpFactory.GuardadoPara client as AnularCompra and the same query-only
        /// POST shape.
        /// </summary>
        public async Task AnularCompra_Revertir(int codcompra, int codempresa)
        {
            using var response = await HttpFactory.GuardadoPara(_http).PostAsync(
                $"api/compra/anular-revertir?codcompra={codcompra}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The body must be a JSON string; a JSON null is returned as "0", for example a body of
        /// null yields "0" while "\"123\"" yields "123".
        /// </summary>
        public async Task<string> ObtenerRetencion(string nrocompra, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/compra/obtener-retencion?nrocompra={Uri.EscapeDataString(nrocompra ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            string valor = await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false);
            return valor ?? "0";
        }

        /// <summary>
        /// Same fallback as ObtenerRetencion: a JSON null body becomes "0" and a non-string body
        /// fails deserialization.
        /// </summary>
        public async Task<string> ObtenerCodCompra(string nrocompra, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/compra/obtener-codcompra?nrocompra={Uri.EscapeDataString(nrocompra ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            string valor = await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false);
            return valor ?? "0";
        }

        /// <summary>
        /// A JSON null body becomes an empty list, so callers can iterate without a null check.
        /// </summary>
        public async Task<List<CompraFormaPagoDeclaradaDto>> ObtenerFormasPagoDeclaradas(int codcompra, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/compra/formas-pago-declaradas?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var lista = await resp.Content
                .ReadFromJsonAsync<List<CompraFormaPagoDeclaradaDto>>()
                .ConfigureAwait(false);
            return lista ?? new List<CompraFormaPagoDeclaradaDto>();
        }

        /// <summary>
        /// Query-only POST; the three integers are formatted directly into the route.
        /// </summary>
        public async Task ActualizarRetencion(int retencion, int codcompra, int codempresa)
        {
            using var response = await _http.PostAsync(
                $"api/compra/actualizar-retencion?retencion={retencion}&codcompra={codcompra}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        public async Task ActualizaPrecios(int codcompra, int codempresa)
        {
            using var response = await _http.PostAsync(
                $"api/compra/actualiza-precios?codcompra={codcompra}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The status text is escaped because it is free text placed in the query string.
        /// </summary>
        public async Task ActualizarStatusSRI(string status, int codnotacredito, int codempresa)
        {
            using var response = await _http.PostAsync(
                $"api/compra/actualizar-status-sri?status={Uri.EscapeDataString(status ?? "")}&codnotacredito={codnotacredito}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Both status and clave are escaped and default to empty strings when null.
        /// </summary>
        public async Task ActualizarStatusSRIPorClave(string status, string clave, int codempresa)
        {
            using var response = await _http.PostAsync(
                $"api/compra/actualizar-status-sri-clave?status={Uri.EscapeDataString(status ?? "")}&clave={Uri.EscapeDataString(clave ?? "")}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }
        /// <summary>
        /// A null input is replaced by a default DTO so the request body is never the JSON literal
        /// null; a null response becomes an empty result.
        /// </summary>
        public async Task<CompraPaginadoResultDto> ObtenerPaginadoAsync(CompraPaginadoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/compra/obtener-paginado", input ?? new CompraPaginadoInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CompraPaginadoResultDto>().ConfigureAwait(false) ?? new CompraPaginadoResultDto();
        }

        /// <summary>
        /// Same null handling as ObtenerPaginadoAsync on the olap route.
        /// </summary>
        public async Task<CompraPaginadoResultDto> ObtenerPaginadoOlapAsync(CompraPaginadoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/compra/obtener-paginado-olap", input ?? new CompraPaginadoInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CompraPaginadoResultDto>().ConfigureAwait(false) ?? new CompraPaginadoResultDto();
        }
        /// <summary>
        /// Never throws for HTTP problems: every response and transport error becomes a
        /// CompraAtomicoResultDto. The caller's DTO is modified in place, so after the call
        /// input.IdempotencyKey holds the key actually sent and can be reused for a retry.
        /// </summary>
        public async Task<CompraAtomicoResultDto> AgregarCompraAtomica(CompraAtomicoInputDto input)
        {
            input ??= new CompraAtomicoInputDto();

            // A key that is missing, not a GUID, or the empty GUID is replaced; for example "abc"
            // fails TryParse and gets a fresh key.
            if (!Guid.TryParse(input.IdempotencyKey, out Guid parsedKey) || parsedKey == Guid.Empty)
                input.IdempotencyKey = IdempotencyKeyHelper.NewKey();

            try
            {
                using HttpRequestMessage request = new HttpRequestMessage(
                    HttpMethod.Post,
                    "api/compra/guardar-atomico")
                {
                    Content = JsonContent.Create(input)
                };

                IdempotencyKeyHelper.Apply(request, input.IdempotencyKey);

                using HttpResponseMessage resp = await _atomicHttp
                    .SendAsync(request)
                    .ConfigureAwait(false);
                // The body is read as text before interpretation so that malformed or missing JSON
                // becomes a labelled result instead of an exception; a null Content counts as an
                // empty body.
                string body = resp.Content == null
                    ? string.Empty
                    : await resp.Content.ReadAsStringAsync().ConfigureAwait(false);

                return InterpretarRespuestaAtomica(resp, body);
            }
            catch (HttpRequestException ex)
            {
                // Transport failures keep the exception message and mark the step as
                // network_error.
                return new CompraAtomicoResultDto
                {
                    Success = false,
                    Error = "Error de red: " + ex.Message,
                    PasoQueFallo = "network_error"
                };
            }
            catch (TaskCanceledException ex)
            {
                // HttpClient reports a request timeout as TaskCanceledException; this branch must
                // stay separate from the general catch below, which is listed last so it only
                // takes the remaining exceptions.
                return new CompraAtomicoResultDto
                {
                    Success = false,
                    Error = "Timeout: " + ex.Message,
                    PasoQueFallo = "http_timeout"
                };
            }
            catch (Exception ex)
            {
                return new CompraAtomicoResultDto
                {
                    Success = false,
                    Error = "Error inesperado: " + ex.Message,
                    PasoQueFallo = "client_unexpected"
                };
            }
        }

        /// <summary>
        /// Reuses the atomic-save interpretation for the main outcome and additionally copies
        /// CorreccionRetencion from the raw response body.
        /// </summary>
        public async Task<CompraCorregirAtomicoResultDto> CorregirCompraAtomica(CompraCorregirAtomicoInputDto input)
        {
            input ??= new CompraCorregirAtomicoInputDto();
            input.Compra ??= new CompraAtomicoInputDto();

            // Key resolution order is the outer key, then the nested compra key, then a new one;
            // for example an empty outer key and a valid nested key G makes both keys G.
            if (!Guid.TryParse(input.IdempotencyKey, out Guid parsedKey) || parsedKey == Guid.Empty)
            {
                input.IdempotencyKey = Guid.TryParse(input.Compra.IdempotencyKey, out Guid compraKey) && compraKey != Guid.Empty
                    ? input.Compra.IdempotencyKey
                    : IdempotencyKeyHelper.NewKey();
            }

            // Forces the nested purchase to carry the same key as the request header, so the
            // server sees one key for the whole correction.
            input.Compra.IdempotencyKey = input.IdempotencyKey;

            // Declared outside the try so the second parse below can use it; it stays null when
            // the request fails before a response arrives, which skips that parse.
            string body = null;
            CompraAtomicoResultDto principal;
            try
            {
                using HttpRequestMessage request = new HttpRequestMessage(
                    HttpMethod.Post,
                    "api/compra/corregir-atomico")
                {
                    Content = JsonContent.Create(input)
                };

                IdempotencyKeyHelper.Apply(request, input.IdempotencyKey);

                using HttpResponseMessage resp = await _atomicHttp
                    .SendAsync(request)
                    .ConfigureAwait(false);
                body = resp.Content == null
                    ? string.Empty
                    : await resp.Content.ReadAsStringAsync().ConfigureAwait(false);

                principal = InterpretarRespuestaAtomica(resp, body);
            }
            catch (HttpRequestException ex)
            {
                principal = new CompraAtomicoResultDto
                {
                        Success = false,
                    Error = "Error de red: " + ex.Message,
                        PasoQueFallo = "network_error"
                    };
            }
            catch (TaskCanceledException ex)
            {
                principal = new CompraAtomicoResultDto
                {
                        Success = false,
                    Error = "Timeout: " + ex.Message,
                        PasoQueFallo = "http_timeout"
                    };
            }
            catch (Exception ex)
            {
                principal = new CompraAtomicoResultDto
                {
                    Success = false,
                    Error = "Error inesperado: " + ex.Message,
                    PasoQueFallo = "client_unexpected"
                };
            }

            // Copies the main result into the correction DTO by serializing and deserializing with
            // JsonOptions, so every field whose name appears in both DTOs carries over.
            var result = JsonSerializer.Deserialize<CompraCorregirAtomicoResultDto>(
                JsonSerializer.Serialize(principal ?? new CompraAtomicoResultDto(), JsonOptions),
                JsonOptions);

            // Runs even when the main result is a failure, so a server that reports a retention
            // correction alongside an error still has it returned.
            if (!string.IsNullOrWhiteSpace(body))
            {
                try
                {
                    result.CorreccionRetencion = JsonSerializer
                        .Deserialize<CompraCorregirAtomicoResultDto>(body, JsonOptions)
                        ?.CorreccionRetencion;
                }
                catch (JsonException)
                {
                    // El resultado principal ya contiene el fracaso o el error de contrato.
                }
            }

            return result;
        }

        /// <summary>
        /// Parses the body once into a JsonDocument for structural checks; the document is disposed
        /// on return, and invalid JSON becomes the http_response_json_invalido step.
        /// </summary>
        private static CompraAtomicoResultDto InterpretarJsonAtomico(
            HttpResponseMessage response,
            string body)
        {
            try
            {
                using JsonDocument document = JsonDocument.Parse(body);
                return InterpretarRaizAtomica(response, body, document.RootElement);
            }
            catch (JsonException)
            {
                return RespuestaHttpIncierta(
                    response,
                    "http_response_json_invalido");
            }
        }

        /// <summary>
        /// Only an object root can carry the contract. A "success" property, matched
        /// case-insensitively, selects the result path; without it the body is read as an
        /// idempotency problem document.
        /// </summary>
        private static CompraAtomicoResultDto InterpretarRaizAtomica(
            HttpResponseMessage response,
            string body,
            JsonElement root)
        {
            if (root.ValueKind != JsonValueKind.Object)
                return RespuestaHttpIncierta(response, "http_response_sin_contrato");

            if (TryGetProperty(root, "success", out JsonElement success))
                return DeserializarResultadoAtomico(response, body, success);

            return InterpretarProblemaIdempotencia(response, root);
        }

        /// <summary>
        /// The HTTP status is not consulted here; the outcome comes only from the body, with the
        /// response used just for its reason phrase in uncertain results.
        /// </summary>
        private static CompraAtomicoResultDto DeserializarResultadoAtomico(
            HttpResponseMessage response,
            string body,
            JsonElement success)
        {
            // A quoted "true" or a number is rejected as off-contract, so only a real JSON boolean
            // counts.
            bool booleanoValido = success.ValueKind == JsonValueKind.True
                || success.ValueKind == JsonValueKind.False;
            if (!booleanoValido)
                return RespuestaHttpIncierta(response, "http_response_sin_contrato");

            try
            {
                var parsed = JsonSerializer.Deserialize<CompraAtomicoResultDto>(body, JsonOptions);
                if (parsed == null)
                    return RespuestaHttpIncierta(response, "http_response_sin_contrato");

                // Success with Codcompra zero or negative cannot identify what was stored, so it
                // becomes an uncertain failure instead of a success.
                if (parsed.Success && parsed.Codcompra <= 0)
                {
                    return RespuestaHttpIncierta(
                        response,
                        "http_response_sin_contrato",
                        "El servidor indico exito sin identificar la compra.");
                }

                // A failure is accepted as a real rejection only if TieneEvidenciaDeRechazo finds
                // a reason; a bare {"success":false} becomes an uncertain response.
                if (!parsed.Success && !TieneEvidenciaDeRechazo(parsed))
                {
                    return RespuestaHttpIncierta(
                        response,
                        "http_response_sin_contrato",
                        "El servidor rechazo la compra sin detalle contractual.");
                }

                return parsed;
            }
            catch (JsonException)
            {
                return RespuestaHttpIncierta(response, "http_response_json_invalido");
            }
        }

        /// <summary>
        /// Any one of a non-blank Error, Code or PasoQueFallo, or RequiereConfiguracionContable
        /// being true, is enough evidence.
        /// </summary>
        private static bool TieneEvidenciaDeRechazo(CompraAtomicoResultDto result)
        {
            return !string.IsNullOrWhiteSpace(result.Error)
                || !string.IsNullOrWhiteSpace(result.Code)
                || !string.IsNullOrWhiteSpace(result.PasoQueFallo)
                || result.RequiereConfiguracionContable;
        }

        /// <summary>
        /// Reads code and detail, falling back to title when detail is blank. For example
        /// {"code":"IDEMPOTENCY_KEY_REQUIRED","title":"T"} yields Code set, Error "T" and step
        /// idempotency_rejection, while an unknown code yields http_response_sin_contrato.
        /// </summary>
        private static CompraAtomicoResultDto InterpretarProblemaIdempotencia(
            HttpResponseMessage response,
            JsonElement root)
        {
            string code = LeerString(root, "code");
            string detail = LeerString(root, "detail");
            if (string.IsNullOrWhiteSpace(detail))
                detail = LeerString(root, "title");

            if (EsConflictoIdempotencia(code))
                return CrearProblemaIdempotencia(code, detail, "idempotency_conflict");

            if (EsRechazoIdempotencia(code))
                return CrearProblemaIdempotencia(code, detail, "idempotency_rejection");

            return RespuestaHttpIncierta(response, "http_response_sin_contrato", detail);
        }

        /// <summary>
        /// Problem results keep the server code so callers can tell conflicts from rejections
        /// without parsing the message.
        /// </summary>
        private static CompraAtomicoResultDto CrearProblemaIdempotencia(
            string code,
            string detail,
            string step)
        {
            return new CompraAtomicoResultDto
            {
                Success = false,
                Code = code,
                Error = detail,
                PasoQueFallo = step
            };
        }

        /// <summary>
        /// Two codes count as conflicts, compared ignoring case; a null or empty code matches
        /// neither.
        /// </summary>
        private static bool EsConflictoIdempotencia(string code)
        {
            if (string.Equals(
                    code,
                    "IDEMPOTENCY_OUTCOME_UNKNOWN",
                    StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return string.Equals(
                code,
                "IDEMPOTENCY_KEY_PAYLOAD_MISMATCH",
                StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Two codes count as rejections, compared ignoring case; anything else falls through to
        /// the uncertain result.
        /// </summary>
        private static bool EsRechazoIdempotencia(string code)
        {
            if (string.Equals(
                    code,
                    "IDEMPOTENCY_KEY_REQUIRED",
                    StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return string.Equals(
                code,
                "IDEMPOTENCY_BODY_TOO_LARGE",
                StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Scans the object linearly and returns the first property whose name matches ignoring
        /// case, unlike JsonElement.TryGetProperty, which is case-sensitive. Callers must pass an
        /// object element, because EnumerateObject throws for other kinds; here that holds because
        /// InterpretarRaizAtomica checks the root first.
        /// </summary>
        private static bool TryGetProperty(
            JsonElement root,
            string name,
            out JsonElement value)
        {
            foreach (JsonProperty property in root.EnumerateObject())
            {
                if (!property.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    continue;

                value = property.Value;
                return true;
            }

            value = default;
            return false;
        }

        /// <summary>
        /// A missing property or a non-string value both give an empty string; for example "code":
        /// 42 reads as "".
        /// </summary>
        private static string LeerString(JsonElement root, string name)
        {
            if (!TryGetProperty(root, name, out JsonElement value))
                return string.Empty;
            if (value.ValueKind != JsonValueKind.String)
                return string.Empty;

            return value.GetString() ?? string.Empty;
        }

        /// <summary>
        /// Message priority is the given detail, then the HTTP reason phrase, then the literal
        /// SIN_RESPUESTA, so Error is never blank.
        /// </summary>
        private static CompraAtomicoResultDto RespuestaHttpIncierta(
            HttpResponseMessage response,
            string paso,
            string detalle = null)
        {
            string mensaje = detalle;
            if (string.IsNullOrWhiteSpace(mensaje))
                mensaje = response.ReasonPhrase;
            if (string.IsNullOrWhiteSpace(mensaje))
                mensaje = "SIN_RESPUESTA";

            return CrearRespuestaIncierta(mensaje, paso);
        }

        /// <summary>
        /// Uncertain results never set Code, which lets callers tell them apart from idempotency
        /// problems that carry the server code.
        /// </summary>
        private static CompraAtomicoResultDto CrearRespuestaIncierta(
            string mensaje,
            string paso)
        {
            return new CompraAtomicoResultDto
            {
                Success = false,
                Error = mensaje,
                PasoQueFallo = paso
            };
        }

        /// <summary>
        /// Entry point of the interpretation chain. A blank body fails even with a 2xx status,
        /// because success must be proven by the body.
        /// </summary>
        private static CompraAtomicoResultDto InterpretarRespuestaAtomica(
            HttpResponseMessage response,
            string body)
        {
            if (string.IsNullOrWhiteSpace(body))
                return RespuestaHttpIncierta(response, "http_response_sin_body");

            return InterpretarJsonAtomico(response, body);
        }

        /// <summary>
        /// The request is stored durably before sending. After PrepararOperacionDurable,
        /// input.IdempotencyKey holds the operation id, and only a parsed body with Success true is
        /// recorded as confirmed.
        /// </summary>
        public async Task<CompraEliminarAtomicoResultDto> EliminarCompraAtomica(
            CompraEliminarAtomicoInputDto input)
        {
            input ??= new CompraEliminarAtomicoInputDto();
            DurableHttpOperation operation = PrepararOperacionDurable(
                "api/compra/eliminar-atomico",
                input,
                value => value.IdempotencyKey,
                (value, key) => value.IdempotencyKey = key);

            return await EnviarOperacionDurableAsync(
                    operation,
                    value => value?.Success == true,
                    failure => new CompraEliminarAtomicoResultDto
                    {
                        Success = false,
                        IdempotencyKey = failure.Key,
                        Error = failure.Error,
                        Code = failure.Code,
                        Retryable = failure.Retryable,
                        PasoQueFallo = failure.Step
                    })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Same durable flow as EliminarCompraAtomica; the failure result also echoes Accion and
        /// Codcompra from the input so callers can tell which transition failed.
        /// </summary>
        public async Task<CompraLifecycleAtomicoResultDto> CambiarEstadoCompraAtomica(
            CompraLifecycleAtomicoInputDto input)
        {
            input ??= new CompraLifecycleAtomicoInputDto();
            DurableHttpOperation operation = PrepararOperacionDurable(
                "api/compra/cambiar-estado-atomico",
                input,
                value => value.IdempotencyKey,
                (value, key) => value.IdempotencyKey = key);

            return await EnviarOperacionDurableAsync(
                    operation,
                    value => value?.Success == true,
                    failure => new CompraLifecycleAtomicoResultDto
                    {
                        Success = false,
                        Accion = input.Accion,
                        Codcompra = input.Codcompra,
                        IdempotencyKey = failure.Key,
                        Error = failure.Error,
                        Code = failure.Code,
                        Retryable = failure.Retryable,
                        PasoQueFallo = failure.Step
                    })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Returns whatever MarkApplied returns, and false if the store throws, so callers get a
        /// plain answer without exception handling.
        /// </summary>
        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            try
            {
                return _durableOperations.MarkApplied(idempotencyKey);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Finds the oldest stored deletion for this company and purchase that is still Pending or
        /// Confirmed, and resends it through EliminarCompraAtomica; returns null when there is
        /// none.
        /// </summary>
        public async Task<CompraEliminarAtomicoResultDto> ReanudarEliminacionPendiente(
            int codempresa,
            int codcompra)
        {
            DurableHttpOperation pending = _durableOperations.LoadAll()
                .Where(value => value != null
                    && (value.State == DurableHttpOperationStates.Pending || value.State == DurableHttpOperationStates.Confirmed)
                    && string.Equals(
                        value.Route,
                        "api/compra/eliminar-atomico",
                        StringComparison.OrdinalIgnoreCase))
                .OrderBy(value => value.CreatedAtUtc)
                .FirstOrDefault(value =>
                {
                    // A payload that cannot be deserialized is skipped, so one corrupt record does
                    // not block finding a later match.
                    try
                    {
                        CompraEliminarAtomicoInputDto payload = JsonSerializer.Deserialize<
                                CompraEliminarAtomicoInputDto>(value.PayloadJson, JsonOptions);
                        return payload != null
                            && payload.Codempresa == codempresa
                            && payload.Codcompra == codcompra;
                    }
                    catch (JsonException)
                    {
                        return false;
                    }
                });

            if (pending == null)
                return null;

            CompraEliminarAtomicoInputDto input = JsonSerializer.Deserialize<
                    CompraEliminarAtomicoInputDto>(pending.PayloadJson, JsonOptions);
            // Goes through the normal durable path again, so preparation, the confirmed
            // short-circuit and response recording all apply as on the first call.
            return await EliminarCompraAtomica(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Same lookup as ReanudarEliminacionPendiente, but the stored payload must also match the
        /// requested action.
        /// </summary>
        public async Task<CompraLifecycleAtomicoResultDto> ReanudarLifecyclePendiente(
            int codempresa,
            int codcompra,
            string accion)
        {
            // Normalizes the action, for example " anular " becomes "ANULAR" and null becomes "",
            // before the case-insensitive comparison below.
            accion = (accion ?? "").Trim().ToUpperInvariant();
            DurableHttpOperation pending = _durableOperations.LoadAll()
                .Where(value => value != null
                    && (value.State == DurableHttpOperationStates.Pending || value.State == DurableHttpOperationStates.Confirmed)
                    && string.Equals(
                        value.Route,
                        "api/compra/cambiar-estado-atomico",
                        StringComparison.OrdinalIgnoreCase))
                .OrderBy(value => value.CreatedAtUtc)
                .FirstOrDefault(value =>
                {
                    try
                    {
                        CompraLifecycleAtomicoInputDto payload = JsonSerializer.Deserialize<
                                CompraLifecycleAtomicoInputDto>(value.PayloadJson, JsonOptions);
                        return payload != null
                            && payload.Codempresa == codempresa
                            && payload.Codcompra == codcompra
                            && string.Equals(
                                payload.Accion,
                                accion,
                                StringComparison.OrdinalIgnoreCase);
                    }
                    catch (JsonException)
                    {
                        return false;
                    }
                });

            if (pending == null)
                return null;

            CompraLifecycleAtomicoInputDto input = JsonSerializer.Deserialize<
                    CompraLifecycleAtomicoInputDto>(pending.PayloadJson, JsonOptions);
            return await CambiarEstadoCompraAtomica(input).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds or reuses the durable record for this request. The payload hash is computed with
        /// the key blanked, so two requests that differ only in their key hash alike.
        /// </summary>
        private DurableHttpOperation PrepararOperacionDurable<TInput>(
            string route,
            TInput input,
            Func<TInput, string> getKey,
            Action<TInput, string> setKey)
        {
            string originalKey = getKey(input) ?? "";
            // The key is blanked for hashing and restored in finally, so the caller's DTO keeps
            // its original key even if serialization throws.
            setKey(input, "");
            string payload;
            try
            {
                payload = JsonSerializer.Serialize(input, JsonOptions);
            }
            finally
            {
                setKey(input, originalKey);
            }

            // The callback receives the key the store chooses, writes it into the input and
            // serializes it, so the stored payload embeds that key.
            DurableHttpOperation operation = _durableOperations.GetOrCreate(
                "POST",
                route,
                DurableHttpOperationStore.ComputePayloadHash(payload),
                originalKey,
                key =>
                {
                    setKey(input, key);
                    return JsonSerializer.Serialize(input, JsonOptions);
                });

            // Leaves the caller's DTO holding the operation id, which is also the key sent in the
            // header.
            setKey(input, operation.OperationId);
            return operation;
        }

        /// <summary>
        /// Sends one durable attempt and records its outcome. The flow is: return a stored
        /// confirmed response if usable, register the attempt, POST the stored payload with the
        /// operation id as exact key, record status, body, confirmation and retryability, then
        /// return the parsed body or a failure built by createFailure.
        /// </summary>
        private async Task<TResult> EnviarOperacionDurableAsync<TResult>(
            DurableHttpOperation operation,
            Func<TResult, bool> isConfirmed,
            Func<DurableFailure, TResult> createFailure)
            where TResult : class
        {
            try
            {
                // The short-circuit needs the Confirmed state, a non-blank stored response and
                // isConfirmed on its parsed form; an unreadable or unsuccessful stored response
                // falls through to a fresh request.
                if (operation.State == DurableHttpOperationStates.Confirmed
                    && !string.IsNullOrWhiteSpace(operation.ConfirmedResponse))
                {
                    try
                    {
                        TResult confirmed = JsonSerializer.Deserialize<TResult>(
                            operation.ConfirmedResponse,
                            JsonOptions);
                        if (confirmed != null && isConfirmed(confirmed))
                        {
                            SetResultKey(confirmed, operation.OperationId);
                            return confirmed;
                        }
                    }
                    catch (JsonException)
                    {
                    }
                }

                // Registered before sending, so an attempt is counted even when the send then
                // fails; if the store itself throws, the general catch reports durable_operation.
                _durableOperations.RegisterAttempt(operation.OperationId);
                using HttpRequestMessage request = new HttpRequestMessage(
                    HttpMethod.Post,
                    operation.Route)
                {
                    Content = new StringContent(
                        operation.PayloadJson,
                        Encoding.UTF8,
                        "application/json")
                };

                IdempotencyKeyHelper.ApplyExact(request, operation.OperationId);
                using HttpResponseMessage response = await _atomicHttp.SendAsync(request)
                    .ConfigureAwait(false);
                string body = response.Content == null
                    ? ""
                    : await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                TResult parsed = default;
                if (!string.IsNullOrWhiteSpace(body))
                {
                    try
                    {
                        parsed = JsonSerializer.Deserialize<TResult>(body, JsonOptions);
                    }
                    catch (JsonException)
                    {
                        // El error diagnostico siguiente conserva detalle HTTP.
                    }
                }

                // Confirmation needs all three: a 2xx status, a parsed body and isConfirmed, so a
                // 200 with Success false is recorded as unconfirmed.
                bool confirmedNow = response.IsSuccessStatusCode
                    && parsed != null
                    && isConfirmed(parsed);
                // The server can mark any response retryable with this header; any value equal to
                // "true", ignoring case, counts.
                bool retryable = response.Headers.TryGetValues(
                        "X-Idempotency-Retryable",
                        out IEnumerable<string> values)
                    && values.Any(value => string.Equals(
                        value,
                        "true",
                        StringComparison.OrdinalIgnoreCase));
                int statusCode = (int)response.StatusCode;
                // For example 503 is retryable, 409 without the header is not, a 200 with an empty
                // or unparsable body is retryable, and a 200 with a parsed Success false is not.
                bool repetible = retryable
                    || statusCode >= 500
                    || statusCode == 401
                    || statusCode == 408
                    || statusCode == 425
                    || statusCode == 429
                    || (response.IsSuccessStatusCode && parsed == null);

                _durableOperations.RecordResponse(
                    operation.OperationId,
                    statusCode,
                    response.Content?.Headers?.ContentType?.ToString(),
                    body,
                    confirmedNow,
                    repetible);

                // Any parsed body is returned, even on an error status or with Success false,
                // after stamping the operation id into its IdempotencyKey.
                if (parsed != null)
                {
                    SetResultKey(parsed, operation.OperationId);
                    return parsed;
                }

                // Reached only when the body was blank or not parseable as TResult; the step name
                // is the same in both cases.
                return createFailure(new DurableFailure
                {
                    Key = operation.OperationId,
                    Error = $"HTTP {statusCode}: {response.ReasonPhrase}",
                    Retryable = repetible,
                    Step = "http_response_sin_body"
                });
            }
            catch (HttpRequestException ex)
            {
                // Transport failures are recorded on the operation and always reported as
                // retryable.
                TryRecordTransportFailure(operation.OperationId, ex.Message);
                return createFailure(new DurableFailure
                {
                    Key = operation.OperationId,
                    Error = "Error de red: " + ex.Message,
                    Retryable = true,
                    Step = "network_error"
                });
            }
            catch (TaskCanceledException ex)
            {
                TryRecordTransportFailure(operation.OperationId, ex.Message);
                return createFailure(new DurableFailure
                {
                    Key = operation.OperationId,
                    Error = "Timeout: " + ex.Message,
                    Retryable = true,
                    Step = "http_timeout"
                });
            }
            catch (Exception ex)
            {
                // Also catches store failures raised inside the try; these are not recorded in the
                // store and are reported as retryable.
                return createFailure(new DurableFailure
                {
                    Key = operation.OperationId,
                    Error = "Operacion durable: " + ex.Message,
                    Retryable = true,
                    Step = "durable_operation"
                });
            }
        }

        /// <summary>
        /// Uses reflection because TResult is only known to be a class; a type without a writable
        /// public IdempotencyKey property is left unchanged.
        /// </summary>
        private static void SetResultKey<TResult>(TResult result, string key)
        {
            PropertyInfo property = typeof(TResult).GetProperty("IdempotencyKey");
            if (property != null && property.CanWrite)
                property.SetValue(result, key);
        }

        /// <summary>
        /// Carries failure details from the generic sender to each caller's createFailure lambda,
        /// which maps them onto its own result type.
        /// </summary>
        private sealed class DurableFailure
        {
            public string Key { get; set; }
            public string Error { get; set; }
            public string Code { get; set; }
            public bool Retryable { get; set; }
            public string Step { get; set; }
        }

        /// <summary>
        /// Store errors are swallowed here so the HTTP failure that triggered the call is still
        /// what the caller receives.
        /// </summary>
        private void TryRecordTransportFailure(string operationId, string error)
        {
            try
            {
                _durableOperations.RecordTransportFailure(operationId, error);
            }
            catch
            {
                // El error local no puede ocultar la causa HTTP original.
            }
        }

        /// <summary>
        /// A null input is replaced by a default search DTO, and a JSON null response becomes an
        /// empty CompraPaginadoTablaDto.
        /// </summary>
        public async Task<CompraPaginadoTablaDto> ObtenerTodosPaginadoBusqueda(CompraPaginadoBusquedaInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/compra/obtener-paginado-busqueda", input ?? new CompraPaginadoBusquedaInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CompraPaginadoTablaDto>().ConfigureAwait(false) ?? new CompraPaginadoTablaDto();
        }

        /// <summary>
        /// Paging values are passed unchanged in the query string; the response falls back to an
        /// empty table when the body is JSON null.
        /// </summary>
        public async Task<CompraPaginadoTablaDto> ObtenerTodosPaginadoInicio(int codempresa, int paginasolicitada, int registrospagina, int inicio)
        {
            using var resp = await _http.GetAsync(
                $"api/compra/obtener-paginado-inicio?codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}&inicio={inicio}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<CompraPaginadoTablaDto>().ConfigureAwait(false) ?? new CompraPaginadoTablaDto();
        }
    }
}
