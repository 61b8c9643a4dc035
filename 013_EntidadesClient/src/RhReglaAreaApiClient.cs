/*
 * Implements IRhReglaAreaService by posting each request as JSON to a fixed relative path under
 * api/rh-regla-area. Every method follows one sequence: replace a null input with a new empty DTO
 * so a body is always sent, post it, throw on a non-success status, then deserialize the reply
 * only where a result is expected. The HttpClient comes from the caller or from
 * HttpFactory.Instance and is kept for the client's lifetime.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// HTTP client for the RhReglaArea API controller. Implements the shared
    /// IRhReglaAreaService contract.
    /// </summary>
    public class RhReglaAreaApiClient : IRhReglaAreaService
    {
        /// <summary>
        /// Never disposed here; the relative request paths are resolved against this client's
        /// BaseAddress.
        /// </summary>
        private readonly HttpClient _http;

        public RhReglaAreaApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public RhReglaAreaApiClient(HttpClient http)
        {
            // A null client fails at construction instead of on the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RhReglaAreaTablaDto> ObtenerTodos(RhReglaAreaEmpresaInputDto input)
        {
            // The using block disposes the response once its body has been read or the status
            // check has thrown.
            using (var resp = await _http.PostAsJsonAsync("api/rh-regla-area/obtener-todos", input ?? new RhReglaAreaEmpresaInputDto()).ConfigureAwait(false))
            {
                // EnsureSuccessStatusCode throws HttpRequestException for any non-2xx status, so
                // no result is read from a failed request.
                resp.EnsureSuccessStatusCode();
                // A reply body of JSON null becomes an empty table DTO, so callers never receive
                // null here.
                return await resp.Content.ReadFromJsonAsync<RhReglaAreaTablaDto>().ConfigureAwait(false) ?? new RhReglaAreaTablaDto();
            }
        }

        public async Task<bool> Existe(RhReglaAreaKeyInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/rh-regla-area/existe", input ?? new RhReglaAreaKeyInputDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // The reply body must be a JSON boolean; anything else makes deserialization
                // throw.
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task Agregar(RhReglaAreaDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/rh-regla-area/agregar", input ?? new RhReglaAreaDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task Modificar(RhReglaAreaDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/rh-regla-area/modificar", input ?? new RhReglaAreaDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task GuardarLote(RhReglaAreaGuardarLoteInputDto input)
        {
            // Sends the whole batch in one request and, like the other writes, reads no reply
            // body.
            using (var resp = await _http.PostAsJsonAsync("api/rh-regla-area/guardar-lote", input ?? new RhReglaAreaGuardarLoteInputDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task Eliminar(RhReglaAreaKeyInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/rh-regla-area/eliminar", input ?? new RhReglaAreaKeyInputDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
