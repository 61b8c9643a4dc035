/*
 * Calls the Lotería 2 REST endpoints over two HttpClient instances: _http for the daily invoice
 * listing and the per-invoice lookup, and _httpGuardado only for the atomic generate POST. On a
 * non-success status, each method throws HttpRequestException through EnsureSuccessStatusCode. A
 * JSON null body is replaced by a new DTO, so successful calls never return null.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Implementación HTTP de <see cref="IRetencionLoteria2Service"/>. No toca DB directo.
    /// API: GET api/retencion-loteria2/facturas-dia, POST api/retencion-loteria2/atomico.
    /// </summary>
    public class RetencionLoteria2ApiClient : IRetencionLoteria2Service
    {
        private readonly HttpClient _http;
        /// <summary>
        /// Separate client for the atomic POST. The one-argument constructor makes it the same
        /// instance as _http.
        /// </summary>
        private readonly HttpClient _httpGuardado;

        /// <summary>Usa <see cref="HttpFactory.Instance"/> y <see cref="HttpFactory.GuardadoRetencionInstance"/>.</summary>
        public RetencionLoteria2ApiClient()
            : this(HttpFactory.Instance, HttpFactory.GuardadoRetencionInstance)
        {
        }

        /// <summary>Inyecta el HttpClient usado para listar y generar (misma base y timeout que usted configure).</summary>
        public RetencionLoteria2ApiClient(HttpClient http) : this(http, http)
        {
        }

        /// <summary>
        /// <paramref name="httpGuardado"/> se usa solo para POST atómico.
        /// </summary>
        public RetencionLoteria2ApiClient(HttpClient http, HttpClient httpGuardado)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _httpGuardado = httpGuardado ?? throw new ArgumentNullException(nameof(httpGuardado));
        }

        public async Task<GalvefenTablaDto> ListarFacturasDelDia(int codempresa, DateTime fecha, string sucursal)
        {
            // The branch name is escaped so that spaces or ampersands cannot break the query, and
            // null becomes an empty parameter. Example: "Sucursal 1" is sent as Sucursal%201.
            var s = Uri.EscapeDataString(sucursal ?? "");
            // Invariant formatting keeps the yyyy-MM-dd date and the company code free of the
            // thread culture's formatting.
            using var resp = await _http.GetAsync(
                    FormattableString.Invariant($"api/retencion-loteria2/facturas-dia?codempresa={codempresa}&fecha={fecha:yyyy-MM-dd}&sucursal={s}"))
                .ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false) ?? new GalvefenTablaDto();
        }

        public Task<RetencionLoteria2AtomicoResultDto> GenerarAtomicoAsync(RetencionLoteria2AtomicoInputDto input)
        {
            // Delegates with a null key, so calls made through the interface send no idempotency
            // header.
            return GenerarAtomicoAsync(input, null);
        }

        public async Task<RetencionLoteria2AtomicoResultDto> GenerarAtomicoAsync(RetencionLoteria2AtomicoInputDto input, string idempotencyKey)
        {
            using var req = new HttpRequestMessage(HttpMethod.Post, "api/retencion-loteria2/atomico");
            // A null input is posted as an empty DTO instead of a JSON null body.
            req.Content = JsonContent.Create(input ?? new RetencionLoteria2AtomicoInputDto());
            // Without a non-blank key no header is sent at all, unlike the Lotería 3 client, which
            // generates one.
            if (!string.IsNullOrWhiteSpace(idempotencyKey))
            {
                req.Headers.TryAddWithoutValidation("X-Idempotency-Key", idempotencyKey);
            }
            using var resp = await _httpGuardado.SendAsync(req).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<RetencionLoteria2AtomicoResultDto>().ConfigureAwait(false)
                   ?? new RetencionLoteria2AtomicoResultDto();
        }

        public async Task<RetencionLoteria2PorFacturaDto> ObtenerPorFacturaAsync(int codfactura, int codempresa)
        {
            using var resp = await _http.GetAsync(
                $"api/retencion-loteria2/por-factura?codfactura={codfactura}&codempresa={codempresa}").ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            var dto = await resp.Content.ReadFromJsonAsync<RetencionLoteria2PorFacturaDto>().ConfigureAwait(false);
            // When the body is JSON null, the fallback DTO still carries the requested codfactura.
            return dto ?? new RetencionLoteria2PorFacturaDto { Codfactura = codfactura };
        }
    }
}
