/*
 * Implements IMarcaService by turning each call into an HTTP request against relative
 * "api/marca/..." routes on one HttpClient, so that client needs a BaseAddress for the requests to
 * resolve. Reads use GET with query-string parameters. Writes use POST, with a JSON body or, for
 * Eliminar, only a query string. Every method calls EnsureSuccessStatusCode, so a non-2xx reply
 * surfaces as HttpRequestException; the one exception is Top1, which first maps 404 and 400 to
 * null. List reads turn a JSON null body into an empty list, and string reads turn it into "0".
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
    public class MarcaApiClient : IMarcaService
    {
        /// <summary>
        /// Only stored, never disposed here; whoever supplied the client owns its lifetime.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Falls back to the client exposed by HttpFactory.Instance.
        /// </summary>
        public MarcaApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// A null client fails here at construction rather than at the first request.
        /// </summary>
        public MarcaApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public async Task<MarcaDto> Top1(string codmarca, int codempresa)
        {
            // Null becomes "" because Uri.EscapeDataString throws on null; escaping keeps values
            // such as "A&B" from splitting the query into extra parameters.
            using var resp = await _http.GetAsync($"api/marca/top1?codmarca={Uri.EscapeDataString(codmarca ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // Checked before EnsureSuccessStatusCode so that 404 and 400 both read as "no such
            // brand" and return null, while any other failure status still throws below.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            // A body of JSON null also yields null.
            return await resp.Content.ReadFromJsonAsync<MarcaDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/marca/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<MarcaListaDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/marca/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The ?? covers a JSON null body, so callers can iterate the result without a null
            // check.
            return await resp.Content.ReadFromJsonAsync<List<MarcaListaDto>>().ConfigureAwait(false) ?? new List<MarcaListaDto>();
        }

        public async Task<List<MarcaCboDto>> CboMarcas(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/marca/cbo?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Same empty-list fallback as ObtenerTodos.
            return await resp.Content.ReadFromJsonAsync<List<MarcaCboDto>>().ConfigureAwait(false) ?? new List<MarcaCboDto>();
        }

        public async Task<bool> ExisteReg(string codmarca, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/marca/existe?codmarca={Uri.EscapeDataString(codmarca ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body must be a bare JSON true or false.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegDescri(string descripcion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/marca/existe-descri?descripcion={Uri.EscapeDataString(descripcion ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<string> ObtCodigo(string descripcion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/marca/obt-codigo?descripcion={Uri.EscapeDataString(descripcion ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes "0" rather than null.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        public async Task<string> ObtenerUltnum(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/marca/obtener-ultnum?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Same "0" fallback as ObtenerCodigo applies when the server sends null.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        public async Task Agregar(MarcaDto input)
        {
            // Serialized with the System.Net.Http.Json web defaults; the body is discarded and
            // only the status is checked.
            using var r = await _http.PostAsJsonAsync("api/marca/agregar", input).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task<ImportarCatalogoResultDto> ImportarMarcasArticuloAtomico(List<ArticuloMarcaImportItemDto> items)
        {
            // Sent through the client returned by HttpFactory.GuardadoPara for _http instead of
            // _http itself; the whole list goes in one request body.
            using var resp = await HttpFactory.GuardadoPara(_http)
                .PostAsJsonAsync("api/marca/importar-marcas-articulo-atomico", items)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // There is no fallback here, so a JSON null body returns null.
            return await resp.Content.ReadFromJsonAsync<ImportarCatalogoResultDto>().ConfigureAwait(false);
        }

        public async Task Modificar(MarcaDto input)
        {
            using var r = await _http.PostAsJsonAsync("api/marca/modificar", input).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codmarca, int codempresa)
        {
            // The key travels in the query string and the POST has no content.
            using var r = await _http.PostAsync($"api/marca/eliminar?codmarca={Uri.EscapeDataString(codmarca ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
        }

        public async Task<List<MarcaListaDto>> Buscar(MarcaBuscarInputDto input)
        {
            // Search criteria go in the JSON body, unlike the other reads.
            using var resp = await _http.PostAsJsonAsync("api/marca/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<MarcaListaDto>>().ConfigureAwait(false) ?? new List<MarcaListaDto>();
        }
    }
}
