/*
 * Keeps a durable queue of charge payloads in an OutboxFileStore and sends them to the invoice
 * service in the background. Enqueue validates a payload, appends it as Pending and triggers a
 * pass at once. TryProcessQueue also runs on a timer: it sends due Pending items oldest first and
 * marks each one Sent, Failed, or Pending with a later NextRetryAt. It then merges those outcomes
 * into a fresh reload of the file under _storeLock. Optional per-item callbacks fire once, on the
 * context captured by Start, and ReintentarManual moves a Failed item back to Pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Entidades;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client.Outbox
{
    public class CobroOutbox
    {
        /// <summary>
        /// Read only when Start creates the timer, so changing it afterwards does not alter a
        /// running timer.
        /// </summary>
        public int PollIntervalSeconds { get; set; } = 10;
        /// <summary>
        /// Delay per retryable failure, indexed by the retry count after it is incremented: the
        /// first failure waits 10 s, the fifth 900 s, and every later one also 900 s.
        /// </summary>
        public static readonly int[] BackoffSegundos = new int[] { 10, 30, 60, 300, 900 };
        
        /// <summary>
        /// SQL error numbers that turn a failed result into Failed even when the result is marked
        /// retryable.
        /// </summary>
        private static readonly HashSet<int> _erroresPermanentes = new HashSet<int>
        {
            547,   // FK violation
            4060,  // Database not found
            18456  // Login failed
        };

        private readonly OutboxFileStore _store;
        private System.Threading.Timer _timer;
        /// <summary>
        /// Lets only one TryProcessQueue pass run at a time; volatile so the unlocked early check
        /// sees the latest value.
        /// </summary>
        private volatile bool _isProcessing = false;
        /// <summary>
        /// Set by Start and read by PostAlUiThread; null until Start runs.
        /// </summary>
        private System.Threading.SynchronizationContext _uiContext;

        /// <summary>
        /// Lazy singleton built with the private constructor, which uses a default OutboxFileStore;
        /// the public constructor creates separate instances over a given store.
        /// </summary>
        private static readonly Lazy<CobroOutbox> _instance = new Lazy<CobroOutbox>(() => new CobroOutbox());
        public static CobroOutbox Instance => _instance.Value;

        private CobroOutbox()
        {
            _store = new OutboxFileStore();
        }

        // Constructor con almacén inyectado
        public CobroOutbox(OutboxFileStore store)
        {
            _store = store ?? throw new ArgumentNullException(nameof(store));
        }

        public string OutboxFilePath => _store.FilePath;

        public void Start()
        {
            // Captured on every call, so calling Start from the UI thread routes callbacks there;
            // a thread without a context makes callbacks run inline on the worker.
            _uiContext = System.Threading.SynchronizationContext.Current;

            if (_timer == null)
            {
                // First pass after 2 seconds, then every PollIntervalSeconds; a second Start keeps
                // the existing timer.
                _timer = new Timer(_ => TryProcessQueue(), null, TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(PollIntervalSeconds));
            }
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        public string Enqueue(
            CobroAtomicoInputDto payload,
            string etiqueta = null,
            Action<CobroAtomicoResultDto> onSuccess = null,
            Action<string> onError = null)
        {
            if (payload == null) throw new ArgumentNullException(nameof(payload));
            // Rejected before anything is stored or registered, so an invalid payload never
            // reaches the file.
            var cajaError = ValidarCajasPayload(payload);
            if (!string.IsNullOrWhiteSpace(cajaError)) throw new InvalidOperationException(cajaError);

            // Id (32 hex characters) names the item locally; IdempotencyKey is a separate GUID
            // passed with every send attempt and kept the same across retries. NextRetryAt set to
            // now makes the item due on the next pass.
            var item = new OutboxItem
            {
                Id = Guid.NewGuid().ToString("N"),
                IdempotencyKey = Guid.NewGuid().ToString(),
                CreatedAt = DateTime.UtcNow,
                Status = "Pending",
                Retries = 0,
                NextRetryAt = DateTime.UtcNow,
                Payload = payload,
                Etiqueta = etiqueta ?? ""
            };

            // Callbacks are registered before the append so the immediate pass cannot finish the
            // item before they exist; both dictionaries share the lock on _onSuccessCallbacks.
            lock (_onSuccessCallbacks)
            {
                if (onSuccess != null) _onSuccessCallbacks[item.Id] = onSuccess;
                if (onError != null) _onErrorCallbacks[item.Id] = onError;
            }

            lock (_storeLock)
            {
                _store.Append(item);
            }

            // Pump inmediato asíncrono
            System.Threading.ThreadPool.QueueUserWorkItem(_ => TryProcessQueue());

            return item.Id;
        }

        public bool ReintentarManual(string id)
        {
            lock (_storeLock)
            {
                var items = _store.LoadAll();
                var item = items.FirstOrDefault(i => i.Id == id);
                // Unknown ids and items in any state other than Failed are left untouched and
                // report false.
                if (item == null || item.Status != "Failed")
                    return false;

                // Retries is not reset, so a later retryable failure continues from the old count:
                // an item at 5 retries goes to 6 and waits 900 s.
                item.Status = "Pending";
                item.NextRetryAt = DateTime.UtcNow;
                _store.Rewrite(items);
            }

            System.Threading.ThreadPool.QueueUserWorkItem(_ => TryProcessQueue());
            return true;
        }

        /// <summary>
        /// Each of these three reads and parses the whole store on every call.
        /// </summary>
        public List<OutboxItem> Snapshot() => _store.LoadAll();

        public int CountPending() => _store.LoadAll().Count(i => i.Status == "Pending");

        public int CountFailed() => _store.LoadAll().Count(i => i.Status == "Failed");

        private void TryProcessQueue()
        {
            // Unlocked fast exit, then a second check under _processingLock so two callers cannot
            // both claim the pass.
            if (_isProcessing) return;
            
            lock (_processingLock)
            {
                if (_isProcessing) return;
                _isProcessing = true;
            }

            try
            {
                // Items are loaded and sent outside _storeLock, so slow network calls do not block
                // Enqueue or ReintentarManual.
                var items = _store.LoadAll();
                DateTime ahora = DateTime.UtcNow;

                List<OutboxItem> pending = items
                    .Where(i => i.Status == "Pending" && i.NextRetryAt <= ahora)
                    .OrderBy(i => i.CreatedAt)
                    .ToList();

                // This return still passes through finally, which clears _isProcessing.
                if (pending.Count == 0) return;

                bool dirty = false;

                foreach (OutboxItem item in pending)
                {
                    CobroAtomicoResultDto result = ProcesarItemSync(item);

                    // A null result leaves the item unchanged and due again on the next pass.
                    if (result != null)
                    {
                        if (result.Success)
                        {
                            item.Status = "Sent";
                            item.SentAt = DateTime.UtcNow;
                            item.Result = result;
                            item.LastError = null;
                            item.LastSqlNumber = null;
                            item.LastPasoQueFallo = null;
                            InvocarCallbackSuccess(item.Id, result);
                        }
                        else if (!result.Retryable || EsErrorPermanente(result.SqlNumber))
                        {
                            // Reached when the result says it is not retryable or carries a number
                            // from _erroresPermanentes; only ReintentarManual brings the item
                            // back.
                            item.Status = "Failed";
                            item.LastError = result.Error;
                            item.LastSqlNumber = result.SqlNumber;
                            item.LastPasoQueFallo = result.PasoQueFallo;
                            InvocarCallbackError(item.Id, result.Error ?? "Error permanente sin mensaje");
                        }
                        else
                        {
                            // Incremented first, so the first retryable failure uses
                            // BackoffSegundos[0]; at Retries 6 the index would be 5, past the end,
                            // so the last entry (900 s) applies.
                            item.Retries++;
                            item.LastError = result.Error;
                            item.LastSqlNumber = result.SqlNumber;
                            item.LastPasoQueFallo = result.PasoQueFallo;
                            
                            int backoffSec = item.Retries <= BackoffSegundos.Length
                                ? BackoffSegundos[item.Retries - 1]
                                : BackoffSegundos[BackoffSegundos.Length - 1];
                                
                            item.NextRetryAt = DateTime.UtcNow.AddSeconds(backoffSec);
                        }
                        dirty = true;
                    }
                }

                if (dirty)
                {
                    lock (_storeLock)
                    {
                        // Reloaded under the lock so items appended or retried while sending are
                        // kept; only entries whose Id matches a processed item are replaced with
                        // its updated copy.
                        var actuales = _store.LoadAll();
                        for (int i = 0; i < actuales.Count; i++)
                        {
                            var procesado = pending.FirstOrDefault(p => p.Id == actuales[i].Id);
                            if (procesado != null) actuales[i] = procesado;
                        }
                        _store.Rewrite(actuales);
                    }
                }
            }
            catch (Exception)
            {
                // Se reintenta en el siguiente ciclo
            }
            finally
            {
                // Cleared after exceptions and early returns as well, so the next trigger can run.
                _isProcessing = false;
            }
        }

        private CobroAtomicoResultDto ProcesarItemSync(OutboxItem item)
        {
            try
            {
                // Checked again for items read back from the file; an invalid cash box becomes a
                // non-retryable failure instead of a send.
                var cajaError = ValidarCajasPayload(item?.Payload);
                if (!string.IsNullOrWhiteSpace(cajaError))
                    return new CobroAtomicoResultDto
                    {
                        Success = false,
                        Error = cajaError,
                        Code = "INVALID_CASHBOX",
                        Retryable = false,
                        PasoQueFallo = "client_invalid_cashbox"
                    };
                // Items without a key get one here; it is kept if the pass later rewrites the
                // file.
                if (string.IsNullOrWhiteSpace(item.IdempotencyKey))
                    item.IdempotencyKey = Guid.NewGuid().ToString();
                IFacturaService svc = ServiceLocator.Factura;
                // Only FacturaApiClient receives the idempotency key; other IFacturaService
                // implementations get the payload alone. The call blocks the worker thread until
                // it completes.
                if (svc is FacturaApiClient concrete)
                    return concrete.AgregarCobroAtomico(item.Payload, item.IdempotencyKey).GetAwaiter().GetResult();
                // Compatibilidad con implementaciones que no envían cabecera.
                return svc.AgregarCobroAtomico(item.Payload).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                // Any exception from the call is reported as retryable, so transport errors go
                // through backoff rather than straight to Failed.
                return new CobroAtomicoResultDto
                {
                    Success = false,
                    Error = "Excepcion en ApiClient: " + ex.Message,
                    Code = "CLIENT_TRANSPORT_ERROR",
                    Retryable = true,
                    PasoQueFallo = "client_apiclient_exception"
                };
            }
        }


        /// <summary>
        /// Returns an error message or null, ignoring null entries. Every cash movement needs a
        /// usable codcaja, and so does each payment form of type EFEC, TARJ or CHEQ (any case) with
        /// an amount above zero. Example: a form "tarj" for 50 with an unusable codcaja fails,
        /// while the same form with a null amount passes.
        /// </summary>
        private static string ValidarCajasPayload(CobroAtomicoInputDto payload)
        {
            if (payload == null) return "El cobro no contiene una carga valida.";
            if (payload.MovimientosCaja != null && payload.MovimientosCaja.FirstOrDefault(movimiento =>
                movimiento != null && !CajaSesionResolver.EsCodigoUtilizable(movimiento.codcaja)) != null)
                return "El cobro contiene un movimiento con caja vacia o invalida.";
            if (payload.DetallesCobroForma != null && payload.DetallesCobroForma.FirstOrDefault(forma =>
                forma != null && (forma.monto ?? 0m) > 0m && (
                    string.Equals(forma.tipo, "EFEC", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(forma.tipo, "TARJ", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(forma.tipo, "CHEQ", StringComparison.OrdinalIgnoreCase)) &&
                !CajaSesionResolver.EsCodigoUtilizable(forma.codcaja)) != null)
                return "El cobro contiene una forma de pago con caja vacia o invalida.";
            return null;
        }

        private static bool EsErrorPermanente(int? sqlNumber)
        {
            // A result without a SQL number is never permanent by this test.
            if (!sqlNumber.HasValue) return false;
            return _erroresPermanentes.Contains(sqlNumber.Value);
        }

        private void InvocarCallbackSuccess(string id, CobroAtomicoResultDto result)
        {
            Action<CobroAtomicoResultDto> cb;
            lock (_onSuccessCallbacks)
            {
                // An id with no success callback returns without posting anything; removing both
                // entries ensures only one of the two callbacks ever fires for an item.
                if (!_onSuccessCallbacks.TryGetValue(id, out cb)) return;
                _onSuccessCallbacks.Remove(id);
                _onErrorCallbacks.Remove(id);
            }

            PostAlUiThread(() =>
            {
                // Exceptions from the callback are swallowed so they cannot break the processing
                // pass or the UI loop.
                try { cb(result); } catch { }
            });
        }

        private void InvocarCallbackError(string id, string mensaje)
        {
            Action<string> cb;
            lock (_onSuccessCallbacks)
            {
                // Mirrors InvocarCallbackSuccess, keyed on the error callback.
                if (!_onErrorCallbacks.TryGetValue(id, out cb)) return;
                _onErrorCallbacks.Remove(id);
                _onSuccessCallbacks.Remove(id);
            }

            PostAlUiThread(() =>
            {
                try { cb(mensaje); } catch { }
            });
        }

        private void PostAlUiThread(Action accion)
        {
            if (_uiContext != null)
            {
                // Post returns at once; the callback runs later on the captured context while the
                // pass continues.
                _uiContext.Post(_ => accion(), null);
            }
            else
            {
                accion();
            }
        }

        /// <summary>
        /// _processingLock guards the _isProcessing handoff; _storeLock serializes
        /// reload-modify-rewrite sequences on the file.
        /// </summary>
        private readonly object _processingLock = new object();
        private readonly object _storeLock = new object();
        /// <summary>
        /// Held in memory only, keyed by item Id; items loaded from the file with no entry here are
        /// processed without callbacks.
        /// </summary>
        private readonly Dictionary<string, Action<CobroAtomicoResultDto>> _onSuccessCallbacks = new Dictionary<string, Action<CobroAtomicoResultDto>>();
        private readonly Dictionary<string, Action<string>> _onErrorCallbacks = new Dictionary<string, Action<string>>();
    }
}
