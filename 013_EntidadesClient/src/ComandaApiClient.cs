/*
 * Maps each comanda service call to one request under api/comanda. All parameters travel in the
 * query string, except for the insert, which posts a JSON body. Only the two Top1 lookups turn 404
 * and 400 into a null result; every other method throws HttpRequestException on a non-success
 * status.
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
    /// <summary>
    /// HttpClient para /api/comanda. Usa las interfaces de Services/ directamente.
    /// </summary>
    public class ComandaApiClient : IComandaService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Without an argument, the shared HttpFactory.Instance client is used.
        /// </summary>
        public ComandaApiClient(HttpClient http = null)
        {
            _http = http ?? HttpFactory.Instance;
        }

        public async Task<ComandaTop1Dto> Top1Async(int comanda, int codempresa)
        {
            var resp = await _http.GetAsync($"api/comanda/top1?comanda={comanda}&codempresa={codempresa}").ConfigureAwait(false);
            // NotFound and BadRequest both yield null instead of an exception. The check must come
            // before EnsureSuccessStatusCode, which would otherwise throw for them.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ComandaTop1Dto>().ConfigureAwait(false);
        }

        public async Task<ComandaTop1CompletoDto> Top1CompletoAsync(int comanda, int codempresa)
        {
            var resp = await _http.GetAsync($"api/comanda/top1-completo?comanda={comanda}&codempresa={codempresa}").ConfigureAwait(false);
            // Same rule as Top1Async: 404 or 400 gives null.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ComandaTop1CompletoDto>().ConfigureAwait(false);
        }

        public async Task<FacturaTablaDto> Top2Async(int codfactura, int codempresa)
        {
            // No not-found handling here: any non-success status, 404 included, throws.
            var resp = await _http.GetAsync($"api/comanda/top2?codfactura={codfactura}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FacturaTablaDto>().ConfigureAwait(false);
        }

        public async Task<FacturaTablaDto> ObtenerTodoGridControlSucursalAsync(string vSucursal, int codempresa)
        {
            // vSucursal is escaped and null becomes empty, so spaces or ampersands in a branch
            // name stay inside the one parameter.
            var resp = await _http.GetAsync($"api/comanda/obtener-grid-sucursal?vSucursal={Uri.EscapeDataString(vSucursal ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<FacturaTablaDto>().ConfigureAwait(false);
        }

        public async Task AgregarAsync(ComandaAgregarInputDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/comanda/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            // GetFromJsonAsync throws on a non-success status, so there is no null or zero
            // fallback for the number.
            return await _http.GetFromJsonAsync<int>($"api/comanda/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
        }

        public async Task ActualizarStatusAsync(string status, int codComanda, int codempresa)
        {
            // Posts with no body. status is escaped into the URL, so "en curso" arrives intact as
            // en%20curso.
            var resp = await _http.PostAsync(
                $"api/comanda/actualizar-status?status={Uri.EscapeDataString(status ?? "")}&codComanda={codComanda}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
