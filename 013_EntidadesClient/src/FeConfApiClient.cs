/*
 * Implements IFeConfService by calling the api/fe-conf HTTP routes through the HttpClient kept in
 * _http. Every method sends one request and calls EnsureSuccessStatusCode, so any non-success
 * status reaches the caller as HttpRequestException. Every method also disposes the response
 * before returning. The read methods turn a JSON null body into an empty list, so callers get a
 * list object and not null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP de <see cref="IFeConfService"/>.
    /// </summary>
    public class FeConfApiClient : IFeConfService
    {
        /// <summary>
        /// Every route below is relative, so this client needs a BaseAddress for its requests to
        /// resolve.
        /// </summary>
        private readonly System.Net.Http.HttpClient _http;

        /// <summary>
        /// Takes its client from HttpFactory.Instance.
        /// </summary>
        public FeConfApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public FeConfApiClient(System.Net.Http.HttpClient http)
        {
            // A null client fails here, at construction, instead of at the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<List<FeConfCarpetasDto>> ObtenerCarpetas(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/fe-conf/obtener-carpetas?codempresa={codempresa}")
                                          .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // ReadFromJsonAsync yields null when the body is the JSON literal null, and the ??
                // turns that into an empty list. A body that does not parse as a list still
                // throws.
                return await resp.Content.ReadFromJsonAsync<List<FeConfCarpetasDto>>().ConfigureAwait(false)
                       ?? new List<FeConfCarpetasDto>();
            }
        }

        public async Task<List<FeConfEmailDto>> MuestraDatosEmail(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/fe-conf/muestra-datos-email?codempresa={codempresa}")
                                          .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<FeConfEmailDto>>().ConfigureAwait(false)
                       ?? new List<FeConfEmailDto>();
            }
        }

        public async Task<List<FeConfDatosDto>> ObtenerDatos()
        {
            using (var resp = await _http.GetAsync("api/fe-conf/obtener-datos").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<FeConfDatosDto>>().ConfigureAwait(false)
                       ?? new List<FeConfDatosDto>();
            }
        }

        /// <summary>
        /// Sends the input as a JSON body and returns nothing once the status is a success.
        /// </summary>
        public async Task AgregarCarperas(FeConfAgregarCarpetasInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/fe-conf/agregar-carperas", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task AgregarCorreo(FeConfAgregarCorreoInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/fe-conf/agregar-correo", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar()
        {
            // The POST carries no content, so the request has an empty body.
            using (var resp = await _http.PostAsync("api/fe-conf/eliminar", null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarCorreo(int codempresa)
        {
            // codempresa goes in the query string, not the body. For codempresa 7 the route is
            // api/fe-conf/eliminar-correo?codempresa=7.
            using (var resp = await _http.PostAsync($"api/fe-conf/eliminar-correo?codempresa={codempresa}", null)
                                          .ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }
    }
}
