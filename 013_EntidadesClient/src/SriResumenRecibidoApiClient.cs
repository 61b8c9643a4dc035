/*
 * Posts a summary of received vouchers as JSON to the upload endpoint and returns the parsed
 * result, throwing on any non-success status. The class is not sealed and has no state beyond its
 * HttpClient.
 */
using System;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente HTTP que delega el envio del resumen de comprobantes recibidos
    /// a ArtemisAPI (ruta POST api/sri-resumen-recibidos/subir).
    /// </summary>
    public class SriResumenRecibidoApiClient : ISriResumenRecibidoService
    {
        private readonly System.Net.Http.HttpClient _http;

        public SriResumenRecibidoApiClient() : this(HttpFactory.Instance) { }
        /// <summary>
        /// A null client is rejected here, so Subir always has one to use.
        /// </summary>
        public SriResumenRecibidoApiClient(System.Net.Http.HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task<SriResumenRecibidoSubirResultDto> Subir(
            SriResumenRecibidoSubirDto input)
        {
            // No cancellation token or idempotency key is sent with this upload.
            using (var resp = await _http.PostAsJsonAsync(
                "api/sri-resumen-recibidos/subir", input).ConfigureAwait(false))
            {
                // A non-success status throws HttpRequestException before any body is read.
                resp.EnsureSuccessStatusCode();
                // A JSON body of null returns null to the caller.
                return await resp.Content
                    .ReadFromJsonAsync<SriResumenRecibidoSubirResultDto>()
                    .ConfigureAwait(false);
            }
        }
    }
}
