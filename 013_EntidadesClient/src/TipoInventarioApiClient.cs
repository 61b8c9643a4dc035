/*
 * Implements the read-only ITipoInventarioService over HTTP against api/tipo-inventario. Top1 maps
 * 404 and 400 to null. ObtenerTodos and ExisteReg throw HttpRequestException on any non-success
 * status, though ObtenerTodos turns a JSON null body into an empty list.
 */
#nullable disable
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
    // Cliente HTTP de TipoInventario (tabla GLOBAL, sin empresa).
    // Solo lectura: Top1, ObtenerTodos, ExisteReg.
    public class TipoInventarioApiClient : ITipoInventarioService
    {
        private readonly HttpClient _http;

        public TipoInventarioApiClient() : this(HttpFactory.Instance) { }
        public TipoInventarioApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public async Task<TipoInventarioDto> Top1(string codtipo)
        {
            // A null codtipo becomes an empty, escaped query value.
            using var resp = await _http.GetAsync("api/tipo-inventario/top1?codtipo=" + Uri.EscapeDataString(codtipo ?? ""))
                .ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<TipoInventarioDto>().ConfigureAwait(false);
        }

        /// <summary>
        /// There is no 404 or 400 case here, so those statuses throw rather than give an empty
        /// list.
        /// </summary>
        public async Task<List<TipoInventarioDto>> ObtenerTodos()
        {
            using var resp = await _http.GetAsync("api/tipo-inventario/obtener-todos").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<TipoInventarioDto>>().ConfigureAwait(false)
                   ?? new List<TipoInventarioDto>();
        }

        /// <summary>
        /// Only a success status yields a bool, and a 404 throws.
        /// </summary>
        public async Task<bool> ExisteReg(string codtipo)
        {
            using var resp = await _http.GetAsync("api/tipo-inventario/existe?codtipo=" + Uri.EscapeDataString(codtipo ?? ""))
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }
    }
}
