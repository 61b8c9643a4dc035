/*
 * Wraps the articulo-costo-historico HTTP endpoints behind IArticuloCostoHistoricoService. Each
 * method builds a relative URL, sends one request through the HttpClient given at construction,
 * and returns a DTO, a bool, a list or nothing. Because every path is relative, the client needs a
 * BaseAddress. Non-success statuses throw HttpRequestException through EnsureSuccessStatusCode,
 * except that Top1 turns 404 and 400 into null.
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
    /// <summary>
    /// Cliente API para ArticuloCostoHistorico.
    /// Endpoints: /api/articulo-costo-historico
    /// </summary>
    public class ArticuloCostoHistoricoApiClient : IArticuloCostoHistoricoService
    {
        private readonly System.Net.Http.HttpClient _http;

        public ArticuloCostoHistoricoApiClient() : this(HttpFactory.Instance) { }

        public ArticuloCostoHistoricoApiClient(System.Net.Http.HttpClient http)
        {
            // A null client is rejected here, so every later call can use _http without checking
            // it.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<ArticuloCostoHistoricoDto> Top1(string codarticulo, int codempresa)
        {
            // A null codarticulo is sent as an empty value. EscapeDataString encodes reserved
            // characters, so "A B&C" is sent as "A%20B%26C" and cannot split the query string.
            using var resp = await _http.GetAsync(
                $"api/articulo-costo-historico/top1?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // Not found and bad request both mean "no record" here, and callers get null instead
            // of an exception.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ArticuloCostoHistoricoDto>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteReg(string codarticulo, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/articulo-costo-historico/existe?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // Unlike Top1, a 404 here is not read as false; it throws.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<List<ArticuloCostoHistorico_FilaHistDto>> ObtenerCostoHistorico(string codarticulo, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/articulo-costo-historico/obtener-historico?codarticulo={Uri.EscapeDataString(codarticulo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers can enumerate the result without
            // a null check.
            return await resp.Content.ReadFromJsonAsync<List<ArticuloCostoHistorico_FilaHistDto>>().ConfigureAwait(false)
                   ?? new List<ArticuloCostoHistorico_FilaHistDto>();
        }

        public async Task ActualizaCostoHistorico(ArticuloCostoHistorico_ActualizaCostoDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/articulo-costo-historico/actualiza-costo", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
