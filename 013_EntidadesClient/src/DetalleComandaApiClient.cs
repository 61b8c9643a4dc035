/*
 * HTTP implementation of IDetalleComandaService. Each service call maps to one JSON request
 * against the api/detalle-comanda routes on a single HttpClient.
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
    public class DetalleComandaApiClient : IDetalleComandaService
    {
        private readonly HttpClient _http;

        public DetalleComandaApiClient()
            : this(HttpFactory.Instance)
        {
        }

        /// <summary>
        /// Rejects null up front so every request can use _http without checks. The relative route
        /// strings require the client to have a BaseAddress.
        /// </summary>
        public DetalleComandaApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<DetalleComandaDto> Top1(int registro, int codComanda, int codempresa)
        {
            using (HttpResponseMessage resp = await _http.GetAsync(
                    $"api/detalle-comanda/top1?registro={registro}&codComanda={codComanda}&codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                // Not-found and bad-request responses become a null result, which callers treat as
                // no record. Any other non-success status throws from EnsureSuccessStatusCode.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                {
                    return null;
                }

                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<DetalleComandaDto>().ConfigureAwait(false);
            }
        }

        public async Task<List<DetalleComandaListaDto>> ObtenerTodos(int codComanda, int codempresa)
        {
            using (HttpResponseMessage resp = await _http.GetAsync(
                    $"api/detalle-comanda/obtener-todos?codComanda={codComanda}&codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A body of JSON null becomes an empty list, so callers can enumerate the result
                // without a null check.
                return await resp.Content.ReadFromJsonAsync<List<DetalleComandaListaDto>>().ConfigureAwait(false)
                       ?? new List<DetalleComandaListaDto>();
            }
        }

        public async Task AgregarM(DetalleComandaDto input)
        {
            using (HttpResponseMessage resp = await _http.PostAsJsonAsync("api/detalle-comanda/agregar-m", input)
                .ConfigureAwait(false))
            {
                // The response body is ignored. Success is judged by status code only, and a
                // failure surfaces as HttpRequestException.
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
