/*
 * Implements IRhPagoAuxService over HTTP, with one endpoint per method under api/rh-pago-aux.
 * Reads use GetFromJsonAsync, which throws on a non-success status and otherwise deserializes the
 * body. Writes POST and then call EnsureSuccessStatusCode, so any non-success status surfaces as
 * HttpRequestException. The relative paths rely on the HttpClient having a BaseAddress.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class RhPagoAuxApiClient : IRhPagoAuxService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// A null argument falls back to HttpFactory.Instance.
        /// </summary>
        public RhPagoAuxApiClient(HttpClient http = null)
        {
            _http = http ?? HttpFactory.Instance;
        }

        public async Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-pago-aux/obtener-todos?codempresa={codempresa}").ConfigureAwait(false);

        /// <summary>
        /// codempleado is escaped with Uri.EscapeDataString, and null becomes an empty string, so
        /// spaces or &amp; in a code cannot split the query string. The year parameter is named
        /// anio on the wire.
        /// </summary>
        public async Task<GalvefenTablaDto> ObtenerPorEmpleadoPeriodoAsync(string codempleado, int mes, int anio, int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-pago-aux/obtener-por-empleado-periodo?codempleado={Uri.EscapeDataString(codempleado ?? "")}&mes={mes}&anio={anio}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<GalvefenTablaDto> ObtenerPorMovimientoAsync(int codmovimiento, int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-pago-aux/obtener-por-movimiento?codmovimiento={codmovimiento}&codempresa={codempresa}").ConfigureAwait(false);

        /// <summary>
        /// The round-trip "o" format under the invariant culture keeps sub-second precision and the
        /// DateTime Kind. A UTC value ends in Z, and a local one carries its offset.
        /// </summary>
        public async Task<GalvefenTablaDto> ObtenerPorRangoFechaAsync(DateTime desde, DateTime hasta, int codempresa)
            => await _http.GetFromJsonAsync<GalvefenTablaDto>(
                $"api/rh-pago-aux/obtener-por-rango-fecha?desde={desde.ToString("o", CultureInfo.InvariantCulture)}&hasta={hasta.ToString("o", CultureInfo.InvariantCulture)}&codempresa={codempresa}").ConfigureAwait(false);

        public async Task<bool> ExisteAsync(string codempleado, int mes, int anio, int codmovimiento, int codempresa)
            => await _http.GetFromJsonAsync<bool>(
                $"api/rh-pago-aux/existe?codempleado={Uri.EscapeDataString(codempleado ?? "")}&mes={mes}&anio={anio}&codmovimiento={codmovimiento}&codempresa={codempresa}").ConfigureAwait(false);

        /// <summary>
        /// Posts the DTO as JSON; the status is checked, but any response body is ignored.
        /// </summary>
        public async Task AgregarAsync(RhPagoAuxDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/rh-pago-aux/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task ActualizarAsync(RhPagoAuxDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/rh-pago-aux/actualizar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task UpsertAsync(RhPagoAuxDto input)
        {
            var resp = await _http.PostAsJsonAsync("api/rh-pago-aux/upsert", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Deletion is sent as a POST with the keys in the query string and no body.
        /// </summary>
        public async Task EliminarAsync(string codempleado, int mes, int anio, int codmovimiento, int codempresa)
        {
            var resp = await _http.PostAsync(
                $"api/rh-pago-aux/eliminar?codempleado={Uri.EscapeDataString(codempleado ?? "")}&mes={mes}&anio={anio}&codmovimiento={codmovimiento}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarPorMovimientoAsync(int codmovimiento, int codempresa)
        {
            var resp = await _http.PostAsync(
                $"api/rh-pago-aux/eliminar-por-movimiento?codmovimiento={codmovimiento}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarTodosAsync(int codempresa)
        {
            var resp = await _http.PostAsync(
                $"api/rh-pago-aux/eliminar-todos?codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
