/*
 * Maps the list service interface onto HTTP endpoints under api/detalle-lista. Each codlista has
 * null replaced with "" and then goes through Uri.EscapeDataString, so characters such as spaces
 * or & stay inside the value; for example, "a b&c" is sent as "a%20b%26c". Only Top1Async turns
 * 404 and 400 into null. The GetFromJsonAsync and POST methods throw HttpRequestException on any
 * non-success status.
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
    public class DetalleListaApiClient : IDetalleListaService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// A null or omitted client falls back to HttpFactory.Instance instead of throwing.
        /// </summary>
        public DetalleListaApiClient(HttpClient http = null) { _http = http ?? HttpFactory.Instance; }

        public async Task<DetalleListaDto> Top1Async(string codlista)
        {
            var resp = await _http.GetAsync($"api/detalle-lista/top1?codlista={Uri.EscapeDataString(codlista ?? "")}").ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleListaDto>().ConfigureAwait(false);
        }
        public async Task<int> CantRegAsync() =>
            await _http.GetFromJsonAsync<int>("api/detalle-lista/cant-reg").ConfigureAwait(false);

        /// <summary>
        /// A JSON null body yields a null list, which DetalleLista replaces with an empty one.
        /// </summary>
        public async Task<System.Collections.Generic.List<DetalleListaDto>> ObtenerTodosAsync(string codlista) =>
            await _http.GetFromJsonAsync<System.Collections.Generic.List<DetalleListaDto>>($"api/detalle-lista/obtener-todos?codlista={Uri.EscapeDataString(codlista ?? "")}").ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(string codlista) =>
            await _http.GetFromJsonAsync<bool>($"api/detalle-lista/existe?codlista={Uri.EscapeDataString(codlista ?? "")}").ConfigureAwait(false);

        /// <summary>
        /// EnsureSuccessStatusCode is applied to the awaited response, so the returned task faults
        /// on a non-2xx status.
        /// </summary>
        public async Task AgregarAsync(DetalleListaAgregarInputDto input) =>
            (await _http.PostAsJsonAsync("api/detalle-lista/agregar", input).ConfigureAwait(false)).EnsureSuccessStatusCode();

        public async Task ModificarAsync(DetalleListaAgregarInputDto input) =>
            (await _http.PostAsJsonAsync("api/detalle-lista/modificar", input).ConfigureAwait(false)).EnsureSuccessStatusCode();

        public async Task EliminarAsync(string codlista) =>
            (await _http.PostAsync($"api/detalle-lista/eliminar?codlista={Uri.EscapeDataString(codlista ?? "")}", null).ConfigureAwait(false)).EnsureSuccessStatusCode();
    }
}
