/*
 * Implements IActivoService over HTTP, with one method per asset endpoint under api/activo. Simple
 * lookups build query strings from the arguments, escaping codactivo with Uri.EscapeDataString and
 * sending a null code as empty. Multi-field inputs and records are posted as JSON. Each response
 * is disposed after reading, and a non-success status throws HttpRequestException through
 * EnsureSuccessStatusCode. The one exception is Top1, which first turns 404 and 400 into a null
 * result.
 */
namespace Entidades.Client
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Text.Json;
    using System.Threading.Tasks;
    using Entidades.Contracts.Dtos;
    using Entidades.Contracts.Services;

    /// <summary>
    /// Cliente HTTP para IActivoService.
    /// </summary>
    public class ActivoApiClient : IActivoService
    {
        /// <summary>
        /// Every URL below is relative, so this client needs a BaseAddress.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless form uses the shared HttpFactory.Instance client.
        /// </summary>
        public ActivoApiClient() : this(HttpFactory.Instance) { }

        public ActivoApiClient(HttpClient http)
        {
            // A null client is rejected at construction rather than on the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<ActivoDto> Top1(string codactivo, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/activo/top1?codactivo={Uri.EscapeDataString(codactivo ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);

            // Not-found and bad-request both mean no record, so the caller receives null instead
            // of an exception. Any other non-success status still throws on the next line.
            if (resp.StatusCode == HttpStatusCode.NotFound ||
                resp.StatusCode == HttpStatusCode.BadRequest)
                return null;

            resp.EnsureSuccessStatusCode();
            // A JSON null body also yields null here, with no fallback object.
            return await resp.Content.ReadFromJsonAsync<ActivoDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/activo/cant-reg?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // Value-type results, such as this count and the two bool checks, have no null
            // fallback.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<ActivoDto>> ObtenerTodos(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/activo/obtener-todos?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so callers never need a null check. Buscar
            // and the report methods do the same.
            return await resp.Content.ReadFromJsonAsync<List<ActivoDto>>().ConfigureAwait(false)
                   ?? new List<ActivoDto>();
        }

        public async Task<ActivoPaginadoResultDto> ObtenerTodosPaginado(ActivoPaginadoInputDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/activo/obtener-todos-paginado", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body becomes zero pages with an empty row list, which
            // Activo.ObtenerTodosPaginado then passes back to its caller.
            return await resp.Content.ReadFromJsonAsync<ActivoPaginadoResultDto>().ConfigureAwait(false)
                   ?? new ActivoPaginadoResultDto { totalPaginas = 0, filas = new List<ActivoDto>() };
        }

        public async Task<ActivoPosicionDto> ObtenerPosicion(string codactivo, int codempresa, int registrosPagina)
        {
            using var resp = await _http
                .GetAsync($"api/activo/obtener-posicion?codactivo={Uri.EscapeDataString(codactivo ?? "")}&codempresa={codempresa}&registrosPagina={registrosPagina}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body gives a position DTO holding its default values.
            return await resp.Content.ReadFromJsonAsync<ActivoPosicionDto>().ConfigureAwait(false)
                   ?? new ActivoPosicionDto();
        }

        public async Task<bool> ExisteReg(string codactivo, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/activo/existe?codactivo={Uri.EscapeDataString(codactivo ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> TieneDepreciaciones(string codactivo, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/activo/tiene-depreciaciones?codactivo={Uri.EscapeDataString(codactivo ?? "")}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task Agregar(ActivoDto input)
        {
            // The response body is ignored; only the status code matters here and in Modificar.
            using var resp = await _http.PostAsJsonAsync("api/activo/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(ActivoDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/activo/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string codactivo, int codempresa)
        {
            // Deletion is a POST with the keys in the query string and no body content.
            using var resp = await _http
                .PostAsync($"api/activo/eliminar?codactivo={Uri.EscapeDataString(codactivo ?? "")}&codempresa={codempresa}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<List<ActivoDto>> Buscar(ActivoBuscarInputDto input)
        {
            using var resp = await _http
                .PostAsJsonAsync("api/activo/buscar", input)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<ActivoDto>>().ConfigureAwait(false)
                   ?? new List<ActivoDto>();
        }

        public async Task<List<ActivoReporteDto>> ObtenerReporteActivos(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/activo/reporte-activos?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<ActivoReporteDto>>().ConfigureAwait(false)
                   ?? new List<ActivoReporteDto>();
        }

        public async Task<List<ActivoDepreciacionReporteDto>> ObtenerReporteDepreciacion(int mes, int anio, int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/activo/reporte-depreciacion?mes={mes}&anio={anio}&codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<ActivoDepreciacionReporteDto>>().ConfigureAwait(false)
                   ?? new List<ActivoDepreciacionReporteDto>();
        }
    }
}
