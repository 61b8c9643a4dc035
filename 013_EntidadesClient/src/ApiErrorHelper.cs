/*
 * Turns the body of a failed HTTP response into a message for the user and, where present, a
 * problem code and trace id. Most readers parse the body as a problem-details JSON object and
 * prefer detail over title. When that fails they fall back to Generico, which formats the status,
 * for example HTTP 503: Service Unavailable. MensajeDeCuerpo works on an already-read string and
 * also accepts a bare JSON string, other error fields or plain text. Every parse failure is
 * caught, so callers always get a message. The two exception types carry either a public message
 * with its status or the details of an unavailable feature.
 */
using System.Net.Http;
using System.Text.Json;
using System.Net.Http.Json;
using System;
using System.Threading.Tasks;

namespace Entidades.Client
{
    internal static class ApiErrorHelper
    {
        // Lee un application/problem+json {title,detail,traceId} y formatea mensaje legible.
        public static async Task<string> LeerDetalleAsync(HttpResponseMessage resp)
        {
            try
            {
                // ReadFromJsonAsync uses web defaults, so field names match case-insensitively.
                // The JsonSerializer.Deserialize calls below use default options instead, which
                // need the exact lowercase names.
                var pd = await resp.Content.ReadFromJsonAsync<ProblemDetalle>().ConfigureAwait(false);
                if (pd != null)
                {
                    string msg = !string.IsNullOrWhiteSpace(pd.detail) ? pd.detail : pd.title;
                    if (!string.IsNullOrWhiteSpace(msg))
                    {
                        if (!string.IsNullOrWhiteSpace(pd.traceId)) msg += Environment.NewLine + "TraceId: " + pd.traceId;
                        return msg;
                    }
                }
            }
            catch { }
            // Reached when both detail and title are empty, when the result is null, or on any
            // read or parse error.
            return "HTTP " + (int)resp.StatusCode + ": " + (resp.ReasonPhrase ?? "error");
        }

        // Variante PURA sobre el cuerpo ya leído: un cuerpo JSON basura/recortado
        // (504 a medio escribir del proxy) baja al genérico con el cuerpo como texto
        // plano aunque traiga Content-Type JSON (la cabecera mentía).
        internal static string MensajeDeCuerpo(string cuerpo, HttpResponseMessage resp)
        {
            if (string.IsNullOrWhiteSpace(cuerpo))
                return Generico(resp);

            try
            {
                // These prefix checks rely on the body having no leading whitespace, which
                // LeerMensajeTextoAsync ensures by trimming. A JSON string literal such as "Saldo
                // insuficiente" is unwrapped to its text.
                if (cuerpo.StartsWith("\"", StringComparison.Ordinal))
                {
                    string texto = JsonSerializer.Deserialize<string>(cuerpo);
                    if (!string.IsNullOrWhiteSpace(texto))
                        return texto.Trim();
                }
                else if (cuerpo.StartsWith("{", StringComparison.Ordinal))
                {
                    var problema = JsonSerializer.Deserialize<ProblemTexto>(cuerpo,
                        new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                    if (problema != null)
                    {
                        // Fields are tried in the order detail, error, message, title. An object
                        // with none of them gives the generic message, not the raw JSON.
                        string detalle = !string.IsNullOrWhiteSpace(problema.detail)
                            ? problema.detail
                            : !string.IsNullOrWhiteSpace(problema.error)
                                ? problema.error
                                : !string.IsNullOrWhiteSpace(problema.message)
                                    ? problema.message
                                    : problema.title;
                        if (!string.IsNullOrWhiteSpace(detalle))
                            return detalle.Trim();
                    }
                    return Generico(resp);
                }
            }
            catch { }

            // A body that failed to parse, or a string literal that unwrapped to nothing, arrives
            // here. Markup such as an HTML error page gives the generic message. Anything else is
            // returned as plain text, cut to 500 characters.
            if (cuerpo.StartsWith("<", StringComparison.Ordinal))
                return Generico(resp);

            return cuerpo.Length > 500 ? cuerpo.Substring(0, 500) : cuerpo;
        }

        public static async Task<string> LeerMensajeTextoAsync(HttpResponseMessage resp)
        {
            string cuerpo = "";
            try
            {
                // Null content or a read failure leaves an empty body, which MensajeDeCuerpo turns
                // into the generic message.
                if (resp.Content != null)
                    cuerpo = (await resp.Content.ReadAsStringAsync().ConfigureAwait(false) ?? "").Trim();
            }
            catch { cuerpo = ""; }

            return MensajeDeCuerpo(cuerpo, resp);
        }

        // Devuelve (code, detalleCompleto) del problema+json.
        public static async Task<(string code, string detalle)> LeerProblemaAsync(HttpResponseMessage resp)
        {
            try
            {
                string txt = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrWhiteSpace(txt))
                {
                    // Valid JSON that is not an object, such as a string literal, throws here and
                    // ends in the fallback.
                    var pc = JsonSerializer.Deserialize<ProblemCompleto>(txt);
                    if (pc != null)
                    {
                        string msg = !string.IsNullOrWhiteSpace(pc.detail) ? pc.detail : pc.title;
                        if (!string.IsNullOrWhiteSpace(msg))
                        {
                            if (!string.IsNullOrWhiteSpace(pc.traceId)) msg += Environment.NewLine + "TraceId: " + pc.traceId;
                            // The code is trimmed and is empty when absent. When detail and title
                            // are both empty, the code is still returned, paired with the generic
                            // message.
                            return ((pc.code ?? "").Trim(), msg);
                        }
                        return ((pc.code ?? "").Trim(), Generico(resp));
                    }
                }
            }
            catch { }
            return ("", Generico(resp));
        }

