using System.Threading;

namespace Entidades.Client
{
    /// <summary>
    /// Nombra la operacion de negocio que esta llamando a la API (contexto
    /// ambiental, fluye por await). Se usa con using:
    ///   using (ApiCallContext.Begin("Cerrar empresa (C3)")) { ... llamadas ... }
    /// Fuera de un scope la operacion queda null.
    /// </summary>
    public static class ApiCallContext
    {
        private static readonly AsyncLocal<string> _current = new AsyncLocal<string>();

        public static string Current => _current.Value;

        public static System.IDisposable Begin(string operacion)
        {
            string previo = _current.Value;
            _current.Value = operacion;
            return new Scope(previo);
        }

        private sealed class Scope : System.IDisposable
        {
            private readonly string _previo;
            private bool _disposed;
            public Scope(string previo) { _previo = previo; }
            public void Dispose()
            {
                if (_disposed) return;
                _disposed = true;
                _current.Value = _previo;
            }
        }
    }
}
