/*
 * Implements ICotizacionService by turning each call into an HTTP request on relative
 * "api/cotizacion/..." routes, so the injected client's base address decides which server is
 * reached. Reads are GETs whose parameters travel in the query string and whose JSON bodies are
 * deserialized with System.Net.Http.Json; writes are POSTs carrying either a JSON body or only
 * query parameters. Each response is disposed, and except for the 404/400 case in Top1, a
 * non-success status becomes an HttpRequestException via EnsureSuccessStatusCode. The injected
 * client is the only state, so calls need no particular order.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class CotizacionApiClient : ICotizacionService
    {
        /// <summary>
        /// Every request goes through this client except the atomic save, which passes it to
        /// HttpFactory.GuardadoPara; because all routes are relative, the client needs a
        /// BaseAddress or HttpClient throws InvalidOperationException.
        /// </summary>
        private readonly System.Net.Http.HttpClient _http;

        /// <summary>
        /// Chains to the other constructor, so HttpFactory.Instance gets the same null check.
        /// </summary>
        public CotizacionApiClient() : this(HttpFactory.Instance) { }

        public CotizacionApiClient(System.Net.Http.HttpClient http)
        {
            // Rejecting null here makes a missing client fail at construction instead of on the
            // first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<CotizacionDto> Top1(int codcotizacion, int codempresa)
        {
            // The two ids go into the query string unescaped, which is fine because ints format
            // without reserved characters.
            using var resp = await _http.GetAsync(
                $"api/cotizacion/top1?codcotizacion={codcotizacion}&codempresa={codempresa}"
            ).ConfigureAwait(false);

            // For example, a 400 from the server returns null to the caller, while a 500 still
            // reaches EnsureSuccessStatusCode below and throws.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
            {
                return null; // la UI espera null si no hay cotización
            }

            resp.EnsureSuccessStatusCode();

            // A JSON null body also yields null here, passed on unchanged, unlike the list methods
            // which substitute an empty list.
            return await resp.Content
                .ReadFromJsonAsync<CotizacionDto>()
                .ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/cotizacion/cant-reg?codempresa={codempresa}"
            ).ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            // The body must be a bare JSON number; anything else makes ReadFromJsonAsync throw a
            // JsonException.
            var total = await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            return total;
        }

        public async Task<System.Collections.Generic.List<CotizacionListaDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/cotizacion/obtener-todos?codempresa={codempresa}"
            ).ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            var lista = await resp.Content
                .ReadFromJsonAsync<System.Collections.Generic.List<CotizacionListaDto>>()
                .ConfigureAwait(false);

            // A null body becomes an empty list so callers can enumerate the result without a null
            // check.
            return lista ?? new System.Collections.Generic.List<CotizacionListaDto>();
        }

        public async Task<System.Collections.Generic.List<CotizacionCriterioDto>> ObtenerTodosCriterio(string criterio, int codempresa)
        {
            // A null criterio is sent as empty, and escaping keeps reserved characters inside the
            // value: "a&b" is sent as "a%26b" instead of starting a new parameter.
            using var resp = await _http.GetAsync(
                $"api/cotizacion/obtener-criterio?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}"
            ).ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            var lista = await resp.Content
                .ReadFromJsonAsync<System.Collections.Generic.List<CotizacionCriterioDto>>()
                .ConfigureAwait(false);

            return lista ?? new System.Collections.Generic.List<CotizacionCriterioDto>();
        }

        public async Task<System.Collections.Generic.List<CotizacionCriterioDto>> ObtenerTodosCriterioM(string criterio, int codempresa)
        {
            // Same request shape and null handling as ObtenerTodosCriterio, only the route
            // differs.
            using var resp = await _http.GetAsync(
                $"api/cotizacion/obtener-criterio-m?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}"
            ).ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            var lista = await resp.Content
                .ReadFromJsonAsync<System.Collections.Generic.List<CotizacionCriterioDto>>()
                .ConfigureAwait(false);

            return lista ?? new System.Collections.Generic.List<CotizacionCriterioDto>();
        }

        public async Task<CotizacionPaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina)
        {
            // Page number and page size are sent as given, with no range check on this side.
            using var resp = await _http.GetAsync(
                $"api/cotizacion/obtener-paginado?codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}"
            ).ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            var dto = await resp.Content
                .ReadFromJsonAsync<CotizacionPaginadoResultDto>()
                .ConfigureAwait(false);

            // A null body yields a default-constructed result, so its contents are whatever the
            // DTO's defaults are.
            return dto ?? new CotizacionPaginadoResultDto();
        }

        public async Task<CotizacionPaginadoResultDto> ObtenerTodosPaginadoBusqueda(
            string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina)
        {
            // Both strsql values are escaped separately before the three interpolated pieces are
            // joined into one query string.
            var url = $"api/cotizacion/obtener-paginado-busqueda?strsql={Uri.EscapeDataString(strsql ?? "")}" +
                      $"&strsql2={Uri.EscapeDataString(strsql2 ?? "")}" +
                      $"&codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}";

            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();

            var dto = await resp.Content
                .ReadFromJsonAsync<CotizacionPaginadoResultDto>()
                .ConfigureAwait(false);

            return dto ?? new CotizacionPaginadoResultDto();
        }

        public async Task<bool> ExisteReg(int codcotizacion, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/cotizacion/existe?codcotizacion={codcotizacion}&codempresa={codempresa}"
            ).ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            // The body must be a JSON true or false; the result is not nullable, so there is no
            // fallback.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(CotizacionDto input)
        {
            // PostAsJsonAsync serializes with the web defaults (camelCase names); a null input is
            // sent as JSON null.
            using var resp = await _http.PostAsJsonAsync("api/cotizacion/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<int> ObtenerNumero(int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/cotizacion/obtener-numero?codempresa={codempresa}"
            ).ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            // Same bare-number rule as CantReg; a non-numeric body throws.
            var numero = await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            return numero;
        }

        public async Task<CotizacionPosicionDto> ObtenerPosicion(int codcotizacion, int codempresa, int registrospagina)
        {
            using var resp = await _http.GetAsync(
                $"api/cotizacion/obtener-posicion?codcotizacion={codcotizacion}&codempresa={codempresa}&registrospagina={registrospagina}"
            ).ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();

            var dto = await resp.Content.ReadFromJsonAsync<CotizacionPosicionDto>().ConfigureAwait(false);
            // A null body becomes a default-constructed position DTO instead of null.
            return dto ?? new CotizacionPosicionDto();
        }

        public async Task Modificar(CotizacionDto input)
        {
            // Same serialization and error behaviour as Agregar, on the modificar route.
            using var resp = await _http.PostAsJsonAsync("api/cotizacion/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizaStatus(CotizacionActualizaStatusInputDto input)
        {
            // Only success is checked; any response body is ignored.
            using var resp = await _http.PostAsJsonAsync("api/cotizacion/actualiza-status", input)
                                        .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codcotizacion, int codempresa)
        {
            // Parameters travel in the query string and the POST has no body, so the call only
            // signals success or throws.
            using var resp = await _http.PostAsync(
                $"api/cotizacion/eliminar?codcotizacion={codcotizacion}&codempresa={codempresa}",
                content: null
            ).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
        
        // -------------------- Operaciones de dominio de negocio --------------------
        public async Task AnularCotizacion(int codcotizacion, int codempresa)
        {
            // Like Eliminar, a bodyless POST whose outcome is only the status code.
            using var resp = await _http.PostAsync(
                $"api/cotizacion/anular-cotizacion?codcotizacion={codcotizacion}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ProcesarCotizacion(int codcotizacion, int codempresa)
        {
            // Same pattern as AnularCotizacion, on the procesar-cotizacion route.
            using var resp = await _http.PostAsync(
                $"api/cotizacion/procesar-cotizacion?codcotizacion={codcotizacion}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        // -------------------- Validaciones de relaciones (factura / pedido) --------------------
        public async Task<bool> ExisteFacturaRelacionado(int codfactura, int codempresa)
        {
            // Returns the server's boolean as is; an error status throws instead of returning
            // false.
            using var resp = await _http.GetAsync(
                $"api/cotizacion/existe-factura-relacionado?codfactura={codfactura}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExistePedidoRelacionado(int codpedido, int codempresa)
        {
            // Same shape as ExisteFacturaRelacionado, keyed by codpedido.
            using var resp = await _http.GetAsync(
                $"api/cotizacion/existe-pedido-relacionado?codpedido={codpedido}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        // ---------------------- Guardado atómico ----------------------
        // Llama al endpoint POST api/cotizacion/agregar-atomico.
        // Devuelve un CotizacionAtomicoResultDto con .Success y .Error.
        public async Task<CotizacionAtomicoResultDto> AgregarCotizacionAtomica(CotizacionAtomicoInputDto input)
        {
            // Se usa HttpFactory.GuardadoPara en vez de _http para este POST.
            var cliente = HttpFactory.GuardadoPara(_http);
            // A null input is replaced by an empty DTO, so the server always receives a JSON
            // object instead of null.
            using var resp = await cliente.PostAsJsonAsync(
                "api/cotizacion/agregar-atomico", input ?? new CotizacionAtomicoInputDto()).ConfigureAwait(false);
            // An error status throws here, so a returned result with Success false comes either
            // from the server's body or from the fallback below.
            resp.EnsureSuccessStatusCode();

            var res = await resp.Content
                .ReadFromJsonAsync<CotizacionAtomicoResultDto>()
                .ConfigureAwait(false);

            // An empty or null body is reported as a failure at the commit step, so callers always
            // get a result object to inspect.
            return res ?? new CotizacionAtomicoResultDto { Success = false, Error = "Respuesta vacia del servidor.", PasoQueFallo = "commit" };
        }
    }
}
