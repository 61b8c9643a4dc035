using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace Entidades.Client
{
    /// <summary>
    /// Adjunta la clave de idempotencia X-Idempotency-Key a las peticiones de escritura,
    /// de modo que repetir una operacion con la misma clave no aplique el efecto dos veces.
    /// Si la operacion ya trae una clave propia, no la sustituye.
    /// </summary>
    public static class IdempotencyKeyHelper
    {
        /// <summary>Sella la peticion si es una escritura y no trae ya una clave valida.</summary>
        public static void Apply(HttpRequestMessage request)
        {
            if (request == null)
            {
                return;
            }

            if (!EsEscritura(request.Method))
            {
                return;
            }

            if (HasValidExistingKey(request))
            {
                return;
            }

            request.Headers.Remove("X-Idempotency-Key");
            request.Headers.Add("X-Idempotency-Key", Guid.NewGuid().ToString());
        }

        /// <summary>Sella con una clave concreta; si no es un GUID valido, genera una nueva.</summary>
        public static void Apply(HttpRequestMessage request, string key)
        {
            if (request == null)
            {
                return;
            }

            if (!EsEscritura(request.Method))
            {
                return;
            }

            if (HasValidExistingKey(request))
            {
                return;
            }

            request.Headers.Remove("X-Idempotency-Key");
            Guid guid;
            if (string.IsNullOrWhiteSpace(key) || !Guid.TryParse(key, out guid))
            {
                guid = Guid.NewGuid();
                key = guid.ToString();
            }

            request.Headers.Add("X-Idempotency-Key", key);
        }

        /// <summary>
        /// Aplica una clave exacta y solo admite GUID.
        /// </summary>
        public static void ApplyExact(HttpRequestMessage request, string key)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (!EsEscritura(request.Method))
            {
                throw new InvalidOperationException(
                    "Una clave de idempotencia exacta solo aplica a escrituras HTTP.");
            }

            Guid guid;
            if (string.IsNullOrWhiteSpace(key) || !Guid.TryParse(key, out guid))
            {
                throw new ArgumentException(
                    "La clave de idempotencia exacta debe ser un GUID.", nameof(key));
            }

            System.Collections.Generic.IEnumerable<string> existing;
            if (request.Headers.TryGetValues("X-Idempotency-Key", out existing))
            {
                using (System.Collections.Generic.IEnumerator<string> e = existing.GetEnumerator())
                {
                    bool hasFirst = e.MoveNext();
                    string actual = hasFirst ? e.Current : null;
                    bool hasSecond = e.MoveNext();
                    if (!hasFirst || hasSecond ||
                        !string.Equals(actual, key, StringComparison.Ordinal))
                    {
                        throw new InvalidOperationException(
                            "La peticion ya contiene otra clave de idempotencia.");
                    }
                }

                return;
            }

            request.Headers.Add("X-Idempotency-Key", key);
        }

        private static bool HasValidExistingKey(HttpRequestMessage request)
        {
            System.Collections.Generic.IEnumerable<string> existing;
            if (!request.Headers.TryGetValues("X-Idempotency-Key", out existing))
            {
                return false;
            }

            using (System.Collections.Generic.IEnumerator<string> e = existing.GetEnumerator())
            {
                Guid ignored;
                return e.MoveNext() &&
                       Guid.TryParse(e.Current, out ignored) &&
                       !e.MoveNext();
            }
        }

        private static bool EsEscritura(HttpMethod method)
        {
            return method == HttpMethod.Post ||
                   method == HttpMethod.Put ||
                   method == HttpMethod.Delete ||
                   string.Equals(method?.Method, "PATCH", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Genera una clave nueva.</summary>
        public static string NewKey()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Deriva una clave hija determinista a partir de la clave del evento real del
        /// usuario y del ámbito técnico.  Formato RFC 4122 versión 8.
        /// </summary>
        public static string Derive(string parentKey, string scope)
        {
            Guid parent;
            if (!Guid.TryParse(parentKey, out parent))
                throw new ArgumentException("La clave padre debe ser un GUID valido.", "parentKey");
            if (scope == null || scope.Trim().Length == 0)
                throw new ArgumentException("El ambito de la clave derivada es obligatorio.", "scope");

            byte[] input = Encoding.UTF8.GetBytes(parent.ToString("D") + "\n" + scope.Trim());
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = sha.ComputeHash(input);
            }

            byte[] guidBytes = new byte[16];
            Buffer.BlockCopy(hash, 0, guidBytes, 0, guidBytes.Length);
            guidBytes[7] = (byte)((guidBytes[7] & 0x0F) | 0x80);
            guidBytes[8] = (byte)((guidBytes[8] & 0x3F) | 0x80);
            return new Guid(guidBytes).ToString("D");
        }
    }
}
