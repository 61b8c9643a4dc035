/*
 * Implements IPerfilService over HTTP against routes under api/perfil. Reads send their arguments
 * in the query string, escaped with Uri.EscapeDataString after replacing null with "". Writes and
 * the search post their DTO as JSON. Every method disposes its response once it has read the body.
 * A non-success status throws through EnsureSuccessStatusCode, except that the two Top1 lookups
 * return null on 404 or 400.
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
    public class PerfilApiClient : IPerfilService
    {
        /// <summary>
        /// Shared by every call. The routes are relative, so this client needs a BaseAddress for
        /// the requests to resolve.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Uses the client from HttpFactory.Instance.
        /// </summary>
        public PerfilApiClient() : this(HttpFactory.Instance)
        {
        }

        public PerfilApiClient(HttpClient http)
        {
            // Rejects a null client at construction rather than failing later on the first
            // request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<PerfilDto> Top1(string perfil)
        {
            // The ?? "" is needed because Uri.EscapeDataString throws on null. Escaping keeps
            // reserved characters inside the value: perfil "A&B" is sent as perfil=A%26B, not as a
            // second query parameter.
            using var resp = await _http.GetAsync("api/perfil/top1?perfil=" + Uri.EscapeDataString(perfil ?? "")).ConfigureAwait(false);
            // Not Found and Bad Request both mean "no such profile" here and yield null, which the
            // Perfil entity turns into empty perfil and descripcion.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return null;
            }

            // Any other non-success status throws HttpRequestException instead of returning null.
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<PerfilDto>().ConfigureAwait(false);
        }

        public async Task<PerfilDto> Top1ConLicencia(string perfil, string licencia)
        {
            using var resp = await _http.GetAsync("api/perfil/top1-con-licencia?perfil="
                + Uri.EscapeDataString(perfil ?? "") + "&licencia=" + Uri.EscapeDataString(licencia ?? "")).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
            {
                return null;
            }

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<PerfilDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg()
        {
            using var resp = await _http.GetAsync("api/perfil/cant-reg").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body must be a bare JSON number; anything else makes deserialization throw.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<PerfilDto>> ObtenerTodos()
        {
            using var resp = await _http.GetAsync("api/perfil/obtener-todos").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A body of JSON null deserializes to null, so the ?? turns it into an empty list.
            // List callers can then iterate without a null check.
            return await resp.Content.ReadFromJsonAsync<List<PerfilDto>>().ConfigureAwait(false) ?? new List<PerfilDto>();
        }

        public async Task<List<PerfilDto>> ObtenerTodosConLicencia(string licencia)
        {
            // The licencia value is escaped the same way as perfil in Top1.
            using var resp = await _http.GetAsync("api/perfil/obtener-todos-con-licencia?licencia=" + Uri.EscapeDataString(licencia ?? "")).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<PerfilDto>>().ConfigureAwait(false) ?? new List<PerfilDto>();
        }

        public async Task<bool> ExisteReg(string perfil)
        {
            using var resp = await _http.GetAsync("api/perfil/existe?perfil=" + Uri.EscapeDataString(perfil ?? "")).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegConLicencia(string perfil, string licencia)
        {
            using var resp = await _http.GetAsync("api/perfil/existe-con-licencia?perfil="
                + Uri.EscapeDataString(perfil ?? "") + "&licencia=" + Uri.EscapeDataString(licencia ?? "")).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> PerfilenUso(string perfil)
        {
            using var resp = await _http.GetAsync("api/perfil/perfil-en-uso?perfil=" + Uri.EscapeDataString(perfil ?? "")).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(PerfilAgregarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/perfil/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(PerfilDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/perfil/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string perfil)
        {
            // The POST carries no body; the profile to delete travels only in the query string.
            using var resp = await _http.PostAsync("api/perfil/eliminar?perfil=" + Uri.EscapeDataString(perfil ?? ""), null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<PerfilGuardarAtomicoResultDto> GuardarAtomico(PerfilGuardarAtomicoInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/perfil/guardar-atomico", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // An empty JSON result becomes a failure DTO with PasoQueFallo "respuesta", so callers
            // that test Success see a failure rather than a null. HTTP error statuses still throw
            // before this point.
            return await resp.Content.ReadFromJsonAsync<PerfilGuardarAtomicoResultDto>().ConfigureAwait(false)
                ?? new PerfilGuardarAtomicoResultDto { Success = false, Error = "Respuesta vacia del servidor.", PasoQueFallo = "respuesta" };
        }

        public async Task<List<PerfilDto>> Buscar(PerfilBuscarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/perfil/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Same empty-list fallback as ObtenerTodos, applied to the posted search.
            return await resp.Content.ReadFromJsonAsync<List<PerfilDto>>().ConfigureAwait(false) ?? new List<PerfilDto>();
        }
    }
}
