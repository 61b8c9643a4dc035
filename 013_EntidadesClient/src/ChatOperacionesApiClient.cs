/*
 * Reads and updates the chat-operations bridge for one origin, identified by a type and an origin
 * id within a company. The per-origin lookups put both values, escaped, into the path and map a
 * 404 to a null result, so callers must treat null as not found; other failures throw. Search and
 * policy listing return an empty list instead of null. Saving a policy is the only call in this
 * class that attaches an idempotency header.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP para el contexto puente Chat-Operaciones por origen.
    /// </summary>
    public class ChatOperacionesApiClient
    {
        private readonly HttpClient _http;
        public ChatOperacionesApiClient() : this(HttpFactory.Instance) { }
        public ChatOperacionesApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<ChatOperacionDto> ResolverAsync(string tipo, string origenId, int codempresa)
        {
            // Both segments are escaped with Uri.EscapeDataString, so a slash cannot split the
            // path. For example, tipo "orden compra", origenId "A/1" and codempresa 3 give
            // api/chat-operaciones/orden%20compra/A%2F1?codempresa=3.
            string url = "api/chat-operaciones/" + Uri.EscapeDataString(tipo ?? "")
                       + "/" + $"{Uri.EscapeDataString(origenId ?? "")}?codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // The 404 check must come before EnsureSuccessStatusCode, which would otherwise throw
            // for it. A null result here means the origin was not found.
            if (resp.StatusCode == HttpStatusCode.NotFound) return null;
            resp.EnsureSuccessStatusCode();
            // The result can also be null if the body is JSON null, so null alone does not
            // distinguish a missing origin from an empty response.
            return await resp.Content.ReadFromJsonAsync<ChatOperacionDto>().ConfigureAwait(false);
        }

        /// <summary>Resumen minimal de notas del origen (solo lectura).</summary>
        public async Task<ChatOperacionNotasResumenDto> NotasResumenAsync(string tipo, string origenId, int codempresa)
        {
            string url = "api/chat-operaciones/" + Uri.EscapeDataString(tipo ?? "")
                       + "/" + $"{Uri.EscapeDataString(origenId ?? "")}/notas-resumen?codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // Same not-found rule as ResolverAsync: a 404 returns null, and any other non-success
            // status throws.
            if (resp.StatusCode == HttpStatusCode.NotFound) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ChatOperacionNotasResumenDto>().ConfigureAwait(false);
        }

        /// <summary>Documento del origen (solo lectura).</summary>
        public async Task<ChatOperacionDocumentoDto> DocumentoAsync(string tipo, string origenId, int codempresa)
        {
            string url = "api/chat-operaciones/" + Uri.EscapeDataString(tipo ?? "")
                       + "/" + $"{Uri.EscapeDataString(origenId ?? "")}/documento?codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ChatOperacionDocumentoDto>().ConfigureAwait(false);
        }

        /// <summary>Personas asociadas al origen (lectura).</summary>
        public async Task<ChatOperacionInvolucradosDto> InvolucradosAsync(string tipo, string origenId, int codempresa)
        {
            string url = "api/chat-operaciones/" + Uri.EscapeDataString(tipo ?? "")
                       + "/" + $"{Uri.EscapeDataString(origenId ?? "")}/involucrados?codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ChatOperacionInvolucradosDto>().ConfigureAwait(false);
        }

        /// <summary>Busca documentos por texto dentro de la empresa.</summary>
        public async Task<List<ChatOperacionDto>> BuscarDocumentosAsync(string tipo, string texto, int codempresa)
        {
            // Unlike the per-origin calls, tipo and texto travel as query parameters. A 404 here
            // throws rather than returning null.
            string url = "api/chat-operaciones/buscar?tipo=" + Uri.EscapeDataString(tipo ?? "")
                       + $"&texto={Uri.EscapeDataString(texto ?? "")}&codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null deserialization becomes an empty list, so callers can enumerate the result
            // directly.
            return await resp.Content.ReadFromJsonAsync<List<ChatOperacionDto>>().ConfigureAwait(false)
                   ?? new List<ChatOperacionDto>();
        }

        public async Task<List<ChatNotificacionPoliticaDto>> PoliticasAsync(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/chat-operaciones/politicas?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<ChatNotificacionPoliticaDto>>().ConfigureAwait(false)
                   ?? new List<ChatNotificacionPoliticaDto>();
        }

        public async Task<ChatNotificacionPoliticaDto> GuardarPoliticaAsync(ChatNotificacionPoliticaGuardarDto input)
        {
            using var req = new HttpRequestMessage(HttpMethod.Post, "api/chat-operaciones/politicas/guardar");
            req.Content = JsonContent.Create(input);
            // A new GUID in hyphenated D format is created on each call, so separate calls with
            // identical input never share a key. ChatPendientesApiClient.AccionAsync instead takes
            // its key from the input. TryAddWithoutValidation adds the header without format
            // checks.
            req.Headers.TryAddWithoutValidation("X-Idempotency-Key", Guid.NewGuid().ToString("D"));
            using var resp = await _http.SendAsync(req).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<ChatNotificacionPoliticaDto>().ConfigureAwait(false);
        }
    }
}
