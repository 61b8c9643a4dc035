/*
 * Client for the personal-notes endpoints that reports error statuses instead of throwing. Each
 * call builds an HttpRequestMessage, sends it through EnviarAsync and returns a
 * NotasPersonalesRespuesta holding the numeric status, raw JSON body and ETag. Listing supports a
 * conditional GET through If-None-Match. Every write goes through PostAsync, which serializes the
 * body with the shared web JSON options and adds an idempotency key header. Callers parse the raw
 * JSON afterwards with LeerLista or LeerNota, which use the same options.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Outcome of one request; a Status of 0 means no HTTP response arrived.
    /// </summary>
    public sealed class NotasPersonalesRespuesta
    {
        public int Status { get; set; }
        public string Json { get; set; }

        /// <summary>
        /// Holds the header's string form including its quotes, ready to pass back to ListarAsync.
        /// </summary>
        public string ETag { get; set; }

        /// <summary>
        /// Red is true for 429, for any 5xx and for transport failures and timeouts (Status 0). It
        /// is false for other 4xx responses, such as 404.
        /// </summary>
        public bool Red { get; set; }
        public bool Ok => Status >= 200 && Status < 300;
        /// <summary>
        /// A 304 arrives with Json set to an empty string, for which LeerLista returns null.
        /// </summary>
        public bool NoModificado => Status == 304;
    }

    public sealed class NotasPersonalesApiClient
    {
        const string Base = "api/notas-personales";

        /// <summary>
        /// Web defaults give camelCase names and case-insensitive property matching. This one
        /// instance is shared by sending and by the static readers, and is exposed as OpcionesJson.
        /// </summary>
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        readonly HttpClient _http;

        public static JsonSerializerOptions OpcionesJson => Json;

        public NotasPersonalesApiClient() : this(HttpFactory.Instance) { }

        public NotasPersonalesApiClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public Task<NotasPersonalesRespuesta> ListarAsync(string etag, CancellationToken ct = default)
        {
            var req = new HttpRequestMessage(HttpMethod.Get, Base);
            // A blank etag sends an unconditional GET; otherwise the server may answer 304, and
            // the body is then not read.
            if (!string.IsNullOrWhiteSpace(etag)) req.Headers.TryAddWithoutValidation("If-None-Match", etag);
            return EnviarAsync(req, ct);
        }

        public Task<NotasPersonalesRespuesta> DestinosAsync(CancellationToken ct = default)
            => EnviarAsync(new HttpRequestMessage(HttpMethod.Get, "api/notas-personales/destinos"), ct);

        public Task<NotasPersonalesRespuesta> CrearAsync(NotaCrearDto nota, string idemKey, CancellationToken ct = default)
            => PostAsync(Base, nota ?? new NotaCrearDto(), idemKey, ct);

        public Task<NotasPersonalesRespuesta> TextoAsync(Guid id, string texto, string idemKey, CancellationToken ct = default)
            => PostAsync(Ruta(id, "texto"), new NotaTextoDto { Texto = texto }, idemKey, ct);

        public Task<NotasPersonalesRespuesta> PosicionAsync(Guid id, NotaPosicionDto posicion, string idemKey, CancellationToken ct = default)
            => PostAsync(Ruta(id, "posicion"), posicion ?? new NotaPosicionDto(), idemKey, ct);

        public Task<NotasPersonalesRespuesta> ConfiguracionAsync(Guid id, NotaConfiguracionDto config, string idemKey, CancellationToken ct = default)
            => PostAsync(Ruta(id, "configuracion"), config ?? new NotaConfiguracionDto(), idemKey, ct);

        /// <summary>
        /// Actions without a payload still send an empty JSON object, "{}".
        /// </summary>
        public Task<NotasPersonalesRespuesta> HechaAsync(Guid id, string idemKey, CancellationToken ct = default)
            => PostAsync(Ruta(id, "hecha"), new { }, idemKey, ct);

        public Task<NotasPersonalesRespuesta> ReabrirAsync(Guid id, string idemKey, CancellationToken ct = default)
            => PostAsync(Ruta(id, "reabrir"), new { }, idemKey, ct);

        public Task<NotasPersonalesRespuesta> PosponerAsync(Guid id, int minutos, string idemKey, CancellationToken ct = default)
            => PostAsync(Ruta(id, "posponer"), new NotaPosponerDto { Minutos = minutos }, idemKey, ct);

        public Task<NotasPersonalesRespuesta> AvisoMostradoAsync(Guid id, string idemKey, CancellationToken ct = default)
            => PostAsync(Ruta(id, "aviso-mostrado"), new { }, idemKey, ct);

        public Task<NotasPersonalesRespuesta> EliminarAsync(Guid id, string idemKey, CancellationToken ct = default)
            => PostAsync(Ruta(id, "eliminar"), new { }, idemKey, ct);

        public Task<NotasPersonalesRespuesta> VistoAsync(Guid id, string idemKey, CancellationToken ct = default)
            => PostAsync(Ruta(id, "visto"), new { }, idemKey, ct);

        public Task<NotasPersonalesRespuesta> OcultarAsync(Guid id, string idemKey, CancellationToken ct = default)
            => PostAsync(Ruta(id, "ocultar"), new { }, idemKey, ct);

        public Task<NotasPersonalesRespuesta> CompartirAsync(Guid id, NotaCompartirDto destinos, string idemKey, CancellationToken ct = default)
            => PostAsync(Ruta(id, "compartir"), destinos ?? new NotaCompartirDto(), idemKey, ct);

        /// <summary>
        /// Blank input, such as the empty Json of a 304 or of a failed request, returns null
        /// without calling the deserializer.
        /// </summary>
        public static NotaPersonalListaDto LeerLista(string json)
            => string.IsNullOrWhiteSpace(json) ? null : JsonSerializer.Deserialize<NotaPersonalListaDto>(json, Json);

        public static NotaPersonalDto LeerNota(string json)
            => string.IsNullOrWhiteSpace(json) ? null : JsonSerializer.Deserialize<NotaPersonalDto>(json, Json);

        /// <summary>
        /// For example, action "texto" gives api/notas-personales/ followed by the id in hyphenated
        /// 36-character form, then /texto.
        /// </summary>
        static string Ruta(Guid id, string accion) => Base + "/" + id.ToString("D") + "/" + accion;

        Task<NotasPersonalesRespuesta> PostAsync(string ruta, object cuerpo, string idemKey, CancellationToken ct)
        {
            var req = new HttpRequestMessage(HttpMethod.Post, ruta)
            {
                Content = new StringContent(JsonSerializer.Serialize(cuerpo, Json), Encoding.UTF8, "application/json")
            };
            Guid parsed;
            // A key that parses as a GUID other than Guid.Empty is normalized to D form, so braces
            // are dropped. Otherwise a fresh random key is used, so retries share a key only when
            // the caller passes the same valid value.
            string key = Guid.TryParse(idemKey, out parsed) && parsed != Guid.Empty
                ? parsed.ToString("D") : Guid.NewGuid().ToString("D");
            req.Headers.TryAddWithoutValidation("X-Idempotency-Key", key);
            return EnviarAsync(req, ct);
        }

        async Task<NotasPersonalesRespuesta> EnviarAsync(HttpRequestMessage req, CancellationToken ct)
        {
            try
            {
                // Disposing req also disposes its StringContent once the send completes.
                using (req)
                using (var resp = await _http.SendAsync(req, ct).ConfigureAwait(false))
                {
                    int status = (int)resp.StatusCode;
                    string etag = resp.Headers.ETag != null ? resp.Headers.ETag.ToString() : null;
                    // A 304 skips the body read, so Json is empty rather than null.
                    string body = status == 304 || resp.Content == null
                        ? string.Empty
                        : await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return new NotasPersonalesRespuesta
                    {
                        Status = status,
                        Json = body,
                        ETag = etag,
                        Red = status == 429 || status >= 500
                    };
                }
            }
            catch (OperationCanceledException) when (!ct.IsCancellationRequested)
            {
                // A cancellation that ct did not request, such as an HttpClient timeout, is
                // reported as a network failure. When the caller cancels, the filter fails and the
                // exception propagates.
                return new NotasPersonalesRespuesta { Status = 0, Red = true };
            }
            catch (HttpRequestException)
            {
                // Connection-level failures become Status 0 with Red set; other exception types
                // still propagate.
                return new NotasPersonalesRespuesta { Status = 0, Red = true };
            }
        }
    }
}
