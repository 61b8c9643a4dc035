/*
 * Keeps one SignalR connection to the notification hub and republishes general, per-RUC,
 * catalog-change and forced-update broadcasts as .NET events. A tenant subscription is remembered
 * in a flag under a lock, so that both the bootstrap retry loop and the Reconnected handler can
 * resend it, since the server-side group is lost with each new connection. After the resend,
 * Reconectado lets the caller redo its own per-RUC subscriptions. A shared cancellation source
 * ties the retry loop and hub invocations to StopAsync and Dispose, and it is replaced on the next
 * start once it has been cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Http.Connections.Client;

namespace SignalRBridge
{
    // Payload de catalogo broadcast (CatalogoCambiado).
    public class CatalogoCambiadoPayload
    {
        public string EventoId { get; set; }
        public string Alias { get; set; }
        public int CodEmpresa { get; set; }
        public string Catalogo { get; set; }
        public string Accion { get; set; }
        public System.Collections.Generic.List<string> Codigos { get; set; }
        public DateTime? Fecha { get; set; }
    }

    // Payload de forzado de versión (ActualizacionRequerida broadcast).
    public class ActualizacionRequeridaPayload
    {
        public string EventoId { get; set; }
        public string Codigo { get; set; }
        public string VersionRequerida { get; set; }
        public DateTime? FechaLimiteUtc { get; set; }
        public DateTime? Fecha { get; set; }
    }

    public sealed class NotificacionesHubBridgeClient : IDisposable
    {
        private readonly HubConnection _connection;
        private bool _suscritoTenant; // R2: re-aplicar al Reconnected
        private readonly object _subsLock = new object();

        public event Action<NotificacionPayload> NotificacionGeneralRecibida;
        public event Action<NotificacionPayload> NotificacionRucRecibida;

        public NotificacionesHubBridgeClient(string hubUrl, Func<Task<string>> accessTokenProvider)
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

            _connection.On<NotificacionPayload>("NuevaNotificacionGeneral", payload => NotificacionGeneralRecibida?.Invoke(payload));
            _connection.On<NotificacionPayload>("NuevaNotificacionRuc", payload => NotificacionRucRecibida?.Invoke(payload));
            // Null catalog and update payloads are dropped here, whereas the two notification
            // events pass on whatever arrives, null included.
            _connection.On<CatalogoCambiadoPayload>("CatalogoCambiado", payload => { if (payload != null) CatalogoCambiadoRecibido?.Invoke(payload); });
            _connection.On<ActualizacionRequeridaPayload>("ActualizacionRequerida", payload => { if (payload != null) ActualizacionRequeridaRecibida?.Invoke(payload); });

            // R2: re-aplicar la suscripción de tenant tras reconexión + exponer
            // un evento Reconnected para que el caller pueda re-aplicar sus
            // suscripciones por-RUC con un token fresco.
            _connection.Reconnected += async _ =>
            {
                await ReenviarSuscripcionesAsync().ConfigureAwait(false);
                try { Reconectado?.Invoke(); } catch { /* el handler del caller es su problema */ }
            };
        }

        public event Action Reconectado;
        public event Action<ActualizacionRequeridaPayload> ActualizacionRequeridaRecibida;
        public event Action<CatalogoCambiadoPayload> CatalogoCambiadoRecibido;

        public async Task StartAsync()
        {
            RenovarCtsSiCancelado();
            if (_connection.State != HubConnectionState.Disconnected)
            {
                return;
            }

            await _connection.StartAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Cancelled by StopAsync and Dispose. RenovarCtsSiCancelado replaces it under _subsLock,
        /// so a stopped client can be started again with a live token.
        /// </summary>
        private System.Threading.CancellationTokenSource _cts = new System.Threading.CancellationTokenSource();

        private void RenovarCtsSiCancelado()
        {
            lock (_subsLock)
            {
                if (_cts.IsCancellationRequested) _cts = new System.Threading.CancellationTokenSource();
            }
        }

        /// <summary>
        /// Set to 1 while a retry loop runs. The compare-exchange at the loop's start makes a
        /// second concurrent call return at once instead of starting another loop.
        /// </summary>
        private int _retryLoopActivo;

        /// <summary>Ver FacturaHubBridgeClient.StartWithRetryAsync.</summary>
        public async Task StartWithRetryAsync()
        {
            if (Interlocked.CompareExchange(ref _retryLoopActivo, 1, 0) != 0) return;
            RenovarCtsSiCancelado();
            try
            {
                int[] esperasSeg = { 3, 5, 10, 20, 30, 60 };
                int intento = 0;
                // The Connecting and Reconnecting states match neither branch below, so the loop
                // just waits and looks again while the automatic reconnect policy handles those
                // transitions.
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
                            await ReenviarSuscripcionesAsync().ConfigureAwait(false); // R3 + R2
                            return;
                        }
                    }
                    catch (OperationCanceledException) { return; }
                    catch { /* servidor caído / handshake fallido: reintentar */ }
                    // Waits run 3, 5, 10, 20 and 30 seconds, then 60 for every later attempt. On
                    // the seventh failure intento is 6, Math.Min(6, 5) is 5, and esperasSeg[5] is
                    // 60.
                    int delay = esperasSeg[Math.Min(intento, esperasSeg.Length - 1)];
                    intento++;
                    try { await Task.Delay(TimeSpan.FromSeconds(delay), _cts.Token).ConfigureAwait(false); }
                    catch (OperationCanceledException) { return; }
                }
            }
            finally { Interlocked.Exchange(ref _retryLoopActivo, 0); }
        }

        public async Task StopAsync()
        {
            // Ver FacturaHubBridgeClient.StopAsync: cancelar el retry antes del stop.
            try { _cts.Cancel(); } catch { }
            if (_connection.State == HubConnectionState.Disconnected) return;
            await _connection.StopAsync().ConfigureAwait(false);
        }

        public async Task SubscribeTenantAsync()
        {
            // (1) Marcar la intención ANTES de comprobar el estado: si la
            // conexión aún no está conectada, el bootstrap retry va a llamar a
            // esto apenas arranque; antes el flag quedaba falso para siempre
            // (R3).
            lock (_subsLock) _suscritoTenant = true;
            // When the connection is not yet connected, setting the flag is enough: the retry loop
            // or the next reconnection sends SubscribeTenant. Invocation failures are swallowed,
            // and the next reconnection sends the subscription again.
            if (_connection.State != HubConnectionState.Connected) return;
            try { await _connection.InvokeAsync("SubscribeTenant", _cts.Token).ConfigureAwait(false); }
            catch { }
        }

        public async Task UnsubscribeTenantAsync()
        {
            // Clearing the flag first keeps a reconnection that happens during this call from
            // resubscribing the tenant.
            lock (_subsLock) _suscritoTenant = false;
            if (_connection.State != HubConnectionState.Connected) return;
            try { await _connection.InvokeAsync("UnsubscribeTenant", _cts.Token).ConfigureAwait(false); }
            catch { }
        }

        public async Task EnviarTenantAsync(NotificacionPayload payload)
        {
            // Unlike the subscribe methods, this invocation uses no cancellation token and lets
            // any failure reach the caller.
            await _connection.InvokeAsync("SendTenant", payload).ConfigureAwait(false);
        }

        /// <summary>Invocado al reconectar. Si el web estaba suscrito al
        /// tenant antes de caerse, lo resube en el server nuevo. Swallow+silent
        /// (transitorio; el web detecta su reconexión)</summary>
        private async Task ReenviarSuscripcionesAsync()
        {
            bool suscrito;
            // The flag is copied under the lock and the invocation is made outside it, so no await
            // happens while the lock is held.
            lock (_subsLock) suscrito = _suscritoTenant;
            if (!suscrito) return;
            try { await _connection.InvokeAsync("SubscribeTenant", _cts.Token).ConfigureAwait(false); }
            catch { }
        }

        /// <summary>Sincrónico: ver nota en FacturaHubBridgeClient.</summary>
        public void Dispose()
        {
            // Cancelling first stops a running retry loop or pending invocation before the
            // connection is disposed. The disposal blocks the calling thread until it completes.
            try { _cts.Cancel(); } catch { }
            try { _connection.DisposeAsync().AsTask().GetAwaiter().GetResult(); } catch { }
            _cts.Dispose();
        }
    }
}
