/*
 * Implements the Lotería 3 service as REST calls under api/retencion-loteria3. Queries go through
 * GetAsync<T> on _http. Writes go through PostAsync on _http, except the atomic generation, which
 * is sent on _httpGuardado. Both helpers throw HttpRequestException on a non-success status and
 * return new T() when the body is JSON null, which is why they require a parameterless
 * constructor. Fecha and Esc format dates and text filters before they go into query strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Implementación HTTP de <see cref="IRetencionLoteria3Service"/>.
    /// </summary>
    public class RetencionLoteria3ApiClient : IRetencionLoteria3Service
    {
        private const string Base = "api/retencion-loteria3";
        private readonly HttpClient _http;
        /// <summary>
        /// Used only by GenerarAtomicoAsync. The default constructor takes it from
        /// HttpFactory.GuardadoRetencionInstance.
        /// </summary>
        private readonly HttpClient _httpGuardado;

        public RetencionLoteria3ApiClient()
            : this(HttpFactory.Instance, HttpFactory.GuardadoRetencionInstance) { }

        public RetencionLoteria3ApiClient(HttpClient http, HttpClient httpGuardado)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _httpGuardado = httpGuardado ?? throw new ArgumentNullException(nameof(httpGuardado));
        }

        /// <summary>
        /// Invariant culture keeps the query date in yyyy-MM-dd form, with the Gregorian calendar
        /// and ASCII digits, whatever the thread culture is.
        /// </summary>
        private static string Fecha(DateTime d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        /// <summary>
        /// Null becomes an empty parameter, and reserved characters are percent-encoded; for
        /// example, a&amp;b becomes a%26b.
        /// </summary>
        private static string Esc(string s) => Uri.EscapeDataString(s ?? "");

        private async Task<T> GetAsync<T>(string url) where T : new()
        {
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
            return dto != null ? dto : new T();
        }

        private async Task<TOut> PostAsync<TIn, TOut>(HttpClient http, string url, TIn body, string idempotencyKey) where TOut : new()
        {
            using var req = new HttpRequestMessage(HttpMethod.Post, url);
            req.Content = JsonContent.Create(body);
            // Every POST carries an idempotency header. A blank key is replaced with a new GUID in
            // hyphenated D format, so calls that pass null, such as CrearSolicitudAsync, still get
            // a key, and that key differs on each call.
            req.Headers.TryAddWithoutValidation("X-Idempotency-Key",
                string.IsNullOrWhiteSpace(idempotencyKey) ? Guid.NewGuid().ToString("D") : idempotencyKey);
            using var resp = await http.SendAsync(req).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<TOut>().ConfigureAwait(false);
            return dto != null ? dto : new TOut();
        }

        public Task<RetencionLoteria3ContextoDto> ContextoAsync(int codempresa)
            => GetAsync<RetencionLoteria3ContextoDto>($"{Base}/contexto?codempresa={codempresa}");

        public Task<List<RetencionLoteria3FacturaDto>> FacturasAsync(int codempresa, string sucursal, DateTime desde, DateTime hasta, string numero)
            => GetAsync<List<RetencionLoteria3FacturaDto>>(
                $"{Base}/facturas?codempresa={codempresa}&sucursal={Esc(sucursal)}&desde={Fecha(desde)}&hasta={Fecha(hasta)}&numero={Esc(numero)}");

        public Task<List<RetencionLoteria3SolicitudDto>> SolicitudesAsync(int codempresa, string ambito, string sucursal, DateTime? desde, DateTime? hasta)
        {
            var url = $"{Base}/solicitudes?codempresa={codempresa}&ambito={Esc(ambito)}&sucursal={Esc(sucursal)}";
            // A missing date is left out of the URL entirely rather than sent empty. Example: with
            // only desde set, the query ends in &sucursal=...&desde=yyyy-MM-dd.
            if (desde.HasValue) url += "&desde=" + Fecha(desde.Value);
            if (hasta.HasValue) url += "&hasta=" + Fecha(hasta.Value);
            return GetAsync<List<RetencionLoteria3SolicitudDto>>(url);
        }

        public Task<RetencionLoteria3OperacionResultDto> CrearSolicitudAsync(RetencionLoteria3SolicitudCrearInputDto input)
            => PostAsync<RetencionLoteria3SolicitudCrearInputDto, RetencionLoteria3OperacionResultDto>(_http, $"{Base}/solicitudes", input, null);

        public Task<RetencionLoteria3OperacionResultDto> ResponderAsync(RetencionLoteria3ResponderInputDto input)
            => PostAsync<RetencionLoteria3ResponderInputDto, RetencionLoteria3OperacionResultDto>(_http, $"{Base}/solicitudes/responder", input, null);

        public Task<RetencionLoteria3OperacionResultDto> CancelarAsync(RetencionLoteria3CancelarInputDto input)
            => PostAsync<RetencionLoteria3CancelarInputDto, RetencionLoteria3OperacionResultDto>(_http, $"{Base}/solicitudes/cancelar", input, null);

        public Task<RetencionLoteria3AtomicoResultDto> GenerarAtomicoAsync(RetencionLoteria3AtomicoInputDto input)
            => GenerarAtomicoAsync(input, null);

        /// <summary>
        /// Routed through _httpGuardado. Passing the same key on a retry sends the same header,
        /// whereas the overload without a key gets a new GUID on each call.
        /// </summary>
        public Task<RetencionLoteria3AtomicoResultDto> GenerarAtomicoAsync(RetencionLoteria3AtomicoInputDto input, string idempotencyKey)
            => PostAsync<RetencionLoteria3AtomicoInputDto, RetencionLoteria3AtomicoResultDto>(_httpGuardado, $"{Base}/atomico", input, idempotencyKey);

        public Task<RetencionLoteria3SupervisoresDto> SupervisoresAsync(int codempresa)
            => GetAsync<RetencionLoteria3SupervisoresDto>($"{Base}/supervisores?codempresa={codempresa}");

        public Task<RetencionLoteria3OperacionResultDto> GuardarSupervisorAsync(RetencionLoteria3SupervisorGuardarInputDto input)
            => PostAsync<RetencionLoteria3SupervisorGuardarInputDto, RetencionLoteria3OperacionResultDto>(_http, $"{Base}/supervisores", input, null);
    }
}
