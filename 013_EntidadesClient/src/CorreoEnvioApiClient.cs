/*
 * Prepares quotation and RIDE PDF documents on the server, queues e-mails, requeues documents and
 * polls delivery status. Every POST goes through one generic PostAsync, which attaches a JSON body
 * and calls IdempotencyKeyHelper.Apply. Every reply goes through LeerAsync, which does not throw
 * on an unusable body and never returns null. EsperarEnvioAsync repeats ConsultarEstadoAsync every
 * IntervaloSondeo until the state is terminal or EsperaMaxima has passed.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class CorreoEnvioApiClient
    {
        private readonly HttpClient _http;
        /// <summary>
        /// With 3-second polls and a 60-second cap, EsperarEnvioAsync makes about twenty status
        /// requests, and fewer when requests are slow.
        /// </summary>
        public static readonly TimeSpan IntervaloSondeo = TimeSpan.FromSeconds(3);
        public static readonly TimeSpan EsperaMaxima = TimeSpan.FromSeconds(60);
        private const string EndpointCotizacion = "api/reportes/cotizacion/pdf-preparar";
        private const string EndpointRide = "api/reportes/ride/pdf-preparar";
        private const string EndpointEnviar = "api/correo/enviar";

        public CorreoEnvioApiClient() : this(HttpFactory.Instance) { }
        public CorreoEnvioApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public Task<DocumentoPreparadoDto> PrepararProformaAsync(int codfactura, int codempresa,
            string reportKey, bool marcaAgua, string marcaAguaArchivo, CancellationToken cancellationToken = default)
        {
            var req = new CotizacionPdfPrepararDto
            {
                Codfactura = codfactura,
                Codempresa = codempresa,
                ReportKey = reportKey,
                MarcaAgua = marcaAgua,
                MarcaAguaArchivo = marcaAguaArchivo
            };
            return PostAsync<CotizacionPdfPrepararDto, DocumentoPreparadoDto>(EndpointCotizacion, req, cancellationToken);
        }

        public Task<DocumentoPreparadoDto> PrepararRideAsync(int idDoc, int codempresa,
            int tipoOp = 1, CancellationToken cancellationToken = default)
        {
            var req = new RidePdfPrepararDto { TipoOp = tipoOp, IdDoc = idDoc, Codempresa = codempresa };
            return PostAsync<RidePdfPrepararDto, DocumentoPreparadoDto>(EndpointRide, req, cancellationToken);
        }

        public Task<CorreoEnviarResultadoDto> EnviarAsync(CorreoEnviarDto peticion,
            CancellationToken cancellationToken = default)
        {
            // Only EnviarAsync takes a request object from the caller; the prepare methods build
            // their own.
            if (peticion == null)
                throw new ArgumentNullException(nameof(peticion));
            return PostAsync<CorreoEnviarDto, CorreoEnviarResultadoDto>(EndpointEnviar, peticion, cancellationToken);
        }

        public Task<CorreoDocumentoReencolarResultadoDto> ReencolarDocumentoAsync(int tipoOp, long idDoc, CancellationToken cancellationToken = default)
        {
            var req = new CorreoDocumentoReencolarDto { TipoOp = tipoOp, IdDoc = idDoc };
            return PostAsync<CorreoDocumentoReencolarDto, CorreoDocumentoReencolarResultadoDto>("api/correo/documento/reencolar", req, cancellationToken);
        }

        public async Task<CorreoEstadoDto> ConsultarEstadoAsync(long correoSolicitudId, CancellationToken cancellationToken = default)
        {
            using (var resp = await _http.GetAsync("api/correo/" + correoSolicitudId.ToString(CultureInfo.InvariantCulture) + "/estado", cancellationToken).ConfigureAwait(false))
            {
                return await LeerAsync<CorreoEstadoDto>(resp).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The deadline is fixed before the first poll, so at least one status request is made. The
        /// last state is returned even when it is not terminal, so callers must check Terminal
        /// themselves. Cancellation throws either from the check or from Task.Delay.
        /// </summary>
        public async Task<CorreoEstadoDto> EsperarEnvioAsync(long correoSolicitudId, IProgress<CorreoEstadoDto> avance = null, CancellationToken cancellationToken = default)
        {
            DateTime limite = DateTime.UtcNow + EsperaMaxima;
            CorreoEstadoDto ultimo = null;

            while (DateTime.UtcNow < limite)
            {
                cancellationToken.ThrowIfCancellationRequested();
                ultimo = await ConsultarEstadoAsync(correoSolicitudId, cancellationToken).ConfigureAwait(false);
                avance?.Report(ultimo);
                if (ultimo != null && ultimo.Terminal)
                    return ultimo;

                await Task.Delay(IntervaloSondeo, cancellationToken).ConfigureAwait(false);
            }

            return ultimo;
        }

        private async Task<TRespuesta> PostAsync<TPeticion, TRespuesta>(string endpoint, TPeticion peticion, CancellationToken cancellationToken)
            where TRespuesta : new()
        {
            using (var request = new HttpRequestMessage(HttpMethod.Post, endpoint))
            {
                request.Content = JsonContent.Create(peticion);
                IdempotencyKeyHelper.Apply(request);
                // The response is read whatever its status, so a server error with a parsable JSON
                // body reaches the caller as that DTO instead of as an exception.
                using (var resp = await _http.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    return await LeerAsync<TRespuesta>(resp).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// JSON errors, unsupported content types and transport read errors are all absorbed. A
        /// body of JSON null falls through to the same fallback.
        /// </summary>
        private static async Task<T> LeerAsync<T>(HttpResponseMessage resp) where T : new()
        {
            try
            {
                var dto = await resp.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
                if (dto != null)
                    return dto;
            }
            catch (JsonException)
            {
            }
            catch (NotSupportedException)
            {
            }
            catch (HttpRequestException)
            {
            }

            // Code is RESPUESTA_INVALIDA for a 2xx reply with an unusable body and HTTP_ plus the
            // status otherwise; for example, a 502 reply gives HTTP_502.
            return FalloGenerico<T>("El servidor no devolvio una respuesta valida (HTTP " + (int)resp.StatusCode + ").",
                resp.IsSuccessStatusCode ? "RESPUESTA_INVALIDA" : "HTTP_" + (int)resp.StatusCode);
        }

        /// <summary>
        /// Uses reflection to set Exito to false and to fill Error and Code, touching only
        /// properties that exist and are writable. Any DTO with a parameterless constructor can
        /// therefore be returned, even one without these properties.
        /// </summary>
        private static T FalloGenerico<T>(string error, string code) where T : new()
        {
            var instancia = new T();
            var tipo = typeof(T);
            var pExito = tipo.GetProperty("Exito");
            var pError = tipo.GetProperty("Error");
            var pCode = tipo.GetProperty("Code");
            if (pExito != null && pExito.CanWrite) pExito.SetValue(instancia, false);
            if (pError != null && pError.CanWrite) pError.SetValue(instancia, error);
            if (pCode != null && pCode.CanWrite) pCode.SetValue(instancia, code);
            return instancia;
        }
    }
}
