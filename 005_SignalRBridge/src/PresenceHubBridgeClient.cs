/*
 * Bridges the presence hub. It republishes the full list of connected users and avatar-change
 * broadcasts as events, queries that list on demand, and sends the local user's own status. Its
 * retry loop uses the same backoff as the other bridges but only establishes the connection,
 * because there is no subscription state to resend. A cancelled token source is renewed the next
 * time the loop starts.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Http.Connections.Client;

namespace SignalRBridge
{
    /// <summary>
    /// One entry of the list that the hub sends with PresenceChanged and returns from GetConnected.
    /// </summary>
    public class UsuarioConectado
    {
        public string Usuario { get; set; }
        public string Nombre { get; set; }
        /// <summary>"en linea" | "en descanso" | "almorzando". Estado del switch del panel admin.</summary>
        public string Estado { get; set; }
        public DateTime ConectadoEn { get; set; }
        /// <summary>Mensaje personalizado de ausencia (vacaciones, alta médica…) cuando
        /// Estado != "en linea"; visible a quien mire/escriba al usuario. Vacío = usar
        /// el mensaje automático del estado.</summary>
        public string MensajePersonal { get; set; }
    }

    public sealed class PresenceHubBridgeClient : IDisposable
    {
        private readonly HubConnection _connection;

        public event Action<List<UsuarioConectado>> UsuariosActualizados;

        /// <summary>Difusión global de que un usuario cambió su foto de perfil
        /// (avatar). Llega a TODOS: el admin refresca la tabla de usuarios y
        /// cualquier chat que tenga abierto al remitente.</summary>
        public event Action<AvatarCambiadoPayload> AvatarCambiado;

        public PresenceHubBridgeClient(string hubUrl, Func<Task<string>> accessTokenProvider)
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

            // A null list from the hub becomes an empty one, so handlers can iterate without a
            // null check; null avatar payloads are dropped.
            _connection.On<List<UsuarioConectado>>("PresenceChanged", list => UsuariosActualizados?.Invoke(list ?? new List<UsuarioConectado>()));
            _connection.On<AvatarCambiadoPayload>("AvatarCambiado", p => { if (p != null) AvatarCambiado?.Invoke(p); });
        }

        public async Task StartAsync()
        {
            if (_connection.State != HubConnectionState.Disconnected)
            {
                return;
            }

            await _connection.StartAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Cancelled by StopAsync and Dispose. Only StartWithRetryAsync replaces it once it has
        /// been cancelled; StartAsync neither renews it nor uses it.
        /// </summary>
        private System.Threading.CancellationTokenSource _cts = new System.Threading.CancellationTokenSource();
        private int _retryLoopActivo;

        /// <summary>Ver FacturaHubBridgeClient.StartWithRetryAsync.</summary>
        public async Task StartWithRetryAsync()
        {
            if (Interlocked.CompareExchange(ref _retryLoopActivo, 1, 0) != 0) return;
            // Replacing a cancelled source lets the loop run again after StopAsync. The check
            // comes after the compare-exchange, so only the one loop that won the flag swaps the
            // source.
            if (_cts.IsCancellationRequested) _cts = new System.Threading.CancellationTokenSource();
            try
            {
                int[] esperasSeg = { 3, 5, 10, 20, 30, 60 };
                int intento = 0;
                while (!_cts.IsCancellationRequested)
                {
                    try
                    {
                        // Already connected means there is nothing to do. In Connecting or
                        // Reconnecting neither branch applies, and the loop waits and checks
                        // again.
                        if (_connection.State == HubConnectionState.Connected) return;
                        if (_connection.State == HubConnectionState.Disconnected)
                        {
                            await _connection.StartAsync(_cts.Token).ConfigureAwait(false);
                            return;
                        }
                    }
                    catch (OperationCanceledException) { return; }
                    catch { /* servidor caído / handshake fallido: reintentar */ }
                    // Delays run 3, 5, 10, 20 and 30 seconds and then stay at 60, because the
                    // index is capped at the last element.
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

        public async Task<List<UsuarioConectado>> GetConnectedAsync()
        {
            // Failures propagate to the caller. Unlike the PresenceChanged handler, this path does
            // not replace a null result with an empty list.
            return await _connection.InvokeAsync<List<UsuarioConectado>>("GetConnected").ConfigureAwait(false);
        }

        /// <summary>Best-effort: si la conexión no está conectada no se envía nada.</summary>
        public Task SetPresenceStatusAsync(string estado, string mensajePersonal)
        {
            if (_connection.State != HubConnectionState.Connected) return Task.CompletedTask;
            // Null arguments fall back to "en linea" and an empty message, which means the
            // automatic text for that state. A failing invocation on a connected hub still faults
            // the returned task.
            return _connection.InvokeAsync("SetPresenceStatus", estado ?? "en linea", mensajePersonal ?? string.Empty);
        }

        /// <summary>Sincrónico: ver nota en FacturaHubBridgeClient.</summary>
        public void Dispose()
        {
            try { _cts.Cancel(); } catch { }
            try { _connection.DisposeAsync().AsTask().GetAwaiter().GetResult(); } catch { }
            _cts.Dispose();
        }
    }
}
