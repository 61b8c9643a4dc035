/*
 * Asks the server to download a batch of up to 25 electronic-invoicing documents in one GET
 * request and maps the JSON reply to FeDescargaLoteResultDto. DescargarAsync first checks the
 * document count. It then packs each FeDescargaLoteSolicitud into a repeated d query parameter. It
 * turns a rate limit (429), a rejection (400) and a cancelled or timed-out request into exceptions
 * with messages meant for the user. For the 400 case, LeerErrorAsync pulls the server's own
 * message out of the reply body.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Solicitud de descarga de un documento de facturacion electronica.
    /// </summary>
    public sealed class FeDescargaLoteSolicitud
    {
        /// <summary>Tipo de operacion del documento.</summary>
        public int TipoOp { get; set; }

        /// <summary>Identificador del documento.</summary>
        public int IdDoc { get; set; }

        /// <summary>Clave de acceso del documento.</summary>
        public string Clave { get; set; }

        /// <summary>Numero de documento.</summary>
        public string Documento { get; set; }
    }

    /// <summary>
    /// Cliente de la descarga en lote de comprobantes de facturacion electronica.
    /// Envia una sola peticion para descargar multiples documentos.
    /// </summary>
    public sealed class FeDescargaLoteClient
    {
        /// <summary>Cantidad maxima de documentos por lote.</summary>
        public const int MaximoDocumentos = 25;

        /// <summary>
        /// Shared by all calls. Case-insensitive matching lets the reply's property names differ in
        /// casing from the DTO's.
        /// </summary>
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        };

        private readonly HttpClient _http;

        /// <summary>
        /// Takes HttpFactory.LongInstance, not the Instance client that the other API clients use.
        /// </summary>
        public FeDescargaLoteClient()
            : this(HttpFactory.LongInstance)
        {
        }

        public FeDescargaLoteClient(HttpClient http)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Descarga los documentos indicados.
        /// </summary>
        /// <exception cref="ArgumentException">La lista no tiene documentos.</exception>
        /// <exception cref="InvalidOperationException">Demasiados documentos, limite por minuto excedido o solicitud rechazada.</exception>
        public async Task<FeDescargaLoteResultDto> DescargarAsync(IList<FeDescargaLoteSolicitud> documentos)
        {
            // Null and empty lists both stop here, so no request is ever sent without documents.
            if (documentos == null || documentos.Count == 0)
                throw new ArgumentException("No hay documentos para descargar.", nameof(documentos));

            // The limit is checked before the query is built. A list of 26 fails here, while 25
            // passes.
            if (documentos.Count > MaximoDocumentos)
                throw new InvalidOperationException(
                    "Solo se pueden descargar " + MaximoDocumentos +
                    " documentos de una vez.");

            // Cada documento se manda en un parametro repetido "d" con el formato
            // "tipoOp;id;claveAcceso;documento".
            var query = new StringBuilder("api/fe/descarga-lote?");
            // Example: TipoOp 1, IdDoc 42, Clave " AB " and Documento "001;002" give
            // 1;42;AB;001002, which is appended as d=1%3B42%3BAB%3B001002. Only Documento has its
            // semicolons removed; Clave is only trimmed.
            for (int i = 0; i < documentos.Count; i++)
            {
                FeDescargaLoteSolicitud d = documentos[i];
                // The prefix already ends in ?, so & is written only between items.
                if (i > 0) query.Append('&');

                string valor =
                    d.TipoOp.ToString(CultureInfo.InvariantCulture) + ";" +
                    d.IdDoc.ToString(CultureInfo.InvariantCulture) + ";" +
                    (d.Clave ?? "").Trim() + ";" +
                    (d.Documento ?? "").Replace(";", "").Trim();

                // Escaping keeps semicolons, spaces and any & inside a value from splitting the
                // query string.
                query.Append("d=").Append(Uri.EscapeDataString(valor));
            }

            try
            {
                using (HttpResponseMessage resp = await _http.GetAsync(query.ToString()).ConfigureAwait(false))
                {
                    // This is checked before EnsureSuccessStatusCode, so a 429 becomes an
                    // InvalidOperationException with a wait-and-retry message instead of an
                    // HttpRequestException.
                    if ((int)resp.StatusCode == 429)
                        throw new InvalidOperationException(
                            "Se alcanzo el limite de descargas por minuto. Espere un " +
                            "momento y vuelva a intentarlo.");

                    // A 400 carries the server's reason. LeerErrorAsync returns that reason, or a
                    // generic message when the body has none.
                    if (resp.StatusCode == HttpStatusCode.BadRequest)
                        throw new InvalidOperationException(await LeerErrorAsync(resp).ConfigureAwait(false));

                    resp.EnsureSuccessStatusCode();

                    string cuerpo = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // A JSON null body yields an empty result object, not null.
                    return JsonSerializer.Deserialize<FeDescargaLoteResultDto>(cuerpo, Json)
                           ?? new FeDescargaLoteResultDto();
                }
            }
            catch (TaskCanceledException ex)
            {
                // A TaskCanceledException, for example when the HttpClient's Timeout elapses
                // during the request or while the body is read, is rethrown as TimeoutException
                // with the original kept as the inner exception. Every other exception passes
                // through unchanged.
                throw new TimeoutException(
                    "El servidor no alcanzo a preparar los documentos dentro del " +
                    "tiempo permitido. Descargue un lote mas pequeno o vuelva a intentarlo.", ex);
            }
        }

        /// <summary>
        /// Returns the error string property of a JSON object body when it exists and is not blank.
        /// Otherwise it returns the fixed message at the end.
        /// </summary>
        private static async Task<string> LeerErrorAsync(HttpResponseMessage resp)
        {
            try
            {
                string cuerpo = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                // An empty or non-JSON body makes Parse throw JsonException. That exception is
                // swallowed, so the fallback message is used.
                using (var doc = JsonDocument.Parse(cuerpo))
                {
                    // A body such as {"error":"Clave invalida"} returns that text. An array, a
                    // numeric error or a blank string falls through to the fallback.
                    if (doc.RootElement.ValueKind == JsonValueKind.Object &&
                        doc.RootElement.TryGetProperty("error", out var err) &&
                        err.ValueKind == JsonValueKind.String &&
                        !string.IsNullOrWhiteSpace(err.GetString()))
                        return err.GetString();
                }
            }
            catch (JsonException) { }

            return "El servidor rechazo la solicitud de descarga.";
        }
    }
}
