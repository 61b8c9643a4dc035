/*
 * Wraps the server's authentication endpoints for the desktop client, and supplies the HTTP
 * handler that stamps credentials on every other call. AuthApiClient builds the login, refresh,
 * password and logout bodies, posts them, and turns non-2xx answers into result objects instead of
 * exceptions. The password and logout calls also absorb transport failures, while login and
 * refresh let them propagate. The three result classes keep the raw status codes so callers can
 * tell outcomes apart. AuthDelegatingHandler runs on each outgoing request: it applies auth
 * headers, waits or refuses while the session is lost, reports business writes, and on a 401
 * refreshes and resends a cloned request.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Cliente tipado para la API de autenticacion.
    /// </summary>
    public class AuthApiClient
    {
        /// <summary>
        /// _http serves refresh, password and logout calls; _httpLogin serves login and preventive
        /// refresh. The default constructor sets them to HttpFactory.Instance and
        /// HttpFactory.AuthInstance, and the one-argument constructor makes both the same client.
        /// </summary>
        private readonly HttpClient _http;
        private readonly HttpClient _httpLogin;

        // Canal de escritorio enviado en login, refresh y recuperacion de contrasena.
        private const int CanalDesktop = 1;

        public AuthApiClient() : this(HttpFactory.Instance, HttpFactory.AuthInstance) { }
        /// <summary>Uso interno y pruebas: permite inyectar un HttpClient sin handlers (sin reintento 401).</summary>
        public AuthApiClient(HttpClient http) : this(http, http) { }

        private AuthApiClient(HttpClient http, HttpClient httpLogin)
        {
            _http = http;
            _httpLogin = httpLogin;
        }

        /// <summary>
        /// Blocks on the async call; GetAwaiter().GetResult() rethrows the original exception
        /// rather than an AggregateException.
        /// </summary>
        [Obsolete("Preferir LoginAsync. Este wrapper sync bloquea el UI thread hasta el timeout HttpClient (8s) y es foot-gun ante regresiones que omitan ConfigureAwait(false) en LoginAsync.")]
        public AuthLoginResponseDto Login(string usuario, string password, int codempresa)
            => LoginAsync(usuario, password, codempresa).GetAwaiter().GetResult();

        [Obsolete("Preferir LoginAsync. Este wrapper sync bloquea el UI thread hasta el timeout HttpClient (8s) y es foot-gun ante regresiones que omitan ConfigureAwait(false) en LoginAsync.")]
        public AuthLoginResponseDto Login(string usuario, string password, string empresaAlias)
            => LoginAsync(usuario, password, empresaAlias).GetAwaiter().GetResult();

        /// <summary>
        /// A new idempotency key is generated on every call, so calling this overload again does
        /// not reuse a key; pass a key to the five-argument overload to reuse it. This overload
        /// cannot be cancelled.
        /// </summary>
        public Task<AuthLoginResponseDto> LoginAsync(string usuario, string password, int codempresa)
            => LoginAsync(usuario, password, codempresa, IdempotencyKeyHelper.NewKey(), CancellationToken.None);

        public async Task<AuthLoginResponseDto> LoginAsync(string usuario, string password, int codempresa, string idempotencyKey, CancellationToken cancellationToken)
        {
            // Null credentials become empty strings, so the body carries strings rather than JSON
            // null. VersionCliente falls back from the release string to the assembly version, and
            // then to empty.
            var req = new AuthLoginV2RequestDto
            {
                usuario = usuario ?? "",
                password = password ?? "",
                codempresa = codempresa,
                codCanal = CanalDesktop,
                DispositivoId = DeviceIdentity.Current,
                VersionCliente = VersionClienteInfo.VersionRelease ?? typeof(AuthApiClient).Assembly.GetName().Version?.ToString() ?? "",
                ClienteVersion = VersionClienteInfo.Snapshot()
            };
            // A null alias makes PostLoginAsync use the route without an alias.
            return await PostLoginAsync(req, null, idempotencyKey, cancellationToken).ConfigureAwait(false);
        }

        public Task<AuthLoginResponseDto> LoginAsync(string usuario, string password, string empresaAlias)
            => LoginAsync(usuario, password, empresaAlias, IdempotencyKeyHelper.NewKey(), CancellationToken.None);

        /// <summary>
        /// Alias-based login sends codempresa 0; the company is identified by the alias placed in
        /// the URL.
        /// </summary>
        public async Task<AuthLoginResponseDto> LoginAsync(string usuario, string password, string empresaAlias, string idempotencyKey, CancellationToken cancellationToken)
        {
            var req = new AuthLoginV2RequestDto
            {
                usuario = usuario ?? "",
                password = password ?? "",
                codempresa = 0,
                codCanal = CanalDesktop,
                DispositivoId = DeviceIdentity.Current,
                VersionCliente = VersionClienteInfo.VersionRelease ?? typeof(AuthApiClient).Assembly.GetName().Version?.ToString() ?? "",
                ClienteVersion = VersionClienteInfo.Snapshot()
            };
            return await PostLoginAsync(req, empresaAlias, idempotencyKey, cancellationToken).ConfigureAwait(false);
        }

        private async Task<AuthLoginResponseDto> PostLoginAsync(AuthLoginV2RequestDto req, string empresaAlias, string idempotencyKey, CancellationToken cancellationToken)
        {
            // A blank or whitespace alias selects the generic route. Otherwise the trimmed alias
            // is percent-escaped into the path, so " Mi Empresa " becomes
            // api/v2/auth/Mi%20Empresa/login.
            string uri = string.IsNullOrWhiteSpace(empresaAlias)
                ? "api/v2/auth/login"
                : $"api/v2/auth/{Uri.EscapeDataString(empresaAlias.Trim())}/login";
            using var request = new HttpRequestMessage(HttpMethod.Post, uri)
            {
                Content = JsonContent.Create(req)
            };
            IdempotencyKeyHelper.Apply(request, idempotencyKey);
            // Transport errors and cancellation are not caught here and propagate to the caller;
            // only HTTP status outcomes are mapped to DTOs.
            using var resp = await _httpLogin.SendAsync(request, cancellationToken).ConfigureAwait(false);
            if (resp.IsSuccessStatusCode)
            {
                // A success body that deserializes to null, such as the JSON literal null, yields
                // a synthetic failure with code http_empty_response. A malformed success body
                // throws, because this read is outside the try below.
                var exito = await resp.Content.ReadFromJsonAsync<AuthLoginResponseDto>().ConfigureAwait(false);
                return exito ?? new AuthLoginResponseDto
                {
                    Success = false,
                    Error = "Respuesta nula del servidor.",
                    PasoQueFallo = "http",
                    Code = "http_empty_response"
                };
            }

            // The error body is read inside a try so that an empty or non-JSON body falls through
            // to the generic HTTP failure instead of throwing.
            try
            {
                var dtoError = await resp.Content.ReadFromJsonAsync<AuthLoginResponseDto>().ConfigureAwait(false);
                if (dtoError != null)
                {
                    // The server's DTO is forced to Success=false and filled in.
                    // RetryAfterSegundos becomes 0 when no usable header exists. Code defaults to
                    // http_<status>, for example http_401. PasoQueFallo becomes http only for 429
                    // or 5xx, so a 401 without a step keeps it blank.
                    dtoError.Success = false;
                    dtoError.RetryAfterSegundos = LeerRetryAfterSegundos(resp) ?? 0;
                    if (string.IsNullOrWhiteSpace(dtoError.Code))
                        dtoError.Code = $"http_{(int)resp.StatusCode}";
                    if (string.IsNullOrWhiteSpace(dtoError.PasoQueFallo)
                        && (resp.StatusCode == (HttpStatusCode)429 || (int)resp.StatusCode >= 500))
                    {
                        dtoError.PasoQueFallo = "http";
                    }
                    return dtoError;
                }
            }
            catch
            {
                // Si el cuerpo no se puede leer se devuelve el error generico de abajo.
            }

            // Fallback when the body is unreadable or null. For example, a 503 with reason Service
            // Unavailable gives Error "HTTP 503 Service Unavailable" and Code http_503.
            return new AuthLoginResponseDto
            {
                Success = false,
                Error = $"HTTP {(int)resp.StatusCode} {resp.ReasonPhrase}",
                PasoQueFallo = "http",
                Code = $"http_{(int)resp.StatusCode}",
                RetryAfterSegundos = LeerRetryAfterSegundos(resp) ?? 0
            };
        }

        /// <summary>
        /// Converts Retry-After to whole seconds, rounding up so the wait is never shorter than the
        /// server asked: a delta of 2.1 s gives 3. A date value is measured against the current UTC
        /// clock. Zero, negative or past values and a missing header give null.
        /// </summary>
        private static int? LeerRetryAfterSegundos(HttpResponseMessage resp)
        {
            var retryAfter = resp?.Headers?.RetryAfter;
            if (retryAfter == null)
                return null;
            if (retryAfter.Delta.HasValue)
            {
                var segundos = retryAfter.Delta.Value.TotalSeconds;
                return segundos > 0 ? (int)Math.Ceiling(segundos) : (int?)null;
            }
            if (retryAfter.Date.HasValue)
            {
                var segundos = (retryAfter.Date.Value - DateTimeOffset.UtcNow).TotalSeconds;
                return segundos > 0 ? (int)Math.Ceiling(segundos) : (int?)null;
            }
            return null;
        }

        /// <summary>Solicita recuperacion de contrasena.</summary>
        public async Task<PasswordRecoveryHttpResult> RequestPasswordRecoveryAsync(string usuario, int codempresa, string empresaAlias, string idempotencyKey, CancellationToken cancellationToken = default)
        {
            // A null alias is treated as empty; an alias that is empty after trimming selects the
            // route without an alias.
            var alias = (empresaAlias ?? "").Trim();
            var ruta = alias.Length == 0
                ? "api/v2/auth/password-recovery"
                : $"api/v2/auth/{Uri.EscapeDataString(alias)}/password-recovery";
            var body = new PasswordRecoveryRequestDto { Usuario = usuario ?? "", Codempresa = codempresa, Canal = CanalDesktop, DispositivoId = DeviceIdentity.Current };
            try
            {
                using var mensaje = new HttpRequestMessage(HttpMethod.Post, ruta)
                {
                    Content = JsonContent.Create(body)
                };
                IdempotencyKeyHelper.ApplyExact(mensaje, idempotencyKey);
                using var response = await _http.SendAsync(mensaje, cancellationToken).ConfigureAwait(false);
                // The body is read for every status, errors included. LeerCuerpoAsync returns null
                // instead of throwing, so a 429 with no JSON still yields its status and
                // Retry-After.
                var dto = await LeerCuerpoAsync(response).ConfigureAwait(false);
                return new PasswordRecoveryHttpResult { StatusCode = (int)response.StatusCode, Dto = dto, RetryAfterSegundos = LeerRetryAfterSegundos(response) };
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                // The result counts as Cancelado only when the caller's token fired. An
                // OperationCanceledException from elsewhere, such as an HttpClient timeout, falls
                // to the general catch and is reported as TransporteFallido.
                return new PasswordRecoveryHttpResult { Cancelado = true };
            }
            catch (Exception)
            {
                // StatusCode stays null in both catch results, so EsAceptado is false.
                return new PasswordRecoveryHttpResult { TransporteFallido = true };
            }
        }

        [Obsolete("Usar la sobrecarga que devuelve PasswordRecoveryHttpResult: esta descarta el codigo HTTP y no permite distinguir 202 de 429 o 503.")]
        public async Task<PublicOperationResponseDto> RequestPasswordRecoveryAsync(string usuario, int codempresa, string empresaAlias)
        {
            // Makes a new key on each call and collapses the result: the server DTO if one was
            // parsed, otherwise a DTO whose Success mirrors EsAceptado. Cancellation and transport
            // failure therefore both appear as Success=false.
            var resultado = await RequestPasswordRecoveryAsync(usuario, codempresa, empresaAlias, IdempotencyKeyHelper.NewKey()).ConfigureAwait(false);
            return resultado.Dto ?? new PublicOperationResponseDto { Success = resultado.EsAceptado };
        }

        public async Task<PasswordChangeHttpResult> ChangeOwnPasswordAsync(string empresaAlias, string passwordActual, string nuevaPassword, CancellationToken cancellationToken = default)
        {
            var alias = (empresaAlias ?? "").Trim();
            var ruta = alias.Length == 0
                ? "api/v2/auth/password/change"
                : $"api/v2/auth/{Uri.EscapeDataString(alias)}/password/change";
            // The body carries only the two passwords, with nulls turned into empty strings; no
            // idempotency key is applied in this method.
            var body = new AuthPasswordChangeRequestDto { PasswordActual = passwordActual ?? "", NuevaPassword = nuevaPassword ?? "" };
            try
            {
                using var mensaje = new HttpRequestMessage(HttpMethod.Post, ruta)
                {
                    Content = JsonContent.Create(body)
                };
                using var response = await _http.SendAsync(mensaje, cancellationToken).ConfigureAwait(false);
                // An unreadable body leaves Dto null, which EsExito treats as success when the
                // status is 200.
                return new PasswordChangeHttpResult { StatusCode = (int)response.StatusCode, Dto = await LeerCuerpoAsync(response).ConfigureAwait(false) };
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                return new PasswordChangeHttpResult { Cancelado = true };
            }
            catch (Exception)
            {
                return new PasswordChangeHttpResult { TransporteFallido = true };
            }
        }

        /// <summary>
        /// Any read failure, including an empty or non-JSON body, yields null, so callers must read
        /// a null Dto together with the raw status.
        /// </summary>
        private static async Task<PublicOperationResponseDto> LeerCuerpoAsync(HttpResponseMessage response)
        {
            try
            {
                return await response.Content.ReadFromJsonAsync<PublicOperationResponseDto>().ConfigureAwait(false);
            }
            catch
            {
                return null;
            }
        }

        [Obsolete("Usar RefreshAsync. El wrapper sync bloquea el thread llamador hasta 8s y es foot-gun ante regresiones que omitan ConfigureAwait(false) en RefreshAsync. Especial riesgo si en el futuro se invoca desde un Timer event o desde AuthDelegatingHandler para auto-refresh on-401 -- usar siempre la version async.")]
        public AuthLoginResponseDto Refresh(string usuario, string refreshToken, int codempresa)
            => RefreshAsync(usuario, refreshToken, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Returns only the DTO, dropping StatusCode and the auth failure header; it is
        /// non-preventive, so it uses _http.
        /// </summary>
        public async Task<AuthLoginResponseDto> RefreshAsync(string usuario, string refreshToken, int codempresa, string empresaAlias = "")
            => (await RefreshConDetalleAsync(usuario, refreshToken, codempresa, empresaAlias).ConfigureAwait(false)).Dto;

        public async Task<AuthRefreshHttpResult> RefreshConDetalleAsync(string usuario, string refreshToken, int codempresa, string empresaAlias = "", bool preventivo = false)
        {
            // Unlike login, the alias travels in the body and the route is always
            // api/auth/refresh; null inputs become empty strings.
            var req = new AuthRefreshRequestDto
            {
                Usuario = usuario ?? "",
                RefreshToken = refreshToken ?? "",
                Codempresa = codempresa,
                CodCanal = CanalDesktop,
                EmpresaAlias = empresaAlias ?? "",
                DispositivoId = DeviceIdentity.Current,
                ClienteVersion = VersionClienteInfo.Snapshot()
            };
            // La renovacion preventiva usa el cliente de login en lugar del de negocio.
            using var resp = await (preventivo ? _httpLogin : _http).PostAsJsonAsync("api/auth/refresh", req).ConfigureAwait(false);
            // The failure header is captured regardless of status, so Motivo can prefer it over
            // the body's PasoQueFallo.
            var resultado = new AuthRefreshHttpResult
            {
                StatusCode = (int)resp.StatusCode,
                AuthFailureHeader = LeerHeaderFalloAuth(resp)
            };
            // Transport errors from the post above are not caught and propagate. A malformed
            // success body also throws, because this read is outside any try.
            if (resp.IsSuccessStatusCode)
            {
                resultado.Dto = await resp.Content.ReadFromJsonAsync<AuthLoginResponseDto>().ConfigureAwait(false)
                       ?? new AuthLoginResponseDto { Success = false, Error = "Respuesta nula del server." };
                return resultado;
            }
            try
            {
                // A parseable error body is returned unchanged except for Success=false; unlike
                // login, Code and RetryAfterSegundos are not filled in here.
                var e = await resp.Content.ReadFromJsonAsync<AuthLoginResponseDto>().ConfigureAwait(false);
                if (e != null) { e.Success = false; resultado.Dto = e; return resultado; }
            }
            catch { }
            // Fallback for unreadable bodies; for example, a 502 Bad Gateway gives Error "HTTP 502
            // Bad Gateway" with PasoQueFallo http.
            resultado.Dto = new AuthLoginResponseDto { Success = false, Error = $"HTTP {(int)resp.StatusCode} {resp.ReasonPhrase}", PasoQueFallo = "http" };
            return resultado;
        }

        /// <summary>
        /// Returns the first non-blank value of the auth failure header, trimmed. An absent header,
        /// or one with only blank values, gives null. It uses the same logic as
        /// ReadAuthFailureReason in the handler.
        /// </summary>
        private static string LeerHeaderFalloAuth(HttpResponseMessage response)
        {
            if (response?.Headers == null
                || !response.Headers.TryGetValues("X-Bradaren-Auth-Failure", out var valores))
                return null;

            foreach (var valor in valores)
            {
                if (!string.IsNullOrWhiteSpace(valor))
                    return valor.Trim();
            }
            return null;
        }

        /// <summary>
        /// Logout does not throw on transport failure, because the async path it waits on catches
        /// every exception.
        /// </summary>
        [Obsolete("Preferir LogoutAsync. Este wrapper sync bloquea el UI thread hasta el timeout HttpClient (8s) y es foot-gun ante regresiones que omitan ConfigureAwait(false) en LogoutAsync.")]
        public void Logout(string usuario, int codempresa)
            => LogoutAsync(usuario, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Discards the status code returned by the detailed overload.
        /// </summary>
        public async Task LogoutAsync(string usuario, int codempresa)
        {
            await LogoutAsync(usuario, codempresa, null, null, CancellationToken.None).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the HTTP status, or null on any exception including cancellation, so a cancelled
        /// logout and a network failure look the same to the caller.
        /// </summary>
        public async Task<int?> LogoutAsync(string usuario, int codempresa, string idempotencyKey, string correlationId, CancellationToken cancellationToken)
        {
            var req = new AuthLogoutRequestDto { Usuario = usuario ?? "", Codempresa = codempresa };
            try
            {
                using var request = new HttpRequestMessage(HttpMethod.Post, "api/auth/logout") { Content = JsonContent.Create(req) };
                IdempotencyKeyHelper.Apply(request, idempotencyKey);
                // The correlation id is added only if ApiLoggingHandler accepts it;
                // TryAddWithoutValidation skips header parsing.
                if (ApiLoggingHandler.IsValidCorrelationId(correlationId))
                    request.Headers.TryAddWithoutValidation(ApiLoggingHandler.CorrelationHeader, correlationId);
                using var resp = await _http.SendAsync(request, cancellationToken).ConfigureAwait(false);
                return (int)resp.StatusCode;
            }
            catch
            {
                // Fallo de red en logout no debe molestar al usuario; ya cerramos local.
                return null;
            }
        }
    }

    /// <summary>Resultado completo del cambio de clave para que la gestion no confunda caducidad, bloqueo y cuarentena.</summary>
    public sealed class PasswordChangeHttpResult
    {
        /// <summary>
        /// StatusCode is null when the call was cancelled or failed in transport; Cancelado or
        /// TransporteFallido is then set instead.
        /// </summary>
        public int? StatusCode { get; set; }
        public PublicOperationResponseDto Dto { get; set; }
        public bool Cancelado { get; set; }
        public bool TransporteFallido { get; set; }
        /// <summary>
        /// Success needs a 200 and, if a body was parsed, Success true. A 200 with an unreadable
        /// body counts as success; a 200 with Success=false does not.
        /// </summary>
        public bool EsExito => StatusCode == 200 && (Dto == null || Dto.Success);
        /// <summary>
        /// Empty string rather than null when there is no body or no code.
        /// </summary>
        public string Codigo => Dto?.Code ?? "";
    }

    /// <summary>Resultado completo de la solicitud de recuperacion: distingue 202 de 429 o 503.</summary>
    public sealed class PasswordRecoveryHttpResult
    {
        /// <summary>
        /// Null when the call was cancelled or never reached the server.
        /// </summary>
        public int? StatusCode { get; set; }
        public PublicOperationResponseDto Dto { get; set; }
        public int? RetryAfterSegundos { get; set; }
        public bool Cancelado { get; set; }
        public bool TransporteFallido { get; set; }
        /// <summary>
        /// Only a 202 counts as accepted. A 200 does not, and a 429 or 503 is false even if its
        /// body says Success.
        /// </summary>
        public bool EsAceptado => StatusCode == 202 && (Dto == null || Dto.Success);
    }

    /// <summary>
    /// Resultado de un refresh de sesi&#243;n junto con la cabecera de fallo de
    /// autenticaci&#243;n, para que el servicio de sesi&#243;n distinga el motivo
    /// del rechazo.
    /// </summary>
    public sealed class AuthRefreshHttpResult
    {
        public AuthLoginResponseDto Dto { get; set; }

        /// <summary>C&#243;digo HTTP <b>crudo</b>; null si la llamada no lleg&#243; al servidor.</summary>
        public int? StatusCode { get; set; }

        /// <summary>Valor crudo de la cabecera de fallo de autenticaci&#243;n, si vino.</summary>
        public string AuthFailureHeader { get; set; }

        /// <summary>
        /// Motivo del fallo de sesi&#243;n: la cabecera de fallo de autenticaci&#243;n,
        /// o el <c>PasoQueFallo</c> del cuerpo si la cabecera no vino.
        /// </summary>
        public string Motivo => string.IsNullOrWhiteSpace(AuthFailureHeader) ? Dto?.PasoQueFallo : AuthFailureHeader;
    }

    /// <summary>
    /// Handler que: (1) inyecta el JWT en cada request, (2) renueva la sesion y
    /// reintenta una unica vez al recibir un 401 fuera de los endpoints de autenticacion.
    /// </summary>
    public sealed class AuthDelegatingHandler : DelegatingHandler
    {
        public AuthDelegatingHandler(HttpMessageHandler inner) : base(inner) { }

        /// <summary>
        /// Order of work per request: attach auth headers, handle a lost session, ensure an
        /// idempotency key, announce business writes, and send. A 401 then gets at most one
        /// refresh-and-resend plus one more resend after a concurrent reauthentication. Finally the
        /// handler reports the write outcome, waits out Retry-After, and notifies confirmed writes
        /// or inspects 409s.
        /// </summary>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            HttpFactory.ApplyAuthHeaders(request);
            // The token this request actually carried is remembered and later passed to
            // TryRefreshJwtDetalladoAsync.
            var rejectedAccessToken = request.Headers.Authorization?.Parameter;

            // Con la sesion perdida se espera una reautenticacion en curso; si no la
            // hay, se responde 401 sin enviar la peticion.
            if (HttpFactory.AuthenticationLost && !IsAuthEndpoint(request.RequestUri))
            {
                // Waits only if a reauthentication is already running. If none is running, or the
                // wait returns false, a local 401 marked authentication_session_ended is returned
                // without contacting the server. Auth endpoints are exempt, so login and refresh
                // requests still go out.
                bool reautenticado = HttpFactory.ReautenticacionEnCurso;
                if (reautenticado)
                    reautenticado = await HttpFactory.EsperarReautenticacionAsync(cancellationToken).ConfigureAwait(false);
                if (reautenticado)
                {
                    // Headers are applied again to pick up the new credentials, and
                    // rejectedAccessToken is updated to match.
                    HttpFactory.ApplyAuthHeaders(request);
                    rejectedAccessToken = request.Headers.Authorization?.Parameter;
                }
                else
                {
                    var falloSesion = new HttpResponseMessage(System.Net.HttpStatusCode.Unauthorized)
                    {
                        RequestMessage = request,
                        ReasonPhrase = "Authentication session ended"
                    };
                    // The synthetic reason uses the same header name that ReadAuthFailureReason
                    // and LeerHeaderFalloAuth read, so callers see it the way they see a server
                    // rejection.
                    falloSesion.Headers.TryAddWithoutValidation("X-Bradaren-Auth-Failure", "authentication_session_ended");
                    return falloSesion;
                }
            }

            // Asegura una key de idempotencia para que el servidor deduplique reintentos.
            IdempotencyKeyHelper.Apply(request);

            // Retry-After waiting, write confirmation and 409 inspection apply to every mutating
            // method, including diagnostics and printer preferences; only the write notifications
            // exclude those two.
            bool mutating = IsMutating(request.Method);
            // El diagnostico y la preferencia de impresora del terminal no son
            // escrituras de negocio: no se notifican como tales.
            bool avisaEscrituraNegocio = mutating
                && !EsDiagnostico(request.RequestUri)
                && !EsPreferenciaEquipo(request.RequestUri);
            // Se avisa antes de transportar la mutacion, no despues.
            if (avisaEscrituraNegocio)
                HttpWriteActivityContext.Notify(request);

            HttpResponseMessage resp;
            try
            {
                resp = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }
            catch
            {
                // Si el envio falla sin respuesta, deja constancia de la duda.
                if (avisaEscrituraNegocio)
                    HttpWriteActivityContext.NotifyCompleted(true);

                // The write is marked uncertain before rethrowing, so the Notify above also gets a
                // completion on this path.
                throw;
            }

            // 401s from auth endpoints are returned untouched, so a failed refresh or login never
            // triggers another refresh here.
            if (resp.StatusCode == System.Net.HttpStatusCode.Unauthorized && !IsAuthEndpoint(request.RequestUri))
            {
                var authFailureReason = ReadAuthFailureReason(resp);
                // Terminal reasons mark the session lost without trying to refresh; any other
                // reason, or none, attempts one refresh.
                if (IsTerminalSessionFailure(authFailureReason))
                {
                    HttpFactory.MarkAuthenticationLost(authFailureReason);
                }
                else
                {
                    // Outcomes other than Renewed and Unavailable leave the session state alone
                    // and fall through to the concurrent-reauthentication check with the original
                    // 401.
                    var refresh = await HttpFactory.TryRefreshJwtDetalladoAsync(rejectedAccessToken, false).ConfigureAwait(false);
                    if (refresh == RefreshOutcome.Renewed)
                    {
                        // The first response is disposed before resending. CloneRequestAsync reads
                        // the original request's content into bytes to build the clone.
                        resp.Dispose();
                        using var retry = await CloneRequestAsync(request).ConfigureAwait(false);
                        // ApplyAuthHeaders runs on the clone after its headers, including any
                        // idempotency header, were copied from the original.
                        HttpFactory.ApplyAuthHeaders(retry);
                        // Un reintento por red no es una segunda mutacion semántica: conserva la key.
                        try
                        {
                            resp = await base.SendAsync(retry, cancellationToken).ConfigureAwait(false);
                        }
                        catch
                        {
                            if (avisaEscrituraNegocio)
                                HttpWriteActivityContext.NotifyCompleted(true);

                            throw;
                        }

                        // A second 401 after a successful refresh marks the session lost, using
                        // the server's reason or authentication_rejected_after_refresh.
                        if (resp.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            authFailureReason = ReadAuthFailureReason(resp);
                            HttpFactory.MarkAuthenticationLost(
                                string.IsNullOrWhiteSpace(authFailureReason)
                                    ? "authentication_rejected_after_refresh"
                                    : authFailureReason);
                        }
                    }
                    else if (refresh == RefreshOutcome.Unavailable)
                    {
                        // Sin renovacion posible, la sesion se da por perdida.
                        HttpFactory.MarkAuthenticationLost(
                            string.IsNullOrWhiteSpace(authFailureReason)
                                ? "refresh_unavailable"
                                : authFailureReason);
                    }
                }

                // Una renovacion concurrente pudo estar en curso: se espera a que
                // termine y se reenvia una sola vez con el acceso nuevo.
                if (resp.StatusCode == System.Net.HttpStatusCode.Unauthorized
                    && HttpFactory.ReautenticacionEnCurso)
                {
                    // Reached for any 401 still standing, including one after a failed retry; if
                    // the wait fails, the 401 is kept. A single request can therefore be sent up
                    // to three times: the original, the post-refresh retry and the
                    // post-reauthentication resend.
                    var respuestaReintentada = await ReenviarTrasReautenticacionAsync(
                        request,
                        avisaEscrituraNegocio,
                        cancellationToken).ConfigureAwait(false);
                    if (respuestaReintentada != null)
                    {
                        // Only the replaced response is disposed; the new one is returned to the
                        // caller, who then owns it.
                        resp.Dispose();
                        resp = respuestaReintentada;
                    }
                }
            }

            // IsOutcomeUncertain judges only the final response. A 503, or a 200 carrying
            // X-Idempotency-Retryable: true, reports uncertain; a 201 or a 404 reports certain.
            if (avisaEscrituraNegocio)
                HttpWriteActivityContext.NotifyCompleted(IsOutcomeUncertain(resp));

            // Ante 429 o 503 con Retry-After se respeta el enfriamiento indicado
            // por el servidor, con un tope.
            if (mutating)
                await RespectRetryAfterAsync(resp, cancellationToken).ConfigureAwait(false);

            // Escritura confirmada por el servidor (2xx).
            if (mutating && resp.IsSuccessStatusCode)
                HttpEscrituraConfirmada.Notificar(request.RequestUri);

            // Un 409 en una escritura se inspecciona por si rechaza articulos.
            if (mutating && resp.StatusCode == System.Net.HttpStatusCode.Conflict)
                await HttpRechazoArticulos.InspeccionarAsync(resp).ConfigureAwait(false);

            // The caller receives the final response and must dispose it; earlier responses were
            // disposed here.
            return resp;
        }

        /// <summary>
        /// Envia el mismo mensaje una unica vez despues de que otro hilo ha
        /// completado la renovacion. Devuelve null si la reautenticacion no tuvo exito.
        /// </summary>
        private async Task<HttpResponseMessage> ReenviarTrasReautenticacionAsync(
            HttpRequestMessage request,
            bool avisaEscrituraNegocio,
            CancellationToken cancellationToken)
        {
            // The clone copies all request headers, so any idempotency header set earlier travels
            // with this resend.
            if (!await HttpFactory.EsperarReautenticacionAsync(cancellationToken).ConfigureAwait(false))
                return null;

            using var retry = await CloneRequestAsync(request).ConfigureAwait(false);
            HttpFactory.ApplyAuthHeaders(retry);
            try
            {
                return await base.SendAsync(retry, cancellationToken).ConfigureAwait(false);
            }
            catch
            {
                if (avisaEscrituraNegocio)
                    HttpWriteActivityContext.NotifyCompleted(true);

                throw;
            }
        }

        /// <summary>
        /// Determina, sin leer nunca el cuerpo, si la respuesta a una escritura
        /// es a&#250;n indeterminada.
        /// </summary>
        private static bool IsOutcomeUncertain(HttpResponseMessage response)
        {
            // A null response counts as uncertain.
            if (response == null)
                return true;

            int status = (int)response.StatusCode;
            // A 5xx, 408, 425 or 429 leaves the write undetermined. Any other status is certain
            // unless the retryable header says true, compared case-insensitively.
            if (status >= 500 || status is 408 or 425 or 429)
                return true;

            if (response.Headers.TryGetValues("X-Idempotency-Retryable", out var values))
            {
                foreach (var value in values)
                {
                    if (string.Equals(value, "true", StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Detector de las peticiones de diagn&#243;stico, que no cuentan como
        /// escritura del negocio.
        /// </summary>
        private static bool EsDiagnostico(Uri uri)
        {
            if (uri == null) return false;
            // Absolute URIs are matched on the path only, so the host and query cannot match;
            // relative ones are matched on the full original string. The check is a substring
            // search anywhere in that text.
            string? ruta = uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString;
            return ruta != null && ruta.IndexOf("api/diagnostico/", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Detecta la configuracion local del puesto (impresora por defecto). Son
        /// escrituras del terminal y no del negocio.
        /// </summary>
        private static bool EsPreferenciaEquipo(Uri uri)
        {
            if (uri == null) return false;
            string? ruta = uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString;
            // Same matching rules as EsDiagnostico, applied to the printer-preference route.
            return ruta != null && ruta.IndexOf("api/config-impresora-equipo/", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// GET, HEAD and OPTIONS are not mutating; PATCH is compared by method name,
        /// case-insensitively.
        /// </summary>
        private static bool IsMutating(HttpMethod method)
            => method == HttpMethod.Post
            || method == HttpMethod.Put
            || method == HttpMethod.Delete
            || string.Equals(method?.Method, "PATCH", StringComparison.OrdinalIgnoreCase);

        private static async Task RespectRetryAfterAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // Only 429 and 503 trigger the wait. It delays the return of the response to the
            // caller rather than resending anything.
            if (response == null || (response.StatusCode != (System.Net.HttpStatusCode)429 && response.StatusCode != System.Net.HttpStatusCode.ServiceUnavailable))
                return;
            var retryAfter = response.Headers.RetryAfter;
            if (retryAfter == null)
                return;
            TimeSpan delay = TimeSpan.Zero;
            if (retryAfter.Delta.HasValue)
                delay = retryAfter.Delta.Value;
            else if (retryAfter.Date.HasValue)
                delay = retryAfter.Date.Value - DateTimeOffset.UtcNow;
            // A past date or a zero delta returns at once. A Retry-After of 45 s is capped to a 30
            // s wait. Cancellation during the delay throws TaskCanceledException, and the response
            // is then not returned.
            if (delay <= TimeSpan.Zero)
                return;
            // Espera maxima de 30 s.
            if (delay > TimeSpan.FromSeconds(30))
                delay = TimeSpan.FromSeconds(30);
            await Task.Delay(delay, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Same logic as LeerHeaderFalloAuth: the first non-blank value, trimmed, or null.
        /// </summary>
        private static string ReadAuthFailureReason(HttpResponseMessage response)
        {
            if (response?.Headers == null
                || !response.Headers.TryGetValues("X-Bradaren-Auth-Failure", out var valores))
                return null;

            foreach (var valor in valores)
            {
                if (!string.IsNullOrWhiteSpace(valor))
                    return valor.Trim();
            }
            return null;
        }

        private static bool IsTerminalSessionFailure(string reason)
        {
            if (string.IsNullOrWhiteSpace(reason))
                return false;
            // The comparison is case-insensitive, so session_expired and SESSION_REVOKED are both
            // terminal; a blank reason is not.
            return reason.StartsWith("session_", StringComparison.OrdinalIgnoreCase)
                || string.Equals(reason, "auth_context_invalid", StringComparison.OrdinalIgnoreCase)
                || string.Equals(reason, "invalid_token", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsAuthEndpoint(Uri uri)
        {
            // Uses OriginalString, so relative and absolute URIs are both matched by substring.
            // This covers v1 and v2 auth routes, including alias routes such as
            // api/v2/auth/x/login.
            var s = uri?.OriginalString ?? "";
            return s.IndexOf("api/auth/", StringComparison.OrdinalIgnoreCase) >= 0
                || s.IndexOf("api/v2/auth/", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static async Task<HttpRequestMessage> CloneRequestAsync(HttpRequestMessage req)
        {
            var clone = new HttpRequestMessage(req.Method, req.RequestUri);
            clone.Version = req.Version;
            if (req.Content != null)
            {
                // Content is copied as a byte array together with its content headers, so the
                // resend carries the same body and Content-Type.
                var bytes = await req.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                clone.Content = new ByteArrayContent(bytes);
                foreach (var h in req.Content.Headers)
                    clone.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            // Request headers, including Authorization and any idempotency header, are copied;
            // callers reapply auth headers afterwards.
            foreach (var h in req.Headers)
                clone.Headers.TryAddWithoutValidation(h.Key, h.Value);
            return clone;
        }
    }
}
