/*
 * Implements ILiquidacionMPService over HTTP against api/liquidacion-mp, with one request per
 * method on the shared HttpClient. Table queries go through Tabla, which returns an empty
 * GalvefenTablaDto when the body is JSON null. ObtenerNumero reads a bare JSON integer.
 * CargarPorPK maps 404 and 400 to null, while the other calls throw on any non-success status.
 * Agregar and Modificar post the input as JSON, and Eliminar posts its keys in the query string
 * with no body.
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
    public class LiquidacionMPApiClient : ILiquidacionMPService
    {
        private readonly HttpClient _http;
        public LiquidacionMPApiClient() : this(HttpFactory.Instance) { }
        public LiquidacionMPApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        public Task<GalvefenTablaDto> ObtenerTodos(string tipo, int codempresa)
            => Tabla($"api/liquidacion-mp/obtener-todos?tipo={Uri.EscapeDataString(tipo ?? "")}&codempresa={codempresa}");

        public Task<GalvefenTablaDto> IniciaLiquidacion(int codempresa)
            => Tabla($"api/liquidacion-mp/inicia-liquidacion?codempresa={codempresa}");

        public Task<GalvefenTablaDto> ObtenerUltimoNumero(int codempresa)
            => Tabla($"api/liquidacion-mp/obtener-ultimo-numero?codempresa={codempresa}");

        public Task<GalvefenTablaDto> Top1(int codliquidacion, int codempresa)
            => Tabla($"api/liquidacion-mp/top1?codliquidacion={codliquidacion}&codempresa={codempresa}");

        public async Task<int> ObtenerNumero(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/liquidacion-mp/obtener-numero?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // int cannot be null, so a JSON null or non-numeric body throws JsonException instead
            // of returning 0.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<LiquidacionMPInputDto> CargarPorPK(int codliquidacion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/liquidacion-mp/cargar-pk?codliquidacion={codliquidacion}&codempresa={codempresa}").ConfigureAwait(false);
            // Not Found and Bad Request are checked before EnsureSuccessStatusCode and read as "no
            // record", returning null, while other error statuses still throw. A 200 response
            // whose body is JSON null also returns null.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<LiquidacionMPInputDto>().ConfigureAwait(false);
        }

        public async Task<LiquidacionMPCargaFormDto> CargarParaForm(int codliquidacion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/liquidacion-mp/cargar-para-form?codliquidacion={codliquidacion}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Unlike CargarPorPK, a 404 here throws HttpRequestException, and a JSON null body
            // returns null.
            return await resp.Content.ReadFromJsonAsync<LiquidacionMPCargaFormDto>().ConfigureAwait(false);
        }

        public async Task Agregar(LiquidacionMPInputDto input)
        {
            // PostAsJsonAsync serializes the whole input with its default web JSON options, which
            // use camelCase names.
            using var resp = await _http.PostAsJsonAsync("api/liquidacion-mp/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(LiquidacionMPInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/liquidacion-mp/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codliquidacion, int codempresa)
        {
            // Deletion is a POST with a null body, and the keys travel only in the query string.
            using var resp = await _http.PostAsync($"api/liquidacion-mp/eliminar?codliquidacion={codliquidacion}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        private async Task<GalvefenTablaDto> Tabla(string url)
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false) ?? new GalvefenTablaDto();
        }
    }
}
