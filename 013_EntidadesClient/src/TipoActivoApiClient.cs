/*
 * Implements ITipoActivoService over HTTP, sending each call to a relative path under
 * api/tipo-activo, so the HttpClient it is given needs a BaseAddress. Query-string values are
 * escaped with Uri.EscapeDataString and results are read back as JSON. EnsureSuccessStatusCode
 * turns non-success statuses into HttpRequestException, except where a method checks a status
 * first.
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
    /// Cliente API para operaciones de TipoActivo
    /// </summary>
    public class TipoActivoApiClient : ITipoActivoService
    {
        private readonly HttpClient _http;
        public TipoActivoApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// Rejects a null client at construction so later calls can use _http without checks; the
        /// parameterless constructor passes the shared HttpFactory.Instance.
        /// </summary>
        public TipoActivoApiClient(HttpClient http) => _http = http ?? throw new ArgumentNullException(nameof(http));

        public async Task<TipoActivoDto?> Top1(string codtipo, int codempresa)
        {
            // A null code is sent as an empty value, and other codes are escaped, so codtipo "A B"
            // goes out as codtipo=A%20B.
            using var resp = await _http.GetAsync($"api/tipo-activo/top1?codtipo={Uri.EscapeDataString(codtipo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // Only Top1 treats 404 and 400 as not found and returns null; every other method here
            // lets those statuses throw.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest)
                return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<TipoActivoDto?>().ConfigureAwait(false);
        }

        public async Task<List<TipoActivoDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/tipo-activo/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers get an empty list rather than
            // null for that case.
            return await resp.Content.ReadFromJsonAsync<List<TipoActivoDto>>().ConfigureAwait(false) ?? new List<TipoActivoDto>();
        }

        public async Task<bool> ExisteReg(string codtipo, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/tipo-activo/existe?codtipo={Uri.EscapeDataString(codtipo ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<List<TipoActivoBuscarDto>> Buscar(TipoActivoBuscarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/tipo-activo/buscar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<TipoActivoBuscarDto>>().ConfigureAwait(false) ?? new List<TipoActivoBuscarDto>();
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http.GetAsync($"api/tipo-activo/cantreg?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<TipoActivoGuardarResultDto> Guardar(TipoActivoGuardarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/tipo-activo/guardar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var result = await resp.Content.ReadFromJsonAsync<TipoActivoGuardarResultDto>().ConfigureAwait(false);
            // A success status with a null body still produces a failure result, marked with
            // PasoQueFallo "respuesta", instead of null; HTTP error statuses have already thrown
            // before this point.
            return result ?? new TipoActivoGuardarResultDto { Success = false, Error = "Respuesta vacia del servidor.", PasoQueFallo = "respuesta" };
        }

        public async Task Eliminar(string codtipo, int codempresa)
        {
            // POST with no body, carrying both keys in the query string.
            using var resp = await _http.PostAsync($"api/tipo-activo/eliminar?codtipo={Uri.EscapeDataString(codtipo ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
