/*
 * Sends questions and ratings as JSON POSTs and returns each outcome as an AsistenteRespuestaCruda
 * holding the raw status and body text, not parsed objects. PreguntarAsync and ValorarAsync only
 * shape the body and decide whether an idempotency key header is added. EnviarAsync performs the
 * request and turns transport failures and timeouts into a Status 0 result marked Red, while
 * cancellation through the caller's token still propagates.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public sealed class AsistenteRespuestaCruda
    {
        public int Status { get; set; }
        public string Json { get; set; }
        /// <summary>
        /// true si fue un fallo de RED/servicio (sin respuesta o estado 5xx).
        /// </summary>
        public bool Red { get; set; }
        /// <summary>
        /// Ok and Red can both be false, for example on a 404: Ok covers 200–299 only, and Red
        /// covers 5xx or no response at all.
        /// </summary>
        public bool Ok { get { return Status >= 200 && Status < 300; } }
    }

    public sealed class AsistenteApiClient
    {
        private const string Base = "api/asistente";

        private readonly HttpClient _http;

        public AsistenteApiClient() : this(HttpFactory.DocumentoInstance) { }

        public AsistenteApiClient(HttpClient http)
        {
            if (http == null) throw new ArgumentNullException("http");
            _http = http;
        }

        public Task<AsistenteRespuestaCruda> PreguntarAsync(string pregunta, CancellationToken ct = default(CancellationToken))
        {
            // A null question is sent as an empty string, the canal value is fixed, and no
            // idempotency key is added.
            return EnviarAsync("api/asistente/preguntar", new { texto = pregunta ?? string.Empty, canal = "comercial" }, null, ct);
        }

        public Task<AsistenteRespuestaCruda> ValorarAsync(Guid preguntaId, int valor, CancellationToken ct = default(CancellationToken))
        {
            // Each call makes a fresh key, so the key identifies this one rating request, and
            // calling ValorarAsync again produces a different key.
            return EnviarAsync("api/asistente/valorar", new { pregunta_id = preguntaId, valor = valor }, Guid.NewGuid().ToString("D"), ct);
        }

        private async Task<AsistenteRespuestaCruda> EnviarAsync(string ruta, object cuerpo, string idemKey, CancellationToken ct)
        {
            // An OperationCanceledException while ct is not cancelled, such as an HttpClient
            // timeout, and any HttpRequestException both return Status 0 with Red set and Json
            // null; if ct was cancelled, the filter fails and the exception reaches the caller.
            try
            {
                using (var req = new HttpRequestMessage(HttpMethod.Post, ruta))
                {
                    // Web defaults give camelCase naming, which only lowercases a first letter, so
                    // pregunta_id, valor, texto and canal go out unchanged.
                    req.Content = new StringContent(JsonSerializer.Serialize(cuerpo, Json), Encoding.UTF8, "application/json");
                    if (idemKey != null)
                        req.Headers.TryAddWithoutValidation("X-Idempotency-Key", idemKey);

                    using (var resp = await _http.SendAsync(req, ct).ConfigureAwait(false))
                    {
                        var status = (int)resp.StatusCode;
                        // A missing Content gives an empty Json string, and any status of 500 or
                        // above is marked Red along with the Status 0 results from the catches.
                        var texto = resp.Content != null ? await resp.Content.ReadAsStringAsync().ConfigureAwait(false) : string.Empty;
                        return new AsistenteRespuestaCruda { Status = status, Json = texto, Red = status >= 500 };
                    }
                }
            }
            catch (OperationCanceledException) when (!ct.IsCancellationRequested) { return new AsistenteRespuestaCruda { Status = 0, Red = true }; }
            catch (HttpRequestException) { return new AsistenteRespuestaCruda { Status = 0, Red = true }; }
        }

        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web);
    }
}
