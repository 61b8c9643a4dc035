/*
 * Implements IDetalleTransferenciaService over HTTP: every method sends one request to a relative
 * api/detalle-transferencia route on the injected HttpClient. Queries go out as GET with the keys
 * in the query string; Agregar, Modificar and ModificarOP send a POST with a JSON body; Eliminar
 * sends a POST with the keys in the query string and no body. Non-success statuses raise
 * HttpRequestException through EnsureSuccessStatusCode, except in Top1, which maps 404 and 400 to
 * null. List results fall back to an empty list when the body deserializes to null.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DetalleTransferenciaApiClient : IDetalleTransferenciaService
    {
        /// <summary>
        /// Used for all requests. The relative route strings resolve only if this client has a
        /// BaseAddress; otherwise HttpClient rejects the request.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless constructor falls back to HttpFactory.Instance.
        /// </summary>
        public DetalleTransferenciaApiClient() : this(HttpFactory.Instance) { }
        public DetalleTransferenciaApiClient(HttpClient http)
        {
            // Fails at construction rather than at the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<DetalleTransferenciaDto> Top1(int registro, int codtransferencia, int codempresa)
        {
            // The integer keys are interpolated directly and need no escaping.
            using var resp = await _http.GetAsync($"api/detalle-transferencia/top1?registro={registro}&codtransferencia={codtransferencia}&codempresa={codempresa}").ConfigureAwait(false);
            // A 404 or 400 means no line for these keys, and callers then keep their defaults; any
            // other failure still throws on the next line.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            // A 200 whose body is JSON null also yields null.
            return await resp.Content.ReadFromJsonAsync<DetalleTransferenciaDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codtransferencia, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-transferencia/cant-reg?codtransferencia={codtransferencia}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<DetalleTransferenciaListaDto>> ObtenerTodos(int codtransferencia, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-transferencia/obtener-todos?codtransferencia={codtransferencia}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A body of JSON null deserializes to null and is replaced by an empty list, so
            // callers can iterate without a null check.
            return await resp.Content.ReadFromJsonAsync<List<DetalleTransferenciaListaDto>>().ConfigureAwait(false) ?? new List<DetalleTransferenciaListaDto>();
        }

        public async Task<List<DetalleTransferenciaBuscarDto>> ObtenerTodosParaBuscar(int codtransferencia, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-transferencia/obtener-buscar?codtransferencia={codtransferencia}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DetalleTransferenciaBuscarDto>>().ConfigureAwait(false) ?? new List<DetalleTransferenciaBuscarDto>();
        }

        public async Task<List<DetalleTransferenciaConfirmarDto>> ObtenerParaConfirmar(int codtransferencia, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-transferencia/obtener-confirmar?codtransferencia={codtransferencia}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DetalleTransferenciaConfirmarDto>>().ConfigureAwait(false) ?? new List<DetalleTransferenciaConfirmarDto>();
        }

        public async Task<List<DetalleTransferenciaBuscar3Dto>> ObtenerTodosParaBuscar3(int codtransferencia, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-transferencia/obtener-buscar3?codtransferencia={codtransferencia}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<DetalleTransferenciaBuscar3Dto>>().ConfigureAwait(false) ?? new List<DetalleTransferenciaBuscar3Dto>();
        }

        public async Task<bool> ExisteReg(int registro, string codtransferencia, int codempresa)
        {
            // codtransferencia is the only string key in this client, so it is escaped, and null
            // is sent as an empty value; for example "A B" goes out as A%20B.
            using var resp = await _http.GetAsync($"api/detalle-transferencia/existe?registro={registro}&codtransferencia={Uri.EscapeDataString(codtransferencia ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(DetalleTransferenciaAgregarInputDto input)
        {
            // PostAsJsonAsync serializes the input, including the header fields and the nested
            // Detalle, as the request body; only the status is checked and nothing is read back.
            using var resp = await _http.PostAsJsonAsync("api/detalle-transferencia/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(DetalleTransferenciaDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-transferencia/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ModificarOP(DetalleTransferenciaModificarOPInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-transferencia/modificar-op", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int codtransferencia, int codempresa)
        {
            // The keys travel in the query string and the content is null, so this POST carries no
            // body.
            using var resp = await _http.PostAsync($"api/detalle-transferencia/eliminar?codtransferencia={codtransferencia}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
