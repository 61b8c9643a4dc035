/*
 * Implements IDetalleCompra2Service over HTTP against the api/detalle-compra2 routes, using the
 * HttpClient passed in or HttpFactory.Instance for every call. Reads are GET requests whose JSON
 * bodies are deserialized into DTOs. Writes are POSTs: AgregarAux and AgregarM send their input
 * DTO as JSON, and Eliminar sends only query-string keys. A non-success status throws
 * HttpRequestException through EnsureSuccessStatusCode, except that Top1 treats 404 and 400 as no
 * result.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP para DetalleCompra2.
    /// </summary>
    public class DetalleCompra2ApiClient : IDetalleCompra2Service
    {
        private readonly System.Net.Http.HttpClient _http;

        public DetalleCompra2ApiClient() : this(HttpFactory.Instance) { }

        public DetalleCompra2ApiClient(System.Net.Http.HttpClient http)
        {
            // A null client is rejected at construction, so every later call has a client to use.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<DetalleCompra2Dto?> Top1(int registro, int codcompra, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-compra2/top1?registro={registro}&codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);
            // 404 and 400 are turned into a null result before EnsureSuccessStatusCode runs, so
            // the caller sees an absent row instead of an exception; other failure statuses still
            // throw.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleCompra2Dto>().ConfigureAwait(false);
        }

        public async Task<List<DetalleCompra2ListaDto>> ObtenerTodos(int codcompra, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-compra2/obtener-todos?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var list = await resp.Content.ReadFromJsonAsync<List<DetalleCompra2ListaDto>>().ConfigureAwait(false);
            // A JSON null body deserializes to null; an empty list is returned instead, so callers
            // can iterate without a null check.
            return list ?? new List<DetalleCompra2ListaDto>();
        }

        public async Task<List<DetalleCompra2ListaDto>> ObtenerTodos_Aux(int codcompra, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-compra2/obtener-todos-aux?codcompra={codcompra}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var list = await resp.Content.ReadFromJsonAsync<List<DetalleCompra2ListaDto>>().ConfigureAwait(false);
            return list ?? new List<DetalleCompra2ListaDto>();
        }

        public async Task AgregarAux(DetalleCompra2AgregarAuxInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-compra2/agregar-aux", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task AgregarM(DetalleCompra2AgregarMInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-compra2/agregar-m", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codcompra, int codempresa)
        {
            // A POST with null content sends no body; both keys travel only in the query string.
            using var resp = await _http.PostAsync($"api/detalle-compra2/eliminar?codcompra={codcompra}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
