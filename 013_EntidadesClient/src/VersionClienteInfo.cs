using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Identidad del ejecutable cliente + estado del updater local.
    ///
    /// Es MEJOR ESFUERZO por diseño: nunca lanza excepciones hacia quien la consulta.
    /// Si el updater no está o no responde, el cliente conserva su identidad y sigue operando.
    /// </summary>
    public static class VersionClienteInfo
    {
        /// <summary>Cabecera HTTP comercial (ASCII, <= 120 bytes).</summary>
        public const string CabeceraVersion = "X-Bradaren-Client-Version";

        private const string NombrePipe = "BradarenUpdater";

        /// <summary>Vigencia del IPC antes de consultarlo de nuevo (anti-spam al updater).</summary>
        private static readonly TimeSpan VigenciaUpdater = TimeSpan.FromMinutes(10);

        private static readonly object _lock = new object();
        private static int _iniciado;
        private static string? _versionRelease;   // version.cfg
        private static string? _fileVersion;      // FileVersionInfo
        private static string? _exeSha256;
        private static string? _nombreExe;
        private static string? _versionUpdater;
        private static string? _canalUpdater;
        private static string? _idEquipo;
        private static bool _updaterPresente;
        private static DateTime _updaterLeidoUtc = DateTime.MinValue;
        private static int _consultandoUpdater;
        private static string? _cabecera; // se invalida al refrescar

        /// <summary>
        /// Inicia la identidad del cliente. Llamada idempotente: lee los datos locales y lanza
        /// en segundo plano el hash del ejecutable y la consulta al updater.
        /// </summary>
        public static void Iniciar()
        {
            if (System.Threading.Interlocked.Exchange(ref _iniciado, 1) == 1) return;
            LeerDatosLocales();
            // El hashing y la consulta al updater pueden tardar (disco/IPC): fuera de Iniciar().
            System.Threading.Tasks.Task.Run(delegate
            {
                try { CalcularHash(); } catch { /* opcional */ }
                try { ConsultarUpdater(); } catch { /* opcional */ }
            });
        }

        /// <summary>Versión release (version.cfg) o null.</summary>
        public static string? VersionRelease
        {
            get { Iniciar(); lock (_lock) return _versionRelease; }
        }

        /// <summary>
        /// Snapshot vigente. Refresca el updater si el IPC está vencido (best effort, asíncrono
        /// para no bloquear la consulta). Devuelve siempre un objeto no nulo.
        /// </summary>
        public static ClienteVersionDto Snapshot()
        {
            Iniciar();
            if ((DateTime.UtcNow - _updaterLeidoUtc) > VigenciaUpdater
                && System.Threading.Interlocked.CompareExchange(ref _consultandoUpdater, 1, 0) == 0)
            {
                System.Threading.Tasks.Task.Run(delegate
                {
                    try { ConsultarUpdater(); } catch { } finally { System.Threading.Interlocked.Exchange(ref _consultandoUpdater, 0); }
                });
            }
            lock (_lock)
            {
                return new ClienteVersionDto
                {
                    VersionRelease = _versionRelease,
                    FileVersion = _fileVersion,
                    ExeSha256 = _exeSha256,
                    NombreExe = _nombreExe,
                    Equipo = SafeMachineName(),
                    VersionUpdater = _versionUpdater,
                    CanalUpdater = _canalUpdater,
                    IdEquipo = _idEquipo,
                    UpdaterPresente = _updaterPresente
                };
            }
        }

        /// <summary>
        /// Valor de la cabecera ASCII comercial. Incluye la versión del UPDATER.
        /// Formato: comercial/{release};exe={exe};fv={fileversion};upd={updater};canal={canal}
        /// </summary>
        public static string? Cabecera()
        {
            Iniciar();
            var c = _cabecera;
            if (c != null) return c;
            lock (_lock)
            {
                var sb = new StringBuilder("comercial/");
                sb.Append(Token(_versionRelease ?? "0"));
                sb.Append(";exe=").Append(Token(_nombreExe ?? ""));
                sb.Append(";fv=").Append(Token(_fileVersion ?? ""));
                sb.Append(";upd=").Append(Token(_versionUpdater ?? ""));
                sb.Append(";canal=").Append(Token(_canalUpdater ?? ""));
                c = sb.ToString();
                if (c.Length > 120) c = c.Substring(0, 120); // nombre acotado: nunca supera 120 bytes
                return _cabecera = c;
            }
        }

        // ------------------------------------------------------------------ identidad

        private static void LeerDatosLocales()
        {
            string? cfg = null, fileVer = null, exeName = null;
            try
            {
                string cfgPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory ?? "", "version.cfg");
                if (File.Exists(cfgPath))
                {
                    foreach (var l in File.ReadAllLines(cfgPath))
                    {
                        var t = l.Trim();
                        if (t.StartsWith("VersionActual", StringComparison.OrdinalIgnoreCase))
                        {
                            int eq = t.IndexOf('=');
                            if (eq > 0) { cfg = t.Substring(eq + 1).Trim(); break; }
                        }
                    }
                }
            }
            catch { }
            try
            {
                var path = RutaExe(); // una sola vez
                if (!string.IsNullOrEmpty(path))
                {
                    exeName = Path.GetFileNameWithoutExtension(path);
                    if (File.Exists(path)) fileVer = FileVersionInfo.GetVersionInfo(path).FileVersion;
                }
            }
            catch { }
            lock (_lock) { _versionRelease = SoloVersion(cfg); _fileVersion = SoloVersion(fileVer); _nombreExe = Recortar(exeName, 32); _cabecera = null; }
        }

        private static void CalcularHash()
        {
            var path = RutaExe();
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
            string hash;
            using (SHA256 sha = SHA256.Create())
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                byte[] b = sha.ComputeHash(fs);
                var sb = new StringBuilder(64);
                foreach (var x in b) sb.Append(x.ToString("x2"));
                hash = sb.ToString();
            }
            lock (_lock) _exeSha256 = hash;
        }

        private static void ConsultarUpdater()
        {
            string? json = null;
            try
            {
                using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", NombrePipe, PipeDirection.InOut, PipeOptions.Asynchronous))
                {
                    pipe.Connect(1500); // plazo acotado: nunca bloquear la app principal
                    var w = new StreamWriter(pipe, new UTF8Encoding(false), 1024, leaveOpen: true) { AutoFlush = true };
                    using (w) using (var r = new StreamReader(pipe, Encoding.UTF8, false, 4096, leaveOpen: true))
                    {
                        w.WriteLine("STATUSJSON");
                        var t = r.ReadLineAsync();
                        if (t.Wait(3000)) json = t.Result;
                    }
                }
            }
            catch { json = null; } // updater ausente / desconocido: best effort

            // Si no hay un objeto JSON válido, el updater se trata como NO PRESENTE.
            string? uV = null, uCanal = null, uEq = null, locV = null;
            bool valido = false;
            if (!string.IsNullOrWhiteSpace(json) && json!.TrimStart().StartsWith("{", StringComparison.Ordinal))
            {
                try
                {
                    using (JsonDocument doc = JsonDocument.Parse(json!))
                    {
                        var root = doc.RootElement;
                        uV = Texto(root, "VersionUpdater");
                        uCanal = Texto(root, "Canal");
                        uEq = Texto(root, "IdEquipo");
                        locV = Texto(root, "VersionLocal");
                        valido = true;
                    }
                }
                catch { valido = false; }
            }
            lock (_lock)
            {
                _updaterPresente = valido;
                _versionUpdater = SoloVersion(uV);
                _canalUpdater = Recortar(Token(uCanal ?? ""), 30);
                _idEquipo = Recortar(Token(uEq ?? ""), 64);
                if (_versionRelease == null) _versionRelease = SoloVersion(locV);
                _updaterLeidoUtc = DateTime.UtcNow;
                _cabecera = null;
            }
        }

        /// <summary>Lectura tolerante de un campo string de una raíz JSON.</summary>
        private static string? Texto(JsonElement root, string nombre)
        {
            foreach (var prop in root.EnumerateObject())
            {
                if (string.Equals(prop.Name, nombre, StringComparison.OrdinalIgnoreCase))
                    return prop.Value.ValueKind == JsonValueKind.String ? prop.Value.GetString() : null;
            }
            return null;
        }

        private static string? RutaExe()
        {
            try { return Process.GetCurrentProcess().MainModule?.FileName; } catch { return null; }
        }

        private static string? SafeMachineName()
        {
            try { return Recortar(Environment.MachineName, 128); } catch { return null; }
        }

        // ------------------------------------------------------------------ pura (testeable)

        /// <summary>
        /// Compara dos versiones "1.2.3[.4]". -1 si first &lt; second, 0 si iguales, +1 si mayor.
        /// null si alguna no es comparable.
        /// </summary>
        public static int? CompararVersiones(string? first, string? second)
        {
            first = SoloVersion(first);
            second = SoloVersion(second);
            if (first == null || second == null) return null;
            var pa = first.Split('.');
            var pb = second.Split('.');
            int n = Math.Max(pa.Length, pb.Length);
            for (int i = 0; i < n; i++)
            {
                long x = 0, y = 0;
                if (i < pa.Length && !long.TryParse(pa[i], out x)) return null;
                if (i < pb.Length && !long.TryParse(pb[i], out y)) return null;
                if (x != y) return x < y ? -1 : 1;
            }
            return 0;
        }

        /// <summary>Valor de versión interno y conservador/acotado; null si inválido.</summary>
        public static string? SoloVersion(string? v)
        {
            if (string.IsNullOrWhiteSpace(v)) return null;
            v = v!.Trim();
            int cut = v.IndexOfAny(new[] { ' ', '+', '-' });
            if (cut > 0) v = v.Substring(0, cut);
            if (v.Length > 30) return null;
            foreach (var c in v)
                if (!char.IsDigit(c) && c != '.') return null;
            return v.Length == 0 ? null : v;
        }

        /// <summary>Token ASCII seguro para cabecera: letras/dígitos + . - _.</summary>
        private static string Token(string? v)
        {
            if (string.IsNullOrEmpty(v)) return "";
            var sb = new StringBuilder(v.Length);
            foreach (var c in v!)
                if ((c < 128 && char.IsLetterOrDigit(c)) || c == '.' || c == '-' || c == '_') sb.Append(c);
            return sb.ToString();
        }

        private static string? Recortar(string? v, int max)
        {
            if (string.IsNullOrEmpty(v)) return null;
            return v!.Length <= max ? v : v.Substring(0, max);
        }
    }
}
