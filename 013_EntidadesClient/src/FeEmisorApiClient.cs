/*
 * Implements IFeEmisorService over HTTP, sending each call to an api/fe-emisor route through the
 * HttpClient kept in _http. Every method calls EnsureSuccessStatusCode, so a failed status
 * surfaces as HttpRequestException. The list read turns a JSON null body into an empty list.
 * ObtenerAmbiente also rejects any ambiente other than 1 or 2.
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
    /// Cliente HTTP de <see cref="IFeEmisorService"/>.
    /// </summary>
    public class FeEmisorApiClient : IFeEmisorService
    {
        private readonly HttpClient _http;

        public FeEmisorApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public FeEmisorApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Same pattern as the other list reads: the status is checked first, then a JSON null body
        /// becomes an empty list.
        /// </summary>
        public async Task<List<FeEmisorDto>> MuestraDatos(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/fe-emisor/muestra-datos?codempresa={codempresa}")
                                         .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<FeEmisorDto>>().ConfigureAwait(false)
                       ?? new List<FeEmisorDto>();
            }
        }

        public async Task<int> ObtenerAmbiente(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/fe-emisor/ambiente?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                int ambiente = await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
                // Only 1 and 2 pass. Any other number, such as 0, throws HttpRequestException, so
                // callers handle it the same way as a failed request.
                if (ambiente != 1 && ambiente != 2)
                    throw new HttpRequestException("El ambiente fiscal devuelto por el catalogo no es valido.");
                return ambiente;
            }
        }

        public async Task Agregar(FeEmisorAgregarInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/fe-emisor/agregar", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Posts the same FeEmisorAgregarInputDto type as Agregar, but to the modificar route.
        /// </summary>
        public async Task Modificar(FeEmisorAgregarInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/fe-emisor/modificar", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }
    }
}
