/*
 * Wraps the /api/detalle-documcp endpoints as typed calls over one shared HttpClient. Each method
 * builds a relative URL, escapes its string arguments into the query, and sends a GET or POST.
 * EnsureSuccessStatusCode turns any failure status into an exception, and the JSON body is read
 * into the return type. Only Top1 maps 404 and 400 to null instead of throwing. ObtenerTodos falls
 * back to an empty list when the body deserializes to null. No state is kept between calls besides
 * the client itself.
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
    /// Cliente HTTP para DetalleDocumcp. Consume /api/detalle-documcp/*.
    /// </summary>
    public class DetalleDocumcpApiClient : IDetalleDocumcpService
    {
        /// <summary>
        /// The paths below are relative, so this client needs a BaseAddress; HttpClient throws
        /// InvalidOperationException for a relative request URI without one.
        /// </summary>
        private readonly HttpClient _http;

        public DetalleDocumcpApiClient() : this(HttpFactory.Instance) { }
        public DetalleDocumcpApiClient(HttpClient http)
        {
            // A null client is rejected here, so the failure shows at construction rather than on
            // the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Returns null when the server answers 404 or 400, so a missing or rejected key reads as
        /// no row; it can also return null when the body itself is JSON null.
        /// </summary>
        public async Task<DetalleDocumcpDto?> Top1(int registro, int numero, string tipodoc, int codempresa)
        {
            // The int arguments go into the query as written, while tipodoc is escaped: tipodoc
            // "A&B" is sent as tipodoc=A%26B, so the ampersand cannot start a new parameter, and a
            // null tipodoc is sent as an empty value.
            using var resp = await _http.GetAsync($"api/detalle-documcp/top1?registro={registro}&numero={numero}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // This check must come before EnsureSuccessStatusCode, which would otherwise throw
            // HttpRequestException for these two codes.
            if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<DetalleDocumcpDto>().ConfigureAwait(false);
        }

        public async Task<int> CantReg(int numero, string tipodoc, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-documcp/cant-reg?numero={numero}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }
        public async Task<List<DetalleDocumcpListaDto>> ObtenerTodos(int numero, string tipodoc, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-documcp/obtener-todos?numero={numero}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A null body becomes an empty list, so callers can enumerate the result without a
            // null check.
            return await resp.Content.ReadFromJsonAsync<List<DetalleDocumcpListaDto>>().ConfigureAwait(false)
                   ?? new List<DetalleDocumcpListaDto>();
        }
        /// <summary>
        /// Here numero is a string and is escaped, unlike Top1, CantReg and ObtenerTodos, where it
        /// is an int.
        /// </summary>
        public async Task<bool> ExisteReg(int registro, string numero, string tipodoc, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-documcp/existe?registro={registro}&numero={Uri.EscapeDataString(numero ?? "")}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }
        public async Task<bool> TieneDetalles(string numero, string tipodoc, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-documcp/tiene-detalles?numero={Uri.EscapeDataString(numero ?? "")}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }
        public async Task<double> TotalExento(string numero, string tipodoc, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-documcp/total-exento?numero={Uri.EscapeDataString(numero ?? "")}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }
        public async Task<double> TotalImponible(string numero, string tipodoc, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-documcp/total-imponible?numero={Uri.EscapeDataString(numero ?? "")}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }
        public async Task<double> TotalImpuesto(string numero, string tipodoc, DateTime fecha, int codempresa)
        {
            // FormattableString.Invariant formats fecha with the invariant culture, so yyyy-MM-dd
            // yields Gregorian year, month and day digits whatever the thread culture is. The time
            // of day is dropped.
            using var resp = await _http.GetAsync(FormattableString.Invariant($"api/detalle-documcp/total-impuesto?numero={Uri.EscapeDataString(numero ?? "")}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&fecha={fecha:yyyy-MM-dd}&codempresa={codempresa}")).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }
        public async Task<double> Subtotal(string numero, string tipodoc, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-documcp/subtotal?numero={Uri.EscapeDataString(numero ?? "")}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }
        public async Task Agregar(DetalleDocumcpDto input)
        {
            // PostAsJsonAsync serializes the whole DTO as the request body; only the response
            // status is checked, and its content is never read.
            using var resp = await _http.PostAsJsonAsync("api/detalle-documcp/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
        public async Task Modificar(DetalleDocumcpDto input)
        {
            using var resp = await _http.PostAsJsonAsync("api/detalle-documcp/modificar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
        public async Task Eliminar(int numero, string tipodoc, int codempresa)
        {
            // The key travels in the query string and the body is null, so this POST carries no
            // content.
            using var resp = await _http.PostAsync($"api/detalle-documcp/eliminar?numero={numero}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
