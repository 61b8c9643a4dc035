/*
 * Implements the special-shift rule service over HTTP by POSTing each input as JSON to a route
 * under api/rh-regla-turno-especial and calling EnsureSuccessStatusCode, so any non-2xx reply
 * surfaces as an HttpRequestException. A null input is replaced by a fresh empty DTO before
 * sending, so the server always gets a JSON body. Only ObtenerTodos and Existe read a response
 * body; the write operations just check the status and dispose the response.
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
    /// Cliente HTTP de reglas de turno especial.
    /// </summary>
    public class RhReglaTurnoEspecialApiClient : IRhReglaTurnoEspecialService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless constructor shares the process-wide HttpFactory.Instance client, while
        /// the other lets callers inject their own.
        /// </summary>
        public RhReglaTurnoEspecialApiClient() : this(HttpFactory.Instance)
        {
        }

        public RhReglaTurnoEspecialApiClient(HttpClient http)
        {
            // A null client is rejected here, so a missing client fails at construction rather
            // than on the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RhReglaTurnoEspecialTablaDto> ObtenerTodos(RhReglaTurnoEspecialEmpresaInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/rh-regla-turno-especial/obtener-todos", input ?? new RhReglaTurnoEspecialEmpresaInputDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A body that deserializes to null, such as the JSON literal null, yields an empty
                // table DTO, so callers never receive null.
                return await resp.Content.ReadFromJsonAsync<RhReglaTurnoEspecialTablaDto>().ConfigureAwait(false) ?? new RhReglaTurnoEspecialTablaDto();
            }
        }

        public async Task<bool> Existe(RhReglaTurnoEspecialKeyInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/rh-regla-turno-especial/existe", input ?? new RhReglaTurnoEspecialKeyInputDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task Agregar(RhReglaTurnoEspecialDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/rh-regla-turno-especial/agregar", input ?? new RhReglaTurnoEspecialDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task Modificar(RhReglaTurnoEspecialDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/rh-regla-turno-especial/modificar", input ?? new RhReglaTurnoEspecialDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task Eliminar(RhReglaTurnoEspecialKeyInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/rh-regla-turno-especial/eliminar", input ?? new RhReglaTurnoEspecialKeyInputDto()).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
