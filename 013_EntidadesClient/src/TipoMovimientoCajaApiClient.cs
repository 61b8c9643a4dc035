/*
 * Implements ITipoMovimientoCajaService over HTTP against api/tipo-movimiento-caja. Top1 returns
 * null on 404 or 400. The three list reads share GetList and return an empty list for those
 * statuses or for a JSON null body. ExisteReg throws HttpRequestException on any non-success
 * status.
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
    // Cliente HTTP de TipoMovimientoCaja (tabla GLOBAL, sin empresa).
    // Solo lectura: Top1, ObtenerTodos, ObtenerTodos2, CboMovimiento, ExisteReg.
    public class TipoMovimientoCajaApiClient : ITipoMovimientoCajaService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless form uses HttpFactory.Instance. The other rejects a null client at
        /// construction.
        /// </summary>
        public TipoMovimientoCajaApiClient() : this(HttpFactory.Instance) { }
        public TipoMovimientoCajaApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        /// <summary>
        /// A null codtipo is sent as an empty, escaped query value, and a JSON null body also
        /// yields null.
        /// </summary>
        public async Task<TipoMovimientoCajaDto> Top1(string codtipo)
        {
            using var resp = await _http.GetAsync("api/tipo-movimiento-caja/top1?codtipo=" + Uri.EscapeDataString(codtipo ?? ""))
                .ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<TipoMovimientoCajaDto>().ConfigureAwait(false);
        }

        public Task<List<TipoMovimientoCajaDto>> ObtenerTodos() => this.GetList<TipoMovimientoCajaDto>("api/tipo-movimiento-caja/obtener-todos");

        /// <summary>
        /// ObtenerTodos2 and CboMovimiento both deserialize into TipoMovimientoCajaCboDto but call
        /// different endpoints.
        /// </summary>
        public Task<List<TipoMovimientoCajaCboDto>> ObtenerTodos2() => this.GetList<TipoMovimientoCajaCboDto>("api/tipo-movimiento-caja/obtener-todos2");

        public Task<List<TipoMovimientoCajaCboDto>> CboMovimiento() => this.GetList<TipoMovimientoCajaCboDto>("api/tipo-movimiento-caja/cbo");

        /// <summary>
        /// A 404 throws here too, and only a success status yields a bool.
        /// </summary>
        public async Task<bool> ExisteReg(string codtipo)
        {
            using var resp = await _http.GetAsync("api/tipo-movimiento-caja/existe?codtipo=" + Uri.EscapeDataString(codtipo ?? ""))
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// For example, a 400 returns an empty list, while a 503 throws HttpRequestException.
        /// </summary>
        private async Task<List<T>> GetList<T>(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return new List<T>();
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
        }
    }
}
