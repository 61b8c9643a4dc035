/*
 * Calls api/contabilizacion-pendiente to list pending postings, fetch one posting's attempt
 * history and ask the server to retry a posting. Listing and history read the JSON straight into
 * DTOs and use empty objects when the body is null. The retry sends an idempotency key header and
 * prefers whatever structured result the server returns.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public sealed class ContabilizacionPendienteApiClient : IContabilizacionPendienteService
    {
        private readonly HttpClient _http;

        public ContabilizacionPendienteApiClient(HttpClient http = null)
        {
            // Without an argument, the client comes from HttpFactory.LongInstance instead of the
            // HttpFactory.Instance used by the other clients here.
            _http = http ?? HttpFactory.LongInstance;
        }

        public async Task<ContabilizacionPendientesResultDto> ListarAsync(ContabilizacionPendienteFiltroDto filtro, CancellationToken cancellationToken = default(CancellationToken))
        {
            // A null filter is replaced by a default one, so the query string is built from its
            // default values.
            filtro = filtro ?? new ContabilizacionPendienteFiltroDto();
            // Dates are sent as yyyy-MM-dd in the invariant culture, and null text filters become
            // empty parameters. Free text is escaped with Uri.EscapeDataString, so spaces or
            // ampersands cannot split the query.
            string url = "api/contabilizacion-pendiente" +
                "?codempresa=" + filtro.Codempresa.ToString(CultureInfo.InvariantCulture) +
                "&fechaDesde=" + filtro.FechaDesde.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) +
                "&fechaHasta=" + filtro.FechaHasta.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) +
                "&estado=" + System.Uri.EscapeDataString(filtro.Estado ?? "") +
                "&modulo=" + System.Uri.EscapeDataString(filtro.Modulo ?? "") +
                "&origen=" + System.Uri.EscapeDataString(filtro.Origen ?? "");

            using HttpResponseMessage response = await _http.GetAsync(url, cancellationToken).ConfigureAwait(false);
            // A failure throws HttpRequestException, and its message is the detail that
            // ApiErrorHelper reads from the response.
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException(await ApiErrorHelper.LeerDetalleAsync(response).ConfigureAwait(false));

            return await response.Content.ReadFromJsonAsync<ContabilizacionPendientesResultDto>().ConfigureAwait(false)
                ?? new ContabilizacionPendientesResultDto();
        }

        public async Task<List<ContabilizacionIntentoDto>> ObtenerIntentosAsync(long id, int codempresa)
        {
            string url = "api/contabilizacion-pendiente/" + id.ToString(CultureInfo.InvariantCulture) +
                "/intentos?codempresa=" + codempresa.ToString(CultureInfo.InvariantCulture);
            using HttpResponseMessage response = await _http.GetAsync(url).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<List<ContabilizacionIntentoDto>>().ConfigureAwait(false)
                ?? new List<ContabilizacionIntentoDto>();
        }

        public async Task<ContabilizacionReintentarResultDto> ReintentarAsync(ContabilizacionReintentarInputDto input)
        {
            input = input ?? new ContabilizacionReintentarInputDto();
            // An empty key is replaced with a new one on the caller's own input object. Retrying
            // with that same object therefore sends the same key again.
            if (input.IdempotencyKey == System.Guid.Empty)
                input.IdempotencyKey = System.Guid.NewGuid();

            using var request = new HttpRequestMessage(HttpMethod.Post,
                "api/contabilizacion-pendiente/" + input.Id.ToString(CultureInfo.InvariantCulture) + "/reintentar");
            request.Headers.TryAddWithoutValidation("X-Idempotency-Key", input.IdempotencyKey.ToString("D"));
            request.Content = JsonContent.Create(input);

            using HttpResponseMessage response = await _http.SendAsync(request).ConfigureAwait(false);
            // The body is read before the status is checked, so a result DTO that the server sends
            // with an error status is returned as is. EnsureSuccessStatusCode only comes into play
            // when the body is JSON null.
            var result = await response.Content.ReadFromJsonAsync<ContabilizacionReintentarResultDto>().ConfigureAwait(false);
            if (result != null)
                return result;

            response.EnsureSuccessStatusCode();
            // A 2xx reply with a null body yields a failure result that still reports the posting
            // as pending.
            return new ContabilizacionReintentarResultDto
            {
                Success = false,
                ContabilizacionPendiente = true,
                PendienteId = input.Id,
                Code = "EMPTY_RESPONSE",
                Mensaje = "El servidor no devolvió el resultado del reintento."
            };
        }
    }
}
