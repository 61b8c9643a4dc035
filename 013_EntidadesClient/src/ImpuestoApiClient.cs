/*
 * Implements IImpuestoService by calling the api/impuesto endpoints over the injected HttpClient.
 * Each method builds a relative URL with query-string parameters and sends a GET or a POST.
 * EnsureSuccessStatusCode throws HttpRequestException on any non-success status. Otherwise the
 * JSON body is deserialized, and list and string results fall back to an empty list or an empty
 * string when the body is JSON null. Methods share only the HttpClient and can be called in any
 * order.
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
    /// <summary>
    /// Cliente API del módulo de impuestos.
    /// </summary>
    public class ImpuestoApiClient : IImpuestoService
    {
        /// <summary>
        /// Every request uses a relative path, so this client needs a BaseAddress.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// The parameterless constructor uses HttpFactory.Instance.
        /// </summary>
        public ImpuestoApiClient() : this(HttpFactory.Instance) { }
        public ImpuestoApiClient(HttpClient http)
        {
            // A null client fails here at construction instead of on the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <inheritdoc/>
        public async Task<List<ImpuestoTarifaIvaDto>> ObtenerTarifa_IVA()
        {
            // The using disposes the response after the body is read. ConfigureAwait(false) keeps
            // continuations off the caller's synchronization context, as in every method here.
            using var resp = await _http.GetAsync("api/impuesto/obtener-tarifa-iva").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A body of JSON null becomes an empty list, so callers can iterate without a null
            // check.
            return await resp.Content.ReadFromJsonAsync<List<ImpuestoTarifaIvaDto>>().ConfigureAwait(false)
                   ?? new List<ImpuestoTarifaIvaDto>();
        }

        /// <inheritdoc/>
        public async Task<List<ImpuestoVigenteDto>> ObtenerTodosPorFecha(DateTime fecha)
        {
            // The date is sent as invariant yyyy-MM-dd, so the time part and the current culture
            // do not reach the server; for example 5 March 2024 15:30 is sent as fecha=2024-03-05.
            using var resp = await _http
                .GetAsync($"api/impuesto/obtener-todos-por-fecha?fecha={Uri.EscapeDataString(fecha.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture))}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<ImpuestoVigenteDto>>().ConfigureAwait(false)
                   ?? new List<ImpuestoVigenteDto>();
        }

        /// <inheritdoc/>
        public async Task<List<ImpuestoDto>> ObtenerTodosPorCodimp(string codimp)
        {
            // A null codimp is sent as an empty parameter, codimp=, instead of leaving the
            // parameter out.
            using var resp = await _http
                .GetAsync($"api/impuesto/obtener-todos-por-codimp?codimp={Uri.EscapeDataString(codimp ?? "")}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<ImpuestoDto>>().ConfigureAwait(false)
                   ?? new List<ImpuestoDto>();
        }

        /// <inheritdoc/>
        public async Task<double> ObtenerTasa(DateTime fecha, string codimp)
        {
            using var resp = await _http
                .GetAsync($"api/impuesto/obtener-tasa?fecha={Uri.EscapeDataString(fecha.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture))}&codimp={Uri.EscapeDataString(codimp ?? "")}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // No fallback here: a JSON null body cannot be read into a double and the read throws.
            return await resp.Content.ReadFromJsonAsync<double>().ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public async Task<int> Existe(DateTime fecha, string codimp)
        {
            using var resp = await _http
                .GetAsync($"api/impuesto/existe?fecha={Uri.EscapeDataString(fecha.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture))}&codimp={Uri.EscapeDataString(codimp ?? "")}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // The int from the body is returned unchanged; it gets no fallback and no mapping to
            // bool.
            return await resp.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public async Task Agregar(ImpuestoDto input)
        {
            // The DTO is serialized as the JSON request body. Only the status code is checked and
            // any response body is ignored.
            using var resp = await _http.PostAsJsonAsync("api/impuesto/agregar", input).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        /// <inheritdoc/>
        public async Task Eliminar(string codimp, DateTime fecha)
        {
            // The POST carries no content; both keys go in the query string, codimp first and then
            // fecha in the same date format as the reads.
            using var resp = await _http
                .PostAsync($"api/impuesto/eliminar?codimp={Uri.EscapeDataString(codimp ?? "")}&fecha={Uri.EscapeDataString(fecha.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture))}", null)
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
        }

        #region Cuentas de impuesto dependientes de empresa

        /// <inheritdoc/>
        public async Task<List<ImpuestoCuentaIvaCompraDto>> ObtenerCuentaIvaCompra(int codempresa)
        {
            // The int company code is placed in the URL without escaping.
            using var resp = await _http
                .GetAsync($"api/impuesto/obtener-cuenta-iva-compra?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<ImpuestoCuentaIvaCompraDto>>().ConfigureAwait(false)
                   ?? new List<ImpuestoCuentaIvaCompraDto>();
        }

        /// <inheritdoc/>
        public async Task<List<ImpuestoCuentaICEDto>> ObtenerCuentaICE(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/impuesto/obtener-cuenta-ice?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<ImpuestoCuentaICEDto>>().ConfigureAwait(false)
                   ?? new List<ImpuestoCuentaICEDto>();
        }

        /// <inheritdoc/>
        public async Task<string> ObtenerCuentaIvaPrincipalParam(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/impuesto/obtener-cuenta-iva-principal-param?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // A JSON null string becomes "", so callers get a non-null account value.
            return (await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false)) ?? "";
        }

        /// <inheritdoc/>
        public async Task<string> ObtenerCuentaIvaCincoPorcParam(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/impuesto/obtener-cuenta-iva-cinco-porc-param?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return (await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false)) ?? "";
        }

        /// <inheritdoc/>
        public async Task<string> ObtenerCuentaIvaOchoPorcParam(int codempresa)
        {
            using var resp = await _http
                .GetAsync($"api/impuesto/obtener-cuenta-iva-ocho-porc-param?codempresa={codempresa}")
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return (await resp.Content.ReadFromJsonAsync<string>().ConfigureAwait(false)) ?? "";
        }

        /// <inheritdoc/>
        public async Task GuardarCuentaImpuesto(int codempresa, string codimp, string codcuentaactivo1)
        {
            using HttpResponseMessage resp = await _http
                .PostAsync(
                    $"api/impuesto/guardar-cuenta-impuesto?codempresa={codempresa}&codimp={Uri.EscapeDataString(codimp ?? "")}&codcuentaactivo1={Uri.EscapeDataString(codcuentaactivo1 ?? "")}",
                    content: null)
                .ConfigureAwait(false);
            // The call succeeds without a result or throws on a non-success status.
            resp.EnsureSuccessStatusCode();
        }

        #endregion
    }
}
