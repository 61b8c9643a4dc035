using System;
using System.Net.Http;
using System.Threading;

namespace Entidades.Client
{
    /// <summary>
    /// Ámbito de una clave de idempotencia a nivel de EVENTO real del usuario.  Dentro
    /// del ámbito, cada petición de la misma ruta y mismo cuerpo recibe automáticamente
    /// una clave derivada determinista y estable.  Cambiar la ruta o el cuerpo
    /// produce una clave distinta.
    ///
    /// El ámbito es asíncrono (AsyncLocal): propaga a las llamadas encadenadas del
    /// mismo evento pero no contamina otros eventos concurrentes del proceso.
    /// </summary>
    public static class IdempotencyScope
    {
        private static readonly AsyncLocal<string> _actual = new AsyncLocal<string>();

        /// <summary>Clave semántica activa del evento, o null fuera de cualquier ámbito.</summary>
        public static string ClaveActual { get { return _actual.Value; } }

        /// <summary>Abre un ámbito con clave propia (reusa el ámbito externo si lo hay).</summary>
        public static IDisposable Begin()
        {
            return Begin(null);
        }

        /// <summary>
        /// Abre un ámbito.  Con <paramref name="clavePadre"/> la clave del evento real
        /// viene de fuera (por reintentos estables); sin ella se genera una nueva.
        /// Si ya existe un ámbito abierto, lo reutiliza sin cambiar la clave.
        /// </summary>
        public static IDisposable Begin(string clavePadre)
        {
            string previa = _actual.Value;
            if (previa != null)
            {
                // Un ámbito externo ya gobierna el evento: la ruta interna no lo sustituye.
                return new Ambito(previa, previa);
            }

            Guid guid;
            string clave = (!string.IsNullOrWhiteSpace(clavePadre) &&
                            Guid.TryParse(clavePadre, out guid))
                ? guid.ToString("D")
                : Guid.NewGuid().ToString("D");
            _actual.Value = clave;
            return new Ambito(previa, clave);
        }

        /// <summary>
        /// Sella una petición como parte del evento activo: con ámbito abierto deriva
        /// una clave estable por ruta + cuerpo; sin ámbito usa clave propia.
        /// </summary>
        public static void Aplicar(HttpRequestMessage request, string rutaRelativa, string huellaCuerpo)
        {
            if (request == null)
            {
                return;
            }

            string clave = _actual.Value;
            if (string.IsNullOrEmpty(clave))
            {
                IdempotencyKeyHelper.Apply(request);
                return;
            }

            string ambito = rutaRelativa + "\n" + huellaCuerpo;
            IdempotencyKeyHelper.Apply(request, IdempotencyKeyHelper.Derive(clave, ambito));
        }

        private sealed class Ambito : IDisposable
        {
            private readonly string _previa;
            private readonly string _propia;
            private bool _dispuesto;

            public Ambito(string previa, string propia)
            {
                _previa = previa;
                _propia = propia;
            }

            public void Dispose()
            {
                if (_dispuesto)
                {
                    return;
                }

                _dispuesto = true;

                // Solo restaura el propietario: un ámbito inner reutilizado no limpia el
                // ámbito externo que le pertenece.
                if (_previa == null && IdempotencyScope._actual.Value == _propia)
                {
                    IdempotencyScope._actual.Value = null;
                }
            }
        }
    }
}
