/*
 * Implements ITipoArticuloCuentaService over HTTP against api/tipo-articulo-cuenta. Top1Async
 * fetches one record by code and returns null on 404 or 400. CodigosUsadosAsync returns a table
 * that is never null, and AgregarAsync posts the DTO as JSON. Any other non-success status throws
 * HttpRequestException.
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
    public class TipoArticuloCuentaApiClient : ITipoArticuloCuentaService
    {
        private readonly HttpClient _http;
        public TipoArticuloCuentaApiClient() : this(HttpFactory.Instance) { }
        public TipoArticuloCuentaApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public async Task<TipoArticuloCuentaDto> Top1Async(string codigo, int codempresa)
        {
            // A null codigo is sent as an empty value, codigo=, rather than throwing.
            using var resp = await _http.GetAsync($"api/tipo-articulo-cuenta/top1?codigo={Uri.EscapeDataString(codigo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<TipoArticuloCuentaDto>().ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> CodigosUsadosAsync(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/tipo-articulo-cuenta/codigos-usados?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body gives a new empty GalvefenTablaDto instead of null.
            return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false) ?? new GalvefenTablaDto();
        }

        public async Task AgregarAsync(TipoArticuloCuentaDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/tipo-articulo-cuenta/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
