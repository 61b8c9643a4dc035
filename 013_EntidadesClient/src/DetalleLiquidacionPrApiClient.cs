/*
 * Maps the service interface for this detail type onto HTTP endpoints under
 * api/detalle-liquidacion-pr, sending keys as query parameters and DTOs as JSON bodies. Responses
 * are disposed after use. CargarPorPK reports 404 and 400 as null; apart from that, every non-2xx
 * status throws HttpRequestException through EnsureSuccessStatusCode. The relative paths need the
 * HttpClient to carry a BaseAddress.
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
    public class DetalleLiquidacionPrApiClient : IDetalleLiquidacionPrService
    {
        private readonly HttpClient _http;
        public DetalleLiquidacionPrApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// A null client fails fast with ArgumentNullException; the parameterless overload uses
        /// HttpFactory.Instance.
        /// </summary>
        public DetalleLiquidacionPrApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public async Task<int> CantReg(int codliquidacion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-liquidacion-pr/cant-reg?codliquidacion={codliquidacion}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<GalvefenTablaDto> ObtenerTodos(int codliquidacion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-liquidacion-pr/obtener-todos?codliquidacion={codliquidacion}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false);
            // Replaces a JSON null body with an empty GalvefenTablaDto, which BuildTabla in
            // DetalleLiquidacionPr turns into an empty table.
            return dto ?? new GalvefenTablaDto();
        }

        public async Task<DetalleLiquidacionPrDto> CargarPorPK(int registro, int codliquidacion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-liquidacion-pr/cargar-pk?registro={registro}&codliquidacion={codliquidacion}&codempresa={codempresa}").ConfigureAwait(false);
            // Treats 404 and 400 as "not found", which DetalleLiquidacionPr handles by keeping its
            // defaults. Any other error status throws below.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleLiquidacionPrDto>().ConfigureAwait(false);
        }

        public async Task Agregar(DetalleLiquidacionPrDto input)
        {
            // The DTO goes out as the JSON body; a rejected status such as 400 throws here instead
            // of returning null.
            using var resp = await _http.PostAsJsonAsync("api/detalle-liquidacion-pr/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(DetalleLiquidacionPrDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-liquidacion-pr/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codliquidacion, int codempresa)
        {
            // Posts no body; only codliquidacion and codempresa identify what is deleted.
            using var resp = await _http.PostAsync($"api/detalle-liquidacion-pr/eliminar?codliquidacion={codliquidacion}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
