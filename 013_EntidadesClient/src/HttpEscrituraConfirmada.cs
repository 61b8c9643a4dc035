/*
 * Publishes request paths reported as confirmed writes to subscribers of a static event.
 */
using System;

namespace Entidades.Client
{
    public static class HttpEscrituraConfirmada
    {
        public static event Action<string> Confirmada;

        internal static void Notificar(Uri uri)
        {
            // Reads the handler once to avoid a race with unsubscribing, strips any query string,
            // and swallows handler exceptions.
            var evento = Confirmada;
            if (evento == null || uri == null) return;
            try
            {
                var path = uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString;
                int corte = path.IndexOf('?');
                if (corte >= 0) path = path.Substring(0, corte);
                evento(path);
            }
            catch { }
        }
    }
}
