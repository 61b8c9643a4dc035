/*
 * Gives the tests paths next to the test assembly, unique temporary folders and a mono launcher.
 * The launcher waits with a time limit and returns the exit code together with the combined
 * output.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Herramientas.Tests
{
    /// <summary>Arranca con mono un ejecutable de la salida de las pruebas, como proceso hijo.</summary>
    internal static class Procesos
    {
        public static string Salida(string archivo) => Path.Combine(Path.GetDirectoryName(typeof(Procesos).Assembly.Location), archivo);

        public static string CarpetaTemporal()
        {
            // The name is herr_ plus a 32-hex-digit GUID, so each call gets its own folder;
            // nothing here deletes it.
            var dir = Path.Combine(Path.GetTempPath(), "herr_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static (int codigo, string salida) Mono(string exe, string argumentos, int segundos = 60)
        {
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + argumentos)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
            };
            // MONO_IOMAP=all makes Mono resolve file paths while ignoring case and backslashes.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using var p = Process.Start(psi);
            // Both streams are drained while the process runs, so a child that fills either pipe
            // cannot block waiting for the test to read.
            var err = p.StandardError.ReadToEndAsync();
            var salida = p.StandardOutput.ReadToEndAsync();
            // On timeout the child is killed, and the TimeoutException carries the exe path.
            if (!p.WaitForExit(segundos * 1000)) { p.Kill(); throw new TimeoutException(exe); }
            p.WaitForExit();
            // Standard output comes first, then standard error, joined in one string.
            return (p.ExitCode, salida.Result + err.Result);
        }
    }
}
