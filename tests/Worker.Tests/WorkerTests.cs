/*
 * Integration tests that run the DocumentoElectronicoWorker executable once under mono, against a
 * copy of the build output. Each test makes a new temporary folder, which also serves as HOME.
 * Instalar copies the build output into it and writes the FTP host, user and password into the
 * worker's exe.config, then Ejecutar runs the worker and collects its exit code and output. The
 * first test points the FTP setting at a port with nothing listening and checks the logged
 * failures. The second serves a version file and an update zip from a local pyftpdlib server and
 * checks that the update is unpacked into the application folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Worker.Tests
{
    public class WorkerTests
    {
        const string Worker = "AplicacionContable.DocumentoElectronicoWorker";

        [Fact]
        public void UnaPasada_SinBaseDeDatos_RegistraElErrorDeConexionYElDelFtpYTermina()
        {
            var raiz = CarpetaTemporal();
            // PuertoLibre returns a port that was free a moment ago and now has no listener, so
            // the worker's FTP connection fails.
            var app = Instalar(Path.Combine(raiz, "app"), "ftp://127.0.0.1:" + PuertoLibre() + "/", "u", "p");

            // The 60 seconds cover the whole pass. Ejecutar throws TimeoutException if the worker
            // or its output does not finish in time.
            var (codigo, _) = Ejecutar(app, raiz, 60);

            Assert.Equal(0, codigo);
            var log = File.ReadAllText(Path.Combine(app, "logsUnicoDoc", "DocumentoElectronicoWorker.log"));
            // The failed FTP check is expected to appear as the AUTO_UPDATE tag followed, on the
            // next line, by the WebException type name.
            Assert.Contains("AUTO_UPDATE" + Environment.NewLine + "System.Net.WebException", log);
            Assert.Contains("Empresas a revisar=0", log);
            Assert.Contains("MAIN | Servicio finalizado.", log);
            // Because HOME is the temp folder and XDG_DATA_HOME is removed, the SQL log lands
            // under .local/share inside it. Single requires exactly one file there.
            var logSql = Directory.GetFiles(Path.Combine(raiz, ".local", "share", "Bradaren", "LogsSQL")).Single();
            Assert.Contains("FROM t_facturacionemisor", File.ReadAllText(logSql));
        }

        [Fact]
        public void UnaPasada_VersionNuevaEnElFtp_DalriMexLaAplicaEnLaCarpetaDeLaAplicacion()
        {
            var raiz = CarpetaTemporal();
            var ftp = Directory.CreateDirectory(Path.Combine(raiz, "ftp")).FullName;
            // The advertised version matches the version.cfg inside the zip, so after the update
            // the local file equals it exactly.
            File.WriteAllText(Path.Combine(ftp, "version.cfg"), "VersionActual=1.2.0.0");
            using (var z = ZipFile.Open(Path.Combine(ftp, "actualizacion.zip"), ZipArchiveMode.Create))
            {
                Escribir(z, "version.cfg", "VersionActual=1.2.0.0");
                Escribir(z, "nuevo.txt", "nuevo");
            }
            // The port is chosen first because both the worker's config and the FTP server need
            // it.
            int puerto = PuertoLibre();
            var app = Instalar(Path.Combine(raiz, "app"), "ftp://127.0.0.1:" + puerto + "/", "actualiza", "clave");

            using (var servidor = ServidorFtp(ftp, puerto, "actualiza", "clave"))
            {
                try
                {
                    var (_, salida) = Ejecutar(app, raiz, 90);

                    // Ejecutar joins stdout and stderr, so this message may come from either
                    // stream, or from a process that inherited them.
                    Assert.Contains("¡Actualización completada!", salida);
                    Assert.Equal("VersionActual=1.2.0.0", File.ReadAllText(Path.Combine(app, "version.cfg")));
                    Assert.Equal("nuevo", File.ReadAllText(Path.Combine(app, "nuevo.txt")));
                    // The downloaded zip must not be left in the application folder after it is
                    // applied.
                    Assert.False(File.Exists(Path.Combine(app, "actualizacion.zip")));
                    Assert.Contains("Actualizador lanzado para version 1.2.0.0", File.ReadAllText(Path.Combine(app, "logsUnicoDoc", "DocumentoElectronicoWorker.log")));
                }
                finally { servidor.Kill(); }
            }
        }

        // Salida de 006: la construcción deja ahí Bradaren.exe, el worker y dalriMex.exe.
        static string Aplicacion => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(WorkerTests).Assembly.Location),
            "..", "..", "..", "..", "006_AplicacionContable", "bin", "Debug"));

        static string CarpetaTemporal() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "worker_" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>Copia la carpeta de la aplicación (los archivos de la salida de 006) y deja al worker su configuración de FTP.</summary>
        static string Instalar(string carpeta, string ftpHost, string usuario, string clave)
        {
            Directory.CreateDirectory(carpeta);
            // Only top-level files are copied. File.Copy without overwrite throws on a name that
            // already exists, so carpeta must be new.
            foreach (var f in Directory.GetFiles(Aplicacion))
                File.Copy(f, Path.Combine(carpeta, Path.GetFileName(f)));
            // The values are concatenated into the XML as is, so they must not contain quotes,
            // ampersands or angle brackets.
            File.WriteAllText(Path.Combine(carpeta, Worker + ".exe.config"),
                "<configuration><appSettings><add key=\"FtpHost\" value=\"" + ftpHost + "\"/><add key=\"FtpUser\" value=\"" + usuario +
                "\"/><add key=\"FtpPass\" value=\"" + clave + "\"/></appSettings></configuration>");
            return carpeta;
        }

        /// <summary>Corre el worker con --once y un HOME propio; espera también a los procesos que herede su salida (dalriMex).</summary>
        static (int codigo, string salida) Ejecutar(string carpeta, string home, int segundos)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(carpeta, Worker + ".exe") + "\" --once")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                WorkingDirectory = carpeta,
            };
            // MONO_IOMAP=all lets Mono resolve file names case-insensitively and accept backslash
            // paths.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["HOME"] = home;
            // Removing XDG_DATA_HOME makes data paths fall back to HOME/.local/share, which is
            // where the first test looks for the SQL log.
            psi.EnvironmentVariables.Remove("XDG_DATA_HOME");
            // Sin pantalla, el Bradaren.exe que dalriMex vuelve a abrir tras actualizar termina en vez de quedar abierto.
            psi.EnvironmentVariables.Remove("DISPLAY");
            using var p = Process.Start(psi);
            // Closing stdin gives the worker end-of-file at once if it reads input, so it does not
            // wait for input.
            p.StandardInput.Close();
            // Both streams are read asynchronously before waiting, so a full pipe buffer cannot
            // stall the child.
            var err = p.StandardError.ReadToEndAsync();
            var salida = p.StandardOutput.ReadToEndAsync();
            // Waiting on the stdout read as well as on exit also covers child processes that
            // inherited the stdout handle, because the read ends only when every writer has closed
            // it. On timeout the worker is killed, and any completed stdout goes into the
            // exception message.
            if (!p.WaitForExit(segundos * 1000) || !salida.Wait(segundos * 1000)) { p.Kill(); throw new TimeoutException(salida.IsCompleted ? salida.Result : ""); }
            return (p.ExitCode, salida.Result + err.Result);
        }

        static Process ServidorFtp(string carpeta, int puerto, string usuario, string clave)
        {
            // Starts pyftpdlib bound to loopback on the given port, serving carpeta to one user
            // with the given password.
            var p = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + puerto + " -d \"" + carpeta + "\" -u " + usuario + " -P " + clave)
                { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            // Output is drained asynchronously so the server never blocks on a full pipe.
            p.BeginErrorReadLine();
            p.BeginOutputReadLine();
            // Tries to connect up to 100 times, 100 ms apart, which is about 10 seconds. If no
            // connection succeeds, the server is killed and a TimeoutException is thrown.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", puerto)) return p; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            p.Kill();
            throw new TimeoutException("pyftpdlib");
        }

        static int PuertoLibre()
        {
            // Port 0 makes the system pick a free loopback port. The listener is then stopped so
            // the caller can use that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int puerto = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return puerto;
        }

        static void Escribir(ZipArchive z, string nombre, string texto)
        {
            // Disposing the writer flushes the text and closes the entry before the next one is
            // created, because a ZipArchive in Create mode allows only one open entry at a time.
            using var w = new StreamWriter(z.CreateEntry(nombre).Open());
            w.Write(texto);
        }
    }
}
