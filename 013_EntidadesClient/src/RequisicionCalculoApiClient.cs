/*
 * HTTP implementation of IRequisicionCalculoService. Each method sends one request to a relative
 * api/requisicion-calculo path and calls EnsureSuccessStatusCode, so any non-success status
 * becomes an HttpRequestException. A JSON body is read only where a value is returned.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class RequisicionCalculoApiClient : IRequisicionCalculoService
    {
        private readonly HttpClient _http;
        /// <summary>
        /// The relative paths only resolve if the HttpClient has a BaseAddress; this constructor
        /// takes HttpFactory.Instance.
        /// </summary>
        public RequisicionCalculoApiClient() : this(HttpFactory.Instance) { }
        public RequisicionCalculoApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public async Task<int> CantReg()
        {
            using var resp = await _http.GetAsync("api/requisicion-calculo/cant-reg").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }
        public async Task<bool> ExisteReg(string codarticulo, int codempresa)
        {
            // A null codarticulo is sent as an empty value, and the text is escaped so spaces or
            // ampersands cannot break the query string.
            using var resp = await _http.GetAsync($"api/requisicion-calculo/existe?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }
        public async Task Agregar(RequisicionCalculoDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/requisicion-calculo/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
        public async Task Eliminar()
        {
            // The POST carries no body and no parameters.
            using var resp = await _http.PostAsync("api/requisicion-calculo/eliminar", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
