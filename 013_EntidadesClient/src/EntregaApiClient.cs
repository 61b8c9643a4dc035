/*
 * Implements the entrega service contract as a remote proxy: each method sends one HTTP request to
 * a relative api/entrega route and deserializes the JSON reply. Reads mostly use GET with
 * query-string keys, while writes and the paged search use POST. Two calls, AnularEntrega and
 * AgregarEntregaAtomica, send through the client returned by HttpFactory.GuardadoPara(_http)
 * rather than _http itself. Any non-success status throws from EnsureSuccessStatusCode, except in
 * Top1, which turns 404 and 400 into null. A JSON null body for a list or DTO is replaced with an
 * empty instance, so callers get no null from those methods.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Implementacion cliente de <see cref="IEntregaService"/> via HTTP hacia la Web API.
    /// Permite al WinForms consumir la API como servicio remoto.
    /// </summary>
    public class EntregaApiClient : IEntregaService
    {
        /// <summary>
        /// Relative routes need this client to have a BaseAddress, otherwise HttpClient rejects the
        /// request URI; the class never disposes it, so its lifetime stays with whoever supplied
        /// it.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Usa el HttpClient compartido.
        /// </summary>
        public EntregaApiClient() : this(HttpFactory.Instance) { }

        /// <summary>
        /// Lets a caller inject its own client; null is rejected here so it surfaces at
        /// construction instead of as a NullReferenceException on the first request.
        /// </summary>
        public EntregaApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Returns null both for a missing record and for a rejected request, and also when the
        /// server answers 200 with a JSON null body.
        /// </summary>
        public async Task<EntregaDto> Top1(int codentrega, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/entrega/top1?codentrega={codentrega}&codempresa={codempresa}").ConfigureAwait(false))
            {
                // Checked before EnsureSuccessStatusCode so these two statuses never throw; any
                // other error status still does.
                if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                    return null;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<EntregaDto>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The response body must be a bare JSON number, for example 42, not an object wrapping it.
        /// </summary>
        public async Task<int> CantReg(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/entrega/cant-reg?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        public async Task<List<EntregaDto>> ObtenerTodos(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/entrega/obtener-todos?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body becomes an empty list, so callers can iterate without a null
                // check.
                return await resp.Content.ReadFromJsonAsync<List<EntregaDto>>().ConfigureAwait(false)
                    ?? new List<EntregaDto>();
            }
        }

        public async Task<List<EntregaCriterioDto>> ObtenerTodosCriterio(string criterio, int codempresa)
        {
            // A null criterio is sent as an empty string, and escaping keeps input such as "a&b"
            // as one value ("a%26b") instead of splitting the query.
            using (var resp = await _http.GetAsync($"api/entrega/obtener-criterio?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<EntregaCriterioDto>>().ConfigureAwait(false)
                    ?? new List<EntregaCriterioDto>();
            }
        }

        public async Task<List<EntregaCriterioDto>> ObtenerTodosCriterio2(string criterio, int codempresa)
        {
            // Same request shape as ObtenerTodosCriterio but against the obtener-criterio2 route.
            using (var resp = await _http.GetAsync($"api/entrega/obtener-criterio2?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<EntregaCriterioDto>>().ConfigureAwait(false)
                    ?? new List<EntregaCriterioDto>();
            }
        }

        public async Task<EntregaPaginadoResultDto> ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina)
        {
            // Page number and page size go out unvalidated; the server decides how out-of-range
            // values are handled.
            using (var resp = await _http.GetAsync($"api/entrega/obtener-paginado?codempresa={codempresa}&paginasolicitada={paginasolicitada}&registrospagina={registrospagina}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<EntregaPaginadoResultDto>().ConfigureAwait(false)
                    ?? new EntregaPaginadoResultDto();
            }
        }

        public async Task<bool> ExisteReg(int codentrega, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/entrega/existe?codentrega={codentrega}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // The body must be a JSON true or false.
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task Agregar(EntregaDto input)
        {
            // The using declaration disposes the response when the method returns; no body is
            // read, only the status is checked.
            using var resp = await _http.PostAsJsonAsync("api/entrega/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<int> ObtenerNumero(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/entrega/obtener-numero?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        public async Task<EntregaPosicionDto> ObtenerPosicion(int codentrega, int codempresa, int registrospagina)
        {
            // registrospagina is sent so the server can work out the position using the same page
            // size as the caller's paged list.
            using (var resp = await _http.GetAsync($"api/entrega/obtener-posicion?codentrega={codentrega}&codempresa={codempresa}&registrospagina={registrospagina}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<EntregaPosicionDto>().ConfigureAwait(false)
                    ?? new EntregaPosicionDto();
            }
        }

        public async Task Modificar(EntregaDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/entrega/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codentrega, int codempresa)
        {
            // Sends a POST with no body; both keys travel only in the query string.
            using var resp = await _http.PostAsync($"api/entrega/eliminar?codentrega={codentrega}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AnularEntrega(int codentrega, int codempresa)
        {
            // The request goes through the client GuardadoPara returns for _http, not through
            // _http directly.
            using var resp = await HttpFactory.GuardadoPara(_http)
                .PostAsync($"api/entrega/anular-entrega?codentrega={codentrega}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<bool> ExistePedidoRelacionado(int codpedido, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/entrega/existe-pedido-relacionado?codpedido={codpedido}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<bool> ExisteCotizacionRelacionado(int codcotizacion, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/entrega/existe-cotizacion-relacionado?codcotizacion={codcotizacion}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<EntregaAtomicoResultDto> AgregarEntregaAtomica(EntregaAtomicoInputDto input)
        {
            // A null input is replaced by an empty DTO, so the request body is never JSON null.
            using (var resp = await HttpFactory.GuardadoPara(_http)
                .PostAsJsonAsync("api/entrega/agregar-atomico", input ?? new EntregaAtomicoInputDto())
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var result = await resp.Content.ReadFromJsonAsync<EntregaAtomicoResultDto>().ConfigureAwait(false);
                // An empty reply becomes a failed result with PasoQueFallo set to "commit", so
                // callers can check Success instead of null; error statuses have already thrown
                // above.
                return result ?? new EntregaAtomicoResultDto
                {
                    Success = false,
                    Error = "Respuesta vacia del servidor.",
                    PasoQueFallo = "commit"
                };
            }
        }

        public async Task<EntregaPaginadoTablaDto> ObtenerTodosPaginadoBusqueda(EntregaPaginadoBusquedaInputDto input)
        {
            // POST por cuerpo JSON. Lectura idempotente.
            using (var resp = await _http.PostAsJsonAsync("api/entrega/obtener-paginado-busqueda", input ?? new EntregaPaginadoBusquedaInputDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body becomes an empty table DTO, matching the null handling of the
                // other list reads.
                return await resp.Content.ReadFromJsonAsync<EntregaPaginadoTablaDto>().ConfigureAwait(false)
                    ?? new EntregaPaginadoTablaDto();
            }
        }
    }
}
