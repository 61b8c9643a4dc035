using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace AplicacionContable.Utilidades
{
    /// <summary>
    /// Imports the diagnostics that the updater/installer drops as files:
    /// <code>
    /// %ProgramData%\Bradaren\Diagnosticos\Updater\{IdEvento}.updater.json
    /// </code>
    /// Each one is confirmed with <c>DIAGACK</c> only after its row was written.
    /// <para>
    /// Everything lands in the <c>LogError</c> table. <c>App</c> is "BradarenSetup" when the
    /// event comes from the installer and "BradarenUpdater" otherwise.
    /// </para>
    /// </summary>
    public static class RegistroEventosUpdater
    {
        /// <summary>Maximum number of files handled per pass and per confirmation.</summary>
        public const int Lote = 50;

        /// <summary>Deduplication window, in days.</summary>
        public const int VentanaDias = 120;

        // Single-flight: if the previous pass is still running, the next one only exits —
        // it never runs two at the same time against the same table.
        private static int _enCurso;

        /// <summary>
        /// Folder where the updater/installer drops its events.
        /// </summary>
        public static string CarpetaEventos => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Bradaren", "Diagnosticos", "Updater");

        /// <summary>
        /// Removes sensitive values (credentials, tokens, keys...) from the text BEFORE storing it.
        /// The file is written by the updater, but we do not trust it to contain nothing.
        /// </summary>
        public static string SinSecretos(string s)
        {
            // The first group keeps the key and its separator, so "pwd=abc;" becomes "pwd=***;". A
            // quoted value is replaced whole, quotes included.
            return s == null ? null : Secreto.Replace(s, "$1***");
        }

        /// <summary>
        /// Cuts to at most max characters. Null and empty strings pass through unchanged.
        /// </summary>
        private static string Recortar(string s, int max)
        {
            if (string.IsNullOrEmpty(s)) return s;
            return s.Length > max ? s.Substring(0, max) : s;
        }

        /// <summary>
        /// Converts a file of the updater/installer into a row. Null if the file
        /// is not what it says, so a half-written or foreign JSON never breaks anything.
        /// </summary>
        public static EventoUpdater Interpretar(string json, string nombreArchivo)
        {
            if (string.IsNullOrWhiteSpace(json) || string.IsNullOrWhiteSpace(nombreArchivo)) return null;

            // The file is named {IdEvento}.updater.json: the name must match the content,
            // that is what stops the ACK from pointing at the wrong row.
            var nombre = Path.GetFileName(nombreArchivo);
            if (!nombre.EndsWith(".updater.json", StringComparison.OrdinalIgnoreCase)) return null;
            // Whatever comes before the suffix must parse as a Guid. Otherwise the file is ignored
            // and stays in the folder.
            if (!Guid.TryParse(nombre.Substring(0, nombre.Length - ".updater.json".Length), out var idNombre)) return null;

            Guid idContenido;
            JObject o;
            try
            {
                o = JObject.Parse(json);
            }
            catch
            {
                return null; // half-written JSON or anything else: ignore until the next pass
            }

            // The id inside the file must equal the id in its name. A missing or mismatched
            // IdEvento returns null, so the ACK can only ever name the file that was read.
            if (!Guid.TryParse((string)o["IdEvento"], out idContenido) || idContenido != idNombre) return null;

            var origen = (string)o["Origen"];
            var tipoCaptura = (string)o["TipoCaptura"];
            var operacion = (string)o["Operacion"];
            var version = (string)o["VersionApp"];
            var contexto = (string)o["DatosContexto"];
            var mensajeOriginal = (string)o["Mensaje"] ?? "";

            // Tells events of the installer apart from those of the updater itself.
            bool esInstalador = string.Equals(origen, "BradarenSetup", StringComparison.OrdinalIgnoreCase)
                || string.Equals(tipoCaptura, "INSTALADOR", StringComparison.OrdinalIgnoreCase);

            // A message without a phase gets one at the beginning, together with the
            // version and the machine id taken from DatosContexto.
            var mensaje = mensajeOriginal;
            // The check is ordinal and case-sensitive, so "Fase=" does not count and the prefix is
            // still added.
            bool tieneFase = mensaje.IndexOf("fase=", StringComparison.Ordinal) >= 0;
            if (!tieneFase)
            {
                // Only installer events take Operacion as the phase. Updater events, and installer
                // events with a blank Operacion, always get "EVENTO".
                var fase = (esInstalador && !string.IsNullOrWhiteSpace(operacion))
                    ? operacion.Trim()
                    : "EVENTO";
                // Take an installer event with Operacion "Copiar", VersionApp "2.1" and
                // DatosContexto "idEquipo=PC7;x=1". The message becomes "fase=Copiar version=2.1
                // idEquipo=PC7 | " followed by the original text. A null version concatenates as
                // empty.
                mensaje = "fase=" + fase + " version=" + version
                         + " idEquipo=" + ValorContexto(contexto, "idEquipo")
                         + " | " + mensajeOriginal;
            }

            int severidad = 2;
            // A Severidad that is not numeric, or does not fit an int, throws on the cast and
            // falls back to 2.
            try { severidad = (int?)o["Severidad"] ?? 2; } catch { severidad = 2; }
            // Clamped to 1..4 before the byte cast, so 9 becomes 4 and -3 becomes 1.
            if (severidad < 1) severidad = 1;
            if (severidad > 4) severidad = 4;

            // Origen is "updater:" plus the 36-character id, 44 characters in all, well inside the
            // 100 of @Origen. Together with App it is the deduplication key. StackTrace keeps the
            // whole file, scrubbed, with no length cap.
            return new EventoUpdater
            {
                IdEvento = idContenido,
                App = esInstalador ? "BradarenSetup" : "BradarenUpdater",
                Usuario = Recortar((string)o["Usuario"], 128),
                Maquina = Recortar((string)o["Maquina"] ?? Environment.MachineName, 128),
                Severidad = (byte)severidad,
                Origen = "updater:" + idContenido.ToString("D"),
                Mensaje = Recortar(SinSecretos(mensaje), 4000),
                StackTrace = SinSecretos(json)
            };
        }

        /// <summary>
        /// Extracts a key from a context string of the form <c>clave=valor;clave=valor</c>.
        /// </summary>
        private static string ValorContexto(string contexto, string clave)
        {
            if (string.IsNullOrEmpty(contexto)) return "";
            foreach (var p in contexto.Split(';'))
            {
                // i > 0 skips pieces without '=' and pieces with an empty key. The first matching
                // key wins.
                int i = p.IndexOf('=');
                if (i > 0 && string.Equals(p.Substring(0, i).Trim(), clave, StringComparison.OrdinalIgnoreCase))
                    return p.Substring(i + 1).Trim();
            }
            return "";
        }

        /// <summary>
        /// Fills the parameters of the insert command for one event.
        /// </summary>
        public static void CargarParametros(SqlCommand cmd, EventoUpdater e)
        {
            // These sizes match the Recortar limits applied in Interpretar: 128 for user and
            // machine, 4000 for the message.
            cmd.Parameters.Add("@App", SqlDbType.NVarChar, 50).Value = e.App;
            cmd.Parameters.Add("@Usuario", SqlDbType.NVarChar, 128).Value = (object)e.Usuario ?? DBNull.Value;
            cmd.Parameters.Add("@Maquina", SqlDbType.NVarChar, 128).Value = (object)e.Maquina ?? DBNull.Value;
            cmd.Parameters.Add("@Severidad", SqlDbType.TinyInt).Value = e.Severidad;
            cmd.Parameters.Add("@Origen", SqlDbType.NVarChar, 100).Value = e.Origen;
            cmd.Parameters.Add("@Mensaje", SqlDbType.NVarChar, 4000).Value = e.Mensaje ?? "";
            // A size of -1 declares nvarchar(max), since StackTrace is not trimmed.
            cmd.Parameters.Add("@StackTrace", SqlDbType.NVarChar, -1).Value = (object)e.StackTrace ?? DBNull.Value;
        }

        /// <summary>
        /// Saves one event, skipping it if the same App and Origen were already stored within
        /// the deduplication window. The same file can arrive twice (for instance when the
        /// ACK fails after the row was already written), and it must be counted only once.
        /// </summary>
        public static void Guardar(SqlConnection cn, EventoUpdater e)
        {
            using (var cmd = new SqlCommand(SqlInsertar, cn))
            {
                cmd.CommandTimeout = 30;
                CargarParametros(cmd, e);
                // A duplicate runs without error and inserts nothing. The caller therefore still
                // confirms it, and that is what lets a repeated file be acknowledged and removed.
                cmd.ExecuteNonQuery();
            }
        }

        // Atomic: test-and-insert against a lock. Without UPDLOCK+HOLDLOCK two identical
        // events could pass the test at the same time (each in its own transaction) and both
        // would be saved. With it the second one waits and then sees the first.
        public static readonly string SqlInsertar =
            "SET XACT_ABORT ON; BEGIN TRANSACTION; " +
            "IF NOT EXISTS (SELECT 1 FROM dbo.LogError WITH (UPDLOCK, HOLDLOCK) " +
            "WHERE App = @App AND Origen = @Origen AND Fecha >= DATEADD(DAY, -" + VentanaDias + ", SYSDATETIME())) " +
            "INSERT INTO dbo.LogError (App, Usuario, Maquina, Severidad, Origen, Mensaje, StackTrace) " +
            "VALUES (@App, @Usuario, @Maquina, @Severidad, @Origen, @Mensaje, @StackTrace); " +
            "COMMIT TRANSACTION;";

        /// <summary>
        /// Covers key=value and key: value forms, case-insensitive. The value ends at ';',
        /// whitespace, ',' or a quote unless it is quoted.
        /// </summary>
        private static readonly Regex Secreto =
            new Regex("(?i)((?:password|pwd|clave|token|api[_-]?key|secret|user\\s*id|uid)[\"']?\\s*[:=]\\s*)" +
                      "(\"[^\"]*\"|'[^']*'|[^;\\s,\"]+)", RegexOptions.CultureInvariant);

        /// <summary>
        /// IdEvento is not written to the table. It only identifies the file for the DIAGACK.
        /// </summary>
        public sealed class EventoUpdater
        {
            public Guid IdEvento { get; set; }
            public string App { get; set; }
            public string Usuario { get; set; }
            public string Maquina { get; set; }
            public byte Severidad { get; set; }
            public string Origen { get; set; }
            public string Mensaje { get; set; }
            public string StackTrace { get; set; }
        }

        /// <summary>
        /// Does everything above: reads the pending files, saves them and confirms only
        /// those whose row is actually in SQL. Returns how many it confirmed.
        /// Calling it with no files to import costs one directory enumeration and nothing else.
        /// </summary>
        public static int ImportarPendientes()
        {
            // This flag guards against re-entry within this process. The named mutex below covers
            // other instances.
            if (Interlocked.Exchange(ref _enCurso, 1) != 0) return 0;

            // One pass per session, not per app instance: several instances can be running
            // at once and all of them read the same files. With a named mutex only the first
            // one processes the lot; the rest leave.
            Mutex mutexPasada = null;
            bool tengoMutex = false;
            try
            {
                mutexPasada = new Mutex(false, @"Local\BradarenImportarEventosUpdater");
                // A timeout of 0 never blocks. If another instance holds the mutex, this pass
                // simply leaves.
                try { tengoMutex = mutexPasada.WaitOne(0); }
                catch (AbandonedMutexException) { tengoMutex = true; } // owner died: we can take it over
                if (!tengoMutex) return 0;

                string carpeta = CarpetaEventos;
                if (!Directory.Exists(carpeta)) return 0;

                // Empty files and files over 1 MiB are never imported or confirmed here, so they
                // remain in the folder. The rest are taken oldest first by creation time, at most
                // Lote per pass.
                var pendientes = new DirectoryInfo(carpeta)
                    .GetFiles("*.updater.json", SearchOption.TopDirectoryOnly)
                    .Where(f => f.Length > 0 && f.Length <= 1024 * 1024)
                    .OrderBy(f => f.CreationTimeUtc)
                    .Take(Lote)
                    .ToList();
                if (pendientes.Count == 0) return 0;

                // Without a connection string the pass returns 0 and the files wait for a later
                // pass.
                string cs = ConfigurationManager.ConnectionStrings["ConfigBD"]?.ConnectionString;
                if (string.IsNullOrWhiteSpace(cs)) return 0;

                var confirmados = new List<Guid>();

                using (var cn = new SqlConnection(cs))
                {
                    cn.Open();
                    foreach (var f in pendientes)
                    {
                        EventoUpdater e;
                        try
                        {
                            e = Interpretar(File.ReadAllText(f.FullName), f.Name);
                        }
                        catch { continue; }
                        if (e == null) continue; // corrupted or foreign file: it stays, nothing else crashes

                        // An exception here abandons the whole pass, and ids already saved in it
                        // are not confirmed. The next pass meets them again, and deduplication
                        // stops a second row.
                        Guardar(cn, e);
                        confirmados.Add(e.IdEvento);
                        // No file is deleted from here: only the DIAGACK sent in Confirmar
                        // lets the updater remove it.
                    }
                }

                return Confirmar(confirmados);
            }
            catch (Exception)
            {
                // Diagnostics must not be able to crash the application.
                // Nothing gets confirmed, everything retries on the next pass.
                return 0;
            }
            finally
            {
                if (tengoMutex)
                {
                    try { mutexPasada.ReleaseMutex(); } catch { }
                }
                mutexPasada?.Dispose();
                // The flag is cleared last, after the mutex is released, so a new pass cannot
                // overlap the end of this one.
                Interlocked.Exchange(ref _enCurso, 0);
            }
        }

        private static int Confirmar(List<Guid> ids)
        {
            if (ids.Count == 0) return 0;

            int confirmados = 0;
            // The ids are sent in chunks of Lote, so 120 ids produce ACKs of 50, 50 and 20.
            for (int i = 0; i < ids.Count; i += Lote)
            {
                string trozo = string.Join(",",
                    ids.Skip(i).Take(Lote).Select(g => g.ToString("D")));

                string r = ActualizadorLegacy.Enviar("DIAGACK " + trozo, 5000);
                // A null reply, or one not starting with "OK", leaves that chunk unconfirmed. Its
                // files remain and are imported again, without duplicating rows.
                if (r != null && r.StartsWith("OK", StringComparison.OrdinalIgnoreCase))
                    confirmados += Math.Min(Lote, ids.Count - i);
            }
            return confirmados;
        }
    }
}
