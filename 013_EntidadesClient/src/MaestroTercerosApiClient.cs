/*
 * Turns server answers to saves of a client or provider into UI notices or typed exceptions.
 * PostEstadoAsync sends a JSON POST after IdempotencyKeyHelper.Apply has processed the request,
 * then AsegurarGuardadoAsync inspects the response. On success, every X-Bradaren-Aviso header
 * value is unescaped and passed to MaestroTerceroAviso, whose Mostrar delegate is the only link to
 * the UI. On failure, statuses 401, 403, 404 and 409 become MaestroTerceroRechazoException with a
 * code from InferirCodigo, and any other status becomes a plain InvalidOperationException. The
 * body is read as a notice only after a successful check.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Seam de avisos del servidor hacia la UI. El cliente HTTP notifica
    /// aquí el aviso de los upserts; la capa UI se suscribe en el arranque (p. ej.
    /// Mostrar = msg => MessageBox.Show(msg)). Mientras no haya suscriptor, el
    /// aviso se descarta en silencio.
    /// </summary>
    public static class MaestroTerceroAviso
    {
        /// <summary>Invocado por el cliente HTTP al recibir X-Bradaren-Aviso. Asígnese en el arranque.</summary>
        public static Action<string>? Mostrar;

        internal static void Notificar(string? aviso)
        {
            // Blank notices are dropped. An exception thrown by the subscriber is swallowed, so a
            // UI failure cannot turn a completed save into a failed call.
            if (string.IsNullOrWhiteSpace(aviso)) return;
            try { Mostrar?.Invoke(aviso); } catch { /* UI no disponible */ }
        }
    }

    /// <summary>
    /// Rechazo del servidor al guardar un cliente o proveedor.
    /// </summary>
    public sealed class MaestroTerceroRechazoException : InvalidOperationException
    {
        /// <summary>
        /// Values for Code. An empty Code means no inference rule matched.
        /// </summary>
        public const string RucDuplicadoActivo = "RUC_DUPLICADO_ACTIVO";
        public const string TerceroEliminado = "TERCERO_ELIMINADO";
        public const string TerceroNoExiste = "TERCERO_NO_EXISTE";
        public const string SinPermiso = "SIN_PERMISO";

        public MaestroTerceroRechazoException(int statusCode, string code, string message, string? codigoExistente = null)
            : base(string.IsNullOrWhiteSpace(message) ? "Operacion rechazada por el servidor." : message)
        {
            StatusCode = statusCode;
            Code = code ?? "";
            // Example: with no explicit code and the message "Ya existe un proveedor activo con
            // este RUC: P045.", the value becomes "P045". An explicit code is only trimmed.
            CodigoExistente = string.IsNullOrWhiteSpace(codigoExistente)
                ? MaestroTerceroHttp.ExtraerCodigoExistente(message)
                : codigoExistente.Trim();
        }

        public int StatusCode { get; }
        public string Code { get; }
        public string? CodigoExistente { get; }

        /// <summary>Aviso no bloqueante del consumidor final (no requiere reintento idempotente).</summary>
        public bool EsAvisoConsumidor
            => Code == "CONSUMIDOR_FINAL_AVISO" ||
               Message.StartsWith("Ya existe el consumidor final") ||
               Message.StartsWith("No se puede cambiar el RUC");

        /// <summary>
        /// Ordinal comparison, so only the exact RUC_DUPLICADO_ACTIVO code counts.
        /// </summary>
        public bool EsRucDuplicado => string.Equals(Code, RucDuplicadoActivo, StringComparison.Ordinal);
    }

    internal static class MaestroTerceroHttp
    {
        /// <summary>
        /// Checks run in order and the first match wins: permission statuses, then 404, then the
        /// message text. So a 404 is always TERCERO_NO_EXISTE whatever its text, and a 409 with no
        /// recognised phrase returns an empty code.
        /// </summary>
        internal static string InferirCodigo(int status, string mensaje)
        {
            var m = mensaje ?? "";
            if (status is 401 or 403)
                return MaestroTerceroRechazoException.SinPermiso;
            if (status == 404)
                return MaestroTerceroRechazoException.TerceroNoExiste;
            // The "activo con este RUC" test ignores case anywhere in the text, while the two "ya
            // existe:" prefixes are ordinal and must match case exactly at the start.
            if (m.IndexOf("activo con este RUC", StringComparison.OrdinalIgnoreCase) >= 0 ||
                m.StartsWith("Este cliente ya existe:", StringComparison.Ordinal) ||
                m.StartsWith("Este proveedor ya existe:", StringComparison.Ordinal))
                return MaestroTerceroRechazoException.RucDuplicadoActivo;
            if (m.IndexOf("eliminado", StringComparison.OrdinalIgnoreCase) >= 0 &&
                m.IndexOf("esta eliminado", StringComparison.OrdinalIgnoreCase) >= 0)
                return MaestroTerceroRechazoException.TerceroEliminado;
            return "";
        }

        internal static string? ExtraerCodigoExistente(string? mensaje)
        {
            // Returns the first whitespace-delimited token after the marker, with trailing periods
            // removed. It returns an empty string when the text is blank, lacks the marker, or has
            // nothing after it.
            if (string.IsNullOrWhiteSpace(mensaje))
                return "";
            const string marker = "activo con este RUC:";
            var i = mensaje.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
            if (i < 0)
                return "";
            var rest = mensaje.Substring(i + marker.Length).Trim();
            if (rest.Length == 0)
                return "";
            var sp = rest.IndexOfAny(new[] { ' ', '\t', '\r', '\n' });
            var token = sp < 0 ? rest : rest.Substring(0, sp);
            return token.Trim().TrimEnd('.');
        }

        internal static async Task AsegurarGuardadoAsync(HttpResponseMessage resp)
        {
            // Propaga el aviso del servidor (RUC prefijo responsabilidad/relacionados,
            // consumidor configurado, etc.) hacia la UI.
            if (resp.IsSuccessStatusCode)
            {
                // Each header value is percent-decoded before it is shown, so "RUC%20ok" appears
                // as "RUC ok". Several values produce several notices, in header order.
                if (resp.Headers.TryGetValues("X-Bradaren-Aviso", out var vals))
                    foreach (var v in vals)
                        MaestroTerceroAviso.Notificar(Uri.UnescapeDataString(v));
                return;
            }

            var status = (int)resp.StatusCode;
            var msg = await ApiErrorHelper.LeerMensajeTextoAsync(resp).ConfigureAwait(false);
            // The server text is replaced by a fixed message that ends with the status, for
            // example "(403).".
            if (status is 401 or 403)
            {
                throw new MaestroTerceroRechazoException(
                    status,
                    MaestroTerceroRechazoException.SinPermiso,
                    "No tiene permiso para esta operacion (" + status + ").");
            }

            // Only 404 and 409 reach InferirCodigo here, because 401 and 403 were already thrown
            // above.
            if (status is 409 or 404)
            {
                var code = InferirCodigo(status, msg);
                throw new MaestroTerceroRechazoException(status, code, msg);
            }

            // Other failures such as 400 or 500 become a plain InvalidOperationException, so a
            // handler that catches only MaestroTerceroRechazoException will not see them.
            throw new InvalidOperationException(msg);
        }

        /// <returns>Mensaje de aviso no bloqueante del servidor (p. ej. consumidor final); cadena vacía si no hay.</returns>
        internal static async Task<string?> PostEstadoAsync(HttpClient http, string url, object body)
        {
            // Built by hand instead of with PostAsJsonAsync, so IdempotencyKeyHelper.Apply can act
            // on the request object before it is sent.
            using var req = new HttpRequestMessage(HttpMethod.Post, url);
            req.Content = JsonContent.Create(body);
            IdempotencyKeyHelper.Apply(req);
            using var resp = await http.SendAsync(req).ConfigureAwait(false);
            // Throws on any failure, so the body is read below only for successful responses.
            await AsegurarGuardadoAsync(resp).ConfigureAwait(false);
            var aviso = "";
            // An error while reading the body leaves an empty notice rather than failing a save
            // that has already succeeded.
            try { aviso = await ApiErrorHelper.LeerMensajeTextoAsync(resp).ConfigureAwait(false) ?? ""; }
            catch { aviso = ""; }
            // Text that begins with "HTTP " is not treated as a notice and yields an empty string.
            return aviso is { } a && a.StartsWith("HTTP ", StringComparison.Ordinal) ? "" : aviso;
        }
    }
}