        private static string Generico(HttpResponseMessage resp)
        {
            return "HTTP " + (int)resp.StatusCode + ": " + (resp.ReasonPhrase ?? "error");
        }

        /// <summary>
        /// Same parsing as LeerProblemaAsync, but the trace id comes back as its own trimmed field
        /// instead of being appended, and detail is trimmed as well.
        /// </summary>
        public static async Task<(string code, string detail, string traceId)> LeerProblemaPartesAsync(HttpResponseMessage resp)
        {
            try
            {
                string txt = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrWhiteSpace(txt))
                {
                    var pc = JsonSerializer.Deserialize<ProblemCompleto>(txt);
                    if (pc != null)
                    {
                        string detail = !string.IsNullOrWhiteSpace(pc.detail) ? pc.detail : pc.title;
                        return ((pc.code ?? "").Trim(), string.IsNullOrWhiteSpace(detail) ? Generico(resp) : detail.Trim(), (pc.traceId ?? "").Trim());
                    }
                }
            }
            catch { }
            return ("", Generico(resp), "");
        }

        /// <summary>
        /// Synchronous variant for a body already read. With no response object at hand, the
        /// fallback holds only the number, for example HTTP 502.
        /// </summary>
        public static (string code, string detail) LeerProblema(string cuerpo, int statusCode)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(cuerpo))
                {
                    var pc = JsonSerializer.Deserialize<ProblemCompleto>(cuerpo);
                    if (pc != null)
                    {
                        string msg = !string.IsNullOrWhiteSpace(pc.detail) ? pc.detail : pc.title;
                        if (!string.IsNullOrWhiteSpace(msg))
                        {
                            if (!string.IsNullOrWhiteSpace(pc.traceId)) msg += Environment.NewLine + "TraceId: " + pc.traceId;
                            return ((pc.code ?? "").Trim(), msg);
                        }
                        return ((pc.code ?? "").Trim(), "HTTP " + statusCode + ".");
                    }
                }
            }
            catch { }
            return ("", "HTTP " + statusCode + ".");
        }

        // Solo el campo "code".
        public static async Task<string> LeerCodigoAsync(HttpResponseMessage resp)
        {
            try
            {
                var pc = await resp.Content.ReadFromJsonAsync<ProblemCodigo>().ConfigureAwait(false);
                // A null result or a null code gives an empty string, and so does any read or
                // parse error.
                return (pc != null ? pc.code : "")?.Trim() ?? "";
            }
            catch { return ""; }
        }

        /// <summary>
        /// Lowercase property names let these bind to the problem-details keys under case-sensitive
        /// defaults.
        /// </summary>
        private sealed class ProblemDetalle { public string title { get; set; } public string detail { get; set; } public string traceId { get; set; } }
        private sealed class ProblemTexto { public string title { get; set; } public string detail { get; set; } public string error { get; set; } public string message { get; set; } }
        private sealed class ProblemCodigo { public string code { get; set; } }
        private sealed class ProblemCompleto { public string code { get; set; } public string title { get; set; } public string detail { get; set; } public string traceId { get; set; } }
    }

    public sealed class ApiMensajePublicoException : Exception
    {
        public ApiMensajePublicoException(string message, int statusCode) : base(message)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }

    public sealed class ApiFeatureUnavailableException : Exception
    {
        public ApiFeatureUnavailableException(string diagnosticCode,
                                              string operation,
                                              string endpoint,
                                              int statusCode,
                                              string correlationId,
                                              string userMessage)
            : base((string.IsNullOrWhiteSpace(diagnosticCode)
                        ? "API_FEATURE_UNAVAILABLE"
                        : diagnosticCode) + ": el API respondió HTTP " + statusCode + " para la operación " +
                   (operation ?? "-") + " en " + (endpoint ?? "-") + ".")
        {
            // An empty or whitespace code becomes API_FEATURE_UNAVAILABLE, the same substitution
            // the base message makes. A null operation, endpoint or correlation id becomes an
            // empty string here, but - in the message.
            DiagnosticCode = string.IsNullOrWhiteSpace(diagnosticCode) ? "API_FEATURE_UNAVAILABLE" : diagnosticCode;
            Operation = operation ?? "";
            Endpoint = endpoint ?? "";
            StatusCode = statusCode;
            CorrelationId = correlationId ?? "";
            // A null or whitespace userMessage falls back to a fixed notice.
            UserMessage = string.IsNullOrWhiteSpace(userMessage)
                ? "El servicio solicitado no está disponible en este momento."
                : userMessage;
        }

        public string DiagnosticCode { get; }

        public string Operation { get; }

        public string Endpoint { get; }

        public int StatusCode { get; }

        public string CorrelationId { get; }

        public string UserMessage { get; }

        public string ShortReference
        {
            // Gives the first eight characters of the correlation id, for example the start of a
            // 32-character id. A shorter id is returned whole, and an empty one gives an empty
            // string.
            get { return string.IsNullOrWhiteSpace(CorrelationId) ? "" : CorrelationId.Substring(0, Math.Min(8, CorrelationId.Length)); }
        }
    }
}
