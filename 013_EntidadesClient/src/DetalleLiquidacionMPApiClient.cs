/*
 * Sends the service interface's detail operations to HTTP endpoints under
 * api/detalle-liquidacion-mp, passing the keys in the query string and reading JSON results. Each
 * method disposes its response. Any non-2xx status then raises HttpRequestException through
 * EnsureSuccessStatusCode, except in CargarPorPK, which first turns 404 and 400 into null. The
 * paths are relative, so they are resolved against the HttpClient's BaseAddress, and the client
 * given to the constructor must have one set.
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
    public class DetalleLiquidacionMPApiClient : IDetalleLiquidacionMPService
    {
        private readonly HttpClient _http;
        public DetalleLiquidacionMPApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// Rejects a null client at construction, so the error appears here and not on a later
        /// request. The parameterless overload supplies HttpFactory.Instance instead.
        /// </summary>
        public DetalleLiquidacionMPApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public async Task<int> CantReg(int codliquidacion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-liquidacion-mp/cant-reg?codliquidacion={codliquidacion}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodos(int codliquidacion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-liquidacion-mp/obtener-todos?codliquidacion={codliquidacion}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false);
            // A JSON null body deserializes to null, so an empty GalvefenTablaDto is returned in
            // its place and callers need no null check.
            return dto ?? new GalvefenTablaDto();
        }

        public async Task<DetalleLiquidacionMPDto> CargarPorPK(int registro, int codliquidacion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-liquidacion-mp/cargar-pk?registro={registro}&codliquidacion={codliquidacion}&codempresa={codempresa}").ConfigureAwait(false);
            // Both 404 and 400 mean "no row" to callers. Other failures, such as 500, still throw
            // on the next line.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleLiquidacionMPDto>().ConfigureAwait(false);
        }

        public async Task Agregar(DetalleLiquidacionMPDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-liquidacion-mp/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(DetalleLiquidacionMPDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-liquidacion-mp/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codliquidacion, int codempresa)
        {
            // The POST has no body: the two keys travel only in the query string, and no registro
            // is sent.
            using var resp = await _http.PostAsync($"api/detalle-liquidacion-mp/eliminar?codliquidacion={codliquidacion}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
