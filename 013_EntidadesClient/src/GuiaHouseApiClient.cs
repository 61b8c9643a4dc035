/*
 * Wraps the guia-house HTTP API behind IGuiaHouseService, sending every call through one
 * HttpClient with relative paths, so that client needs a base address. Read methods build query
 * strings by hand and format dates with the invariant culture. Write methods go through
 * CreateIdempotentPost, which requires a GUID idempotency key and sends it as a header. Client
 * errors (4xx) from VincularFactura, LiberarGuia and two of the reads become
 * GuiaHouseVinculoRechazadoException, carrying the code and detail returned by ApiErrorHelper. Any
 * other non-2xx status throws HttpRequestException, and a JSON null body is replaced by an empty
 * DTO or list.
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
    public class GuiaHouseApiClient : IGuiaHouseService
    {
        /// <summary>
        /// Held for the object's lifetime and never disposed by this class, so whoever supplied it
        /// keeps ownership.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// Passes HttpFactory.Instance to the main constructor, so a null instance there also
        /// raises ArgumentNullException.
        /// </summary>
        public GuiaHouseApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public GuiaHouseApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<GuiaHouseVincularResultDto> VincularFactura(GuiaHouseVincularInputDto input)
        {
            // A null input is not rejected directly: input?.IdempotencyKey becomes null,
            // Guid.TryParse fails, and CreateIdempotentPost throws ArgumentException before any
            // request is sent.
            using var request = CreateIdempotentPost("api/guia-house/vincular-factura", input, input?.IdempotencyKey);
            using var resp = await _http.SendAsync(request).ConfigureAwait(false);

            var status = (int)resp.StatusCode;
            // Any 4xx becomes the domain exception with the server's problem code and detail.
            // Statuses of 500 and above, and other non-2xx codes, fall through to
            // EnsureSuccessStatusCode and surface as HttpRequestException.
            if (status >= 400 && status < 500)
            {
                var (codigo, detalle) = await ApiErrorHelper.LeerProblemaAsync(resp).ConfigureAwait(false);
                throw new GuiaHouseVinculoRechazadoException(status, codigo, detalle);
            }

            resp.EnsureSuccessStatusCode();
            // A literal JSON null body yields an empty result object instead of null.
            return await resp.Content.ReadFromJsonAsync<GuiaHouseVincularResultDto>().ConfigureAwait(false)
                   ?? new GuiaHouseVincularResultDto();
        }

        public async Task<List<GuiaHouseEstadoConfirmacionDto>> ObtenerEstadoConfirmacion(
            int codempresaFactura,
            int codempresaOrigen,
            List<int> ids)
        {
            // A null list and an empty list both return an empty result without any network call.
            ids ??= new List<int>();
            if (ids.Count == 0) return new List<GuiaHouseEstadoConfirmacionDto>();

            // Ids are joined with commas and escaped as a single value, so [3, 7] becomes
            // ids=3%2C7. The two integer codes are inserted unescaped.
            var url = $"api/guia-house/estado-confirmacion?codempresaFactura={codempresaFactura}" +
                      $"&codempresaOrigen={codempresaOrigen}" +
                      $"&ids={Uri.EscapeDataString(string.Join(",", ids))}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<GuiaHouseEstadoConfirmacionDto>>().ConfigureAwait(false)
                   ?? new List<GuiaHouseEstadoConfirmacionDto>();
        }

        public async Task<bool> AplicaGuiasHouse(int codempresa)
        {
            var url = $"api/guia-house/aplica-guias-house?codempresa={codempresa}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            // There is no fallback here, so the body must deserialize to a JSON boolean.
            return await resp.Content.ReadFromJsonAsync<bool>().ConfigureAwait(false);
        }

        public async Task<List<GuiaHouseEstadoConfirmacionDto>> ObtenerPorFacturarAgente(
            int codempresaFactura,
            int codempresaOrigen,
            int idAgente,
            DateTime desde,
            DateTime hasta)
        {
            // Dates are sent as invariant yyyy-MM-dd, so any time of day in desde or hasta is
            // dropped and the server sees whole days.
            var url =
                $"api/guia-house/por-facturar-agente?codempresaFactura={codempresaFactura}" +
                $"&codempresaOrigen={codempresaOrigen}&idAgente={idAgente}" +
                $"&desde={Uri.EscapeDataString(desde.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))}" +
                $"&hasta={Uri.EscapeDataString(hasta.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))}";

            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<List<GuiaHouseEstadoConfirmacionDto>>().ConfigureAwait(false)
                   ?? new List<GuiaHouseEstadoConfirmacionDto>();
        }

        public async Task<GuiaHouseVincularResultDto> DesvincularFactura(GuiaHouseDesvincularInputDto input)
        {
            // Uses the same idempotency-key requirement as VincularFactura, but 4xx replies are
            // not mapped to GuiaHouseVinculoRechazadoException. Every non-2xx code throws
            // HttpRequestException from EnsureSuccessStatusCode.
            using var request = CreateIdempotentPost("api/guia-house/desvincular-factura", input, input?.IdempotencyKey);
            using var resp = await _http.SendAsync(request).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GuiaHouseVincularResultDto>().ConfigureAwait(false)
                   ?? new GuiaHouseVincularResultDto();
        }

        public async Task<GuiaHouseClienteFacturacionDto> ObtenerClienteFacturacion(int idAgencia, int codempresaFactura)
        {
            var url = $"api/guia-house/cliente-facturacion?idAgencia={idAgencia}&codempresaFactura={codempresaFactura}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GuiaHouseClienteFacturacionDto>().ConfigureAwait(false)
                   ?? new GuiaHouseClienteFacturacionDto();
        }

        public async Task<GalvefenTablaDto> ObtenerGuiasXfacturar(int codempresa, DateTime fechaIni, DateTime fechaFin)
        {
            // This query keeps the time of day, formatted as yyyy-MM-ddTHH:mm:ss with the
            // invariant culture. EscapeDataString turns each colon into %3A.
            var url =
                $"api/guia-house/obtener-x-facturar?codempresa={codempresa}" +
                $"&fechaIni={Uri.EscapeDataString(fechaIni.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture))}" +
                $"&fechaFin={Uri.EscapeDataString(fechaFin.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture))}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GalvefenTablaDto>().ConfigureAwait(false)
                   ?? new GalvefenTablaDto();
        }

        public async Task<GuiaMasterConciliacionLibrasDto> ObtenerConciliacionLibrasMaster(
            int codempresa,
            DateTime desde,
            DateTime hasta)
        {
            var url =
                $"api/guia-house/conciliacion-libras-master?codempresa={codempresa}" +
                $"&desde={Uri.EscapeDataString(desde.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))}" +
                $"&hasta={Uri.EscapeDataString(hasta.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))}";

            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GuiaMasterConciliacionLibrasDto>().ConfigureAwait(false)
                   ?? new GuiaMasterConciliacionLibrasDto();
        }

        public async Task<GuiaHouseLiberarResultDto> LiberarGuia(GuiaHouseLiberarInputDto input)
        {
            // Checked explicitly because input.IdempotencyKey below is read without a
            // null-conditional and would otherwise throw NullReferenceException.
            if (input == null) throw new ArgumentNullException(nameof(input));

            using var request = CreateIdempotentPost("api/guia-house/liberar-guia", input, input.IdempotencyKey);
            using var resp = await _http.SendAsync(request).ConfigureAwait(false);

            var status = (int)resp.StatusCode;
            if (status >= 400 && status < 500)
            {
                var (codigo, detalle) = await ApiErrorHelper.LeerProblemaAsync(resp).ConfigureAwait(false);

                // The GUIA_AWB_EN_LINEAS code, matched case-insensitively, is a soft outcome. The
                // caller gets a result flagged RequiereConfirmacion and AwbEnLineas, with the
                // input identifiers echoed back and the server detail as Mensaje, instead of an
                // exception.
                if (string.Equals(codigo, "GUIA_AWB_EN_LINEAS", StringComparison.OrdinalIgnoreCase))
                {
                    return new GuiaHouseLiberarResultDto
                    {
                        Exito = false,
                        RequiereConfirmacion = true,
                        IdGuiaHouse = input.IdGuiaHouse,
                        CodEmpresaFactura = input.CodEmpresaFactura,
                        CodFactura = input.CodFactura,
                        AwbEnLineas = true,
                        Mensaje = detalle
                    };
                }

                // Every other 4xx code still throws, with the original status.
                throw new GuiaHouseVinculoRechazadoException(status, codigo, detalle);
            }

            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadFromJsonAsync<GuiaHouseLiberarResultDto>().ConfigureAwait(false)
                   ?? new GuiaHouseLiberarResultDto();
        }

        public async Task<GuiaHouseVinculoEstadoDto> ObtenerVinculoFacturaEstado(
            int codempresaFactura,
            int idGuiaHouse)
        {
            var url = $"api/guia-house/vinculo-factura-estado?codempresaFactura={codempresaFactura}&idGuiaHouse={idGuiaHouse}";
            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            // Must run before the body is read, so that an error payload is never deserialized as
            // the DTO.
            await LanzarSiRechazoAsync(resp).ConfigureAwait(false);
            return await resp.Content.ReadFromJsonAsync<GuiaHouseVinculoEstadoDto>().ConfigureAwait(false)
                   ?? new GuiaHouseVinculoEstadoDto();
        }

        public async Task<List<GuiaHouseVinculadaNoFacturadaDto>> ObtenerVinculadasNoFacturadas(
            int codempresaFactura,
            int? codfactura,
            DateTime? desde,
            DateTime? hasta)
        {
            var culture = CultureInfo.InvariantCulture;
            var url = $"api/guia-house/vinculadas-no-facturadas?codempresaFactura={codempresaFactura}";
            // Only a positive codfactura is sent, so null, zero or a negative value leaves the
            // parameter out. Absent dates are omitted the same way.
            if (codfactura.HasValue && codfactura.Value > 0)
                url += $"&codfactura={codfactura.Value.ToString(culture)}";
            if (desde.HasValue)
                url += $"&desde={Uri.EscapeDataString(desde.Value.ToString("yyyy-MM-dd", culture))}";
            if (hasta.HasValue)
                url += $"&hasta={Uri.EscapeDataString(hasta.Value.ToString("yyyy-MM-dd", culture))}";

            using var resp = await _http.GetAsync(url).ConfigureAwait(false);
            await LanzarSiRechazoAsync(resp).ConfigureAwait(false);
            return await resp.Content.ReadFromJsonAsync<List<GuiaHouseVinculadaNoFacturadaDto>>().ConfigureAwait(false)
                   ?? new List<GuiaHouseVinculadaNoFacturadaDto>();
        }

        /// <summary>
        /// Performs the same check that VincularFactura and LiberarGuia do inline. A 409 reads the
        /// problem body and throws GuiaHouseVinculoRechazadoException with status 409, while a 500
        /// reaches EnsureSuccessStatusCode and throws HttpRequestException.
        /// </summary>
        private static async Task LanzarSiRechazoAsync(HttpResponseMessage resp)
        {
            var status = (int)resp.StatusCode;
            if (status >= 400 && status < 500)
            {
                var (codigo, detalle) = await ApiErrorHelper.LeerProblemaAsync(resp).ConfigureAwait(false);
                throw new GuiaHouseVinculoRechazadoException(status, codigo, detalle);
            }

            resp.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Builds the request but does not send it; callers dispose it with using. The key must
        /// parse as a GUID, so a null, empty or malformed key throws ArgumentException. The key is
        /// sent exactly as given, so braces or letter casing pass through unchanged.
        /// </summary>
        private static HttpRequestMessage CreateIdempotentPost<T>(string url, T input, string idempotencyKey)
        {
            if (!Guid.TryParse(idempotencyKey, out _))
                throw new ArgumentException("IdempotencyKey GUID es obligatorio.", nameof(idempotencyKey));

            var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = JsonContent.Create(input)
            };
            // TryAddWithoutValidation skips header-format checks, and its boolean result is
            // ignored.
            request.Headers.TryAddWithoutValidation("X-Idempotency-Key", idempotencyKey);
            return request;
        }
    }
}
