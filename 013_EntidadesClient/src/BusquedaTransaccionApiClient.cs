/*
 * Implements IBusquedaTransaccionService by POSTing JSON to the api/busqueda-transacciones
 * endpoints through the HttpFactory.LongInstance client. Every request goes through PostAsync,
 * which attaches an X-Idempotency-Key header. The query methods create a fresh key per call, while
 * SincronizarAsync takes a key from its caller. Failed responses become
 * ApiMensajePublicoException, carrying the text read by ApiErrorHelper and the numeric status. A
 * null body is replaced by an empty DTO.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public sealed class BusquedaTransaccionApiClient : IBusquedaTransaccionService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// A null argument falls back to the shared LongInstance client.
        /// </summary>
        public BusquedaTransaccionApiClient(HttpClient http = null)
            => _http = http ?? HttpFactory.LongInstance;

        public async Task<BusquedaTransaccionPaginaDto> BuscarAsync(
            BusquedaTransaccionConsultaDto input,
            CancellationToken cancellationToken = default)
        {
            // A new key is generated on each call, so repeated searches never share a key.
            var key = IdempotencyKeyHelper.NewKey();
            return await PostAsync<BusquedaTransaccionConsultaDto, BusquedaTransaccionPaginaDto>(
                       "api/busqueda-transacciones/consultar",
                       input ?? new BusquedaTransaccionConsultaDto(),
                       key,
                       cancellationToken)
                   .ConfigureAwait(false)
                   ?? new BusquedaTransaccionPaginaDto();
        }

        public async Task<BusquedaTransaccionConteoDto> ContarTiposAsync(
            BusquedaTransaccionConsultaDto input,
            CancellationToken cancellationToken = default)
        {
            return await PostAsync<BusquedaTransaccionConsultaDto, BusquedaTransaccionConteoDto>(
                       "api/busqueda-transacciones/contar-tipos",
                       input ?? new BusquedaTransaccionConsultaDto(),
                       IdempotencyKeyHelper.NewKey(),
                       cancellationToken)
                   .ConfigureAwait(false)
                   ?? new BusquedaTransaccionConteoDto();
        }

        public async Task<BusquedaTransaccionEstadoIndiceDto> EstadoIndiceAsync(
            int codempresa,
            CancellationToken cancellationToken = default)
        {
            // Sends only codempresa, wrapped in a BusquedaTransaccionSincronizarDto, as a POST
            // body.
            return await PostAsync<BusquedaTransaccionSincronizarDto, BusquedaTransaccionEstadoIndiceDto>(
                       "api/busqueda-transacciones/estado-indice",
                       new BusquedaTransaccionSincronizarDto { Codempresa = codempresa },
                       IdempotencyKeyHelper.NewKey(),
                       cancellationToken)
                   .ConfigureAwait(false)
                   ?? new BusquedaTransaccionEstadoIndiceDto();
        }

        public async Task<BusquedaTransaccionSincronizacionDto> SincronizarAsync(
            BusquedaTransaccionSincronizarDto input,
            string idempotencyKey,
            CancellationToken cancellationToken = default)
        {
            // Unlike the other methods, the key comes from the caller and must parse as a GUID.
            // For example, null or "abc" throws ArgumentException before any request is made.
            if (!Guid.TryParse(idempotencyKey, out _))
                throw new ArgumentException("La clave idempotente estable es obligatoria.", nameof(idempotencyKey));
            return await PostAsync<BusquedaTransaccionSincronizarDto, BusquedaTransaccionSincronizacionDto>(
                       "api/busqueda-transacciones/sincronizar-atomico",
                       input ?? new BusquedaTransaccionSincronizarDto(),
                       idempotencyKey,
                       cancellationToken)
                   .ConfigureAwait(false)
                   ?? new BusquedaTransaccionSincronizacionDto();
        }

        private async Task<TResponse> PostAsync<TRequest, TResponse>(
            string path,
            TRequest input,
            string idempotencyKey,
            CancellationToken cancellationToken)
        {
            // The request is built by hand because the key header is added per request; the using
            // disposes it after sending.
            using var request = new HttpRequestMessage(HttpMethod.Post, path)
            {
                Content = JsonContent.Create(input)
            };
            // A GUID string passes the header-value validation that Headers.Add applies.
            request.Headers.Add("X-Idempotency-Key", idempotencyKey);

            using var response = await _http.SendAsync(request, cancellationToken).ConfigureAwait(false);
            // The error text is read while the response is still open, since it is disposed only
            // when the method returns.
            if (!response.IsSuccessStatusCode)
            {
                throw new ApiMensajePublicoException(
                    await ApiErrorHelper.LeerMensajeTextoAsync(response).ConfigureAwait(false),
                    (int)response.StatusCode);
            }

            // This can return null for a JSON null body; every caller replaces null with an empty
            // DTO.
            return await response.Content.ReadFromJsonAsync<TResponse>(cancellationToken: cancellationToken)
                .ConfigureAwait(false);
        }
    }
}
