/*
 * Implements the TipoRetencion service contract by sending each call as an HTTP request to an
 * api/tipo-retencion endpoint through one HttpClient and decoding the JSON reply. Reads use GET
 * with their arguments in the query string. Writes POST the DTO as a JSON body, except Eliminar,
 * which puts its keys in the query string. Each method disposes its response and calls
 * EnsureSuccessStatusCode, so failure statuses surface as HttpRequestException. Only Top1 first
 * turns 404 and 400 into null.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Client;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP de TipoRetencion: misma firma que ITipoRetencionService.
    /// </summary>
    public class TipoRetencionApiClient : ITipoRetencionService
    {
        /// <summary>
        /// All paths are relative, so this client needs a BaseAddress or every request throws.
        /// </summary>
        private readonly HttpClient _http;

        public TipoRetencionApiClient() : this(HttpFactory.Instance) { }

        public TipoRetencionApiClient(HttpClient http)
        {
            // A null client fails here, at construction, rather than on the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<TipoRetencionDto?> Top1(string codtipo)
        {
            // A null codtipo is sent as an empty value; escaping keeps characters such as & or
            // spaces from breaking the query.
            using var resp = await _http.GetAsync($"api/tipo-retencion/top1?codtipo={Uri.EscapeDataString(codtipo ?? "")}").ConfigureAwait(false);
            // A missing or rejected code becomes null for the caller instead of an exception;
            // other failures still throw on the next line.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return null;
            }
            resp.EnsureSuccessStatusCode();
            // A JSON null body also yields null.
            return await resp.Content.ReadFromJsonAsync<TipoRetencionDto?>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codempresa)
        {
            // ConfigureAwait(false) keeps continuations off the caller's context, which lowers
            // deadlock risk for callers that block on these tasks.
            using var resp = await _http.GetAsync($"api/tipo-retencion/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<TipoRetencionCboDto>> ObtenerTodos()
        {
            using var resp = await _http.GetAsync("api/tipo-retencion/obtener-todos").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body becomes an empty list, so callers of the list methods never receive
            // null.
            return await resp.Content.ReadFromJsonAsync<List<TipoRetencionCboDto>>().ConfigureAwait(false)
                   ?? new List<TipoRetencionCboDto>();
        }

        public async Task<bool> ExisteReg(string codtipo)
        {
            using var resp = await _http.GetAsync($"api/tipo-retencion/existe?codtipo={Uri.EscapeDataString(codtipo ?? "")}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(TipoRetencionDto input)
        {
            using var r = await _http.PostAsJsonAsync("api/tipo-retencion/agregar", input).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task Modificar(TipoRetencionDto input)
        {
            using var r = await _http.PostAsJsonAsync("api/tipo-retencion/modificar", input).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codtipo, int codempresa)
        {
            // The delete sends no body; the two keys travel only in the query string.
            using var r = await _http.PostAsync(
                $"api/tipo-retencion/eliminar?codtipo={Uri.EscapeDataString(codtipo ?? "")}&codempresa={codempresa}",
                null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task<List<TipoRetencionListaDto>> Buscar(TipoRetencionBuscarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/tipo-retencion/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<TipoRetencionListaDto>>().ConfigureAwait(false)
                   ?? new List<TipoRetencionListaDto>();
        }

        public async Task<List<SustentoTipoComprobanteDto>> ObtenerSustentoTipoComprobante()
        {
            using var resp = await _http.GetAsync("api/tipo-retencion/sustento-tipo-comprobante").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<SustentoTipoComprobanteDto>>().ConfigureAwait(false)
                   ?? new List<SustentoTipoComprobanteDto>();
        }
    }
}
