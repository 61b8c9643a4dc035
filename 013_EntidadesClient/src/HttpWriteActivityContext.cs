/*
 * Runs caller-supplied callbacks when HTTP writes start and finish, scoped to the current
 * asynchronous flow through an AsyncLocal. Begin installs a new pair of callbacks and returns a
 * scope whose disposal puts back the previous pair, so scopes nest; Notify and NotifyCompleted
 * call whichever callbacks the current flow sees and do nothing when none are set.
 */
using System;
using System.Net.Http;
using System.Threading;

namespace Entidades.Client
{
    // Ámbito asíncrono con callbacks de inicio y fin de las escrituras HTTP,
    // válido dentro del flujo asíncrono en el que se abrió.
    public static class HttpWriteActivityContext
    {
        private static readonly AsyncLocal<Callbacks> Current = new AsyncLocal<Callbacks>();

        public static IDisposable Begin(
            Action<HttpRequestMessage> onWriteStarting,
            Action<bool> onWriteCompleted = null)
        {
            // Capturing the outer callbacks lets an inner scope restore them on dispose instead of
            // clearing them.
            var previous = Current.Value;
            Current.Value = new Callbacks
            {
                Starting = onWriteStarting,
                Completed = onWriteCompleted
            };
            return new RestoreScope(previous);
        }

        internal static void Notify(HttpRequestMessage request)
        {
            Current.Value?.Starting?.Invoke(request);
        }

        internal static void NotifyCompleted(bool outcomeUncertain)
        {
            Current.Value?.Completed?.Invoke(outcomeUncertain);
        }

        private sealed class Callbacks
        {
            public Action<HttpRequestMessage> Starting;
            public Action<bool> Completed;
        }

        private sealed class RestoreScope : IDisposable
        {
            private readonly Callbacks _previous;
            private int _disposed;

            public RestoreScope(Callbacks previous) { _previous = previous; }

            public void Dispose()
            {
                // Only the first Dispose restores the value, so a repeated Dispose cannot
                // overwrite callbacks set by a later scope.
                if (Interlocked.Exchange(ref _disposed, 1) == 0)
                    Current.Value = _previous;
            }
        }
    }
}
