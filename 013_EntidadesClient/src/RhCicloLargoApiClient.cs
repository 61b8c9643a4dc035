/*
 * Implements IRhCicloLargoService by posting each request DTO as JSON to an api/rh-ciclo-largo
 * endpoint and reading the JSON reply. Every response is disposed after use, and any non-success
 * status throws before the body is read.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    // Implementacion de capa cliente del servicio IRhCicloLargoService: envia las llamadas al servidor por HTTP.
    public class RhCicloLargoApiClient : IRhCicloLargoService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Uses the shared HttpFactory.Instance; passing null to the other constructor throws
        /// instead of falling back.
        /// </summary>
        public RhCicloLargoApiClient() : this(HttpFactory.Instance)
        {
        }

        public RhCicloLargoApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RhCicloLargoTablaDto> ObtenerTodos(RhCicloLargoEmpresaInputDto input)
        {
            // A null input is replaced by an empty DTO so that a body is always sent, and a JSON
            // null reply yields an empty table DTO rather than null.
            using var resp = await _http.PostAsJsonAsync("api/rh-ciclo-largo/obtener-todos", input ?? new RhCicloLargoEmpresaInputDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhCicloLargoTablaDto>().ConfigureAwait(false) ?? new RhCicloLargoTablaDto();
        }

        public async Task<int> Agregar(RhCicloLargoDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-ciclo-largo/agregar", input ?? new RhCicloLargoDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The new id is read from the response body as a JSON number.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task Modificar(RhCicloLargoDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/rh-ciclo-largo/modificar", input ?? new RhCicloLargoDto()).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
