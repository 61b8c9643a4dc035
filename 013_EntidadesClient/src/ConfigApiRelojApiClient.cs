/*
 * Implements the clock-API configuration contract with GET requests to api/configapireloj/obtener.
 * One overload appends the local company code as a path segment, so code 7 requests obtener/7.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    // Cliente HTTP de config API Reloj.
    // Usa HttpFactory.Instance por defecto.
    public class ConfigApiRelojApiClient : IConfigApiRelojService
    {
        private readonly HttpClient _http;

        public ConfigApiRelojApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// Rejects a null client. The parameterless constructor supplies HttpFactory.Instance
        /// instead.
        /// </summary>
        public ConfigApiRelojApiClient(HttpClient http)
            => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<ConfigApiRelojDto?> Obtener()
        {
            using var resp = await _http.GetAsync("api/configapireloj/obtener").ConfigureAwait(false);
            // No Content and Not Found both mean there is no configuration, so they return null
            // before the status check. Any other non-success status throws HttpRequestException,
            // and a JSON null body also returns null.
            if (resp.StatusCode == HttpStatusCode.NoContent || resp.StatusCode == HttpStatusCode.NotFound)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ConfigApiRelojDto>().ConfigureAwait(false);
        }

        public async Task<ConfigApiRelojDto?> Obtener(int codempresaLocal)
        {
            using var resp = await _http.GetAsync("api/configapireloj/obtener/" + codempresaLocal).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NoContent || resp.StatusCode == HttpStatusCode.NotFound)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ConfigApiRelojDto>().ConfigureAwait(false);
        }
    }
}
