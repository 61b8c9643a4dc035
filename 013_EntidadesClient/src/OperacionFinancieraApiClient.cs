/*
 * Calls the financial-operations HTTP API by posting each request DTO as JSON and reading back a
 * typed response. The four query methods send a fresh idempotency key and make a single attempt.
 * ResolverOrigenAsync and ConciliarAsync require a caller-supplied GUID key and allow one retry on
 * transport failure, resending that same key. All six methods go through PostAsync, which builds
 * the request, sets the X-Idempotency-Key header and turns a non-success status into
 * ApiMensajePublicoException. Null inputs are replaced by empty DTOs, and null responses by empty
 * result objects.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public sealed class OperacionFinancieraApiClient : IOperacionFinancieraService
    {
        /// <summary>
        /// The paths passed to PostAsync are relative, so this client needs a BaseAddress. The
        /// parameterless constructor supplies HttpFactory.LongInstance.
        /// </summary>
        private readonly HttpClient _http;

        public OperacionFinancieraApiClient()
            : this(HttpFactory.LongInstance)
        {
        }

        public OperacionFinancieraApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<IReadOnlyList<OperacionFinancieraResumenDto>> ListarAsync(OperacionFinancieraConsultaDto input)
        {
            // Each call gets a new key and a single attempt, so a query is never resent under the
            // same key.
            var result = await PostAsync<OperacionFinancieraConsultaDto, List<OperacionFinancieraResumenDto>>(
                "api/operaciones-financieras/listar",
                input ?? new OperacionFinancieraConsultaDto(),
                IdempotencyKeyHelper.NewKey(),
                retryTransient: false).ConfigureAwait(false);

            return result ?? new List<OperacionFinancieraResumenDto>();
        }

        public async Task<OperacionFinancieraPaginaDto> ListarPaginadoAsync(OperacionFinancieraConsultaDto input)
        {
            var result = await PostAsync<OperacionFinancieraConsultaDto, OperacionFinancieraPaginaDto>(
                "api/operaciones-financieras/listar-paginado",
                input ?? new OperacionFinancieraConsultaDto(),
                IdempotencyKeyHelper.NewKey(),
                retryTransient: false).ConfigureAwait(false);

            return result ?? new OperacionFinancieraPaginaDto();
        }

        public async Task<OperacionFinancieraConteoDto> ContarEstadosAsync(OperacionFinancieraConsultaDto input)
        {
            var result = await PostAsync<OperacionFinancieraConsultaDto, OperacionFinancieraConteoDto>(
                "api/operaciones-financieras/contar-estados",
                input ?? new OperacionFinancieraConsultaDto(),
                IdempotencyKeyHelper.NewKey(),
                retryTransient: false).ConfigureAwait(false);

            return result ?? new OperacionFinancieraConteoDto();
        }

        public async Task<OperacionFinancieraDetalleDto> ObtenerDetalleAsync(OperacionFinancieraDetalleConsultaDto input)
        {
            var result = await PostAsync<OperacionFinancieraDetalleConsultaDto, OperacionFinancieraDetalleDto>(
                "api/operaciones-financieras/detalle",
                input ?? new OperacionFinancieraDetalleConsultaDto(),
                IdempotencyKeyHelper.NewKey(),
                retryTransient: false).ConfigureAwait(false);

            return result ?? new OperacionFinancieraDetalleDto();
        }

        public async Task<OperacionFinancieraResumenDto> ResolverOrigenAsync(OperacionFinancieraOrigenConsultaDto input, string idempotencyKey)
        {
            // The key must parse as a GUID, for example the 36-character hyphenated form. The
            // retry inside PostAsync resends exactly this caller-owned value. Null, empty or
            // malformed text throws here, before any request is sent.
            if (!Guid.TryParse(idempotencyKey, out _))
            {
                throw new ArgumentException("La clave idempotente estable es obligatoria.", nameof(idempotencyKey));
            }

            // retryTransient: true allows two attempts with the same key and the same body.
            var result = await PostAsync<OperacionFinancieraOrigenConsultaDto, OperacionFinancieraResumenDto>(
                "api/operaciones-financieras/resolver-origen-atomico",
                input ?? new OperacionFinancieraOrigenConsultaDto(),
                idempotencyKey,
                retryTransient: true).ConfigureAwait(false);

            return result ?? new OperacionFinancieraResumenDto();
        }

        public async Task<OperacionFinancieraConciliarResultadoDto> ConciliarAsync(OperacionFinancieraConciliarDto input, string idempotencyKey)
        {
            // Same GUID requirement as ResolverOrigenAsync; a caller that repeats the operation
            // must pass the same key again.
            if (!Guid.TryParse(idempotencyKey, out _))
            {
                throw new ArgumentException("La clave idempotente estable es obligatoria.", nameof(idempotencyKey));
            }

            var result = await PostAsync<OperacionFinancieraConciliarDto, OperacionFinancieraConciliarResultadoDto>(
                "api/operaciones-financieras/conciliar-atomico",
                input ?? new OperacionFinancieraConciliarDto(),
                idempotencyKey,
                retryTransient: true).ConfigureAwait(false);

            return result ?? new OperacionFinancieraConciliarResultadoDto();
        }

        private async Task<TResponse> PostAsync<TRequest, TResponse>(string path, TRequest input, string idempotencyKey, bool retryTransient)
        {
            // Makes 1 attempt, or 2 when retryTransient is set. With retryTransient true, an
            // HttpRequestException on attempt 1 is stored and the loop sends again. A failure on
            // attempt 2 does not match the catch filter and propagates unchanged. A JsonException
            // from reading the body is never retried.
            var attempts = retryTransient ? 2 : 1;
            Exception? lastTransient = null;

            for (var attempt = 1; attempt <= attempts; attempt++)
            {
                // A new request message and new content are built on every attempt, because
                // HttpClient will not send the same HttpRequestMessage twice.
                using var request = new HttpRequestMessage(HttpMethod.Post, path);
                request.Content = JsonContent.Create(input);
                // Removing before adding keeps the header at exactly one value.
                request.Headers.Remove("X-Idempotency-Key");
                request.Headers.Add("X-Idempotency-Key", idempotencyKey);

                try
                {
                    // TaskCanceledException here also covers HttpClient timeouts, and the filter
                    // below treats both as transient.
                    using var response = await _http.SendAsync(request).ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        var message = await ApiErrorHelper.LeerMensajeTextoAsync(response).ConfigureAwait(false);
                        throw new ApiMensajePublicoException(message, (int)response.StatusCode);
                    }

                    var wrapper = await response.Content.ReadFromJsonAsync<TResponse>().ConfigureAwait(false);
                    // The ! only silences the nullable warning. A JSON null body still returns
                    // null, which each public method replaces with an empty DTO.
                    return wrapper!;
                }
                catch (Exception ex) when (attempt < attempts && (ex is HttpRequestException or TaskCanceledException))
                {
                    lastTransient = ex;
                }
            }

            throw lastTransient ?? new HttpRequestException("No fue posible completar la solicitud de operaciones financieras.");
        }
    }
}
