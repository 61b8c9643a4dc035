/*
 * Implements the bank-movement history service over HTTP by sending each call to a relative
 * api/movimiento-banco-historial route through one HttpClient. Reads use GET with query strings
 * and JSON responses. Writes POST either a JSON body or query parameters. Every method except Top1
 * throws on a non-success status, while Top1 maps not-found and bad-request to null.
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
    /// Cliente HTTP del histórico de movimientos de banco.
    /// </summary>
    public class MovimientoBancoHistorialApiClient : IMovimientoBancoHistorialService
    {
        /// <summary>
        /// The request paths are relative, so this client needs a BaseAddress to resolve them.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Default construction takes HttpFactory.Instance, so every default-constructed client
        /// uses that same HttpClient.
        /// </summary>
        public MovimientoBancoHistorialApiClient() : this(HttpFactory.Instance) { }

        public MovimientoBancoHistorialApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<MovimientoBancoHistorialDto?> Top1(int codempresa, string codcuenta, DateTime fecha, string comprobante)
        {
            // fecha is sent as yyyy-MM-dd, so any time of day is dropped, and null strings are
            // escaped as "". FormattableString.Invariant keeps number and date formatting
            // independent of the current culture.
            using var resp = await _http.GetAsync(
                FormattableString.Invariant($"api/movimiento-banco-historial/top1?codempresa={codempresa}&codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&fecha={fecha:yyyy-MM-dd}&comprobante={Uri.EscapeDataString(comprobante ?? "")}"))
                .ConfigureAwait(false);
            // 404 and 400 both return null, which callers treat as no row and then keep only the
            // keys. Any other failure status throws from EnsureSuccessStatusCode.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<MovimientoBancoHistorialDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int codempresa, string codcuenta)
        {
            var url = $"api/movimiento-banco-historial/cant-reg?codempresa={codempresa}";
            // The account filter is left out entirely when it is null or empty, whereas the range
            // and delete routes send an empty value instead.
            if (!string.IsNullOrEmpty(codcuenta)) url += $"&codcuenta={Uri.EscapeDataString(codcuenta)}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        public async Task<List<MovimientoBancoHistorialListaDto>> ObtenerTodos(int codempresa, string codcuenta)
        {
            var url = $"api/movimiento-banco-historial/obtener-todos?codempresa={codempresa}";
            if (!string.IsNullOrEmpty(codcuenta)) url += $"&codcuenta={Uri.EscapeDataString(codcuenta)}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body yields an empty list rather than null, so callers can enumerate the
            // result without a check.
            return await resp.Content.ReadFromJsonAsync<List<MovimientoBancoHistorialListaDto>>().ConfigureAwait(false)
                   ?? new List<MovimientoBancoHistorialListaDto>();
        }

        public async Task<List<MovimientoBancoHistorialDto>> ObtenerPorRangoFechas(int codempresa, string codcuenta, DateTime desde, DateTime hasta)
        {
            // desde and hasta are sent as dates only, formatted under the invariant culture.
            using var resp = await _http.GetAsync(
                FormattableString.Invariant($"api/movimiento-banco-historial/rango-fechas?codempresa={codempresa}&codcuenta={Uri.EscapeDataString(codcuenta ?? "")}&desde={desde:yyyy-MM-dd}&hasta={hasta:yyyy-MM-dd}"))
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<MovimientoBancoHistorialDto>>().ConfigureAwait(false)
                   ?? new List<MovimientoBancoHistorialDto>();
        }

        public async Task Agregar(MovimientoBancoHistorialDto input)
        {
            // The DTO is serialized to JSON as the request body; no result is read, so success is
            // just a 2xx status.
            using var resp = await _http.PostAsJsonAsync("api/movimiento-banco-historial/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Modificar(MovimientoBancoHistorialDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/movimiento-banco-historial/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(MovimientoBancoHistorialEliminarInputDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/movimiento-banco-historial/eliminar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task EliminarPorCuenta(int codempresa, string codcuenta)
        {
            // The keys travel in the query string, and the request has no body.
            using var resp = await _http.PostAsync($"api/movimiento-banco-historial/eliminar-por-cuenta?codempresa={codempresa}&codcuenta={Uri.EscapeDataString(codcuenta ?? "")}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
