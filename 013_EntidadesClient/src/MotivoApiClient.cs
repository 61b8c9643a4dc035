/*
 * Implements IMotivoService by sending each call as an HTTP request to an api/motivo endpoint and
 * turning the JSON reply into the return value. Non-success statuses throw HttpRequestException
 * through EnsureSuccessStatusCode, except in Top1, which returns null for 404 and 400. List
 * results fall back to an empty list when the body is JSON null, and ObtenerUltnum falls back to
 * "0". Each response is disposed once its body has been read.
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
    public class MotivoApiClient : IMotivoService
    {
        /// <summary>
        /// The request paths below are relative, so this client needs a BaseAddress for them to
        /// resolve against.
        /// </summary>
        private readonly HttpClient _http;

        public MotivoApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// Rejecting null here means no later call needs to check _http.
        /// </summary>
        public MotivoApiClient(HttpClient http) { _http = http ?? throw new ArgumentNullException(nameof(http)); }

        /// <summary>
        /// ConfigureAwait(false) keeps the continuations off the caller's synchronization context.
        /// </summary>
        public async Task<MotivoDto> Top1(string codmotivo, int codempresa)
        {
            // A null codmotivo is sent as an empty value. Escaping stops characters such as & or
            // spaces from breaking the query; for example, "A B" is sent as "A%20B".
            using (var resp = await _http.GetAsync(
                $"api/motivo/top1?codmotivo={Uri.EscapeDataString(codmotivo ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                // These statuses are checked before EnsureSuccessStatusCode so they give null
                // instead of an exception. Other failures, such as 500, still throw.
                if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                    resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                    return null;
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<MotivoDto>().ConfigureAwait(false);
            }
        }

        public async Task<int> CantReg(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/motivo/cant-reg?codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // If the body is not a JSON number, deserialization throws instead of returning 0.
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        public async Task<List<MotivoListaDto>> ObtenerTodos(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/motivo/obtener-todos?codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // Callers get an empty list, never null, when the server answers with JSON null.
                return await resp.Content.ReadFromJsonAsync<List<MotivoListaDto>>().ConfigureAwait(false)
                       ?? new List<MotivoListaDto>();
            }
        }

        public async Task<List<MotivoCboDto>> Cbo(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/motivo/cbo?codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<MotivoCboDto>>().ConfigureAwait(false)
                       ?? new List<MotivoCboDto>();
            }
        }

        public async Task<bool> ExisteReg(string codmotivo, int codempresa)
        {
            using (var resp = await _http.GetAsync(
                $"api/motivo/existe?codmotivo={Uri.EscapeDataString(codmotivo ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<string> ObtenerUltnum(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/motivo/obtener-ultnum?codempresa={codempresa}")
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // "0" is returned when the body is JSON null.
                return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
            }
        }

        public async Task Agregar(MotivoDto input)
        {
            // The DTO is serialized as the JSON request body, and only the success status is
            // checked.
            using (var resp = await _http.PostAsJsonAsync("api/motivo/agregar", input)
                .ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(MotivoDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/motivo/modificar", input)
                .ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codmotivo, int codempresa)
        {
            // This is a POST with no body; both keys travel in the query string.
            using (var resp = await _http.PostAsync(
                $"api/motivo/eliminar?codmotivo={Uri.EscapeDataString(codmotivo ?? "")}&codempresa={codempresa}", null)
                .ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task<List<MotivoListaDto>> Buscar(MotivoBuscarInputDto input)
        {
            // POST is used here so the search criteria can travel as a JSON body.
            using (var resp = await _http.PostAsJsonAsync("api/motivo/buscar", input)
                .ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<MotivoListaDto>>().ConfigureAwait(false)
                       ?? new List<MotivoListaDto>();
            }
        }
    }
}
