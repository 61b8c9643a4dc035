/*
 * Implements ITipoMovimientoBancoService over HTTP against api/tipo-movimiento-banco. Top1 returns
 * null on 404 or 400. All six list methods go through GetList, which returns an empty list for
 * those statuses or for a JSON null body. ExisteReg throws on any failing status, and other
 * failures raise HttpRequestException from EnsureSuccessStatusCode.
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
    // Cliente HTTP de TipoMovimientoBanco (tabla GLOBAL, sin empresa).
    // Solo lectura: Top1, ObtenerTodos, ObtenerTodosMovimientos, ObtenerTodosMovimientosByOp,
    // ObtenerPronosticoVendedor, ObtenerPronosticoVendedorALL, ObtenerTodosObmerex, ExisteReg.
    public class TipoMovimientoBancoApiClient : ITipoMovimientoBancoService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless form uses HttpFactory.Instance. The other throws ArgumentNullException
        /// at once for a null client.
        /// </summary>
        public TipoMovimientoBancoApiClient() : this(HttpFactory.Instance) { }
        public TipoMovimientoBancoApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        /// <summary>
        /// A null codtipo is sent as an empty, escaped value, and a JSON null body also yields
        /// null.
        /// </summary>
        public async Task<TipoMovimientoBancoDto> Top1(string codtipo)
        {
            using var resp = await _http.GetAsync("api/tipo-movimiento-banco/top1?codtipo=" + Uri.EscapeDataString(codtipo ?? ""))
                .ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<TipoMovimientoBancoDto>().ConfigureAwait(false);
        }

        public Task<List<TipoMovimientoBancoDto>> ObtenerTodos() => this.GetList<TipoMovimientoBancoDto>("api/tipo-movimiento-banco/obtener-todos");

        public Task<List<TipoMovimientoBancoMovDto>> ObtenerTodosMovimientos() => this.GetList<TipoMovimientoBancoMovDto>("api/tipo-movimiento-banco/movimientos");

        /// <summary>
        /// op goes in the operacion query parameter, with null sent as empty. For example, "A B"
        /// becomes operacion=A%20B.
        /// </summary>
        public Task<List<TipoMovimientoBancoMovDto>> ObtenerTodosMovimientosByOp(string op) => this.GetList<TipoMovimientoBancoMovDto>("api/tipo-movimiento-banco/movimientos-by-op?operacion=" + Uri.EscapeDataString(op ?? ""));

        /// <summary>
        /// Handles the parameter the same way as ObtenerTodosMovimientosByOp but calls a different
        /// endpoint, returning the same movement DTO.
        /// </summary>
        public Task<List<TipoMovimientoBancoMovDto>> ObtenerPronosticoVendedor(string op) => this.GetList<TipoMovimientoBancoMovDto>("api/tipo-movimiento-banco/pronostico-vendedor?operacion=" + Uri.EscapeDataString(op ?? ""));

        public Task<List<TipoMovimientoBancoMovDto>> ObtenerPronosticoVendedorALL() => this.GetList<TipoMovimientoBancoMovDto>("api/tipo-movimiento-banco/pronostico-vendedor-all");

        /// <summary>
        /// Returns the base TipoMovimientoBancoDto, not the movement DTO used by the filtered
        /// lists.
        /// </summary>
        public Task<List<TipoMovimientoBancoDto>> ObtenerTodosObmerex() => this.GetList<TipoMovimientoBancoDto>("api/tipo-movimiento-banco/obmerex");

        /// <summary>
        /// Has no 404 tolerance, so any non-success status throws.
        /// </summary>
        public async Task<bool> ExisteReg(string codtipo)
        {
            using var resp = await _http.GetAsync("api/tipo-movimiento-banco/existe?codtipo=" + Uri.EscapeDataString(codtipo ?? ""))
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        /// <summary>
        /// Reads the whole body as a JSON array of T. For example, a 400 returns an empty list,
        /// while a 500 throws.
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
