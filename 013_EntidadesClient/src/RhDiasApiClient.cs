/*
 * Implements IRhDiasService over HTTP against routes under api/rh-dias. It uses an HttpClient that
 * is passed in or taken from HttpFactory.Instance, and relative paths resolve against that
 * client's base address. Reads are GET requests with query-string parameters whose JSON bodies are
 * parsed back. Add and modify post the DTO as JSON, and delete posts with no body. Every method
 * except Top1 throws on a non-success status through EnsureSuccessStatusCode.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class RhDiasApiClient : IRhDiasService
    {
        private readonly HttpClient _http;
        public RhDiasApiClient() : this(HttpFactory.Instance) { }
        public RhDiasApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<RhDiasDto?> Top1(DateTime fecha, int codempresa)
        {
            // Dates go out in round-trip "o" format and are escaped, because that text has colons
            // and may carry an offset whose plus sign a query string would otherwise read as a
            // space.
            using var resp = await _http
                .GetAsync($"api/rh-dias/top1?fecha={Uri.EscapeDataString(fecha.ToString("o"))}&codempresa={codempresa}")
                .ConfigureAwait(false);

            // Not found and bad request both become null, meaning no row, instead of an exception.
            // Any other failure code still throws below.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound ||
                resp.StatusCode == System.Net.HttpStatusCode.BadRequest)
            {
                return null;
            }

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RhDiasDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/rh-dias/cant-reg?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<bool> ExisteReg(DateTime fecha, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/rh-dias/existe?fecha={Uri.EscapeDataString(fecha.ToString("o"))}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<List<RhDiasListaDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/rh-dias/obtener-todos?codempresa={codempresa}")
                .ConfigureAwait(false);

            resp.EnsureSuccessStatusCode();
            // A JSON null body deserializes to null, so an empty list is returned instead and
            // callers can iterate the result directly.
            return await resp.Content.ReadFromJsonAsync<List<RhDiasListaDto>>().ConfigureAwait(false)
                   ?? new List<RhDiasListaDto>();
        }

        public async Task<List<RhDiasDto>> ObtenerPorAnio(int anio, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/rh-dias/obtener-por-anio?anio={anio}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<RhDiasDto>>().ConfigureAwait(false)
                   ?? new List<RhDiasDto>();
        }

        public async Task<List<RhDiasDto>> ObtenerTodosCriterio(string criterio, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/rh-dias/obtener-todos-criterio?criterio={Uri.EscapeDataString(criterio ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<RhDiasDto>>().ConfigureAwait(false)
                   ?? new List<RhDiasDto>();
        }

        public async Task Agregar(RhDiasDto input)
        {
            // Only the status is checked; the response content is never read.
            using var resp = await _http.PostAsJsonAsync("api/rh-dias/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(DateTime fechaKey, int codempresaKey, RhDiasDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync($"api/rh-dias/modificar?fechaKey={Uri.EscapeDataString(fechaKey.ToString("o"))}&codempresaKey={codempresaKey}", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(DateTime fecha, int codempresa)
        {
            using var resp = await _http
                .PostAsync($"api/rh-dias/eliminar?fecha={Uri.EscapeDataString(fecha.ToString("o"))}&codempresa={codempresa}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
