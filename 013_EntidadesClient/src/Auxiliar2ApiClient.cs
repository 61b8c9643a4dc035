/*
 * Implements IAuxiliar2Service by sending each call as an HTTP request to a path under
 * api/auxiliar2 and reading the JSON reply as an Auxiliar2Dto, a list of them, an int, a bool or a
 * string. Lookups and deletions carry codigo, tipo and codempresa in the query, while Agregar and
 * Modificar post the DTO as a JSON body. Each response is disposed before the method returns. A
 * non-success status throws HttpRequestException through EnsureSuccessStatusCode; Top1 is the one
 * method that turns 404 and 400 into null.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Collections.Generic;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class Auxiliar2ApiClient : IAuxiliar2Service
    {
        /// <summary>
        /// Every call uses this client with relative paths, so it must carry a BaseAddress or
        /// HttpClient rejects the request.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Passes HttpFactory.Instance to the other constructor, so a null there throws
        /// ArgumentNullException as well.
        /// </summary>
        public Auxiliar2ApiClient() : this(HttpFactory.Instance) { }

        public Auxiliar2ApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<Auxiliar2Dto> Top1(string codigo, string tipo, int codempresa)
        {
            // Null strings become empty because Uri.EscapeDataString rejects null. Escaping keeps
            // reserved characters inside one value, so codigo "A B&C" is sent as "A%20B%26C"
            // rather than starting a new parameter.
            using (var resp = await _http.GetAsync(
                $"api/auxiliar2/top1?codigo={Uri.EscapeDataString(codigo ?? string.Empty)}&tipo={Uri.EscapeDataString(tipo ?? string.Empty)}&codempresa={codempresa}").ConfigureAwait(false))
            {
                // Callers get null for both not found and bad request, and any other failure
                // throws below. A 200 reply whose body is JSON null also yields null.
                if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                    return null;

                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<Auxiliar2Dto>().ConfigureAwait(false);
            }
        }

        public async Task<int> CantReg(string tipo, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/auxiliar2/cant-reg?tipo={Uri.EscapeDataString(tipo ?? string.Empty)}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
            }
        }

        public async Task<bool> ExisteReg(string codigo, string tipo, int codempresa)
        {
            using (var resp = await _http.GetAsync(
                $"api/auxiliar2/existe?codigo={Uri.EscapeDataString(codigo ?? string.Empty)}&tipo={Uri.EscapeDataString(tipo ?? string.Empty)}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }

        public async Task<List<Auxiliar2Dto>> ObtenerTodos(string tipo, int codempresa)
        {
            using (var resp = await _http.GetAsync($"api/auxiliar2/obtener-todos?tipo={Uri.EscapeDataString(tipo ?? string.Empty)}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null body becomes an empty list, but unlike Top1 a 404 or 400 throws
                // here.
                return await resp.Content.ReadFromJsonAsync<List<Auxiliar2Dto>>().ConfigureAwait(false)
                       ?? new List<Auxiliar2Dto>();
            }
        }

        public async Task Agregar(Auxiliar2Dto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/auxiliar2/agregar", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(Auxiliar2Dto input)
        {
            using (var resp = await _http.PostAsJsonAsync("api/auxiliar2/modificar", input).ConfigureAwait(false))
                resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codigo, string tipo, int codempresa)
        {
            using (var resp = await _http.PostAsync(
                $"api/auxiliar2/eliminar?codigo={Uri.EscapeDataString(codigo ?? string.Empty)}&tipo={Uri.EscapeDataString(tipo ?? string.Empty)}&codempresa={codempresa}", null).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
            }
        }

        public async Task<string> ObtenerUltnum(string anio, string tipo1, int codempresa)
        {
            using (var resp = await _http.GetAsync(
                $"api/auxiliar2/ultnum?anio={Uri.EscapeDataString(anio ?? string.Empty)}&tipo1={Uri.EscapeDataString(tipo1 ?? string.Empty)}&codempresa={codempresa}").ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                // A JSON null reply is mapped to the string "0".
                return await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false) ?? "0";
            }
        }

        public async Task<bool> FechaDentroDeRango(string codigo, string tipo, int codempresa, DateTime fecha)
        {
            // FormattableString.Invariant formats codempresa and fecha with the invariant culture,
            // so the date is sent as year-month-day whatever the machine's culture, and the time
            // of day is dropped.
            using (var resp = await _http.GetAsync(
                FormattableString.Invariant($"api/auxiliar2/fecha-rango?codigo={Uri.EscapeDataString(codigo ?? string.Empty)}&tipo={Uri.EscapeDataString(tipo ?? string.Empty)}&codempresa={codempresa}&fecha={fecha:yyyy-MM-dd}")).ConfigureAwait(false))
            {
                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
            }
        }
    }
}
