/*
 * Keeps process-wide counters for bank-movement catalog lookups and writes timestamped trace
 * lines. Code in the assembly raises the counters through the Registrar methods, anyone can read
 * them through the properties, and Reiniciar sets them back to zero. Traza formats one line and
 * either passes it to Sumidero or appends it to a per-day log file under the local application
 * data folder. Before each append it prunes old log files, at most once per UTC day.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace Entidades.Client {
    public static class MovimientoBancoCatalogosTelemetria {
        /// <summary>
        /// Lock object shared by retention and the file append, so concurrent Traza calls neither
        /// interleave writes nor race on _ultimaRetencion.
        /// </summary>
        static readonly object _archivo = new object();
        /// <summary>
        /// UTC date of the last retention pass; starting at MinValue makes the first file write of
        /// the process run a cleanup.
        /// </summary>
        static DateTime _ultimaRetencion = DateTime.MinValue;

        /// <summary>
        /// While non-null, it receives every trace line in place of the log file, and nothing is
        /// written to disk.
        /// </summary>
        public static System.Action<string> Sumidero { get; set; }

        /// <summary>
        /// Interlocked.Read returns an untorn 64-bit value even where long access is not atomic,
        /// matching the Interlocked increments below.
        /// </summary>
        public static long Peticiones => Interlocked.Read(ref _peticiones);
        public static long Reintentos => Interlocked.Read(ref _reintentos);
        public static long CacheHits => Interlocked.Read(ref _hits);
        public static long CacheMisses => Interlocked.Read(ref _misses);
        public static long Vencidas => Interlocked.Read(ref _vencidas);
        public static long Refrescos => Interlocked.Read(ref _refrescos);
        public static long CargasCompartidas => Interlocked.Read(ref _compartidas);
        public static long Fallos => Interlocked.Read(ref _fallos);
        public static long Invalidaciones => Interlocked.Read(ref _invalidaciones);

        static long _peticiones, _reintentos, _hits, _misses, _vencidas,
            _refrescos, _compartidas, _fallos, _invalidaciones;

        internal static void RegistrarPeticion() => Interlocked.Increment(ref _peticiones);
        internal static void RegistrarReintento() => Interlocked.Increment(ref _reintentos);
        internal static void RegistrarHit() => Interlocked.Increment(ref _hits);
        internal static void RegistrarMiss() => Interlocked.Increment(ref _misses);
        internal static void RegistrarVencida() => Interlocked.Increment(ref _vencidas);
        internal static void RegistrarRefresco() => Interlocked.Increment(ref _refrescos);
        internal static void RegistrarCompartida() => Interlocked.Increment(ref _compartidas);
        internal static void RegistrarFallo() => Interlocked.Increment(ref _fallos);
        internal static void RegistrarInvalidacion() => Interlocked.Increment(ref _invalidaciones);

        /// <summary>
        /// Each counter is reset separately, so a concurrent reader can see some counters already
        /// at zero and others not yet.
        /// </summary>
        public static void Reiniciar() {
            Interlocked.Exchange(ref _peticiones, 0);
            Interlocked.Exchange(ref _reintentos, 0);
            Interlocked.Exchange(ref _hits, 0);
            Interlocked.Exchange(ref _misses, 0);
            Interlocked.Exchange(ref _vencidas, 0);
            Interlocked.Exchange(ref _refrescos, 0);
            Interlocked.Exchange(ref _compartidas, 0);
            Interlocked.Exchange(ref _fallos, 0);
            Interlocked.Exchange(ref _invalidaciones, 0);
        }

        public static void Traza(string evento, string detalle) {
            try {
                string linea = string.Format(CultureInfo.InvariantCulture,
                    "{0:yyyy-MM-dd HH:mm:ss.fff} MOVBANCO_CATALOGOS {1} {2}",
                    DateTime.Now, evento ?? "-", detalle ?? "");
                // Returning here also skips directory creation and retention.
                if (Sumidero != null) { Sumidero(linea); return; }

                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Bradaren", "LogsApi");
                Directory.CreateDirectory(dir);
                // The file name carries the local calendar date, so each file collects the lines
                // of one local day.
                string archivo = Path.Combine(dir, "movbanco-catalogos-" +
                    DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ".log");
                lock (_archivo) {
                    // Retention runs under the same lock as the append and returns at once after
                    // the first call of each UTC day.
                    AplicarRetencion(dir);
                    File.AppendAllText(archivo, linea + Environment.NewLine, Encoding.UTF8);
                }
            }
            catch { /* diagnóstico best-effort; nunca altera la operación */ }
        }

        // Retención >30d, Utc.
        static void AplicarRetencion(string dir) {
            var hoy = DateTime.UtcNow.Date;
            // After the first pass of a UTC day every later call returns here; for example, ten
            // traces on one day scan the folder only once.
            if (_ultimaRetencion == hoy) return;
            _ultimaRetencion = hoy;
            // The cut-off is 30 days before the current instant, not before midnight: a file last
            // written 30 days and one hour ago is deleted, and one written 29 days ago is kept.
            var limite = DateTime.UtcNow.AddDays(-30);
            foreach (var f in Directory.GetFiles(dir, "movbanco-catalogos-*.log")) {
                // A file that cannot be read or deleted is skipped, so the remaining files are
                // still checked.
                try { if (File.GetLastWriteTimeUtc(f) < limite) File.Delete(f); }
                catch { }
            }
        }
    }
}
