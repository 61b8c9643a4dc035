/*
 * Implements ICentroCostoDistribuidoService over HTTP. Each method builds a relative URL under
 * api/centro-costo-distribuido, uses GET for reads and POST for writes, and calls
 * EnsureSuccessStatusCode, so any non-success status surfaces as HttpRequestException. Text query
 * values are escaped and numbers are inserted as they are. Reads deserialize JSON and replace a
 * null body with an empty list or an empty result object, except ValorTotal. The parameterless
 * constructor uses HttpFactory.Instance, so relative URLs resolve against that client's base
 * address.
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
    public class CentroCostoDistribuidoApiClient : ICentroCostoDistribuidoService
    {
        private readonly HttpClient _http;

        public CentroCostoDistribuidoApiClient() : this(HttpFactory.Instance) { }

        public CentroCostoDistribuidoApiClient(HttpClient http)
        {
            // A null client fails here at construction rather than on the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<List<CentroCostoDistribuidoGridDto>> ObtenerTodosGridControl(int codempresa)
        {
            // The using declaration disposes the response when the method exits, after its content
            // has been read.
            using var resp = await _http.GetAsync($"api/centro-costo-distribuido/obtener-todos-grid-control?codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON body of null deserializes to null, and the caller gets an empty list instead.
            return await resp.Content.ReadFromJsonAsync<List<CentroCostoDistribuidoGridDto>>().ConfigureAwait(false)
                   ?? new List<CentroCostoDistribuidoGridDto>();
        }

        public async Task<List<CentroCostoDistribuidoGridDto>> ObtenerTodosGridControlPorOrigen(string origen, int nroorigen, int codempresa)
        {
            // A null origen is sent as "". Escaping turns a value like "A&B" into "A%26B", so it
            // cannot break the query into extra parameters.
            using var resp = await _http.GetAsync(
                $"api/centro-costo-distribuido/obtener-todos-grid-control-por-origen?origen={Uri.EscapeDataString(origen ?? "")}&nroorigen={nroorigen}&codempresa={codempresa}"
            ).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<CentroCostoDistribuidoGridDto>>().ConfigureAwait(false)
                   ?? new List<CentroCostoDistribuidoGridDto>();
        }

        public async Task<List<CentroCostoDistribuidoGridDto>> ObtenerTodosGridControlPorOrigenRegistro(string origen, int nroorigen, int registro, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/centro-costo-distribuido/obtener-todos-grid-control-por-origen-registro?origen={Uri.EscapeDataString(origen ?? "")}&nroorigen={nroorigen}&registro={registro}&codempresa={codempresa}"
            ).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<CentroCostoDistribuidoGridDto>>().ConfigureAwait(false)
                   ?? new List<CentroCostoDistribuidoGridDto>();
        }

        public async Task Agregar(CentroCostoDistribuidoDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/centro-costo-distribuido/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(CentroCostoDistribuidoDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/centro-costo-distribuido/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(string origen, int nroorigen, int codempresa)
        {
            // Deletes are POSTs with no body. All keys travel in the query string.
            using var resp = await _http.PostAsync(
                $"api/centro-costo-distribuido/eliminar?origen={Uri.EscapeDataString(origen ?? "")}&nroorigen={nroorigen}&codempresa={codempresa}",
                null
            ).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarPorRegistro(string origen, int nroorigen, int registro, int codempresa)
        {
            using var resp = await _http.PostAsync(
                $"api/centro-costo-distribuido/eliminar-por-registro?origen={Uri.EscapeDataString(origen ?? "")}&nroorigen={nroorigen}&registro={registro}&codempresa={codempresa}",
                null
            ).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task<double> ValorTotal(string origen, int nroorigen, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/centro-costo-distribuido/valor-total?origen={Uri.EscapeDataString(origen ?? "")}&nroorigen={nroorigen}&codempresa={codempresa}"
            ).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The body must be a JSON number. A JSON null cannot become a double, so
            // deserialization throws rather than returning 0.
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        public async Task<CentroCostoDistribuidoGuardarAtomicoResultDto> GuardarAtomico(CentroCostoDistribuidoGuardarAtomicoDto input)
        {
            // Unlike every other method here, this request goes through the client returned by
            // HttpFactory.GuardadoPara(_http), not through _http directly.
            using var resp = await HttpFactory.GuardadoPara(_http).PostAsJsonAsync("api/centro-costo-distribuido/guardar-atomico", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body yields a new result object with default property values instead of null.
            return await resp.Content.ReadFromJsonAsync<CentroCostoDistribuidoGuardarAtomicoResultDto>().ConfigureAwait(false)
                   ?? new CentroCostoDistribuidoGuardarAtomicoResultDto();
        }

        public async Task ActualizarNroOrigen(CentroCostoDistribuidoActualizarNroOrigenDto input)
        {
            // The input object is serialized as the JSON request body. No response content is
            // read, and only the status is checked.
            using var resp = await _http.PostAsJsonAsync("api/centro-costo-distribuido/actualizar-nro-origen", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarNroOrigenProvision(CentroCostoDistribuidoActualizarNroOrigenProvisionDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/centro-costo-distribuido/actualizar-nro-origen-provision", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
