/*
 * Masks credentials, connection-string settings and JWT-shaped tokens in free text meant for
 * diagnostics, then cuts the text to a length limit. A second routine reduces an identifier-like
 * value to a small set of characters. Both methods are stateless and share only the compiled
 * patterns, each limited by a 100 ms match timeout.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace Entidades.Client
{
    internal static class DiagnosticoSanitizer
    {
        private static readonly Regex Authorization = new Regex(@"(?i)(authorization\s*[:=]\s*bearer\s+)[^\s,;""']+", RegexOptions.Compiled, System.TimeSpan.FromMilliseconds(100));
        /// <summary>
        /// Quoted values are masked whole, so in password="a b" the space is hidden too. Unquoted
        /// values stop at a semicolon, whitespace, a comma or the end of a line.
        /// </summary>
        private static readonly Regex SecretAssignment = new Regex(@"(?i)((?:password|pwd|clave|token|access[_-]?token|refresh[_-]?token|api[_-]?key|secret|user\s*id|uid)\s*[:=]\s*)(""[^""]*""|'[^']*'|[^;\s,\r\n]+)", RegexOptions.Compiled, System.TimeSpan.FromMilliseconds(100));
        private static readonly Regex ConnectionSetting = new Regex(@"(?i)((?:data\s+source|server|initial\s+catalog|database|integrated\s+security|trusted_connection)\s*=\s*)[^;\r\n]+", RegexOptions.Compiled, System.TimeSpan.FromMilliseconds(100));
        private static readonly Regex Jwt = new Regex(@"\beyJ[A-Za-z0-9_-]{8,}\.[A-Za-z0-9_-]{8,}\.[A-Za-z0-9_-]{8,}\b", RegexOptions.Compiled, System.TimeSpan.FromMilliseconds(100));

        public static string Limpiar(string value, int max)
        {
            if (string.IsNullOrEmpty(value)) return value;

            // The bearer pattern runs before the generic assignments. A timeout in any step drops
            // the whole text rather than returning it half masked.
            try
            {
                value = Authorization.Replace(value, "$1[REDACTADO]");
                value = SecretAssignment.Replace(value, "$1[REDACTADO]");
                value = ConnectionSetting.Replace(value, "$1[REDACTADO]");
                value = Jwt.Replace(value, "[JWT_REDACTADO]");
            }
            catch (System.Text.RegularExpressions.RegexMatchTimeoutException)
            {
                value = "[CONTENIDO_OMITIDO_POR_SEGURIDAD]";
            }

            // Truncation happens after masking, so a long text can end partway through a marker.
            return value.Length <= max ? value : value.Substring(0, max);
        }

        public static string LimpiarToken(string value, int max, string fallback)
        {
            if (string.IsNullOrWhiteSpace(value)) return fallback;

            // Keeps only letters, digits and the characters . _ - :, so "ab c/1" becomes "abc1".
            // If nothing is left, the fallback is returned.
            string limpio = new string(value.Where(c =>
                char.IsLetterOrDigit(c) ||
                c == '.' ||
                c == '_' ||
                c == '-' ||
                c == ':').ToArray());

            if (limpio.Length == 0) return fallback;
            return limpio.Length <= max ? limpio : limpio.Substring(0, max);
        }
    }
}
