/*
 * Sends the credit-note detail operations of IDetalleNotadeCreditoService as HTTP requests to
 * relative api/detalle-notadecredito routes and turns the JSON replies into DTOs, lists, counts or
 * flags. Each method issues one request and disposes the response through using. Each calls
 * EnsureSuccessStatusCode, so a failure status raises HttpRequestException, except in Top1, which
 * first maps 404 and 400 to null. Key values travel in the query string, while Agregar and
 * Modificar post the DTO as a JSON body.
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
    public class DetalleNotadeCreditoApiClient : IDetalleNotadeCreditoService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Relative request paths are resolved against the supplied client's BaseAddress, so that
        /// HttpClient needs one set, otherwise GetAsync and PostAsync throw
        /// InvalidOperationException.
        /// </summary>
        public DetalleNotadeCreditoApiClient() : this(HttpFactory.Instance) { }
        public DetalleNotadeCreditoApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<DetalleNotadeCreditoDto> Top1(int registro, int codnotadecredito, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/detalle-notadecredito/top1?registro={registro}&codnotadecredito={codnotadecredito}&codempresa={codempresa}").ConfigureAwait(false))
            {
                // A missing or rejected row yields null instead of an exception; a 500, for
                // example, still reaches EnsureSuccessStatusCode and throws.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return null;
                resp.EnsureSuccessStatusCode();
                // A success reply whose JSON body is null also yields null here.
                return await resp.Content.ReadFromJsonAsync<DetalleNotadeCreditoDto>().ConfigureAwait(false);
            }
        }

        public async Task<int> CantReg(int codnotadecredito, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/detalle-notadecredito/cant-reg?codnotadecredito={codnotadecredito}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        public async Task<List<DetalleNotadeCreditoListaDto>> ObtenerTodos(int codnotadecredito, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/detalle-notadecredito/obtener-todos?codnotadecredito={codnotadecredito}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON body of null deserializes to null, which is replaced with an empty list
                // so callers can enumerate the result without a check.
                return await resp.Content.ReadFromJsonAsync<List<DetalleNotadeCreditoListaDto>>().ConfigureAwait(false) ?? new List<DetalleNotadeCreditoListaDto>();
            }
        }

        public async Task<List<DetalleNotadeCreditoBuscarDto>> ObtenerTodosParaBuscar(int codnotadecredito, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/detalle-notadecredito/obtener-buscar?codnotadecredito={codnotadecredito}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<DetalleNotadeCreditoBuscarDto>>().ConfigureAwait(false) ?? new List<DetalleNotadeCreditoBuscarDto>();
            }
        }

        public async Task<bool> ExisteReg(int registro, string codnotadecredito, int codempresa)
        {
            // Only this key is a string, so it is escaped and null is sent as an empty value,
            // giving codnotadecredito= in the query.
            using (var resp = await _http.GetAsync($"api/detalle-notadecredito/existe?registro={registro}&codnotadecredito={Uri.EscapeDataString(codnotadecredito ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task Agregar(DetalleNotadeCreditoDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/detalle-notadecredito/agregar", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(DetalleNotadeCreditoDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/detalle-notadecredito/modificar", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codnotadecredito, int codempresa)
        {
            // No body is sent; the keys that select what to delete travel only in the query
            // string.
            using (var resp = await _http.PostAsync($"api/detalle-notadecredito/eliminar?codnotadecredito={codnotadecredito}&codempresa={codempresa}", null).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }
    }
}
