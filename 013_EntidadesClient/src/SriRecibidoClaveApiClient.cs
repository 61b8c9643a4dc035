/*
 * Asks the server to fetch and store an authorized XML by its SRI access key. It posts the input
 * as JSON to a path chosen by origin, attaches the input's idempotency key, and returns the parsed
 * result. Any non-success status throws.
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
    /// <summary>
    /// Cliente API para descargar un XML autorizado a partir de su clave de
    /// acceso SRI. Delega SRI, descarga y PostgreSQL en ArtemisAPI.
    /// </summary>
    public sealed class SriRecibidoClaveApiClient : ISriRecibidoClaveService
    {
        private readonly HttpClient _http;

        public SriRecibidoClaveApiClient() : this(HttpFactory.Instance) { }
        public SriRecibidoClaveApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<SriRecibidoDescargarPorClaveResultDto> DescargarPorClaveAsync(
            SriRecibidoDescargarPorClaveDto input,
            string origen,
            CancellationToken cancellationToken = default)
        {
            if (input == null)
                throw new ArgumentNullException(nameof(input));

            // Only "compra" (any casing) selects the purchase path. Null, empty or any other value
            // selects "provision".
            var tipo = string.Equals(origen, "compra", StringComparison.OrdinalIgnoreCase)
                ? "compra"
                : "provision";
            using (HttpRequestMessage request = new HttpRequestMessage(
                       System.Net.Http.HttpMethod.Post,
                       "api/sri-recibidos/descargar-por-clave/" + tipo))
            {
                request.Content = JsonContent.Create(input);
                // The input's own key is applied; unlike renumbering, this client generates none.
                IdempotencyKeyHelper.ApplyExact(request, input.IdempotencyKey);
                using (HttpResponseMessage response = await _http
                           .SendAsync(request, cancellationToken)
                           .ConfigureAwait(false))
                {
                    // A non-success status throws HttpRequestException.
                    response.EnsureSuccessStatusCode();
                    // The cancellation token covers the send, but not this body read. A JSON body
                    // of null returns null.
                    return await response.Content
                        .ReadFromJsonAsync<SriRecibidoDescargarPorClaveResultDto>()
                        .ConfigureAwait(false);
                }
            }
        }
    }
}
