using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Http.Connections.Client;

namespace SignalRBridge
{
    public sealed class FacturaHubBridgeClient : IDisposable
    {
        private readonly HubConnection _connection;
        private CancellationTokenSource _cts = new CancellationTokenSource();
        private readonly object _subsLock = new object();

        /// <summary>True cuando el web llamó a <see cref="SubscribeTenantAsync"/>.
        /// Se re-aplica en Reconnected (R2): la suscripción server-side es por
        /// conexión y se pierde en cada reconexión; sin re-aplicar, la máquina
        /// queda conectada y "operativa" pero muda para siempre.</summary>
        private bool _suscritoTenant;

        public event Action<NuevaFacturaPayload> NuevaFacturaRegistrada;

        public FacturaHubBridgeClient(string hubUrl, Func<Task<string>> accessTokenProvider)
        {
            if (string.IsNullOrWhiteSpace(hubUrl))
            {
                throw new ArgumentException("HubUrl inválida", nameof(hubUrl));
            }

            _connection = new HubConnectionBuilder()
                .WithUrl(hubUrl, options =>
                {
                    if (accessTokenProvider != null)
                    {
                        options.AccessTokenProvider = accessTokenProvider;
                    }
                })
                .WithAutomaticReconnect(new ReintentoInfinito())
                .Build();

            _connection.On<NuevaFacturaPayload>("NuevaFacturaRegistrada", payload => NuevaFacturaRegistrada?.Invoke(payload));

            // R2: al reconectar (incluso a mitad de sesión) el server ya no
            // sabe de nuestro grupo de tenant. Re-aplicarlo acá desde la
            // propia conexión, sin depender de que el consumidor se entere
            // del Reconnected o tenga un token fresco para re-llamar.
            _connection.Reconnected += async _ => await ReenviarSuscripcionesAsync().ConfigureAwait(false);
        }

        public async Task StartAsync()
        {
            RenovarCtsSiCancelado();
            if (_connection.State != HubConnectionState.Disconnected)
            {
                return;
            }

            await _connection.StartAsync().ConfigureAwait(false);
        }

        private int _retryLoopActivo;

        /// <summary>
        /// Bootstrap con reintento: a diferencia de <see cref="StartAsync"/>
        /// (intento único, falla terminal), este loop insiste con backoff hasta conectar o hasta
        /// <see cref="StopAsync"/>. Cubre el caso "web arrancó mientras el server estaba caído".
        /// Un solo loop por instancia.
        /// Backoff: 3s, 5s, 10s, 20s, 30s, 60s (tope 60s).
        /// </summary>
        public async Task StartWithRetryAsync()
        {
            RenovarCtsSiCancelado();
            if (Interlocked.CompareExchange(ref _retryLoopActivo, 1, 0) != 0) return;
            try
            {
                int[] esperasSeg = { 3, 5, 10, 20, 30, 60 };
                int intento = 0;
                while (!_cts.IsCancellationRequested)
                {
                    try
                    {
                        if (_connection.State == HubConnectionState.Connected)
                        {
                            await ReenviarSuscripcionesAsync().ConfigureAwait(false);
                            return;
                        }
                        if (_connection.State == HubConnectionState.Disconnected)
                        {
                            await _connection.StartAsync(_cts.Token).ConfigureAwait(false);
                            await ReenviarSuscripcionesAsync().ConfigureAwait(false);
                            return;
                        }
                    }
                    catch (OperationCanceledException) { return; }
                    catch { /* servidor caído / handshake fallido: reintentar */ }
                    int delay = esperasSeg[Math.Min(intento, esperasSeg.Length - 1)];
                    intento++;
                    try { await Task.Delay(TimeSpan.FromSeconds(delay), _cts.Token).ConfigureAwait(false); }
                    catch (OperationCanceledException) { return; }
                }
            }
            finally { Interlocked.Exchange(ref _retryLoopActivo, 0); }
        }

        private void RenovarCtsSiCancelado()
        {
            lock (_subsLock)
            {
                if (_cts.IsCancellationRequested)
                {
                    _cts = new CancellationTokenSource();
                }
            }
        }

        public async Task StopAsync()
        {
            // Cancelar el loop de retry ANTES de StopAsync: de lo contrario el retry, ya
            // en vuelo, reconecta la conexión recién cerrada.
            try { _cts.Cancel(); } catch { }
            if (_connection.State == HubConnectionState.Disconnected) return;
            await _connection.StopAsync().ConfigureAwait(false);
        }

        public async Task SubscribeTenantAsync()
        {
            // (1) Marcar la intención ANTES de comprobar el estado: si la
            // conexión aún no está conectada, el bootstrap retry (StartWithRetryAsync)
            // va a llamar a esto apenas arranque y aplica en ese momento;
            // antes, con el flag falso, la conexión quedaba conectada pero
            // nunca llamaba a SubscribeTenant (R3).
            lock (_subsLock) _suscritoTenant = true;
            if (_connection.State != HubConnectionState.Connected) return;
            // CancellationToken propio del bridge + captura: un fallo no se
            // propaga al caller.
            try { await _connection.InvokeAsync("SubscribeTenant", _cts.Token).ConfigureAwait(false); }
            catch { }
        }

        public async Task UnsubscribeTenantAsync()
        {
            lock (_subsLock) _suscritoTenant = false;
            // Captura: misma defensa que SubscribeTenantAsync.
            if (_connection.State != HubConnectionState.Connected) return;
            try { await _connection.InvokeAsync("UnsubscribeTenant", _cts.Token).ConfigureAwait(false); }
            catch { }
        }

        /// <summary>Invocado al reconectar. Si el web decía que estaba
        /// suscrito al tenant al caerse, lo resuscribe en el servidor nuevo.
        /// Swallow+silent: transitorio, el web reintenta
        /// solo al detectar su reconexión.</summary>
        private async Task ReenviarSuscripcionesAsync()
        {
            bool suscrito;
            lock (_subsLock) suscrito = _suscritoTenant;
            if (!suscrito) return;
            try { await _connection.InvokeAsync("SubscribeTenant", _cts.Token).ConfigureAwait(false); }
            catch { }
        }

        /// <summary>Sincrónico: cancela el retry y libera la conexión sin
        /// propagar excepciones.</summary>
        public void Dispose()
        {
            try { _cts.Cancel(); } catch { }
            try { _connection.DisposeAsync().AsTask().GetAwaiter().GetResult(); } catch { }
            _cts.Dispose();
        }
    }
}
