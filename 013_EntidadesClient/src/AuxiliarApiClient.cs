/*
 * Implements IAuxiliarService over HTTP: each method sends a GET or POST to a path under
 * api/auxiliar and reads the JSON reply as AuxiliarDto, AuxiliarCboDto or AuxiliarCboProvinciaDto
 * lists, single records, an int, a bool or a string. Single-record lookups go through GetSingle
 * and the GET list queries through GetList. Both helpers turn 404 and 400 into null or an empty
 * list and throw HttpRequestException on other failures. Counts, existence checks, ObtenerUltnum,
 * Buscar and the writes call the client directly, so they throw on any non-success status. Query
 * values are escaped one by one, and null strings are sent as empty.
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
    public class AuxiliarApiClient : IAuxiliarService
    {
        /// <summary>
        /// One client serves all calls, and the paths are relative, so it must carry a BaseAddress.
        /// </summary>
        private readonly HttpClient _http;

        public AuxiliarApiClient() : this(HttpFactory.Instance) { }

        public AuxiliarApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Top1, Top1ConTipo2 and Top1PorDescripcion differ only in the path and in whether they
        /// send tipo2 and descripcion. Each returns null when the server answers 404 or 400.
        /// </summary>
        public Task<AuxiliarDto> Top1(string codigo, string tipo1, int codempresa)
            => GetSingle($"api/auxiliar/top1?codigo={Uri.EscapeDataString(codigo ?? string.Empty)}&tipo1={Uri.EscapeDataString(tipo1 ?? string.Empty)}&codempresa={codempresa}");

        public Task<AuxiliarDto> Top1ConTipo2(string codigo, string tipo1, string tipo2, int codempresa)
            => GetSingle($"api/auxiliar/top1-con-tipo2?codigo={Uri.EscapeDataString(codigo ?? string.Empty)}&tipo1={Uri.EscapeDataString(tipo1 ?? string.Empty)}&tipo2={Uri.EscapeDataString(tipo2 ?? string.Empty)}&codempresa={codempresa}");

        public Task<AuxiliarDto> Top1PorDescripcion(string codigo, string tipo1, string tipo2, string descripcion, int codempresa)
            => GetSingle($"api/auxiliar/top1-por-descripcion?codigo={Uri.EscapeDataString(codigo ?? string.Empty)}&tipo1={Uri.EscapeDataString(tipo1 ?? string.Empty)}&tipo2={Uri.EscapeDataString(tipo2 ?? string.Empty)}&descripcion={Uri.EscapeDataString(descripcion ?? string.Empty)}&codempresa={codempresa}");

        /// <summary>
        /// Does not go through a helper, so a 404 or 400 here throws instead of returning 0.
        /// </summary>
        public async Task<int> CantReg(string tipo1, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/auxiliar/cantreg?tipo1={Uri.EscapeDataString(tipo1 ?? string.Empty)}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        public async Task<bool> ExisteReg(string codigo, string tipo1, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/auxiliar/existe?codigo={Uri.EscapeDataString(codigo ?? string.Empty)}&tipo1={Uri.EscapeDataString(tipo1 ?? string.Empty)}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Sends the same keys and reads the same reply type as ExisteReg, but to a different
        /// endpoint.
        /// </summary>
        public async Task<bool> ExisteRegPronosticos(string codigo, string tipo1, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/auxiliar/existe-pronosticos?codigo={Uri.EscapeDataString(codigo ?? string.Empty)}&tipo1={Uri.EscapeDataString(tipo1 ?? string.Empty)}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public Task<List<AuxiliarDto>> ObtenerTodos(string tipo1, int codempresa)
            => GetList<AuxiliarDto>($"api/auxiliar/obtener-todos?tipo1={Uri.EscapeDataString(tipo1 ?? string.Empty)}&codempresa={codempresa}");

        public Task<List<AuxiliarDto>> ObtenerTodos2(string tipo1, string tipo2, int codempresa)
            => GetList<AuxiliarDto>($"api/auxiliar/obtener-todos2?tipo1={Uri.EscapeDataString(tipo1 ?? string.Empty)}&tipo2={Uri.EscapeDataString(tipo2 ?? string.Empty)}&codempresa={codempresa}");

        public Task<List<AuxiliarDto>> ObtenerTodos3(string descripcion, string tipo1, string tipo2, int codempresa)
            => GetList<AuxiliarDto>($"api/auxiliar/obtener-todos3?descripcion={Uri.EscapeDataString(descripcion ?? string.Empty)}&tipo1={Uri.EscapeDataString(tipo1 ?? string.Empty)}&tipo2={Uri.EscapeDataString(tipo2 ?? string.Empty)}&codempresa={codempresa}");

        public Task<List<AuxiliarCboDto>> Cbo1(string tipo1, int codempresa)
            => GetList<AuxiliarCboDto>($"api/auxiliar/cbo1?tipo1={Uri.EscapeDataString(tipo1 ?? string.Empty)}&codempresa={codempresa}");

        public Task<List<AuxiliarCboDto>> CboAuxContable(string tipo1, int codempresa)
            => GetList<AuxiliarCboDto>($"api/auxiliar/cbo-aux-contable?tipo1={Uri.EscapeDataString(tipo1 ?? string.Empty)}&codempresa={codempresa}");

        /// <summary>
        /// CboPaises and ObtenerDestinos send no codempresa or filter; their requests have no query
        /// string at all.
        /// </summary>
        public Task<List<AuxiliarCboDto>> CboPaises()
            => GetList<AuxiliarCboDto>($"api/auxiliar/cbo-paises");

        public Task<List<AuxiliarCboDto>> ObtenerDestinos()
            => GetList<AuxiliarCboDto>($"api/auxiliar/destinos");

        public Task<List<AuxiliarCboDto>> Cbo2(string tipo1, string tipo2, int codempresa)
            => GetList<AuxiliarCboDto>($"api/auxiliar/cbo2?tipo1={Uri.EscapeDataString(tipo1 ?? string.Empty)}&tipo2={Uri.EscapeDataString(tipo2 ?? string.Empty)}&codempresa={codempresa}");

        /// <summary>
        /// The only list call whose items deserialize as AuxiliarCboProvinciaDto, so the JSON item
        /// shape must match that type.
        /// </summary>
        public Task<List<AuxiliarCboProvinciaDto>> Cbo3(string descripcion, string tipo1, string tipo2, int codempresa)
            => GetList<AuxiliarCboProvinciaDto>($"api/auxiliar/cbo3?descripcion={Uri.EscapeDataString(descripcion ?? string.Empty)}&tipo1={Uri.EscapeDataString(tipo1 ?? string.Empty)}&tipo2={Uri.EscapeDataString(tipo2 ?? string.Empty)}&codempresa={codempresa}");

        public async Task<string> ObtenerUltnum(string tipo1, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/auxiliar/ultnum?tipo1={Uri.EscapeDataString(tipo1 ?? string.Empty)}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null reply becomes the string "0".
                return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
            }
        }

        /// <summary>
        /// Sends the whole filter object as the JSON body. A JSON null reply becomes an empty list,
        /// but unlike the GET lists a 404 or 400 throws.
        /// </summary>
        public async Task<List<AuxiliarDto>> Buscar(AuxiliarBuscarInputDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/auxiliar/buscar", input).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<AuxiliarDto>>().ConfigureAwait(false)
                       ?? new List<AuxiliarDto>();
            }
        }

        /// <summary>
        /// Gets the url and returns null on 404 or 400. It throws on any other failure and
        /// otherwise deserializes one AuxiliarDto, which is also null when the body is JSON null.
        /// </summary>
        private async Task<AuxiliarDto> GetSingle(string url)
        {
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return null;

                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<AuxiliarDto>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Callers never get null from this helper: 404, 400 and a JSON null body all produce a new
        /// empty List&lt;T&gt;, while other failures throw through EnsureSuccessStatusCode. T must
        /// match the JSON item shape returned for the url.
        /// </summary>
        private async Task<List<T>> GetList<T>(string url)
        {
            using (var resp = await _http.GetAsync(url).ConfigureAwait(false))
            {
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return new List<T>();

                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<List<T>>().ConfigureAwait(false)
                       ?? new List<T>();
            }
        }

        public async Task Agregar(AuxiliarWriteDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/auxiliar/agregar", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(AuxiliarWriteDto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/auxiliar/modificar", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codigo, string tipo1, int codempresa)
        {
            // The POST carries its keys in the query and sends no body.
            using (var resp = await _http.PostAsync(
                $"api/auxiliar/eliminar?codigo={Uri.EscapeDataString(codigo ?? string.Empty)}&tipo1={Uri.EscapeDataString(tipo1 ?? string.Empty)}&codempresa={codempresa}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }
    }
}
