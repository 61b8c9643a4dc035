using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public sealed class AuthSessionLostEventArgs : EventArgs
    {
        public AuthSessionLostEventArgs(string reason)
        {
            Reason = string.IsNullOrWhiteSpace(reason) ? "authentication_failed" : reason;
        }

        public string Reason { get; }
    }

    public static class HttpFactory
    {
        public static string BaseUrl { get; set; } = "https://api.erp-app.example/";
        // Techo absoluto de espera por reautenticación.
        public static TimeSpan TechoReautenticacion { get; set; } = TimeSpan.FromMinutes(2);

        /// <summary>
        /// Evento opcional que se dispara cuando el refresh token falla y la sesión
        /// del usuario se debe considerar cerrada.
        /// El consumidor (p. ej. <c>Entidades.Login</c>) debe suscribirse para abrir
        /// el formulario de login y cerrar el formulario principal.
        /// </summary>
        public static event EventHandler<AuthSessionLostEventArgs> SessionLost;

        private static HttpClient _client;
        private static string _jwt;
        private static DateTime _jwtExpiresAt;
        private static TimeSpan _jwtVidaTotal;
        private static string _refreshToken;
        private static DateTime _refreshTokenExpiresAt;
        private static int _sessionLostNotified;
        private static bool _jwtPermiteGlobal;
        private static int _jwtCodEmpresa;
        private static string _usuario = "";
        private static int _codempresa = 0;
        private static string _empresaAlias = "";
        private static string _ultimoUsuario = "";
        private static int _ultimoCodempresa = 0;
        private static string _ultimoEmpresaAlias = "";
        private static DateTime _ultimoRefreshTransitorioUtc;
        private static TaskCompletionSource<bool> _reautenticacionTcs;
        private static readonly object _lock = new object();
        private static readonly SemaphoreSlim _refreshGate = new SemaphoreSlim(1, 1);
        internal static readonly TimeSpan EnfriamientoRefreshTransitorio = TimeSpan.FromSeconds(15);
        internal static Func<AuthApiClient> AuthClientFactory = () => new AuthApiClient();

        static HttpFactory()
        {
            // Asegura TLS 1.2 en máquinas Win10 antiguas que no lo negocian por defecto.
            ServicePointManager.SecurityProtocol |=
                SecurityProtocolType.Tls12;
            // Subimos el límite de conexiones paralelas por host. El default de .NET es 2,
            // lo que hace que las peticiones queden encoladas esperando.
            if (ServicePointManager.DefaultConnectionLimit < 10)
                ServicePointManager.DefaultConnectionLimit = 10;
        }

        public static bool JwtIsValid =>
            !string.IsNullOrEmpty(_jwt) && _jwtExpiresAt > DateTime.UtcNow.AddMinutes(1);

        /// <summary>Token actual que se envía como Bearer.</summary>
        public static string CurrentJwt => _jwt;

        /// <summary>Cuándo caduca el token en <see cref="CurrentJwt"/> (UTC).</summary>
        public static DateTime JwtExpiresAt => _jwtExpiresAt;

        /// <summary>Duración total del JWT recibido en login o refresh.</summary>
        public static TimeSpan JwtVidaTotal
        {
            get { lock (_lock) return _jwtVidaTotal; }
        }

        /// <summary>Indica si el JWT actual lleva permiso de reportes globales (claim permite_global).</summary>
        public static bool CurrentJwtPermiteGlobal
        {
            get { lock (_lock) return _jwtPermiteGlobal; }
        }

        /// <summary>
        /// Empresa del JWT (claim codempresa) para controles de la sesion.
        /// No confundir con el codempresa de la sesion fijado en <see cref="SetSession(string, int, string)"/>.
        /// </summary>
        public static int CurrentJwtCodEmpresa
        {
            get { lock (_lock) return _jwtCodEmpresa; }
        }

        public static string CurrentRefreshToken => _refreshToken;
        public static DateTime RefreshTokenExpiresAt => _refreshTokenExpiresAt;
        public static bool AuthenticationLost => Volatile.Read(ref _sessionLostNotified) != 0;
        public static bool HasAuthenticationState
        {
            get
            {
                lock (_lock)
                    return !string.IsNullOrWhiteSpace(_jwt) || !string.IsNullOrWhiteSpace(_refreshToken);
            }
        }

        public static void SetJwt(string token, DateTime expiresAt)
        {
            lock (_lock)
            {
                _jwt       = token;
                _jwtExpiresAt = expiresAt;
                if (!string.IsNullOrWhiteSpace(token))
                {
                    var lifetime = expiresAt - DateTime.UtcNow;
                    _jwtVidaTotal = lifetime > TimeSpan.Zero ? lifetime : TimeSpan.Zero;
                }
                LeerClaimsSesion(token);
            }
            if (!string.IsNullOrWhiteSpace(token))
            {
                Interlocked.Exchange(ref _sessionLostNotified, 0);
                ApiClientLog.LogAuthStateTransition("SetJwt", "login_or_refresh");
            }
        }

        public static void SetRefreshToken(string refreshToken, DateTime expiresAt)
        {
            lock (_lock)
            {
                _refreshToken = refreshToken;
                _refreshTokenExpiresAt = expiresAt;
            }
        }

        private static void LeerClaimsSesion(string token)
        {
            _jwtPermiteGlobal = false;
            _jwtCodEmpresa = 0;
            try
            {
                if (string.IsNullOrEmpty(token)) return;
                var partes = token.Split('.');
                if (partes.Length < 2) return;
                var b64 = partes[1].Replace('-', '+').Replace('_', '/');
                switch (b64.Length % 4) { case 2: b64 += "=="; break; case 3: b64 += "="; break; }
                var bytes = Convert.FromBase64String(b64);
                using var doc = JsonDocument.Parse(bytes);
                if (doc.RootElement.TryGetProperty("permite_global", out var pg))
                    _jwtPermiteGlobal = TextoClaim(pg) == "1";
                if (doc.RootElement.TryGetProperty("codempresa", out var ce) &&
                    int.TryParse(TextoClaim(ce), out var emp)) _jwtCodEmpresa = emp;
            }
            catch { /* token sin estos claims o base64 invalido: quedan los valores por defecto */ }
        }

        // Tolera que el claim venga como string JSON o como escalar (numero/bool) serializado.
        private static string TextoClaim(JsonElement v)
            => v.ValueKind == JsonValueKind.String ? v.GetString() : v.ToString();

        public static void SetSession(string usuario, int codempresa)
            => SetSession(usuario, codempresa, "");

        public static void SetSession(string usuario, int codempresa, string empresaAlias)
        {
            lock (_lock) {
                _usuario    = usuario ?? "";
                _codempresa = codempresa;
                _empresaAlias = empresaAlias ?? "";

                // Recordamos la última identidad completa autenticada; sobrevive
                // a ClearAuth para que el monitor conserve usuario y empresa.
                if (!string.IsNullOrWhiteSpace(_usuario) && _codempresa > 0)
                {
                    _ultimoUsuario    = _usuario;
                    _ultimoCodempresa = _codempresa;
                    _ultimoEmpresaAlias = _empresaAlias;
                }
            }
            NotificarSesionCambiada();
            // Aqui ya tenemos usuario y codempresa: si quedaron errores pendientes
            // de otros usuarios (o del proceso anterior), puede reportarlos ya.
            DiagnosticoReporter.FlushPendingInBackground();
        }

        // Contador monotonico de cambios de sesion: cualquier SetSession/ClearAuth
        // incrementa el valor. Lo consumen fuera de esta clase los modulos con
        // estado en memoria, que anotan la generacion con la que cargaron y se
        // auto-invalidan si cambia.
        private static long _generacionSesion;
        public static long GeneracionSesion => Interlocked.Read(ref _generacionSesion);

        /// <summary>
        /// Evento que se dispara al terminar <see cref="SetSession(string, int, string)"/> y <see cref="ClearAuth(string)"/>
        /// (ya incrementada <see cref="GeneracionSesion"/>). Permite a caches asociadas a la
        /// sesion global limpiar estado inmediatamente al cambiar de empresa o usuario,
        /// sin tener que comparar la generacion en cada consulta. Los handlers se
        /// ejecutan en el hilo que invoca SetSession/ClearAuth.
        /// </summary>
        public static event EventHandler SesionCambiada;

        private static void NotificarSesionCambiada()
        {
            Interlocked.Increment(ref _generacionSesion);
            try { SesionCambiada?.Invoke(null, EventArgs.Empty); }
            catch { /* los suscriptores no deben romper la limpieza de sesion */ }
        }

        /// <summary>
        /// Contexto de identidad de la sesion vigente, para particionar caches.
        /// Se lee bajo el lock y no realiza ninguna operacion de red.
        /// </summary>
        internal static void ContextoSesionParaCache(
            out string empresaAlias, out int codempresaSesion, out bool permiteGlobal, out long generacion)
        {
            lock (_lock)
            {
                empresaAlias = _empresaAlias ?? "";
                codempresaSesion = _jwtCodEmpresa != 0 ? _jwtCodEmpresa : _codempresa;
                permiteGlobal = _jwtPermiteGlobal;
                generacion = Interlocked.Read(ref _generacionSesion);
            }
        }

        /// <summary>
        /// Devuelve la última sesión completa conocida, incluso después de
        /// <see cref="ClearAuth(string)"/> o de que el JWT haya caducado.
        /// </summary>
        public static bool TryGetUltimaIdentidad(out string usuario, out int codempresa, out string empresaAlias)
        {
            lock (_lock) {
                usuario       = _ultimoUsuario ?? "";
                codempresa    = _ultimoCodempresa;
                empresaAlias  = _ultimoEmpresaAlias ?? "";
                return !string.IsNullOrWhiteSpace(usuario) && codempresa > 0;
            }
        }

        internal static bool TryGetDiagnosticSession(out string usuario, out int codempresa, out string empresaAlias)
        {
            lock (_lock)
            {
                usuario = _usuario ?? "";
                codempresa = _codempresa;
                empresaAlias = _empresaAlias ?? "";
                return JwtIsValid && !string.IsNullOrWhiteSpace(usuario) && codempresa > 0;
            }
        }

        internal static bool TryGetSessionTenant(out int codempresa)
        {
            lock (_lock)
            {
                codempresa = _codempresa;
                return codempresa > 0 && !string.IsNullOrWhiteSpace(_usuario);
            }
        }

        /// <summary>
        /// Renueva el JWT usando el refresh token almacenado.
        /// Devuelve true si el resultado fue un JWT renovado.
        /// </summary>
        public static async Task<bool> TryRefreshJwtAsync(string rejectedAccessToken = null)
            => await TryRefreshJwtDetalladoAsync(rejectedAccessToken, false).ConfigureAwait(false)
                == RefreshOutcome.Renewed;

        public static async Task<RefreshOutcome> TryRefreshJwtDetalladoAsync(
            string rejectedAccessToken = null, bool preventivo = false)
        {
            string usuario, refreshToken, empresaAlias;
            int codempresa;
            DateTime expRefresh;
            lock (_lock)
            {
                usuario = _usuario;
                codempresa = _codempresa;
                refreshToken = _refreshToken;
                expRefresh = _refreshTokenExpiresAt;
                empresaAlias = _empresaAlias;
            }

            if (string.IsNullOrEmpty(refreshToken) || expRefresh <= DateTime.UtcNow)
                return RefreshOutcome.Unavailable;

            await _refreshGate.WaitAsync().ConfigureAwait(false);
            try
            {
                if (JwtIsValid)
                {
                    string usado;
                    lock (_lock) usado = _jwt;
                    if (string.IsNullOrWhiteSpace(rejectedAccessToken) ||
                        !string.Equals(usado, rejectedAccessToken, StringComparison.Ordinal))
                        return RefreshOutcome.Renewed;
                }

                // Lectura del estado actual: otro caller pudo haber sustituido
                // el refresh token mientras esperábamos el candado.
                lock (_lock)
                {
                    refreshToken = _refreshToken;
                    expRefresh = _refreshTokenExpiresAt;
                }
                if (string.IsNullOrEmpty(refreshToken) || expRefresh <= DateTime.UtcNow)
                    return RefreshOutcome.Unavailable;

                // Enfriamiento tras un fallo transitorio: los refresh reactivos dentro
                // de la ventana no se relanzan y devuelven Transient. El preventivo
                // salta el enfriamiento.
                if (!preventivo)
                {
                    DateTime ultimo;
                    lock (_lock) ultimo = _ultimoRefreshTransitorioUtc;
                    if (ultimo != default(DateTime) &&
                        DateTime.UtcNow - ultimo < EnfriamientoRefreshTransitorio)
                        return RefreshOutcome.Transient;
                }

                // Varios intentos solo en modo preventivo: el de la renovación proactiva,
                // que NO es bloqueante. Si falla con un error de red o servidor, el token
                // actual sigue vigente y la siguiente petición lo reintenta sin que el
                // usuario vea nada. En reactivo (un 401 recibido de verdad) se conserva
                // el comportamiento estricto: una respuesta de servidor decide.
                int intentos = preventivo ? 3 : 1;
                string ultimoMotivo = null;
                for (int intento = 0; intento < intentos; intento++)
                {
                    if (intento > 0)
                    {
                        await Task.Delay(SessionRefreshPolicy.EsperaAntesDelIntento(intento)).ConfigureAwait(false);
                        ApiClientLog.LogAuthStateTransition(
                            "RefreshRetry",
                            (ultimoMotivo ?? "transporte") + ":intento_" + (intento + 1));
                    }

                    AuthRefreshHttpResult r;
                    try
                    {
                        r = await AuthClientFactory()
                            .RefreshConDetalleAsync(usuario, refreshToken, codempresa, empresaAlias, preventivo)
                            .ConfigureAwait(false);
                    }
                    catch (Exception ex) when (SessionRefreshPolicy.EsFalloDeTransporte(ex))
                    {
                        ultimoMotivo = "transporte_" + ex.GetType().Name;
                        continue;
                    }
                    catch (Exception ex)
                    {
                        ultimoMotivo = "local_" + ex.GetType().Name;
                        continue;
                    }

                    var dto = r?.Dto;
                    if (dto != null && dto.Success && !string.IsNullOrEmpty(dto.AccessToken))
                    {
                        lock (_lock) { _ultimoRefreshTransitorioUtc = default; }
                        SetJwt(dto.AccessToken, dto.AccessTokenExpiresAt);
                        if (!string.IsNullOrEmpty(dto.RefreshToken))
                            SetRefreshToken(dto.RefreshToken, dto.RefreshTokenExpiresAt);
                        // Aplica la política de inactividad que devuelve el servidor.
                        SessionKeepAlive.AplicarPoliticaDelServidor(dto.InactividadMinutos);
                        DiagnosticoReporter.FlushPendingInBackground();
                        return RefreshOutcome.Renewed;
                    }

                    ultimoMotivo = r?.Motivo;
                    // Si el servidor rechazó el refresh, la sesión se da por perdida.
                    if (SessionRefreshPolicy.ClasificarRespuesta(r?.StatusCode, ultimoMotivo)
                        == RefreshOutcome.Terminal)
                    {
                        MarkAuthenticationLost(string.IsNullOrWhiteSpace(ultimoMotivo) ? "refresh_rejected" : ultimoMotivo);
                        return RefreshOutcome.Terminal;
                    }
                }

                // Se agotaron los intentos sin respuesta decisiva del servidor. Los
                // tokens locales se CONSERVAN y se anota el instante del fallo.
                lock (_lock) { _ultimoRefreshTransitorioUtc = DateTime.UtcNow; }
                ApiClientLog.LogAuthStateTransition(
                    "RefreshTransitorio", (ultimoMotivo ?? "sin_respuesta") + ":sesion_conservada");
                return RefreshOutcome.Transient;
            }
            finally
            {
                _refreshGate.Release();
            }
        }

        /// <summary>
        /// Limpia el JWT y los datos de sesión (llamar al cerrar sesión).
        /// </summary>
        public static void ClearAuth() => ClearAuth("explicit_clear");

        public static void ClearAuth(string reason)
        {
            bool hadAuth;
            lock (_lock)
            {
                hadAuth = !string.IsNullOrWhiteSpace(_jwt) || !string.IsNullOrWhiteSpace(_refreshToken);
                _jwt             = null;
                _jwtExpiresAt    = default;
                _jwtVidaTotal    = default;
                _refreshToken    = null;
                _refreshTokenExpiresAt = default;
                _usuario         = "";
                _codempresa      = 0;
                _empresaAlias    = "";
                _jwtPermiteGlobal = false;
                _jwtCodEmpresa   = 0;
                _ultimoRefreshTransitorioUtc = default;
                // No tocamos _ultimoUsuario/_ultimoCodempresa: se conservan
                // para TryGetUltimaIdentidad.
            }
            ApiClientLog.LogAuthStateTransition(
                "ClearAuth",
                (string.IsNullOrWhiteSpace(reason) ? "unspecified" : reason) + (hadAuth ? ":had_auth" : ":already_empty"));
            NotificarSesionCambiada();
        }

        /// <summary>
        /// Cierre determinista por inactividad del operador (Entidades.Common).
        /// No depende de Windows.Forms: Entidades.Login se suscribe a SessionLost.
        /// </summary>
        public static void BloquearPorInactividad(string motivo = "inactividad_local")
        {
            if (!HasAuthenticationState || AuthenticationLost) return;
            MarkAuthenticationLost(string.IsNullOrWhiteSpace(motivo) ? "inactividad_local" : motivo);
        }

        internal static void MarkAuthenticationLost(string reason)
        {
            bool hadAuth = HasAuthenticationState;
            ClearAuth(reason);
            if (!hadAuth || Interlocked.Exchange(ref _sessionLostNotified, 1) != 0)
                return;
            // Arma la ventana de reautenticación ANTES de anunciar: así quien
            // espera en EsperarReautenticacionAsync ya la encuentra abierta.
            if (ReautenticacionSoportada) ArmarReautenticacion();
            try { SessionLost?.Invoke(null, new AuthSessionLostEventArgs(reason)); }
            catch { /* los consumidores no deben romper el llamador */ }
        }

        /// <summary>
        /// Ventana de reautenticación.
        /// "Sesión perdida" y "reautenticándose" no son el mismo estado: mientras
        /// la ventana está abierta, los reintentos esperan en <see cref="EsperarReautenticacionAsync"/>.
        /// La cierran <see cref="FinalizarReautenticacion"/> (true si se logró una
        /// sesión sucesora, false si se desistió) y la caducidad por
        /// <see cref="TechoReautenticacion"/>.
        /// </summary>
        public static bool ReautenticacionSoportada { get; set; }
        public static bool ReautenticacionEnCurso =>
            Volatile.Read(ref _reautenticacionTcs) != null;

        internal static void ArmarReautenticacion()
        {
            var nueva = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Interlocked.CompareExchange(ref _reautenticacionTcs, nueva, null);
        }

        public static void FinalizarReautenticacion(bool exito)
        {
            var tcs = Interlocked.Exchange(ref _reautenticacionTcs, null);
            if (tcs == null) return;
            tcs.TrySetResult(exito);
            ApiClientLog.LogAuthStateTransition("Reautenticacion", exito ? "exito" : "cancelada_o_fallida");
        }

        internal static async Task<bool> EsperarReautenticacionAsync(CancellationToken cancellationToken)
        {
            var tcs = Volatile.Read(ref _reautenticacionTcs);
            if (tcs == null)
                return !AuthenticationLost && JwtIsValid;

            // Techo duro: si la ventana no recibe veredicto a tiempo, los
            // reintentos caducan.
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            var techo = Task.Delay(TechoReautenticacion, cts.Token);
            var ganador = await Task.WhenAny(tcs.Task, techo).ConfigureAwait(false);
            if (ganador != tcs.Task)
            {
                if (!techo.IsCanceled && Interlocked.CompareExchange(ref _reautenticacionTcs, null, tcs) == tcs)
                    tcs.TrySetResult(false);
                return false;
            }

            cts.Cancel();
            try { return await tcs.Task.ConfigureAwait(false); }
            catch { return false; }
        }

        public static HttpClient Instance
        {
            get
            {
                lock (_lock)
                {
                    if (_client == null)
                    {
                        // ApiLoggingHandler queda como handler externo, por fuera
                        // de AuthDelegatingHandler.
                        _client = new HttpClient(new ApiLoggingHandler(new AuthDelegatingHandler(new HttpClientHandler())))
                        {
                            BaseAddress = new Uri(BaseUrl),
                            Timeout     = TimeSpan.FromSeconds(30)
                        };
                        _client.DefaultRequestHeaders.Accept.Clear();
                        _client.DefaultRequestHeaders.Accept.Add(
                            new MediaTypeWithQualityHeaderValue("application/json"));
                    }
                    return _client;
                }
            }
        }

        static HttpClient _longClient;
        static HttpClient _documentoClient;
        static HttpClient _guardadoRetencionClient;
        static HttpClient _guardadoClient;
        static HttpClient _rideClient;
        static HttpClient _galvefenClient;
        static HttpClient _authClient;

        public static HttpClient LongInstance
        {
            get { lock (_lock) return _longClient ?? (_longClient = CreateClientWithTimeout(TimeSpan.FromMinutes(5))); }
        }

        public static HttpClient DocumentoInstance
        {
            get { lock (_lock) return _documentoClient ?? (_documentoClient = CreateClientWithTimeout(TimeSpan.FromSeconds(60))); }
        }

        public static HttpClient GuardadoRetencionInstance
        {
            get { lock (_lock) return _guardadoRetencionClient ?? (_guardadoRetencionClient = CreateClientWithTimeout(TimeSpan.FromSeconds(120))); }
        }

        // Para operaciones de cambio de estado (aprobar/anular). Timeout generoso.
        public static HttpClient GuardadoInstance
        {
            get { lock (_lock) return _guardadoClient ?? (_guardadoClient = CreateClientWithTimeout(TimeSpan.FromSeconds(120))); }
        }

        /// <summary>
        /// Devuelve <see cref="GuardadoInstance"/> si <paramref name="http"/> es null o la instancia
        /// compartida por defecto (<see cref="Instance"/>); en caso contrario devuelve
        /// <paramref name="http"/>.
        /// </summary>
        public static HttpClient GuardadoPara(HttpClient http)
            => (http == null || ReferenceEquals(http, Instance)) ? GuardadoInstance : http;

        // Para descargar PDFs RIDE pesados. Timeout amplio.
        public static HttpClient RideInstance
        {
            get { lock (_lock) return _rideClient ?? (_rideClient = CreateClientWithTimeout(TimeSpan.FromSeconds(120))); }
        }

        // Para descargar el GALVEFEN (Anexo Transaccional Simplificado). Timeout amplio.
        public static HttpClient GalvefenInstance
        {
            get { lock (_lock) return _galvefenClient ?? (_galvefenClient = CreateClientWithTimeout(TimeSpan.FromSeconds(120))); }
        }

        public static HttpClient AuthInstance
        {
            get { lock (_lock) return _authClient ?? (_authClient = CreateClientWithTimeout(TimeSpan.FromSeconds(30))); }
        }

        /// <summary>
        /// Cliente HTTP con timeout corto (5 s) reservado para envíos de
        /// diagnóstico. No debe usarse para flujo de negocio. Usa el
        /// <see cref="AuthDelegatingHandler"/> para enviar Bearer.
        /// </summary>
        static HttpClient _diagClient;
        public static HttpClient DiagnosticoInstance
        {
            get
            {
                lock (_lock)
                {
                    if (_diagClient == null)
                    {
                        _diagClient = new HttpClient(new AuthDelegatingHandler(new HttpClientHandler()))
                        {
                            BaseAddress = new Uri(BaseUrl),
                            Timeout     = TimeSpan.FromSeconds(5)
                        };
                        _diagClient.DefaultRequestHeaders.Accept.Clear();
                        _diagClient.DefaultRequestHeaders.Accept.Add(
                            new MediaTypeWithQualityHeaderValue("application/json"));
                    }
                    return _diagClient;
                }
            }
        }

        // Adjunta el Bearer vigente a la petición; si el JWT no es válido,
        // quita la cabecera de autorización.
        internal static void ApplyAuthHeaders(HttpRequestMessage request)
        {
            if (request == null) return;
            lock (_lock)
            {
                if (JwtIsValid)
                    request.Headers.Authorization =
                        new AuthenticationHeaderValue("Bearer", _jwt);
                else
                    request.Headers.Authorization = null;
            }
        }

        /// <summary>
        /// Crea un <see cref="CancellationTokenSource"/> que se cancela tras el timeout pedido.
        /// </summary>
        public static CancellationTokenSource CreateTimeoutTokenSource(TimeSpan timeout)
        {
            return new CancellationTokenSource(timeout);
        }

        public static HttpClient CreateClientWithTimeout(TimeSpan timeout)
        {
            if (timeout <= TimeSpan.Zero)
                throw new ArgumentOutOfRangeException(nameof(timeout), "Timeout debe ser positivo.");

            var client = new HttpClient(new ApiLoggingHandler(new AuthDelegatingHandler(new HttpClientHandler())))
            {
                BaseAddress = new Uri(BaseUrl),
                Timeout = timeout
            };
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(
                new MediaTypeWithQualityHeaderValue("application/json"));
            return client;
        }
    }
}
