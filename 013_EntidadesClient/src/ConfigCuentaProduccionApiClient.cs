/*
 * Implements the production-account configuration contract against api/configcuentaproduccion,
 * using the same request shapes as the hybrid client. A GET reads all rows for a company, and a
 * POST saves a full list and returns an integer from the response body.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    // Cliente HTTP de cuentas de producción vía /api/configcuentaproduccion/*
    public class ConfigCuentaProduccionApiClient : IConfigCuentaProduccionService
    {
        private readonly System.Net.Http.HttpClient _http;

        /// <summary>
        /// A missing or null client falls back to HttpFactory.Instance.
        /// </summary>
        public ConfigCuentaProduccionApiClient(System.Net.Http.HttpClient? http = null)
            => _http = http ?? HttpFactory.Instance;

        public async Task<System.Collections.Generic.List<ConfigCuentaProduccionDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/configcuentaproduccion/obtener-todos?codempresa={codempresa}")
                                  .ConfigureAwait(false);
            // Not Found and Bad Request yield an empty list, and a JSON null body is also replaced
            // by an empty list, so callers always get a list back.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new System.Collections.Generic.List<ConfigCuentaProduccionDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<ConfigCuentaProduccionDto>>()
                             .ConfigureAwait(false)
                   ?? new System.Collections.Generic.List<ConfigCuentaProduccionDto>();
        }

        public async Task<int> GuardarLista(int codempresa, System.Collections.Generic.List<ConfigCuentaProduccionDto> filas)
        {
            using var resp = await _http.PostAsJsonAsync(
                    $"api/configcuentaproduccion/guardar?codempresa={codempresa}",
                    filas ?? new System.Collections.Generic.List<ConfigCuentaProduccionDto>())
                .ConfigureAwait(false);
            // Unlike the hybrid client's save, a failed save here surfaces as an
            // HttpRequestException from EnsureSuccessStatusCode. That exception carries the status
            // but not the response body.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }
    }
}
