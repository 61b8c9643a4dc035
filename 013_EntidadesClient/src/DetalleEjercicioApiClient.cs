/*
 * Wraps the /api/detalle-ejercicio endpoints as typed calls over one injected HttpClient. Each
 * method sends a GET for queries or a POST for changes, with its arguments in the query string.
 * Any failure status throws through EnsureSuccessStatusCode, and the JSON body is read into the
 * result. ObtenerActivo and Top1 treat 404 and 400 as no record and return null. ObtenerTodos
 * turns a null body into an empty list.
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
    /// <summary>
    /// Cliente HTTP para DetalleEjercicio. Consume /api/detalle-ejercicio/*.
    /// </summary>
    public class DetalleEjercicioApiClient : IDetalleEjercicioService
    {
        /// <summary>
        /// The paths below are relative, so this client needs a BaseAddress; HttpClient throws
        /// InvalidOperationException for a relative request URI without one.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless constructor takes its client from HttpFactory.Instance, so instances
        /// built this way share whatever client that property returns.
        /// </summary>
        public DetalleEjercicioApiClient() : this(HttpFactory.Instance) { }
        public DetalleEjercicioApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Returns null on 404 or 400, so a missing active record reads as null rather than an
        /// exception; every other failure code throws.
        /// </summary>
        public async Task<DetalleEjercicioActivoDto?> ObtenerActivo(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-ejercicio/obtener-activo?codempresa={codempresa}").ConfigureAwait(false);
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleEjercicioActivoDto>().ConfigureAwait(false);
        }

        public async Task<DetalleEjercicioDto?> Top1(int registro, int ejercicio, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-ejercicio/top1?registro={registro}&ejercicio={ejercicio}&codempresa={codempresa}").ConfigureAwait(false);
            // Checked before EnsureSuccessStatusCode, which would otherwise throw for these two
            // codes; a JSON null body also yields null.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleEjercicioDto>().ConfigureAwait(false);
        }

        public async Task<List<DetalleEjercicioListaDto>> ObtenerTodos(int ejercicio, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-ejercicio/obtener-todos?ejercicio={ejercicio}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DetalleEjercicioListaDto>>().ConfigureAwait(false)
                   ?? new List<DetalleEjercicioListaDto>();
        }

        /// <summary>
        /// All four values are plain ints written into the query as given, with no range check on
        /// this side.
        /// </summary>
        public async Task<bool> ExisteReg2(int mes, int anio, int ejercicio, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-ejercicio/existe-reg2?mes={mes}&anio={anio}&ejercicio={ejercicio}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> EsActivo(int mes, int anio, int ejercicio, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-ejercicio/es-activo?mes={mes}&anio={anio}&ejercicio={ejercicio}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(DetalleEjercicioDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-ejercicio/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int ejercicio, int codempresa)
        {
            // Sends a POST with null content; ejercicio and codempresa travel only in the query
            // string.
            using var resp = await _http.PostAsync($"api/detalle-ejercicio/eliminar?ejercicio={ejercicio}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizaEjercicio(int codempresa)
        {
            using var resp = await _http.PostAsync($"api/detalle-ejercicio/actualiza-ejercicio?codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task PromediodeVenta(int mes, int anio, int codempresa)
        {
            // Only the status code is checked; any body the server returns is discarded when the
            // response is disposed.
            using var resp = await _http.PostAsync($"api/detalle-ejercicio/promedio-de-venta?mes={mes}&anio={anio}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
