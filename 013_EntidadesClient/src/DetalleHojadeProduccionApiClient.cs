/*
 * Implements the detail service over HTTP: each method sends one request to a relative path,
 * checks the status and decodes the JSON body. Relative paths resolve against the HttpClient's
 * BaseAddress, so the client in use must have one. Top1 alone turns 404 and 400 into null; every
 * other method throws HttpRequestException on any non-success status.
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
    public class DetalleHojadeProduccionApiClient : IDetalleHojadeProduccionService
    {
        /// <summary>
        /// One client serves every request, and this class never disposes it.
        /// </summary>
        private readonly HttpClient _http;

        public DetalleHojadeProduccionApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public DetalleHojadeProduccionApiClient(HttpClient http)
        {
            // A null client fails here at construction rather than on the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// A 404 or 400 is returned as null rather than thrown; any other non-success status throws
        /// from EnsureSuccessStatusCode.
        /// </summary>
        public async Task<DetalleHojadeProduccionDto?> Top1(int registro, int codHojadeProduccion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-hoja-produccion/top1?registro={registro}&codHojadeProduccion={codHojadeProduccion}&codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleHojadeProduccionDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codHojadeProduccion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-hoja-produccion/cant-reg?codHojadeProduccion={codHojadeProduccion}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <summary>
        /// A JSON null body becomes an empty list, so callers can iterate the result without a null
        /// check.
        /// </summary>
        public async Task<List<DetalleHojadeProduccionListaDto>> ObtenerTodos(int codHojadeProduccion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-hoja-produccion/obtener-todos?codHojadeProduccion={codHojadeProduccion}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DetalleHojadeProduccionListaDto>>().ConfigureAwait(false) 
                   ?? new List<DetalleHojadeProduccionListaDto>();
        }

        public async Task<List<DetalleHojadeProduccionBuscarDto>> ObtenerTodosParaBuscar(int codhojadeproduccion, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-hoja-produccion/obtener-buscar?codHojadeProduccion={codhojadeproduccion}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DetalleHojadeProduccionBuscarDto>>().ConfigureAwait(false) 
                   ?? new List<DetalleHojadeProduccionBuscarDto>();
        }

        public async Task<bool> ExisteReg(int registro, string codHojadeProduccion, int codempresa)
        {
            // Only the string sheet code is escaped, and a null code is sent as an empty value;
            // the int parameters are written into the query as they are.
            using var resp = await _http.GetAsync($"api/detalle-hoja-produccion/existe?registro={registro}&codHojadeProduccion={Uri.EscapeDataString(codHojadeProduccion ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(DetalleHojadeProduccionDto input)
        {
            // PostAsJsonAsync serializes the DTO as the request body using the web JSON defaults,
            // which give camelCase property names.
            using var resp = await _http.PostAsJsonAsync("api/detalle-hoja-produccion/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(DetalleHojadeProduccionDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-hoja-produccion/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codHojadeProduccion, int codempresa)
        {
            // Sends a POST with no body; both codes travel in the query string.
            using var resp = await _http.PostAsync($"api/detalle-hoja-produccion/eliminar?codHojadeProduccion={codHojadeProduccion}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
