/*
 * HTTP implementation of IDetalleDocumccService. Each method builds a relative URL under
 * api/detalle-documcc, sends one request with the held HttpClient and reads the JSON body. String
 * keys are URL-escaped, with null sent as empty, while int keys are interpolated directly. A
 * non-success status throws through EnsureSuccessStatusCode, except in Top1, which turns 404 and
 * 400 into null.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DetalleDocumccApiClient : IDetalleDocumccService
    {
        /// <summary>
        /// Every request path is relative, so it resolves against this client's BaseAddress.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless constructor uses HttpFactory.Instance. The other overload lets a
        /// caller supply a client and rejects null at construction, before any request is made.
        /// </summary>
        public DetalleDocumccApiClient() : this(HttpFactory.Instance) { }
        public DetalleDocumccApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<DetalleDocumccDto?> Top1(int registro, int numero, string tipodoc, int codempresa)
        {
            // using var disposes the response when the method returns, after the body has been
            // read.
            using var resp = await _http.GetAsync($"api/detalle-documcc/top1?registro={registro}&numero={numero}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            // Not found and bad request both become null, which the entity loaders treat as no
            // line; any other failure status throws on the next line.
            if (resp.StatusCode == System.Net.HttpStatusCode.NotFound || resp.StatusCode == System.Net.HttpStatusCode.BadRequest) return null;
            resp.EnsureSuccessStatusCode();
            // A JSON null body also yields null.
            return await resp.Content.ReadFromJsonAsync<DetalleDocumccDto>().ConfigureAwait(false);
        }

        public async Task<System.Collections.Generic.List<DetalleDocumccListaDto>> ObtenerTodos(int numero, string tipodoc, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-documcc/obtener-todos?numero={numero}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null body becomes an empty list, so the entity's foreach loops need no null
            // check.
            return await resp.Content.ReadFromJsonAsync<System.Collections.Generic.List<DetalleDocumccListaDto>>().ConfigureAwait(false) ?? new System.Collections.Generic.List<DetalleDocumccListaDto>();
        }

        public async Task<bool> ExisteReg(int registro, string numero, string tipodoc, int codempresa)
        {
            // Uri.EscapeDataString keeps reserved characters in string keys from breaking the
            // query: a tipodoc of "A&B" is sent as A%26B.
            using var resp = await _http.GetAsync($"api/detalle-documcc/existe?registro={registro}&numero={Uri.EscapeDataString(numero ?? "")}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<bool> TieneDetalles(string numero, string tipodoc, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-documcc/tiene-detalles?numero={Uri.EscapeDataString(numero ?? "")}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<double> TotalExento(string numero, string tipodoc, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-documcc/total-exento?numero={Uri.EscapeDataString(numero ?? "")}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        public async Task<double> TotalImponible(string numero, string tipodoc, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-documcc/total-imponible?numero={Uri.EscapeDataString(numero ?? "")}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        public async Task<double> TotalImpuesto(string numero, string tipodoc, DateTime fecha, int codempresa)
        {
            // FormattableString.Invariant formats the whole URL with the invariant culture, so
            // fecha is written as year, month and day separated by hyphens on the Gregorian
            // calendar, whatever the thread's culture is.
            using var resp = await _http.GetAsync(FormattableString.Invariant($"api/detalle-documcc/total-impuesto?numero={Uri.EscapeDataString(numero ?? "")}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&fecha={fecha:yyyy-MM-dd}&codempresa={codempresa}")).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        public async Task<double> Subtotal(string numero, string tipodoc, int codempresa)
        {
            using var resp = await _http.GetAsync($"api/detalle-documcc/subtotal?numero={Uri.EscapeDataString(numero ?? "")}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        public async Task Agregar(DetalleDocumccDto input)
        {
            // The DTO is serialized as the JSON request body. A failure status throws, and a
            // success returns nothing.
            using var resp = await _http.PostAsJsonAsync("api/detalle-documcc/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        public async Task Eliminar(int numero, string tipodoc, int codempresa)
        {
            // Sends a POST with no body; the keys travel only in the query string.
            using var resp = await _http.PostAsync($"api/detalle-documcc/eliminar?numero={numero}&tipodoc={Uri.EscapeDataString(tipodoc ?? "")}&codempresa={codempresa}", null).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }
    }
}
