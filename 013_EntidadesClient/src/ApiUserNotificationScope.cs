/*
 * Holds an async-flowing flag that ApiClientLog reads through HandledLocally. BeginHandledLocally
 * sets the flag and returns a scope whose Dispose restores the previous value, so nested scopes
 * unwind in order. A second Dispose does nothing.
 */
using System;
using System.Net.Http;
using System.Threading;

namespace Entidades.Client
{
    // AsyncLocal diagnostic scope marking calls whose errors are already handled
    // by the UI. False by default.
    public static class ApiUserNotificationScope
    {
        private static readonly AsyncLocal<bool?> _handledLocally = new AsyncLocal<bool?>();

        /// <summary>
        /// An unset value and false both read as false.
        /// </summary>
        public static bool HandledLocally => _handledLocally.Value == true;

        public static IDisposable BeginHandledLocally()
        {
            bool? previous = _handledLocally.Value;
            _handledLocally.Value = true;
            return new Scope(previous);
        }

        private sealed class Scope : IDisposable
        {
            private readonly bool? _previous;
            private bool _disposed;

            public Scope(bool? previous) => _previous = previous;

            public void Dispose()
            {
                if (_disposed) return;
                _disposed = true;
                _handledLocally.Value = _previous;
            }
        }
    }
}
