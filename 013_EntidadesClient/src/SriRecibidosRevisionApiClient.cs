/*
 * Creates and reads supplier revision requests on the server, attaching the input's idempotency
 * key on creation. A conflict that reports an active revision is returned as a normal result. A
 * missing revision on read becomes null. Other non-success statuses throw.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>Cliente de ArtemisAPI para la rehidratación SRI y RIDE de Proveedores.</summary>
    public sealed class SriRecibidosRevisionApiClient : ISriRecibidosRevisionService
    {
        /// <summary>
        /// Shared client; request paths below are relative, so they depend on its base address.
        /// </summary>
        private readonly HttpClient _http;

        public SriRecibidosRevisionApiClient() : this(HttpFactory.Instance) { }
        public SriRecibidosRevisionApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<SriRecibidosRevisionEstadoDto> CrearAsync(
            SriRecibidosRevisionCrearDto input,
            CancellationToken cancellationToken = default)
        {
            if (input == null) throw new ArgumentNullException(nameof(input));

            using (HttpRequestMessage request = new HttpRequestMessage(
                       System.Net.Http.HttpMethod.Post,
                       "api/sri-recibidos/revisiones"))
            {
                request.Content = JsonContent.Create(input);
                IdempotencyKeyHelper.ApplyExact(request, input.IdempotencyKey);
                using (HttpResponseMessage response = await _http
                           .SendAsync(request, cancellationToken)
                           .ConfigureAwait(false))
                {
                    // A 409 is accepted only when its body says a revision is already active. That
                    // existing revision is returned instead of an exception.
                    if (response.StatusCode == HttpStatusCode.Conflict)
                    {
                        // On 409 the body is parsed before the status check, so a non-JSON
                        // conflict body throws JsonException here.
                        SriRecibidosRevisionEstadoDto conflict = await response.Content
                            .ReadFromJsonAsync<SriRecibidosRevisionEstadoDto>()
                            .ConfigureAwait(false);
                        if (conflict != null && conflict.ConflictoActivo)
                            return conflict;
                    }

                    // Reached for success, and for a 409 without an active conflict, which then
                    // throws HttpRequestException.
                    response.EnsureSuccessStatusCode();
                    return await response.Content
                        .ReadFromJsonAsync<SriRecibidosRevisionEstadoDto>()
                        .ConfigureAwait(false);
                }
            }
        }

        public async Task<SriRecibidosRevisionEstadoDto> ObtenerAsync(
            Guid solicitudId,
            int codempresa,
            CancellationToken cancellationToken = default)
        {
            // The id is formatted as a hyphenated GUID. Escaping leaves it unchanged, since that
            // form holds only hex digits and hyphens.
            string uri = "api/sri-recibidos/revisiones/" +
                         Uri.EscapeDataString(solicitudId.ToString("D")) +
                         "?codempresa=" + codempresa;
            using (HttpResponseMessage response = await _http
                       .GetAsync(uri, cancellationToken)
                       .ConfigureAwait(false))
            {
                // 404 means the revision does not exist and gives null instead of an exception.
                if (response.StatusCode == HttpStatusCode.NotFound)
                    return null;

                response.EnsureSuccessStatusCode();
                // For other statuses, success bodies are parsed and errors throw. The cancellation
                // token is not passed to this read.
                return await response.Content
                    .ReadFromJsonAsync<SriRecibidosRevisionEstadoDto>()
                    .ConfigureAwait(false);
            }
        }
    }
}
