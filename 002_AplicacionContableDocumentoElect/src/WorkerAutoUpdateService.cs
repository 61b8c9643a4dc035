/*
 * Keeps the worker up to date. It downloads a version file over FTP using appSettings values,
 * compares it with the local version, and when the remote one is newer downloads an update archive
 * for an external updater process. The update is staged in instance fields and launched only once
 * the main application process is gone, so RunAsync retries both the check and the launch every
 * interval. CheckForUpdatesAsync runs the blocking FTP work on a thread-pool thread and logs its
 * own failures, so only cancellation escapes it.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace AplicacionContable.DocumentoElectronicoWorker
{
    internal sealed class WorkerAutoUpdateService
    {
        /// <summary>
        /// Each setting falls back to a built-in default when the key is missing from appSettings.
        /// The values are read once, when the type is first used.
        /// </summary>
        private static readonly string FtpHost = ConfigurationManager.AppSettings["FtpHost"] ?? "ftp://updates.example/";
        private static readonly string FtpUser = ConfigurationManager.AppSettings["FtpUser"] ?? "FTP_USER_PLACEHOLDER";
        private static readonly string FtpPass = ConfigurationManager.AppSettings["FtpPass"] ?? "FTP_PASSWORD_PLACEHOLDER";

        private readonly WorkerOptions _options;
        private readonly WorkerFileLogger _logger;
        /// <summary>
        /// The zip path and version describe a downloaded update that is waiting to be launched.
        /// Both are cleared whenever the server version is not newer.
        /// </summary>
        private string _pendingUpdateZipPath;
        private Version _pendingUpdateVersion;
        /// <summary>
        /// Makes the waiting message appear once per wait instead of on every interval.
        /// </summary>
        private bool _waitingForMainAppCloseLogged;
        /// <summary>
        /// Set after the updater starts, so later intervals do not launch it again for the same
        /// staged zip. It is reset whenever a newer zip is staged.
        /// </summary>
        private bool _upgradeLaunched;

        public WorkerAutoUpdateService(WorkerOptions options, WorkerFileLogger logger)
        {
            _options = options;
            _logger = logger;
        }

        public async Task RunAsync(CancellationToken cancellationToken)
        {
            _logger.Info("AUTO_UPDATE", "Monitor de actualizaciones iniciado. Intervalo=" + _options.UpdateCheckInterval);

            // Any error is logged as a warning and the loop continues, except a cancellation after
            // the token is set. Task.Delay throws OperationCanceledException once the token is
            // cancelled, which ends the loop and reaches the caller.
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    await CheckForUpdatesAsync(cancellationToken).ConfigureAwait(false);
                    TryLaunchPendingUpgradeIfMainAppClosed();
                }
                catch (Exception ex) when (!(ex is OperationCanceledException && cancellationToken.IsCancellationRequested))
                {
                    _logger.Warn("AUTO_UPDATE", "Error en la verificacion de actualizaciones: " + ex.Message);
                }
                await Task.Delay(_options.UpdateCheckInterval, cancellationToken).ConfigureAwait(false);
            }
        }

        public Task CheckForUpdatesAsync(CancellationToken cancellationToken)
        {
            // Throws at once if already cancelled. The token given to Task.Run also stops work
            // that has not yet started, and the inner catch lets only OperationCanceledException
            // escape.
            cancellationToken.ThrowIfCancellationRequested();
            return Task.Run(() =>
            {
                try
                {
                    VerificarVersionFtpYActualizar(cancellationToken);
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    // Un fallo del FTP se registra y el servicio sigue con su ciclo.
                    _logger.Error("AUTO_UPDATE", ex);
                }
            }, cancellationToken);
        }

        private void VerificarVersionFtpYActualizar(CancellationToken cancellationToken)
        {
            _logger.Info("AUTO_UPDATE", "Iniciando verificacion de version por FTP.");
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string versionCfgPath = Path.Combine(baseDir, "version_ftp.cfg");
            string descargaZip = Path.Combine(baseDir, "actualizacion.zip");

            // Any FTP error throws out of DescargarArchivoFtp, so the steps below run only after a
            // download that completed without an exception.
            DescargarArchivoFtp("version.cfg", versionCfgPath, cancellationToken);
            if (!File.Exists(versionCfgPath))
            {
                _logger.Warn("Verificacion FTP: no se pudo descargar version.cfg.");
                return;
            }

            Version remotaVersion = LeerVersionDesdeCfg(versionCfgPath);
            Version localVersion = ObtenerVersionLocal();
            if (remotaVersion == null)
            {
                _logger.Warn("Verificacion FTP: version.cfg sin VersionActual valida.");
                return;
            }

            if (remotaVersion <= localVersion)
            {
                _pendingUpdateZipPath = null;
                _pendingUpdateVersion = null;
                _waitingForMainAppCloseLogged = false;
                _logger.Info("AUTO_UPDATE", "Version local=" + localVersion + ", version FTP=" + remotaVersion + " -> sin cambios");
                return;
            }

            _logger.Info("AUTO_UPDATE", "Version local=" + localVersion + ", version FTP=" + remotaVersion + " -> descargando actualizacion");
            DescargarArchivoFtp("actualizacion.zip", descargaZip, cancellationToken);
            if (!File.Exists(descargaZip))
            {
                _logger.Warn("AUTO_UPDATE", "No se encontro actualizacion.zip tras descarga.");
                return;
            }

            // The updater must be present before anything is staged. Without it, the zip is
            // downloaded but not staged, and the next interval downloads it again because the
            // remote version is still newer.
            string updaterPath = ResolveUpdaterPath(baseDir);
            if (string.IsNullOrWhiteSpace(updaterPath) || !File.Exists(updaterPath))
            {
                _logger.Warn("AUTO_UPDATE", "No se encontro dalriMex.exe/dalriMex.exe en el directorio del worker.");
                return;
            }

            _pendingUpdateZipPath = descargaZip;
            _pendingUpdateVersion = remotaVersion;
            _upgradeLaunched = false;

            // While the main application runs, the zip stays staged for a later
            // TryLaunchPendingUpgradeIfMainAppClosed call, which RunAsync makes every interval.
            if (!IsMainApplicationClosed())
            {
                if (!_waitingForMainAppCloseLogged)
                {
                    _logger.Info("AUTO_UPDATE", "Actualizacion descargada y en espera. Se ejecutara cuando se cierre la aplicacion principal.");
                    _waitingForMainAppCloseLogged = true;
                }
                return;
            }

            TryLaunchPendingUpgradeIfMainAppClosed();
        }

        private static void DescargarArchivoFtp(string remoteFile, string localFile, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Trimming trailing slashes means a host with or without a final '/' gets exactly one
            // separator before the file name.
            string url = FtpHost.TrimEnd('/') + "/" + remoteFile;
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(url);
            request.Credentials = new NetworkCredential(FtpUser, FtpPass);
            request.Method = WebRequestMethods.Ftp.DownloadFile;
            // Binary, passive transfer with no proxy. KeepAlive is false, so each call opens and
            // closes its own control connection.
            request.UseBinary = true;
            request.UsePassive = true;
            request.KeepAlive = false;
            request.Proxy = null;

            string localDir = Path.GetDirectoryName(localFile);
            if (!string.IsNullOrWhiteSpace(localDir) && !Directory.Exists(localDir))
            {
                Directory.CreateDirectory(localDir);
            }

            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
            using (Stream responseStream = response.GetResponseStream())
            using (FileStream fileStream = new FileStream(localFile, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                // FileMode.Create overwrites any earlier copy. The stream is copied in 81920-byte
                // chunks, with a cancellation check before each write.
                byte[] buffer = new byte[81920];
                int read;
                while (responseStream != null && (read = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    fileStream.Write(buffer, 0, read);
                }
            }
        }

        private static Version LeerVersionDesdeCfg(string filePath)
        {
            string[] lines = File.ReadAllLines(filePath);
            foreach (string line in lines)
            {
                // Matches the prefix case-insensitively and returns the first VersionActual value
                // that parses. For example, "versionactual= 1.4.2 " yields 1.4.2. Returns null
                // when no line qualifies.
                if (!line.StartsWith("VersionActual=", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                string raw = line.Substring("VersionActual=".Length).Trim();
                Version version;
                if (Version.TryParse(raw, out version))
                {
                    return version;
                }
            }

            return null;
        }

        private static Version ObtenerVersionLocal()
        {
            try
            {
                Assembly asm = typeof(AplicacionContable.FE.Fe.AutorizacionUnicoDoc).Assembly;
                Type infoType = asm.GetType("AplicacionContable.InfoVersion", false);
                if (infoType != null)
                {
                    BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic;
                    PropertyInfo prop = infoType.GetProperty("VersionActual", flags);
                    if (prop != null)
                    {
                        object value = prop.GetValue(null, null);
                        Version version = value as Version;
                        if (version != null)
                        {
                            return version;
                        }
                    }
                }
            }
            catch
            {
            }

            return Assembly.GetExecutingAssembly().GetName().Version ?? new Version(0, 0, 0, 0);
        }

        private static string ResolveUpdaterPath(string baseDir)
        {
            string primary = Path.Combine(baseDir, "dalriMex.exe");
            if (File.Exists(primary))
            {
                return primary;
            }

            // Instalado en Workers\DocumentoElectronicoWorker, el actualizador queda en la carpeta de la aplicacion.
            string fallback = Path.GetFullPath(Path.Combine(baseDir, "..", "..", "dalriMex.exe"));
            return File.Exists(fallback) ? fallback : string.Empty;
        }

        private void TryLaunchPendingUpgradeIfMainAppClosed()
        {
            // Nothing happens once the updater has launched, when no zip is staged, or when the
            // staged zip file no longer exists.
            if (_upgradeLaunched || string.IsNullOrWhiteSpace(_pendingUpdateZipPath) || !File.Exists(_pendingUpdateZipPath))
            {
                return;
            }

            if (!IsMainApplicationClosed())
            {
                return;
            }

            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string updaterPath = ResolveUpdaterPath(baseDir);
            if (string.IsNullOrWhiteSpace(updaterPath) || !File.Exists(updaterPath))
            {
                _logger.Warn("AUTO_UPDATE", "Hay una actualizacion pendiente, pero no se encontro dalriMex.exe.");
                return;
            }

            // The updater gets this worker's process id, the quoted zip path and the main
            // executable path. That path is built inside the updater's own folder, which also
            // serves as the working directory.
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = updaterPath,
                // dalriMex: <PID del que lo lanza> "<zip>" "<exe principal en la carpeta a actualizar>"
                Arguments = Process.GetCurrentProcess().Id + " \"" + _pendingUpdateZipPath + "\" \"" +
                    Path.Combine(Path.GetDirectoryName(updaterPath), "Bradaren.exe") + "\"",
                WorkingDirectory = Path.GetDirectoryName(updaterPath),
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden
            };

            Process.Start(startInfo);
            // If Process.Start throws, this flag stays false, so the caller's catch logs the error
            // and the launch is tried again on the next call.
            _upgradeLaunched = true;
            _waitingForMainAppCloseLogged = false;
            _logger.Info("AUTO_UPDATE", "Aplicacion principal cerrada. Actualizador lanzado para version " + (_pendingUpdateVersion == null ? "desconocida" : _pendingUpdateVersion.ToString()) + ".");
        }

        private bool IsMainApplicationClosed()
        {
            // Without both --started-by=main-app and a main process id, the main app is treated as
            // closed, so a staged update launches immediately.
            if (!_options.StartedByMainApp || !_options.MainProcessId.HasValue)
            {
                return true;
            }

            try
            {
                Process process = Process.GetProcessById(_options.MainProcessId.Value);
                return process.HasExited;
            }
            catch (ArgumentException)
            {
                return true;
            }
            catch (InvalidOperationException)
            {
                return true;
            }
        }
    }
}
