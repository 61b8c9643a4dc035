/*
 * Implements IICEService by sending HTTP requests to relative api/ice routes through a single
 * HttpClient. Queries are GETs with their arguments in the query string, and writes are POSTs.
 * Each call disposes its response and lets EnsureSuccessStatusCode throw on any non-2xx status
 * before the body is read. When the server returns JSON null, object results become a blank
 * ICEDto, list results become an empty list, and string results become "0".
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
    /// <summary>Cliente HTTP del catálogo ICE.</summary>
    public class ICEApiClient : IICEService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Chains to the injecting constructor with HttpFactory.Instance, so every client built
        /// this way sends through that HttpClient and resolves the relative routes against its
        /// configuration.
        /// </summary>
        public ICEApiClient() : this(HttpFactory.Instance) { }

        public ICEApiClient(HttpClient http)
        {
            // Rejects null here, so a missing client fails at construction instead of at the first
            // request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<ICEDto> Top1(string codICE, int codempresa)
        {
            // Uri.EscapeDataString keeps reserved characters from splitting the query. For
            // example, codICE "A&B" is sent as "A%26B". The ?? "" guard is needed because
            // EscapeDataString throws on null, so a null code is sent as an empty value.
            using (var resp = await _http.GetAsync($"api/ice/top1?codICE={Uri.EscapeDataString(codICE ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                // A non-success status throws HttpRequestException here, so the body is never
                // parsed for error responses and the caller sees the exception.
                resp.EnsureSuccessStatusCode();
                var o = await resp.Content.ReadFromJsonAsync<ICEDto>().ConfigureAwait(false);
                // A JSON null body becomes an ICEDto with empty strings and zero numbers, so
                // callers never get null. Note that its codempresa is 0, not the company that was
                // requested.
                if (o == null) o = new ICEDto { codICE = "", nombre = "", porcentaje = 0, tasa = 0, codempresa = 0 };
                return o;
            }
        }

        public async Task<int> CantReg(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/ice/cant-reg?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // Deserialized straight into int with no fallback; the value is whatever count the
                // server returns.
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        public async Task<List<ICEListaDto>> ObtenerTodos(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/ice/obtener-todos?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null becomes an empty list, so callers can enumerate the result without a
                // null check.
                return (await resp.Content.ReadFromJsonAsync<List<ICEListaDto>>().ConfigureAwait(false)) ?? new List<ICEListaDto>();
            }
        }

        public async Task<List<ICESubGrupoDto>> CboSubGrupo(int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/ice/cbo-sub-grupo?codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<List<ICESubGrupoDto>>().ConfigureAwait(false)) ?? new List<ICESubGrupoDto>();
            }
        }

        /// <summary>
        /// Only nombre goes through escaping; codempresa is an int and is formatted straight into
        /// the query.
        /// </summary>
        public async Task<string> ObtenerUltnum(int codempresa, string nombre)
        {
            using (var resp = await _http.GetAsync($"api/ice/obtener-ult-num?codempresa={codempresa}&nombre={Uri.EscapeDataString(nombre ?? "")}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null yields the string "0" rather than null, which is the same default
                // used by ObtCodigo.
                return (await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false)) ?? "0";
            }
        }

        public async Task<string> ObtCodigo(string porcentaje, int codempresa)
        {
            // porcentaje travels as an escaped string, so its decimal format is whatever the
            // caller passes. For example, "12.5" and "12,5" reach the server as different values.
            using (var resp = await _http.GetAsync($"api/ice/obt-codigo?porcentaje={Uri.EscapeDataString(porcentaje ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false)) ?? "0";
            }
        }

        public async Task<List<ICESubGrupoDto>> CboSubGrupoUnico(string nombre, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/ice/cbo-sub-grupo-unico?nombre={Uri.EscapeDataString(nombre ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<List<ICESubGrupoDto>>().ConfigureAwait(false)) ?? new List<ICESubGrupoDto>();
            }
        }

        public async Task<List<ICEGrupoDto>> ObtenerTodosGrupo(string nombre, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/ice/obtener-todos-grupo?nombre={Uri.EscapeDataString(nombre ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return (await resp.Content.ReadFromJsonAsync<List<ICEGrupoDto>>().ConfigureAwait(false)) ?? new List<ICEGrupoDto>();
            }
        }

        /// <summary>
        /// Sends the same codICE and codempresa query pair as Top1 and ExistenMovimientos, but to
        /// the existe route, and reads a bare boolean.
        /// </summary>
        public async Task<bool> ExisteReg(string codICE, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/ice/existe?codICE={Uri.EscapeDataString(codICE ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // Reads a bare JSON boolean with no fallback; an HTTP error throws at the line
                // before instead of returning false.
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<bool> ExistenMovimientos(string codICE, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/ice/existen-movimientos?codICE={Uri.EscapeDataString(codICE ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<bool> ExisteRegDescri(string nombre, string porcentaje, int codempresa)
        {
            // Both text arguments are escaped separately, and null ones are sent as empty values.
            using (var resp = await _http.GetAsync($"api/ice/existe-descri?nombre={Uri.EscapeDataString(nombre ?? "")}&porcentaje={Uri.EscapeDataString(porcentaje ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<bool> ExisteReg2(string nombre, string codICE, int codempresa)
        {
            // nombre comes before codICE in this signature, which is the reverse of the order
            // ExisteReg and Top1 take their code.
            using (var resp = await _http.GetAsync($"api/ice/existe2?nombre={Uri.EscapeDataString(nombre ?? "")}&codICE={Uri.EscapeDataString(codICE ?? "")}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task Agregar(ICEDto input)
        {
            // PostAsJsonAsync sends input as the JSON body. Only the status is checked and no
            // response body is read.
            using (var resp = await _http.PostAsJsonAsync("api/ice/agregar", input).ConfigureAwait(false)) { resp.EnsureSuccessStatusCode(); }
        }

        public async Task Modificar(ICEDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/ice/modificar", input).ConfigureAwait(false)) { resp.EnsureSuccessStatusCode(); }
        }

        public async Task Eliminar(string codICE, int codempresa)
        {
            // Sends a POST with no body; the key and the company go only in the query string.
            using (var resp = await _http.PostAsync($"api/ice/eliminar?codICE={Uri.EscapeDataString(codICE ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false))
            { resp.EnsureSuccessStatusCode(); }
        }
    }
}
