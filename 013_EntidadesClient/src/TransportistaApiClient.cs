/*
 * Implements the transporter service contract by calling a remote HTTP API. Each method builds a
 * relative URL under api/transportista, sends it through the one injected HttpClient, and turns
 * the JSON body into the return type. Reads use GET with query-string arguments. Inserts, updates
 * and searches POST a JSON body. Deletion POSTs an empty request with the key in the query string.
 * A non-success status surfaces as HttpRequestException from EnsureSuccessStatusCode, except in
 * Top1, which maps 404 and 400 to null.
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
    /// Implementación del cliente HTTP para la API de transportistas.
    /// Mantiene el contrato equivalente a <see cref="ITransportistaService"/>.
    /// </summary>
    public class TransportistaApiClient : ITransportistaService
    {
        /// <summary>
        /// Shared by every call. The relative paths below resolve against this client's
        /// BaseAddress, so the HttpClient passed in must have one set.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Falls back to the HttpClient exposed by HttpFactory.Instance.
        /// </summary>
        public TransportistaApiClient() : this(HttpFactory.Instance) { }

        public TransportistaApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        // -----------------------------
        // Lecturas (GET)
        // -----------------------------
        public async Task<TransportistaDto?> Top1(string codtransportista, int codempresa)
        {
            // A null code is sent as an empty value, because Uri.EscapeDataString throws on null.
            // The escaping keeps spaces or an ampersand from splitting the query, so "A 1&2"
            // travels as "A%201%262".
            using var resp = await _http.GetAsync($"api/transportista/top1?codtransportista={Uri.EscapeDataString(codtransportista ?? "")}&codempresa={codempresa}")
                                        .ConfigureAwait(false);
            // Not found and bad request both come back to the caller as null, meaning no record;
            // any other failure status still throws on the next line.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<TransportistaDto?>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/transportista/cant-reg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // An empty or non-numeric body makes deserialization throw rather than return 0.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<TransportistaListaDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/transportista/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers can iterate without a null check.
            return await resp.Content.ReadFromJsonAsync<List<TransportistaListaDto>>().ConfigureAwait(false) ?? new List<TransportistaListaDto>();
        }

        public async Task<List<TransportistaCboDto>> Cbo(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/transportista/cbo?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<TransportistaCboDto>>().ConfigureAwait(false) ?? new List<TransportistaCboDto>();
        }

        public async Task<bool> ExisteReg(string codtransportista, int codempresa)
        {
            // Unlike Top1, a 404 or 400 here throws instead of returning false.
            using var resp = await _http.GetAsync($"api/transportista/existe?codtransportista={Uri.EscapeDataString(codtransportista ?? "")}&codempresa={codempresa}")
                                        .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<string> ObtenerUltnum(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/transportista/obtener-ultnum?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body is returned as the string "0".
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
        }

        public async Task<string> ObtenerCodPorIdentificacion(string identificacion, string codExcluir, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/transportista/cod-por-identificacion?identificacion={Uri.EscapeDataString(identificacion ?? "")}&codExcluir={Uri.EscapeDataString(codExcluir ?? "")}&codempresa={codempresa}")
                                        .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body yields an empty string, so callers compare against "" rather than
            // null.
            return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "";
        }

        // -----------------------------
        // Escrituras (POST/DELETE)
        // -----------------------------
        public async Task Agregar(TransportistaDto input)
        {
            // The DTO is serialized as JSON in the request body. The response body is ignored and
            // only the status is checked.
            using var resp = await _http.PostAsJsonAsync("api/transportista/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(TransportistaDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/transportista/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codtransportista, int codempresa)
        {
            // The key goes in the query string, escaped as in Top1, and the request carries no
            // body.
            using var resp = await _http
                .PostAsync($"api/transportista/eliminar?codtransportista={Uri.EscapeDataString(codtransportista ?? "")}&codempresa={codempresa}", content: null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        // -----------------------------
        // Búsqueda
        // -----------------------------
        public async Task<List<TransportistaListaDto>> Buscar(TransportistaBuscarInputDto input)
        {
            // Search filters travel as a JSON body rather than in the query string, and a null
            // result becomes an empty list.
            using var resp = await _http.PostAsJsonAsync("api/transportista/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<TransportistaListaDto>>().ConfigureAwait(false) ?? new List<TransportistaListaDto>();
        }
    }
}
