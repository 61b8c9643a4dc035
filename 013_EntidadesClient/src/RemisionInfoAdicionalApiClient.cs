/*
 * Thin HTTP implementation of IRemisionInfoAdicionalService. Each method builds a relative
 * api/remision-info-adicional path with the keys in the query string (nombre URL-escaped, null
 * sent as empty), sends it on one shared HttpClient and disposes the response when done. Failure
 * statuses become HttpRequestException through EnsureSuccessStatusCode, except in Top1, which maps
 * 404 and 400 to null.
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
    /// <summary>
    /// Implementación del cliente de la API REST para Remision_info_adicional (info adicional por remisión).
    /// Requiere que el servidor exponga los endpoints bajo api/remision-info-adicional.
    /// </summary>
    public class RemisionInfoAdicionalApiClient : IRemisionInfoAdicionalService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless form takes the shared HttpFactory.Instance client.
        /// </summary>
        public RemisionInfoAdicionalApiClient() : this(HttpFactory.Instance) { }

        public RemisionInfoAdicionalApiClient(HttpClient http)
        {
            // A null client is rejected here rather than at the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<RemisionInfoAdicionalDto> Top1(int codremision, int codempresa, string nombre)
        {
            using var resp = await _http.GetAsync($"api/remision-info-adicional/top1?codremision={codremision}&codempresa={codempresa}&nombre={Uri.EscapeDataString(nombre ?? "")}").ConfigureAwait(false);
            // A missing or rejected lookup returns null, so callers can test for absence without
            // catching; other failure statuses still throw on the next line.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RemisionInfoAdicionalDto>().ConfigureAwait(false);
        }

        public async Task<List<RemisionInfoAdicionalListaDto>> ObtenerTodos(int codremision, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/remision-info-adicional/obtener-todos?codremision={codremision}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers can iterate without a null check.
            return await resp.Content.ReadFromJsonAsync<List<RemisionInfoAdicionalListaDto>>().ConfigureAwait(false) ?? new List<RemisionInfoAdicionalListaDto>();
        }

        public async Task<bool> ExisteReg(int codremision, int codempresa, string nombre)
        {
            using var resp = await _http.GetAsync($"api/remision-info-adicional/existe?codremision={codremision}&codempresa={codempresa}&nombre={Uri.EscapeDataString(nombre ?? "")}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body must be a JSON boolean; a JSON null cannot be read as bool and throws.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(RemisionInfoAdicionalDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/remision-info-adicional/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(RemisionInfoAdicionalModificarInputDto input)
        {
            // One JSON body carries both the original keys and the new values.
            using var resp = await _http.PostAsJsonAsync("api/remision-info-adicional/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codremision, int codempresa)
        {
            // A POST with no body; the keys are in the query string.
            using var resp = await _http.PostAsync($"api/remision-info-adicional/eliminar?codremision={codremision}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
