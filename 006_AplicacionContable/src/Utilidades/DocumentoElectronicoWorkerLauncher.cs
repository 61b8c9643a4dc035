/*
 * Starts a background worker executable with no window when no running copy is found, and passes
 * it the main process ID and the user from VariablesGlobales. A running copy is detected by
 * process name, or under Mono by scanning the command lines of mono processes. The executable is
 * looked for first in a subfolder, then in the application folder. Every failure is swallowed, so
 * the caller never sees an error and the worker is simply not started.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace AplicacionContable.Utilidades
{
    internal static class DocumentoElectronicoWorkerLauncher
    {
        private const string WorkerProcessName = "AplicacionContable.DocumentoElectronicoWorker";

        internal static void StartIfNeeded()
        {
            try
            {
                if (IsWorkerRunning())
                    return;

                string workerPath = ResolveWorkerPath();
                if (string.IsNullOrWhiteSpace(workerPath) || !File.Exists(workerPath))
                    return;

                ProcessStartInfo info = new ProcessStartInfo
                {
                    FileName = workerPath,
                    Arguments = BuildArguments(),
                    WorkingDirectory = Path.GetDirectoryName(workerPath),
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };

                // Disposing only releases the Process handle; the started worker keeps running.
                using (Process.Start(info))
                {
                }
            }
            catch
            {
            }
        }

        private static string BuildArguments()
        {
            string user = VariablesGlobales.Usuario ?? string.Empty;
            int mainIdentity = Process.GetCurrentProcess().Id;
            // For example, process 4321 and user ana give --started-by=main-app --main-process-id
            // 4321 --user "ana".
            return "--started-by=main-app --main-process-id " + mainIdentity + " --user " + QuoteArgument(user);
        }

        private static bool IsWorkerRunning()
        {
            try
            {
                Process[] running = Process.GetProcessesByName(WorkerProcessName);
                if (running != null && running.Length > 0)
                    return true;

                // Under Mono the worker runs as the mono runtime; its command line names the worker's exe.
                foreach (string host in new[] { "mono", "mono-sgen" })
                    foreach (Process mono in Process.GetProcessesByName(host))
                    {
                        // /proc/<pid>/cmdline exists only on Linux-like systems; on Windows
                        // File.Exists is false and the loop finds nothing.
                        string cmdline = Path.Combine("/proc", mono.Id.ToString(), "cmdline");
                        if (File.Exists(cmdline) && File.ReadAllText(cmdline).Contains(WorkerProcessName + ".exe"))
                            return true;
                    }
                return false;
            }
            catch
            {
                // Any failure while listing processes counts as not running, so a start is
                // attempted.
                return false;
            }
        }

        private static string ResolveWorkerPath()
        {
            string appDir = AppDomain.CurrentDomain.BaseDirectory;
            string candidateSubfolder = Path.Combine(appDir, "Workers", "DocumentoElectronicoWorker", WorkerProcessName + ".exe");
            if (File.Exists(candidateSubfolder))
                return candidateSubfolder;

            string candidateFlat = Path.Combine(appDir, WorkerProcessName + ".exe");
            if (File.Exists(candidateFlat))
                return candidateFlat;

            // When neither file exists the subfolder path is still returned; the caller's
            // File.Exists check then stops the launch.
            return candidateSubfolder;
        }

        private static string QuoteArgument(string value)
        {
            string safe = value ?? string.Empty;
            // Only double quotes are escaped, so ab"c becomes "ab\"c".
            return "\"" + safe.Replace("\"", "\\\"") + "\"";
        }
    }
}
