/*
 * Updates an installed application from a zip archive, driven by three arguments: the launcher's
 * process id, the zip path and the main executable path. Main first records which known
 * executables beside the main one are running, then closes the launcher and every instance of
 * those names. It extracts the archive into a temporary folder, copies the files over the
 * application folder, and deletes the folder and the zip. Last, it starts again each recorded
 * executable plus the main one. Failures before the copy finishes stop the run and wait for a key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading;

namespace dalriMex
{
    class Program
    {
        /// <summary>
        /// Process names without the ".exe" extension, because GetProcessesByName matches names
        /// that way; each is also joined with ".exe" to find the file on disk.
        /// </summary>
        private static readonly string[] NombresExe = {
            "Bradaren",
            "Bradaren2",
            "Bradaren3",
            "AplicacionContable.DocumentoElectronicoWorker"
        };

        static void Main(string[] args)
        {
            Console.Title = "Actualizador Bradaren";
            Console.WriteLine("======================================");
            Console.WriteLine("   Actualizador Bradaren");
            Console.WriteLine("   NO CIERRE ESTA VENTANA");
            Console.WriteLine("======================================");
            Console.WriteLine();

            if (args.Length < 3)
            {
                Console.WriteLine("ERROR: argumentos insuficientes.");
                Console.WriteLine("Uso: dalriMex.exe <PID> \"<rutaZip>\" \"<rutaExe>\"");
                Pausar();
                return;
            }

            int pidLanzador;
            if (!int.TryParse(args[0], out pidLanzador))
            {
                Console.WriteLine("ERROR: PID inválido: " + args[0]);
                Pausar();
                return;
            }

            string rutaZip = args[1];
            string exePrincipal = args[2];
            // GetDirectoryName returns null for a root path, so the updater's own folder is used
            // as the application folder in that case.
            string dirApp = Path.GetDirectoryName(exePrincipal) ?? AppDomain.CurrentDomain.BaseDirectory;

            Console.WriteLine("[1/4] Detectando instancias activas...");

            var exesReiniciar = new List<string>();
            // Only names whose file exists in the application folder and that have a running
            // instance are recorded for restart.
            foreach (string nombre in NombresExe)
            {
                string pathExe = Path.Combine(dirApp, nombre + ".exe");
                if (!File.Exists(pathExe))
                    continue;

                Process[] instancias = Process.GetProcessesByName(nombre);
                if (instancias.Length > 0)
                {
                    exesReiniciar.Add(pathExe);
                    Console.WriteLine("      Activo: {0}.exe ({1} instancia/s)", nombre, instancias.Length);
                }
            }

            // List.Contains compares the exact text, so the main executable is added unless it was
            // already recorded in the same spelling Path.Combine produced; it is restarted even if
            // it was not running.
            if (!exesReiniciar.Contains(exePrincipal))
                exesReiniciar.Add(exePrincipal);

            Console.WriteLine("[2/4] Cerrando todas las instancias...");
            // The launcher is closed by id first, then every process with a listed name, whether
            // or not it was recorded for restart.
            CerrarProcesoPorPid(pidLanzador);

            foreach (string nombre in NombresExe)
            {
                Process[] instancias = Process.GetProcessesByName(nombre);
                foreach (Process proc in instancias)
                    CerrarProceso(proc);
            }

            // Pause after closing so the processes are fully gone before their files are
            // overwritten.
            Thread.Sleep(1500);

            Console.WriteLine("[3/4] Aplicando actualización...");
            if (!File.Exists(rutaZip))
            {
                Console.WriteLine("      ERROR: no se encontró " + rutaZip);
                Pausar();
                return;
            }

            // Ticks give each run its own temporary folder name inside the application folder.
            string dirTemp = Path.Combine(dirApp, "temp_upd_" + DateTime.Now.Ticks);

            try
            {
                Directory.CreateDirectory(dirTemp);

                string baseTemp = Path.GetFullPath(dirTemp);
                // The trailing separator keeps the prefix check exact: with base
                // "C:\App\temp_upd_5\", an entry resolving to "C:\App\temp_upd_5x\a.dll" does not
                // match and is skipped.
                if (!baseTemp.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    baseTemp += Path.DirectorySeparatorChar;

                using (ZipArchive archive = ZipFile.OpenRead(rutaZip))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Entries with an empty Name are directory entries; their folders are
                        // created when a file inside them is extracted.
                        if (string.IsNullOrEmpty(entry.Name))
                            continue;

                        // GetFullPath resolves ".." segments, so an entry such as "../x.dll" lands
                        // outside the base and fails the check below.
                        string destPath = Path.GetFullPath(Path.Combine(dirTemp, entry.FullName));
                        if (!destPath.StartsWith(baseTemp, StringComparison.OrdinalIgnoreCase))
                        {
                            Console.WriteLine("      Entrada omitida (ruta inválida): " + entry.FullName);
                            continue;
                        }
                        string destDir = Path.GetDirectoryName(destPath);
                        if (!string.IsNullOrWhiteSpace(destDir))
                            Directory.CreateDirectory(destDir);
                        entry.ExtractToFile(destPath, true);
                    }
                }

                int copiados = 0;
                foreach (string src in Directory.GetFiles(dirTemp, "*", SearchOption.AllDirectories))
                {
                    string nombreArchivo = Path.GetFileName(src);
                    // The updater's own executable is never copied over itself.
                    if (nombreArchivo.Equals("dalriMex.exe", StringComparison.OrdinalIgnoreCase) ||
                        nombreArchivo.Equals("dalriMex.exe", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // Strips the temporary folder and the separator after it, so
                    // "C:\App\temp_upd_5\sub\a.dll" gives "sub\a.dll", which is then placed under
                    // the application folder.
                    string rel  = src.Substring(dirTemp.Length + 1);
                    string dest = Path.Combine(dirApp, rel);
                    string destDir = Path.GetDirectoryName(dest);
                    if (!string.IsNullOrWhiteSpace(destDir))
                        Directory.CreateDirectory(destDir);
                    // A failed copy is reported and skipped so the remaining files are still
                    // copied; it is not counted.
                    try
                    {
                        File.Copy(src, dest, true);
                        copiados++;

                        // The new version text is printed on one line, with line breaks shown as "
                        // | ".
                        if (nombreArchivo.Equals("version.cfg", StringComparison.OrdinalIgnoreCase))
                            Console.WriteLine("      Versión actualizada: " + File.ReadAllText(dest).Replace(Environment.NewLine, " | "));
                    }
                    catch (Exception exCopy)
                    {
                        Console.WriteLine("      No se pudo copiar " + nombreArchivo + ": " + exCopy.Message);
                    }
                }

                // Bradaren2 and Bradaren3 are refreshed from Bradaren.exe after the archive copy,
                // so they match it even if the archive held only Bradaren.exe; an alias that is
                // not already present is not created.
                string rutaBradaren = Path.Combine(dirApp, "Bradaren.exe");
                string[] aliasLocales = { "Bradaren2.exe", "Bradaren3.exe" };
                foreach (string alias in aliasLocales)
                {
                    string rutaAlias = Path.Combine(dirApp, alias);
                    if (!File.Exists(rutaBradaren) || !File.Exists(rutaAlias))
                        continue;

                    try
                    {
                        File.Copy(rutaBradaren, rutaAlias, true);
                        copiados++;
                        Console.WriteLine("      Sincronizado: " + alias);
                    }
                    catch (Exception exAlias)
                    {
                        Console.WriteLine("      No se pudo sincronizar " + alias + ": " + exAlias.Message);
                    }
                }

                // The count includes both archive files and synchronized aliases.
                Console.WriteLine($"      {copiados} archivo(s) actualizados.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("      ERROR: " + ex.Message);
                Pausar();
                return;
            }
            finally
            {
                try { Directory.Delete(dirTemp, true); } catch { }
            }

            // The zip is deleted only after a successful update, and a failure to delete it is
            // ignored.
            try { File.Delete(rutaZip); } catch { }

            Console.WriteLine("[4/4] Reiniciando instancias...");
            // Each launch is followed by a short pause, and a failing launch is reported without
            // stopping the others.
            Thread.Sleep(800);

            foreach (string exe in exesReiniciar)
            {
                try
                {
                    if (!File.Exists(exe))
                        continue;

                    Process.Start(exe);
                    Console.WriteLine("      Iniciado: " + Path.GetFileName(exe));
                    Thread.Sleep(400);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("      Error al iniciar " + Path.GetFileName(exe) + ": " + ex.Message);
                }
            }

            Console.WriteLine();
            Console.WriteLine("¡Actualización completada!");
            // Leaves the final message visible briefly before the console closes.
            Thread.Sleep(2000);
        }

        /// <summary>
        /// GetProcessById throws ArgumentException when no process has that id, which is reported
        /// as already closed; any other error is reported as a warning and the update continues.
        /// </summary>
        private static void CerrarProcesoPorPid(int pid)
        {
            try
            {
                Process proc = Process.GetProcessById(pid);
                CerrarProceso(proc);
            }
            catch (ArgumentException)
            {
                Console.WriteLine($"      PID {pid} ya había cerrado.");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"      Advertencia PID {pid}: {ex.Message}");
            }
        }

        /// <summary>
        /// Tries a graceful close first: CloseMainWindow sends a close request and returns false
        /// when that cannot be done, in which case no wait happens. If the process has not exited
        /// within 15 seconds, it is killed and given up to 5 more seconds. Errors such as access
        /// denied are printed as warnings rather than stopping the update.
        /// </summary>
        private static void CerrarProceso(Process proc)
        {
            if (proc == null) return;
            try
            {
                if (proc.HasExited)
                {
                    Console.WriteLine($"      {proc.ProcessName} (PID {proc.Id}) ya estaba cerrado.");
                    return;
                }

                Console.WriteLine($"      Cerrando {proc.ProcessName} (PID {proc.Id})...");

                bool cerradaLimpiamente = false;
                try
                {
                    if (proc.CloseMainWindow())
                        cerradaLimpiamente = proc.WaitForExit(15000);
                }
                catch { }

                if (!cerradaLimpiamente && !proc.HasExited)
                {
                    Console.WriteLine($"      {proc.ProcessName} (PID {proc.Id}) no cerró a tiempo, forzando...");
                    proc.Kill();
                    proc.WaitForExit(5000);
                }

                if (proc.HasExited)
                    Console.WriteLine($"      {proc.ProcessName} (PID {proc.Id}) cerrado correctamente.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("      Advertencia: " + ex.Message);
            }
        }

        /// <summary>
        /// Used on every early exit so the error text stays on screen until a key is pressed.
        /// </summary>
        private static void Pausar()
        {
            Console.WriteLine();
            Console.WriteLine("Presiona cualquier tecla para salir...");
            Console.ReadKey();
        }
    }
}
