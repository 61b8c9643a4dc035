/*
 * Implements the hybrid-account configuration contract against api/configcuentahibrido. One GET
 * reads all rows for a company, and one POST saves a full list and returns an integer read from
 * the response body.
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
    // Cliente HTTP del modo híbrido vía /api/configcuentahibrido/*
    public class ConfigCuentaHibridoApiClient : IConfigCuentaHibridoService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Passing no client, or null, falls back to HttpFactory.Instance.
        /// </summary>
        public ConfigCuentaHibridoApiClient(HttpClient? http = null)
            => _http = http ?? HttpFactory.Instance;   // mismo patrón que ConfigCuentaProduccionApiClient

        public async Task<List<ConfigCuentaHibridoDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/configcuentahibrido/obtener-todos?codempresa={codempresa}")
                                  .ConfigureAwait(false);
            // Not Found and Bad Request are treated as having no rows and give an empty list. Any
            // other failure throws HttpRequestException, and a JSON null body is also replaced by
            // an empty list.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<ConfigCuentaHibridoDto>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<ConfigCuentaHibridoDto>>()
                             .ConfigureAwait(false) ?? new List<ConfigCuentaHibridoDto>();
        }

        public async Task<int> GuardarLista(int codempresa, List<ConfigCuentaHibridoDto> filas)
        {
            using var resp = await _http.PostAsJsonAsync(
                    $"api/configcuentahibrido/guardar?codempresa={codempresa}",
                    filas ?? new List<ConfigCuentaHibridoDto>())
                .ConfigureAwait(false);
            if (!resp.IsSuccessStatusCode)
                throw new InvalidOperationException(await ApiErrorHelper.LeerDetalleAsync(resp).ConfigureAwait(false));
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }
    }
}
