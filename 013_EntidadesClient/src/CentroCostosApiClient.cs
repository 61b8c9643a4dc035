/*
 * Implements the cost-center service contract over HTTP with one HttpClient, sending each call to
 * a relative api/centro-costos route, so the client's BaseAddress decides the server. Keyed calls
 * escape the code into the query string, searches and writes post JSON bodies, and each response
 * is disposed once its status and body are read. Failure handling differs by call: Top1 turns 404
 * and 400 into null and the list reads turn them into empty lists through GetList, while
 * ExisteReg, Buscar, CantReg and the writes throw on any non-success status.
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
    /// Implementación cliente de ICentroCostosService que habla con la API.
    /// 
    /// Este archivo es CLIENTE PURO con la API.
    /// El cliente solo hace llamadas HTTP y procesa respuestas; cualquier
    /// acceso a datos/SQL vive en la API. El consumidor lo resuelve vía
    /// ServiceLocator.CentroCostos. Se conserva la firma pública.
    /// </summary>
    public class CentroCostosApiClient : ICentroCostosService
    {
        /// <summary>
        /// Set once by the constructor and never null after it.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// The default constructor reuses HttpFactory.Instance instead of creating a client per
        /// instance.
        /// </summary>
        public CentroCostosApiClient() : this(HttpFactory.Instance) { }

        public CentroCostosApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<CentroCostosDto> Top1(string codcentrocostos, int codempresa)
        {
            // A null code is sent as empty; EscapeDataString percent-encodes the value, so "A B&C"
            // becomes A%20B%26C and cannot break the query.
            using (var resp = await _http.GetAsync($"api/centro-costos/top1?codcentrocostos={Uri.EscapeDataString(codcentrocostos ?? string.Empty)}&codempresa={codempresa}").ConfigureAwait(false))
            {
                // Not found or bad request means no record, so null is returned instead of
                // throwing; any other failure status throws below.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            // A JSON null body also yields null.
            return await resp.Content.ReadFromJsonAsync<CentroCostosDto>().ConfigureAwait(false);
            }
            }

        public Task<List<CentroCostosDto>> ObtenerTodos(int codempresa)
            => GetList<CentroCostosDto>($"api/centro-costos/obtener-todos?codempresa={codempresa}");

        public Task<List<CentroCostosCboDto>> Cbo(int codempresa)
            => GetList<CentroCostosCboDto>($"api/centro-costos/cbo?codempresa={codempresa}");

        public Task<List<CentroCostosCboDto>> ObtenerCentros(int codempresa)
            => GetList<CentroCostosCboDto>($"api/centro-costos/centros?codempresa={codempresa}");

        public Task<List<CentroCostosGridDto>> ObtenerTodosGridControl(int codempresa)
            => GetList<CentroCostosGridDto>($"api/centro-costos/grid?codempresa={codempresa}");

        public Task<List<CentroCostosCboDto>> CboCentros(int codempresa)
            => GetList<CentroCostosCboDto>($"api/centro-costos/cbo-centros?codempresa={codempresa}");

        public async Task<bool> ExisteReg(string codcentrocostos, int codempresa)
        {
            using (var resp = await _http
                .GetAsync($"api/centro-costos/existe?codcentrocostos={Uri.EscapeDataString(codcentrocostos ?? string.Empty)}&codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                // No 404 mapping here: any non-success status throws HttpRequestException.
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<List<CentroCostosBuscarDto>> Buscar(CentroCostosBuscarInputDto input)
        {
            // The search input travels as a JSON body rather than as query parameters.
            using (var resp = await _http
                .PostAsJsonAsync("api/centro-costos/buscar", input)
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<CentroCostosBuscarDto>>().ConfigureAwait(false)
                       ?? new List<CentroCostosBuscarDto>();
            }
        }

        // Patrón para retornos List<T>: las respuestas 404/400 o vacías se devuelven
        // como lista vacía en cliente.
        private async Task<List<T>> GetList<T>(string url)
        {
            // The using block disposes the response on every path, including the early empty-list
            // return.
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return new List<T>();

                resp.EnsureSuccessStatusCode();
                // A JSON null body becomes an empty list, so list callers never receive null from
                // this helper.
                return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false) ?? new List<T>();
            }
        }
        public async Task<int> CantReg(int codempresa)
        {
            using (var resp = await _http
                .GetAsync($"api/centro-costos/cantreg?codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // The body is read as a bare JSON integer.
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        public async Task Agregar(CentroCostosWriteDto input)
        {
            using (var resp = await _http
                .PostAsJsonAsync("api/centro-costos/agregar", input)
                .ConfigureAwait(false))
            {
                // Only the status is checked; any response body is ignored.
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task Modificar(CentroCostosWriteDto input)
        {
            using (var resp = await _http
                .PostAsJsonAsync("api/centro-costos/modificar", input)
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task Eliminar(string codcentrocostos, int codempresa)
        {
            // Delete is a POST with no body; the key travels in the escaped query string.
            using (var resp = await _http
                .PostAsync($"api/centro-costos/eliminar?codcentrocostos={Uri.EscapeDataString(codcentrocostos ?? string.Empty)}&codempresa={codempresa}", null)
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
