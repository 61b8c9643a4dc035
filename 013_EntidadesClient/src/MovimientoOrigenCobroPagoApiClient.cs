/*
 * Sends JSON POSTs to the movimiento-origen-cobro-pago endpoints and returns the state DTO each
 * one answers with. ConsultarAsync posts through the injected HttpClient directly. EditarAsync and
 * AnularAsync build an HttpRequestMessage, stamp it with IdempotencyKeyHelper and send it through
 * the client that HttpFactory.GuardadoPara returns for _http. A null input is replaced by an empty
 * DTO, and a non-success status throws from EnsureSuccessStatusCode.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public sealed class MovimientoOrigenCobroPagoApiClient : IMovimientoOrigenCobroPagoService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// Delegates to the other constructor with HttpFactory.Instance, so callers without their
        /// own client get that one.
        /// </summary>
        public MovimientoOrigenCobroPagoApiClient()
            : this(HttpFactory.Instance)
        {
        }

        public MovimientoOrigenCobroPagoApiClient(HttpClient http)
        {
            // A null client fails here at construction instead of on the first request.
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<MovimientoOrigenCobroPagoEstadoDto> ConsultarAsync(MovimientoOrigenCobroPagoConsultaDto input)
        {
            using var response = await _http
                .PostAsJsonAsync("api/movimiento-origen-cobro-pago/consultar", input ?? new MovimientoOrigenCobroPagoConsultaDto())
                .ConfigureAwait(false);

            response.EnsureSuccessStatusCode();

            // A body that deserializes to null, such as a literal JSON null, yields a fresh state
            // DTO, so callers never receive null from this method.
            return await response.Content
                .ReadFromJsonAsync<MovimientoOrigenCobroPagoEstadoDto>()
                .ConfigureAwait(false)
                ?? new MovimientoOrigenCobroPagoEstadoDto();
        }

        public async Task<MovimientoOrigenCobroPagoEstadoDto> EditarAsync(MovimientoOrigenCobroPagoEditarDto input)
        {
            // The message is built by hand rather than with PostAsJsonAsync so that the header can
            // be applied to it before sending.
            var request = new HttpRequestMessage(
                HttpMethod.Post,
                "api/movimiento-origen-cobro-pago/editar-atomico")
            {
                Content = JsonContent.Create(input ?? new MovimientoOrigenCobroPagoEditarDto())
            };

            // Fija Idempotency-Key para deduplicar la operación atómica.
            IdempotencyKeyHelper.Apply(request);

            // The send goes through the client that GuardadoPara gives for _http, not through
            // _http itself; the using disposes the response once its body has been read.
            using var response = await HttpFactory.GuardadoPara(_http)
                .SendAsync(request)
                .ConfigureAwait(false);

            response.EnsureSuccessStatusCode();

            return await response.Content
                .ReadFromJsonAsync<MovimientoOrigenCobroPagoEstadoDto>()
                .ConfigureAwait(false)
                ?? new MovimientoOrigenCobroPagoEstadoDto();
        }

        public async Task<MovimientoOrigenCobroPagoEstadoDto> AnularAsync(MovimientoOrigenCobroPagoAnularDto input)
        {
            var request = new HttpRequestMessage(
                HttpMethod.Post,
                "api/movimiento-origen-cobro-pago/anular-atomico")
            {
                Content = JsonContent.Create(input ?? new MovimientoOrigenCobroPagoAnularDto())
            };

            // Fija Idempotency-Key para deduplicar la operación atómica.
            IdempotencyKeyHelper.Apply(request);

            using var response = await HttpFactory.GuardadoPara(_http)
                .SendAsync(request)
                .ConfigureAwait(false);

            response.EnsureSuccessStatusCode();

            return await response.Content
                .ReadFromJsonAsync<MovimientoOrigenCobroPagoEstadoDto>()
                .ConfigureAwait(false)
                ?? new MovimientoOrigenCobroPagoEstadoDto();
        }
    }
}
