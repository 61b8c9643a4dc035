/*
 * Posts an invoice-rounding input as JSON to the relative route "api/factura/redondeo" and reads
 * back the result DTO. It sends an idempotency header on every call, and a missing key or body is
 * replaced with a default rather than rejected.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP del endpoint <c>POST api/factura/redondeo</c>. Envia el header
    /// <c>X-Idempotency-Key</c>; si no se indica uno, se genera un GUID nuevo.
    /// </summary>
    public class FacturaRedondeoApiClient
    {
        public const string Ruta = "api/factura/redondeo";

        private readonly HttpClient _http;

        public FacturaRedondeoApiClient() : this(HttpFactory.Instance)
        {
        }

        public FacturaRedondeoApiClient(HttpClient http)
        {
            // A null client is rejected at construction, so every later send can use _http
            // directly.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<FacturaRedondeoResultDto> Registrar(FacturaRedondeoInputDto input, string idempotencyKey)
        {
            using var req = new HttpRequestMessage(HttpMethod.Post, Ruta);
            // A null input is replaced by an empty DTO, so a JSON body is always sent.
            req.Content = JsonContent.Create(input ?? new FacturaRedondeoInputDto());
            // A blank or whitespace key becomes a new hyphenated GUID, so two calls with blank
            // keys carry different keys.
            req.Headers.TryAddWithoutValidation("X-Idempotency-Key",
                string.IsNullOrWhiteSpace(idempotencyKey) ? Guid.NewGuid().ToString("D") : idempotencyKey);
            using var resp = await _http.SendAsync(req).ConfigureAwait(false);
            // A non-success status throws HttpRequestException before any body is read.
            resp.EnsureSuccessStatusCode();
            // A JSON null body yields an empty result DTO instead of null.
            return await resp.Content.ReadFromJsonAsync<FacturaRedondeoResultDto>().ConfigureAwait(false)
                   ?? new FacturaRedondeoResultDto();
        }
    }
}
