/*
 * Immutable pair of a logo cache state and a path string, both set once in the constructor.
 */
using System.Collections.Concurrent;
using System.Net.Http;

namespace Entidades.Client
{
    public sealed class LogoCacheResultado
    {
        public LogoCacheResultado(LogoCacheEstado estado, string ruta)
        {
            Estado = estado;
            Ruta = ruta;
        }

        public LogoCacheEstado Estado { get; }

        public string Ruta { get; }
    }
}
