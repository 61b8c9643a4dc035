/*
 * Implements IPlanContableListaService over HTTP. Each method builds a relative path under
 * api/plan-contable-lista on one HttpClient. Reads send a GET and writes send a POST with the DTO
 * serialized as JSON. A status outside 2xx makes EnsureSuccessStatusCode throw
 * HttpRequestException. On success, a JSON null body becomes an empty DTO or an empty list, so
 * callers never get null back.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Collections.Generic;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class PlanContableListaApiClient : IPlanContableListaService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Paths are relative, so the HttpClient in use must carry a base address; the
        /// parameterless form takes HttpFactory.Instance.
        /// </summary>
        public PlanContableListaApiClient() : this(HttpFactory.Instance) { }

        public PlanContableListaApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<PlanContableListaDto> Top1(int codempresa, string codcuenta, string codlista)
        {
            // Strings go through Uri.EscapeDataString, and null is sent as an empty value, so a
            // codcuenta such as "1.1 A&B" arrives as 1.1%20A%26B instead of splitting the query.
            var query = $"api/plan-contable-lista/top1" +
                $"?codempresa={codempresa}" +
                $"&codcuenta={Uri.EscapeDataString(codcuenta ?? "")}" +
                $"&codlista={Uri.EscapeDataString(codlista ?? "")}";
            using var resp = await _http.GetAsync(query).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<PlanContableListaDto>().ConfigureAwait(false) ?? new PlanContableListaDto();
        }

        public async Task<List<PlanContableListaDto>> ObtenerTodos(string codlista, int codempresa)
        {
            var query = $"api/plan-contable-lista/obtener-todos" +
                $"?codlista={Uri.EscapeDataString(codlista ?? "")}" +
                $"&codempresa={codempresa}";
            using var resp = await _http.GetAsync(query).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<PlanContableListaDto>>().ConfigureAwait(false)
                   ?? new List<PlanContableListaDto>();
        }

        public async Task Agregar(PlanContableListaDto input)
        {
            // Writes send the whole DTO and read nothing back; success is judged only by the
            // status code.
            using var resp = await _http.PostAsJsonAsync("api/plan-contable-lista/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(PlanContableListaDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/plan-contable-lista/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(PlanContableListaDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/plan-contable-lista/eliminar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
