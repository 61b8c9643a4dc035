/*
 * Implements the remision-detail service contract over HTTP. Each method sends one request to a
 * path under api/detalle-remision, throws on an unsuccessful status, and reads the JSON body into
 * the contract's return type. Reads and deletes carry their keys in the query string, while
 * inserts and updates post the DTO as JSON. Each response is disposed once its body has been read.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DetalleRemisionApiClient : IDetalleRemisionService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Uses the shared HttpFactory.Instance client; the paths below are relative, so they are
        /// resolved against that client's BaseAddress.
        /// </summary>
        public DetalleRemisionApiClient() : this(HttpFactory.Instance)
        {
        }

        public DetalleRemisionApiClient(HttpClient http)
        {
            // A null client is rejected at construction rather than at the first request.
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        public async Task<DetalleRemisionDto> Top1(int registro, int codremision, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-remision/top1?registro={registro}&codremision={codremision}&codempresa={codempresa}").ConfigureAwait(false);
            // A 404 or 400 means no matching row and yields null, which the entity class treats as
            // the not-found case. Any other non-success status throws HttpRequestException from
            // EnsureSuccessStatusCode.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleRemisionDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codremision, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-remision/cant-reg?codremision={codremision}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<DetalleRemisionListaDto>> ObtenerTodos(int codremision, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-remision/obtener-todos?codremision={codremision}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body would deserialize to null, so the fallback returns an empty list
            // that callers can iterate without a null check.
            return await resp.Content.ReadFromJsonAsync<List<DetalleRemisionListaDto>>().ConfigureAwait(false) ?? new List<DetalleRemisionListaDto>();
        }

        public async Task<List<DetalleRemisionBuscarDto>> ObtenerTodosParaBuscar(int codremision, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-remision/obtener-buscar?codremision={codremision}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DetalleRemisionBuscarDto>>().ConfigureAwait(false) ?? new List<DetalleRemisionBuscarDto>();
        }

        public async Task<bool> ExisteReg(int registro, string codremision, int codempresa)
        {
            // codremision is the only string key here, so it alone is escaped, and a null value is
            // sent as an empty parameter.
            using var resp = await _http.GetAsync($"api/detalle-remision/existe?registro={registro}&codremision={System.Uri.EscapeDataString(codremision ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(DetalleRemisionDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-remision/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(DetalleRemisionDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-remision/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codremision, int codempresa)
        {
            // The delete is a POST with no body; the keys travel only in the query string.
            using var resp = await _http.PostAsync($"api/detalle-remision/eliminar?codremision={codremision}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
