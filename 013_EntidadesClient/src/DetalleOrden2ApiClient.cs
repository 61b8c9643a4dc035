/*
 * Implements IDetalleOrden2Service over HTTP: each method makes one request to a relative path
 * under api/detalle-orden2, so the HttpClient it holds must have a base address. The three reads
 * send GET with the codes in the query string and deserialise a JSON list, while the three writes
 * POST and read no body. A non-success status throws HttpRequestException from
 * EnsureSuccessStatusCode, and each response is disposed by its using block.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DetalleOrden2ApiClient : IDetalleOrden2Service
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless constructor takes the client from HttpFactory.Instance; the other
        /// accepts any HttpClient and rejects null with ArgumentNullException.
        /// </summary>
        public DetalleOrden2ApiClient() : this(HttpFactory.Instance) { }

        public DetalleOrden2ApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<List<DetalleOrden2ListaDto>> ObtenerTodos(int codorden, int codempresa)
        {
            // The codes are ints, so interpolating them into the query string needs no escaping.
            using (var resp = await _http.GetAsync(
                $"api/detalle-orden2/obtener-todos?codorden={codorden}&codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var list = await resp.Content.ReadFromJsonAsync<List<DetalleOrden2ListaDto>>()
                    .ConfigureAwait(false);
                // ReadFromJsonAsync yields null for a JSON null body; returning an empty list
                // instead lets callers iterate without a null check.
                return list ?? new List<DetalleOrden2ListaDto>();
            }
        }

        public async Task<List<DetalleOrden2AuxDto>> ObtenerTodos_Aux(int codcompra, int codempresa)
        {
            using (var resp = await _http.GetAsync(
                $"api/detalle-orden2/obtener-todos-aux?codcompra={codcompra}&codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var list = await resp.Content.ReadFromJsonAsync<List<DetalleOrden2AuxDto>>()
                    .ConfigureAwait(false);
                return list ?? new List<DetalleOrden2AuxDto>();
            }
        }

        public async Task<List<DetalleOrden2BuscarDto>> ObtenerTodosParaBuscar(int codorden, int codempresa)
        {
            using (var resp = await _http.GetAsync(
                $"api/detalle-orden2/obtener-buscar?codorden={codorden}&codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var list = await resp.Content.ReadFromJsonAsync<List<DetalleOrden2BuscarDto>>()
                    .ConfigureAwait(false);
                return list ?? new List<DetalleOrden2BuscarDto>();
            }
        }

        public async Task AgregarAux(DetalleOrden2AgregarAuxInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/detalle-orden2/agregar-aux", input)
                .ConfigureAwait(false))
            {
                // Only the status code is checked; any response body is ignored.
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task AgregarM(DetalleOrden2AgregarMInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/detalle-orden2/agregar-m", input)
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task Eliminar(int codorden, int codempresa)
        {
            // Deletion is sent as a POST with no body, the two codes travelling only in the query
            // string.
            using (var resp = await _http.PostAsync(
                $"api/detalle-orden2/eliminar?codorden={codorden}&codempresa={codempresa}",
                content: null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
