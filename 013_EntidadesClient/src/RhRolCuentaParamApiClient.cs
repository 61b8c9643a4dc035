/*
 * Calls the api/rh-rol-cuenta-param endpoints over one HttpClient: a GET that lists account
 * parameters and a JSON POST that updates one.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System.Collections.Generic;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class RhRolCuentaParamApiClient : IRhRolCuentaParamService
    {
        private readonly HttpClient _http;

        public RhRolCuentaParamApiClient() : this(HttpFactory.Instance) { }
        public RhRolCuentaParamApiClient(HttpClient http)
        {
            // A client is required here; only the parameterless constructor falls back to
            // HttpFactory.Instance.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<List<RhRolCuentaParamDto>> ObtenerTodos(int codempresa)
        {
            using (var resp = await _http.GetAsync(
                $"api/rh-rol-cuenta-param/obtener-todos?codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                // Non-success statuses throw HttpRequestException, and a JSON null body yields an
                // empty list instead of null.
                resp.EnsureSuccessStatusCode();
                return await resp.Content
                    .ReadFromJsonAsync<List<RhRolCuentaParamDto>>()
                    .ConfigureAwait(false) ?? new List<RhRolCuentaParamDto>();
            }
        }

        public async Task ActualizarCuenta(RhRolCuentaParamActualizarInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync(
                "api/rh-rol-cuenta-param/actualizar-cuenta", input)
                .ConfigureAwait(false))
            {
                // Only the status is checked; the response body is ignored.
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
