using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

namespace DBAccess
{
    /// <summary>
    /// Notifies listeners when the company's pending documents in dbo.FePendientes change. A
    /// SqlDependency fires only once, so the listener re-subscribes after every notification.
    /// </summary>
    public sealed class FePendientesDependencyListener : IDisposable
    {
        private readonly string _cnStr;
        private readonly int _codempresa;

        private SqlConnection _cn;
        private SqlCommand _cmd;
        private SqlDependency _dep;

        private int _debounceRunning;
        private volatile bool _started;
        private readonly object _sync = new object();

        /// <summary>
        /// Evento para avisar al UI que hay cambios
        /// </summary>
        public event EventHandler PendientesCambiaron;

        public FePendientesDependencyListener(string connectionString, int codempresa)
        {
            _cnStr = connectionString ?? throw new ArgumentNullException(nameof(connectionString));
            _codempresa = codempresa;
        }

        public void Start()
        {
            if (_started) return;
            _started = true;

            try
            {
                // Requisito SqlDependency
                SqlDependency.Stop(_cnStr);
                SqlDependency.Start(_cnStr);

                Subscribe();
            }
            catch
            {
                // Sin suscripción el oyente queda detenido, y un Start posterior lo vuelve a intentar.
                Stop();
                throw;
            }
        }

        public void Stop()
        {
            lock (_sync)
            {
                if (!_started) return;
                _started = false;

                try
                {
                    if (_dep != null) _dep.OnChange -= OnDependencyChange;
                }
                catch { }

                try { _cmd?.Dispose(); } catch { }
                try { _cn?.Dispose(); } catch { }

                try { SqlDependency.Stop(_cnStr); } catch { }
            }
        }

        private void Subscribe()
        {
            // Both the constructor path and OnDependencyChange call this method. After Stop it
            // does nothing, so a late notification cannot reopen a connection.
            if (!_started) return;

            // desuscribir anterior
            try
            {
                if (_dep != null) _dep.OnChange -= OnDependencyChange;
            }
            catch { }

            try { _cmd?.Dispose(); } catch { }
            try { _cn?.Dispose(); } catch { }

            _cn = new SqlConnection(_cnStr);

            // Query monitoreada. El "marcador" puede ser simple: si existe >=1 pendiente.
            _cmd = new SqlCommand(@"
            SELECT TOP (1) coddoc
            FROM dbo.FePendientes
            WHERE codempresa = @codempresa
              AND estado = 'PENDIENTE'
            ORDER BY coddoc DESC;
        ", _cn);

            _cmd.CommandType = CommandType.Text;
            _cmd.Parameters.Add("@codempresa", SqlDbType.Int).Value = _codempresa;

            // The SqlDependency constructor attaches its own notification request to the command.
            // Clearing it beforehand avoids reusing an earlier request.
            _cmd.Notification = null;

            _dep = new SqlDependency(_cmd);
            _dep.OnChange += OnDependencyChange;

            // The subscription is registered only when the command actually runs. Opening the
            // connection and executing the reader are both required.
            _cn.Open();

            // Ejecutar para registrar la suscripción
            using (_cmd.ExecuteReader())
            {
                // nada
            }
        }

        private void OnDependencyChange(object sender, SqlNotificationEventArgs e)
        {
            // A failed subscription or an unmonitorable query (Invalid) would fail again on
            // re-subscription, and raises no event.
            if (e.Type == SqlNotificationType.Subscribe || e.Info == SqlNotificationInfo.Invalid) return;

            // IMPORTANTÍSIMO: re-suscribir primero
            lock (_sync)
            {
                if (_started)
                {
                    // The subscription is renewed before the notification is handled, so changes that
                    // occur while handling it are not lost. If re-subscription fails no further
                    // notifications arrive, so the listener is left stopped and Start subscribes again.
                    try { Subscribe(); } catch { _started = false; }
                }
            }

            // Si cambia algo relevante
            if (e.Type == SqlNotificationType.Change)
            {
                // Debounce 300ms
                if (Interlocked.Exchange(ref _debounceRunning, 1) == 1) return;

                Task.Run(async () =>
                {
                    try
                    {
                        await Task.Delay(300).ConfigureAwait(false);
                        // The event is raised on a thread-pool thread, so handlers must marshal to
                        // the UI thread themselves.
                        PendientesCambiaron?.Invoke(this, EventArgs.Empty);
                    }
                    finally
                    {
                        Interlocked.Exchange(ref _debounceRunning, 0);
                    }
                });
            }
        }

        public void Dispose()
        {
            Stop();
        }


    }
}
