/*
 * Implements ILlegadaPescaService over HTTP against routes under api/llegada-pesca, relative to
 * the HttpClient's BaseAddress. Top1 maps 404 and 400 to null, and the list reads map a JSON null
 * body to an empty list. Every other non-success status throws from EnsureSuccessStatusCode. Each
 * response is disposed when its method returns.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// HTTP contra /api/llegada-pesca.
    /// </summary>
    public class LlegadaPescaApiClient : ILlegadaPescaService
    {
        /// <summary>
        /// Supplied by the caller or taken from HttpFactory.Instance, and this class never disposes
        /// it.
        /// </summary>
        private readonly HttpClient _http;

        public LlegadaPescaApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public LlegadaPescaApiClient(HttpClient http)
        {
            // Null is rejected at construction rather than at the first request.
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
        }

        /// <summary>null si la API responde 404 o 400.</summary>
        public async Task<LlegadaPescaDto?> Top1(int codllegada, int codempresa)
        {
            // Both keys are ints, so the query string needs no escaping.
            using var resp = await _http.GetAsync(
                    $"api/llegada-pesca/top1?codllegada={codllegada}&codempresa={codempresa}")
                .ConfigureAwait(false);

            // Checked before EnsureSuccessStatusCode, so these two statuses return null instead of
            // throwing. A 200 with a JSON null body also yields null.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<LlegadaPescaDto>().ConfigureAwait(false);
        }

        public async Task<System.Collections.Generic.List<LlegadaPescaSinGuiaDto>> ObtenerTodosSinGuia(int codempresa)
        {
            using var resp = await _http.GetAsync(
                    $"api/llegada-pesca/obtener-todos-sin-guia?codempresa={codempresa}")
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers never get null from this method.
            return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<LlegadaPescaSinGuiaDto>>().ConfigureAwait(false)
                   ?? new System.Collections.Generic.List<LlegadaPescaSinGuiaDto>();
        }

        public async Task<System.Collections.Generic.List<LlegadaPescaListaDto>> ObtenerTodos2(int codempresa)
        {
            using var resp = await _http.GetAsync(
                    $"api/llegada-pesca/obtener-todos2?codempresa={codempresa}")
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
            // Same empty-list fallback as ObtenerTodosSinGuia.
            return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<LlegadaPescaListaDto>>().ConfigureAwait(false)
                   ?? new System.Collections.Generic.List<LlegadaPescaListaDto>();
        }

        public async Task Agregar(LlegadaPescaDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/llegada-pesca/agregar", input).ConfigureAwait(false);
            // Only the status is checked, and the body of a successful insert is not read.
            resp.EnsureSuccessStatusCode();
        }
    }
}
