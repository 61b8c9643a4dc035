/*
 * Implements IAvisoSistemaService over HTTP with two calls: a GET that lists AvisoSistemaDto items
 * for a codempresa, and a POST that sends an idaviso and a codempresa as JSON. The list call
 * returns an empty list on 404, 400 or a JSON null body and throws on other failures. The POST
 * throws on any non-success status.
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
    public class AvisoSistemaApiClient : IAvisoSistemaService
    {
        private readonly HttpClient _http;

        public AvisoSistemaApiClient() : this(HttpFactory.Instance) { }

        public AvisoSistemaApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<List<AvisoSistemaDto>> Vigentes(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/avisos/vigentes?codempresa={codempresa}").ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return new List<AvisoSistemaDto>();
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<AvisoSistemaDto>>().ConfigureAwait(false)
                       ?? new List<AvisoSistemaDto>();
            }
        }

        public async Task Descartar(int idaviso, int codempresa)
        {
            var input = new AvisoSistemaDescarteInputDto
            {
                idaviso = idaviso,
                codempresa = codempresa
            };
            // Incluye la clave de idempotencia.
            using (var req = new HttpRequestMessage(HttpMethod.Post, "api/avisos/descartar"))
            {
                req.Content = JsonContent.Create(input);
                // A new GUID in "D" form, with hyphens, is made on every call.
                // TryAddWithoutValidation skips header format checks and returns false instead of
                // throwing if the header cannot be added.
                req.Headers.TryAddWithoutValidation("X-Idempotency-Key", Guid.NewGuid().ToString("D"));
                using (var resp = await _http.SendAsync(req).ConfigureAwait(false))
                    resp.EnsureSuccessStatusCode();
            }
        }
    }
}
