/*
 * Implements the compra-imp service contract over HTTP: each call becomes a GET or POST on a
 * relative api/compra-imp route, sent through one shared HttpClient, and the JSON reply is read
 * back. Most reads throw on a non-success status and turn a JSON null body into an empty result.
 * The other writes throw on failure. The atomic save is different. It posts through _durable,
 * using a client obtained from HttpFactory.GuardadoPara. It never throws: every outcome becomes a
 * result DTO. PasoQueFallo tells the caller whether the failure came from the server, was
 * definitive without a body, or left the server's outcome unknown.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Threading.Tasks;

    /// <summary>CompraImpService sobre HTTP (api/compra-imp). Usado por el cliente delgado.</summary>
    public class CompraImpApiClient : Entidades.Contracts.Services.ICompraImpService
    {
        /// <summary>
        /// Relative routes need a BaseAddress on this client. The parameterless constructor takes
        /// the client from HttpFactory.Instance, and a null client is rejected when the object is
        /// constructed.
        /// </summary>
        private readonly HttpClient _http;

        public CompraImpApiClient() : this(HttpFactory.Instance) { }

public CompraImpApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }


        /// <summary>
        /// Only AgregarCompraImpAtomica uses this. It is created per instance by the field
        /// initializer, whichever constructor runs.
        /// </summary>
        private readonly DurableHttpPostClient _durable = new DurableHttpPostClient();
        public async Task<List<CompraImpCboDto>> CboImportaciones(int codempresa, string codproveedor, string dui)
        {
            // A null codproveedor or dui is sent as an empty value. Both are escaped, so
            // characters such as & or spaces cannot break the query string.
            using (var resp = await _http.GetAsync(
                $"api/compra-imp/cbo-importaciones?codempresa={codempresa}&codproveedor={Uri.EscapeDataString(codproveedor ?? "")}&dui={Uri.EscapeDataString(dui ?? "")}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body yields an empty list instead of null, so callers can enumerate
                // the result without checking for null.
                return await resp.Content.ReadFromJsonAsync<List<CompraImpCboDto>>().ConfigureAwait(false) ?? new List<CompraImpCboDto>();
            }
        }

        /// <summary>
        /// Returns a result DTO instead of throwing. The catch clauses are ordered from specific to
        /// general, so the final catch-all only sees exceptions that are neither
        /// HttpRequestException nor TaskCanceledException.
        /// </summary>
        public async Task<CompraImpAtomicoResultDto> AgregarCompraImpAtomica(CompraImpAtomicoInputDto input)
        {
            try
            {
                // Guardado duradero del resultado; 400/404/409/422 se tratan como respuestas definitivas.
                return await _durable.PostForResultAsync<CompraImpAtomicoResultDto>(
                    HttpFactory.GuardadoPara(_http), "api/compra-imp/guardar-atomico", input,
                    new[] { (int)HttpStatusCode.BadRequest, (int)HttpStatusCode.NotFound,
                (int)HttpStatusCode.Conflict, 422 }).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // Si el API respondio con DTO de resultado controlado (paso_que_fallo /
                // error), lo retornamos al caller.
                var dto = DtoDesdeErrorHttp(ex.Message);
                // The server-built failure DTO comes first. For example, "HTTP 409:
                // {"success":false,"pasoQueFallo":"x"}" is returned unchanged to the caller.
                if (dto != null) return dto;
                // Si llego un status 4xx pero el cuerpo NO es el DTO estructurado,
                // cortamos con un mensaje claro en lugar de tratarlo como "resultado incierto".
                if (ex.Message.StartsWith("HTTP 4", StringComparison.Ordinal)
                    && !ex.Message.StartsWith("HTTP 408", StringComparison.Ordinal)
                    && !ex.Message.StartsWith("HTTP 425", StringComparison.Ordinal)
                    && !ex.Message.StartsWith("HTTP 429", StringComparison.Ordinal)
                    && ex.Message.IndexOf("IDEMPOTENCY_OUTCOME_UNKNOWN", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    // This branch handles any 4xx other than 408, 425 and 429 that lacks the
                    // unknown-outcome marker. For example, "HTTP 404: Not Found" ends here as a
                    // definitive failure. "HTTP 429: ...", "HTTP 503: ..." and messages not
                    // starting with "HTTP " fall through to the uncertain result.
                    return new CompraImpAtomicoResultDto
                    {
                        Success      = false,
                        Error        = ex.Message,
                        PasoQueFallo = "http_response_sin_body",
                    };
                }
                // El server puede haber completado o no la operacion: resultado incierto.
                return ResultadoIncierto(ex.Message);
            }
            catch (TaskCanceledException ex)
            {
                // Timeout del cliente HTTP: misma indeterminación — el server pudo seguir procesando.
                return ResultadoIncierto(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other exception is reported as a client-side failure rather than as
                // uncertain, so it carries no advice to save again.
                return new CompraImpAtomicoResultDto
                {
                    Success      = false,
                    Error        = "Error inesperado: " + ex.Message,
                    PasoQueFallo = "client_unexpected",
                };
            }
        }

        // "Resultado incierto": ni Success ni un error autoritativo.
        private static CompraImpAtomicoResultDto ResultadoIncierto(string detalle)
        {
            // This result is used for timeouts, 5xx responses, 408/425/429 and messages flagged
            // IDEMPOTENCY_OUTCOME_UNKNOWN. In all of these the server may already have committed
            // the save.
            return new CompraImpAtomicoResultDto
            {
                Success      = false,
                Error        = "No se recibio confirmacion. Vuelva a guardar con los mismos datos: no se duplica. (" + detalle + ")",
                PasoQueFallo = "resultado_incierto",
            };
        }

        // Parseamos el cuerpo del mensaje de error para recuperar el DTO estructurado.
        // Formato esperado del mensaje: "HTTP 400: {\"success\":false,...}".
        // Devuelve null si el mensaje no contiene un JSON válido (ej. 404 sin body).
        private static CompraImpAtomicoResultDto DtoDesdeErrorHttp(string mensaje)
        {
            // Only messages shaped like "HTTP <code>: <body>" are considered. Null, empty or
            // differently prefixed messages return null at once.
            if (string.IsNullOrEmpty(mensaje)) return null;
            if (!mensaje.StartsWith("HTTP ", StringComparison.Ordinal)) return null;
            // The split is at the first ": ". Everything after it is handed to the JSON parser,
            // even if it is plain text.
            int idx = mensaje.IndexOf(": ", StringComparison.Ordinal);
            if (idx < 0) return null;
            try
            {
                var jsonPart = mensaje.Substring(idx + 2);
                // Web defaults make property matching case-insensitive, so camelCase JSON from the
                // server binds to the DTO.
                var dto = System.Text.Json.JsonSerializer.Deserialize<CompraImpAtomicoResultDto>(
                    jsonPart,
                    new System.Text.Json.JsonSerializerOptions(System.Text.Json.JsonSerializerDefaults.Web));
                // A parsed body counts only if it is a failure with a non-blank PasoQueFallo. A
                // success payload, a bare error object or malformed JSON yields null, so the
                // caller falls back to status-based handling.
                return dto != null && !dto.Success && !string.IsNullOrWhiteSpace(dto.PasoQueFallo) ? dto : null;
            }
            catch { return null; }
        }

        public async Task<CompraImpRowDto> CargarPorPK(int codcompra, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/compra-imp/cargar-por-pk?codcompra={codcompra}&codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                // 400 and 404 are returned as null rather than thrown. Every other non-success
                // status still throws.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
                resp.EnsureSuccessStatusCode();
                // The result can still be null when the body is JSON null.
                return await resp.Content.ReadFromJsonAsync<CompraImpRowDto>().ConfigureAwait(false);
            }
        }

        public async Task<CompraImpPaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina)
        {
            using (var resp = await _http.GetAsync(
                $"api/compra-imp/obtener-todos-paginado?codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body becomes a DTO with default values instead of null.
                return await resp.Content.ReadFromJsonAsync<CompraImpPaginadoResultDto>().ConfigureAwait(false)
                       ?? new CompraImpPaginadoResultDto();
            }
        }

        public async Task<CompraImpPaginadoResultDto> ObtenerTodosPaginadoBusqueda(CompraImpPaginadoBusquedaInputDto input)
        {
            // Search criteria travel as a JSON body instead of the query string. The null fallback
            // is the same as in ObtenerTodosPaginado.
            using (var resp = await _http.PostAsJsonAsync("api/compra-imp/obtener-todos-paginado-busqueda", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<CompraImpPaginadoResultDto>().ConfigureAwait(false)
                       ?? new CompraImpPaginadoResultDto();
            }
        }

        public async Task<bool> ExisteReg(int codcompra, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/compra-imp/existe-reg?codcompra={codcompra}&codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // The status is checked before reading. A body that is not a JSON boolean makes
                // the read throw.
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<int> ObtenerNumerodeDUI(string dui, int codempresa)
        {
            // A null dui is sent as an empty, escaped value. The reply must be a JSON integer.
            using (var resp = await _http.GetAsync(
                $"api/compra-imp/obtener-numero-de-dui?dui={Uri.EscapeDataString(dui ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        public async Task<int> ObtenerNumero(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/compra-imp/obtener-numero?codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        public async Task<CompraImpUbicacionDto> ObtenerPosicion(int codcompra, int codempresa, int registrospagina)
        {
            using (var resp = await _http.GetAsync(
                $"api/compra-imp/obtener-posicion?codcompra={codcompra}&codempresa={codempresa}&registrospagina={registrospagina}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body becomes a default CompraImpUbicacionDto.
                return await resp.Content.ReadFromJsonAsync<CompraImpUbicacionDto>().ConfigureAwait(false)
                       ?? new CompraImpUbicacionDto();
            }
        }

        public async Task Agregar(CompraImpGuardarInputDto input)
        {
            // The write methods ignore the response body. Any non-success status throws
            // HttpRequestException from EnsureSuccessStatusCode.
            using (var resp = await _http.PostAsJsonAsync("api/compra-imp/agregar", input).ConfigureAwait(false)) resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(CompraImpGuardarInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/compra-imp/modificar", input).ConfigureAwait(false)) resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codcompra, int codempresa)
        {
            // The keys travel in the query string, and the POST carries no content.
            using (var resp = await _http.PostAsync($"api/compra-imp/eliminar?codcompra={codcompra}&codempresa={codempresa}", null).ConfigureAwait(false)) resp.EnsureSuccessStatusCode();
        }

        public async Task AnularCompra(int codcompra, int codempresa)
        {
            using (var resp = await _http.PostAsync($"api/compra-imp/anular?codcompra={codcompra}&codempresa={codempresa}", null).ConfigureAwait(false)) resp.EnsureSuccessStatusCode();
        }

        public async Task CrearAjustePorImportaion(CompraImpAjusteInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/compra-imp/crear-ajuste-por-importacion", input).ConfigureAwait(false)) resp.EnsureSuccessStatusCode();
        }

        public async Task CrearAjustePorImportaionDUI(CompraImpAjusteDuiInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/compra-imp/crear-ajuste-por-importacion-dui", input).ConfigureAwait(false)) resp.EnsureSuccessStatusCode();
        }
    }
}
