/*
 * Implements IRhReglaTurnoService over HTTP, posting JSON to fixed relative paths under
 * api/rh-regla-turno. Each method substitutes a new empty DTO for a null input, posts it, throws
 * on a non-success status and reads a reply only for ObtenerTodos and Existe. The HttpClient is
 * either injected or taken from HttpFactory.Instance.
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
    /// HTTP client for the RhReglaTurno API controller. Implements the shared
    /// IRhReglaTurnoService contract.
    /// </summary>
    public class RhReglaTurnoApiClient : IRhReglaTurnoService
    {
        /// <summary>
        /// Held for the object's lifetime and not disposed by it; request paths are relative to its
        /// BaseAddress.
        /// </summary>
        private readonly HttpClient _http;

        public RhReglaTurnoApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public RhReglaTurnoApiClient(HttpClient http)
        {
            // Rejects a null client when the object is built.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RhReglaTurnoTablaDto> ObtenerTodos(RhReglaTurnoEmpresaInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/rh-regla-turno/obtener-todos", input ?? new RhReglaTurnoEmpresaInputDto()).ConfigureAwait(false))
            {
                // Any non-2xx status throws HttpRequestException before the body is read.
                resp.EnsureSuccessStatusCode();
                // A JSON null reply becomes an empty table DTO rather than null.
                return await resp.Content.ReadFromJsonAsync<RhReglaTurnoTablaDto>().ConfigureAwait(false) ?? new RhReglaTurnoTablaDto();
            }
        }

        public async Task<bool> Existe(RhReglaTurnoKeyInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/rh-regla-turno/existe", input ?? new RhReglaTurnoKeyInputDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // Expects a JSON boolean body; any other content makes deserialization throw.
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task Agregar(RhReglaTurnoDto input)
        {
            // Writes send the DTO and check only the status; no reply body is read.
            using (var resp = await _http.PostAsJsonAsync("api/rh-regla-turno/agregar", input ?? new RhReglaTurnoDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task Modificar(RhReglaTurnoDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/rh-regla-turno/modificar", input ?? new RhReglaTurnoDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task Eliminar(RhReglaTurnoKeyInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/rh-regla-turno/eliminar", input ?? new RhReglaTurnoKeyInputDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
