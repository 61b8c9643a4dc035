/*
 * Holds one process-wide HttpClient for the backend, along with the bearer token that
 * authenticates it. The client is built lazily on first use from BaseUrl, with a 30-second timeout
 * and a JSON Accept header. Each login method posts credentials as JSON. On success it reads token
 * and expiresAt from the response, stores them, and installs the token as the client's default
 * Authorization header, so every later request through Instance carries it. Every failure goes
 * through Logout, whether it is a non-success status or an exception, and Logout clears the token,
 * the expiry and the header together.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Text.Json;

namespace Entidades.Client
{
    public static class HttpFactoryReloj
    {
        /// <summary>
        /// Lazy in its default thread-safety mode runs Build at most once, even when several
        /// threads touch Instance at the same time. Every caller then shares the same client and
        /// its default headers.
        /// </summary>
        private static readonly Lazy<HttpClient> _instance = new Lazy<HttpClient>(Build);

        public static string BaseUrl { get; set; } = "http://localhost:4370/";
        public static string Token { get; private set; } = "";
        /// <summary>
        /// MinValue means there is no session; together with an empty Token it makes TokenVigente
        /// false.
        /// </summary>
        public static DateTime TokenExpiresAtUtc { get; private set; } = DateTime.MinValue;

        public static HttpClient Instance => _instance.Value;
        /// <summary>
        /// Compares against UtcNow because the stored expiry was converted to UTC at login. For
        /// example, an expiry one minute ahead reads true for that minute and then turns false
        /// without anyone calling Logout.
        /// </summary>
        public static bool TokenVigente => !string.IsNullOrEmpty(Token) && DateTime.UtcNow < TokenExpiresAtUtc;

        private static HttpClient Build()
        {
            var http = new HttpClient
            {
                BaseAddress = new Uri(BaseUrl),
                Timeout = TimeSpan.FromSeconds(30)
            };
            // Clearing first makes JSON the only Accept type sent.
            http.DefaultRequestHeaders.Accept.Clear();
            http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return http;
        }

        /// <summary>Login con usuario + ClaveHash.</summary>
        // Una respuesta no exitosa invalida el token guardado y el llamador decide si re-loguear.
        public static async Task<bool> LoginAsync(string usuario, string claveHash)
        {
            try
            {
                // The anonymous object serializes with the property names usuario and claveHash
                // exactly as written, because no naming policy is passed.
                var payload = JsonSerializer.Serialize(new { usuario = usuario, claveHash = claveHash });
                using var content = new StringContent(payload, Encoding.UTF8, "application/json");
                // The relative path is resolved against BaseAddress. The response is disposed when
                // the try block ends.
                using var resp = await Instance.PostAsync("api/auth/login", content).ConfigureAwait(false);
                if (!resp.IsSuccessStatusCode)
                {
                    Logout();
                    return false;
                }
                var body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                // GetProperty throws if token or expiresAt is missing, and the catch below turns
                // that into Logout and false.
                using var doc = JsonDocument.Parse(body);
                var root = doc.RootElement;
                // A JSON null token is stored as an empty string, which TokenVigente treats as no
                // token.
                Token = root.GetProperty("token").GetString() ?? "";
                // ToUniversalTime keeps a UTC value unchanged. It converts the local time that
                // GetDateTime returns for a string with an offset. A value with no offset comes
                // back with unspecified kind and is treated as local time.
                TokenExpiresAtUtc = root.GetProperty("expiresAt").GetDateTime().ToUniversalTime();
                // Setting the header on the shared client's defaults applies it to every later
                // request from any caller, not only to this one.
                Instance.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Token);
                return true;
            }
            catch
            {
                // Reached on network errors, the 30-second timeout, malformed JSON or a missing
                // property. The exception is discarded and only false is returned.
                Logout();
                return false;
            }
        }

        // API Key del lector.
        // Una respuesta no exitosa invalida el token guardado y el llamador decide si re-loguear.
        public static async Task<bool> LoginConApiKeyAsync(string clientId, string secret)
        {
            try
            {
                // Same flow as the login with user and hash, but it posts clientId and secret to
                // api/auth/token and expects the same token and expiresAt fields back.
                var payload = JsonSerializer.Serialize(new { clientId = clientId, secret = secret });
                using var content = new StringContent(payload, Encoding.UTF8, "application/json");
                using var resp = await Instance.PostAsync("api/auth/token", content).ConfigureAwait(false);
                if (!resp.IsSuccessStatusCode)
                {
                    Logout();
                    return false;
                }
                var body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                using var doc = JsonDocument.Parse(body);
                var root = doc.RootElement;
                Token = root.GetProperty("token").GetString() ?? "";
                TokenExpiresAtUtc = root.GetProperty("expiresAt").GetDateTime().ToUniversalTime();
                Instance.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Token);
                return true;
            }
            catch
            {
                Logout();
                return false;
            }
        }

        // ============================================================
        // Versión sync: espera las llamadas HTTP con
        // GetAwaiter().GetResult().
        // ============================================================

        public static bool Login(string usuario, string claveHash)
        {
            try
            {
                var payload = JsonSerializer.Serialize(new { usuario = usuario, claveHash = claveHash });
                using var content = new StringContent(payload, Encoding.UTF8, "application/json");
                // Blocks the calling thread until the POST completes. GetResult rethrows the
                // original exception rather than an AggregateException, so the catch sees the same
                // failures as in the async version.
                using var resp = Instance.PostAsync("api/auth/login", content).GetAwaiter().GetResult();
                if (!resp.IsSuccessStatusCode)
                {
                    Logout();
                    return false;
                }
                var body = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                using var doc = JsonDocument.Parse(body);
                var root = doc.RootElement;
                Token = root.GetProperty("token").GetString() ?? "";
                TokenExpiresAtUtc = root.GetProperty("expiresAt").GetDateTime().ToUniversalTime();
                Instance.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Token);
                return true;
            }
            catch
            {
                Logout();
                return false;
            }
        }

        /// <summary>
        /// Blocking counterpart of LoginConApiKeyAsync, with identical changes to Token, expiry and
        /// header.
        /// </summary>
        public static bool LoginConApiKey(string clientId, string secret)
        {
            try
            {
                var payload = JsonSerializer.Serialize(new { clientId = clientId, secret = secret });
                using var content = new StringContent(payload, Encoding.UTF8, "application/json");
                using var resp = Instance.PostAsync("api/auth/token", content).GetAwaiter().GetResult();
                if (!resp.IsSuccessStatusCode)
                {
                    Logout();
                    return false;
                }
                var body = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                using var doc = JsonDocument.Parse(body);
                var root = doc.RootElement;
                Token = root.GetProperty("token").GetString() ?? "";
                TokenExpiresAtUtc = root.GetProperty("expiresAt").GetDateTime().ToUniversalTime();
                Instance.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Token);
                return true;
            }
            catch
            {
                Logout();
                return false;
            }
        }

        /// <summary>
        /// Every login failure path lands here. Touching Instance builds the client if it does not
        /// exist yet, which fixes BaseUrl at that moment.
        /// </summary>
        public static void Logout()
        {
            Token = "";
            TokenExpiresAtUtc = DateTime.MinValue;
            // Null removes the default Authorization header, so later requests go out without a
            // bearer token.
            Instance.DefaultRequestHeaders.Authorization = null;
        }
    }
}
