/*
 * Implements IDetalleOrdenService over HTTP in the same shape as DetalleOrden2ApiClient, against
 * relative paths under api/detalle-orden: GET for the three reads, POST for the four writes, and
 * EnsureSuccessStatusCode on every response, which throws HttpRequestException on a non-success
 * status. Beyond the detalle-orden2 operations it adds Agregar, which posts a whole
 * DetalleOrdenDto.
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
    public class DetalleOrdenApiClient : IDetalleOrdenService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless constructor takes the client from HttpFactory.Instance; passing null
        /// to the other throws ArgumentNullException.
        /// </summary>
        public DetalleOrdenApiClient() : this(HttpFactory.Instance) { }

        public DetalleOrdenApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<List<DetalleOrdenListaDto>> ObtenerTodos(int codorden, int codempresa)
        {
            using (var resp = await _http.GetAsync(
                $"api/detalle-orden/obtener-todos?codorden={codorden}&codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var list = await resp.Content.ReadFromJsonAsync<List<DetalleOrdenListaDto>>()
                    .ConfigureAwait(false);
                // A JSON null body becomes an empty list, so callers never receive null from a
                // successful read.
                return list ?? new List<DetalleOrdenListaDto>();
            }
        }

        /// <summary>
        /// This read is keyed by codcompra, which is sent under that query name, not as codorden.
        /// </summary>
        public async Task<List<DetalleOrdenAuxDto>> ObtenerTodos_Aux(int codcompra, int codempresa)
        {
            using (var resp = await _http.GetAsync(
                $"api/detalle-orden/obtener-todos-aux?codcompra={codcompra}&codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var list = await resp.Content.ReadFromJsonAsync<List<DetalleOrdenAuxDto>>()
                    .ConfigureAwait(false);
                return list ?? new List<DetalleOrdenAuxDto>();
            }
        }

        public async Task<List<DetalleOrdenBuscarDto>> ObtenerTodosParaBuscar(int codorden, int codempresa)
        {
            using (var resp = await _http.GetAsync(
                $"api/detalle-orden/obtener-buscar?codorden={codorden}&codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                var list = await resp.Content.ReadFromJsonAsync<List<DetalleOrdenBuscarDto>>()
                    .ConfigureAwait(false);
                return list ?? new List<DetalleOrdenBuscarDto>();
            }
        }

        /// <summary>
        /// Posts the DTO as JSON exactly as given, with no null-string coalescing on this side.
        /// </summary>
        public async Task Agregar(DetalleOrdenDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/detalle-orden/agregar", input)
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task AgregarAux(DetalleOrdenAgregarAuxInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/detalle-orden/agregar-aux", input)
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task AgregarM(DetalleOrdenAgregarMInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/detalle-orden/agregar-m", input)
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task Eliminar(int codorden, int codempresa)
        {
            // Deletion goes out as a POST with no body; only codorden and codempresa in the query
            // string select what is removed.
            using (var resp = await _http.PostAsync(
                $"api/detalle-orden/eliminar?codorden={codorden}&codempresa={codempresa}",
                content: null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
