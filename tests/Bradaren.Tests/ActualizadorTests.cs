using System;
using System.Diagnostics;
using System.IO;
using AplicacionContable;
using Xunit;

namespace Bradaren.Tests
{
    /// <summary>
    /// ActualizadorLegacy frente al servicio de actualización real (ZalvaDex.exe --consola, de 012_ZalvaDex/bin/Debug)
    /// escuchando en el pipe "BradarenUpdater", el nombre fijo que usa el cliente.
    /// </summary>
    public class ActualizadorTests
    {
        [Fact]
        public void Al_iniciar_lee_el_STATUS_del_servicio_y_su_estado()
        {
            var raiz = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ActualizadorTests).Assembly.Location), "../../../.."));
            var carpeta = Path.Combine(Path.GetTempPath(), "bradaren-updater-" + Guid.NewGuid().ToString("N"));
            var app = Path.Combine(carpeta, "app");
            Directory.CreateDirectory(app);
            File.WriteAllText(Path.Combine(app, "version.cfg"), "VersionActual=2026.9.10.0\n");
            foreach (var f in Directory.GetFiles(Path.Combine(raiz, "012_ZalvaDex/bin/Debug")))
                File.Copy(f, Path.Combine(carpeta, Path.GetFileName(f)));
            // El feed apunta a un puerto de este equipo sin servidor: la revisión falla y el servicio sigue atendiendo.
            File.WriteAllText(Path.Combine(carpeta, "appsettings.json"),
                "{\"Updater\":{\"BaseUrl\":\"http://127.0.0.1:5099\",\"IgnorarCertificado\":true,\"Canal\":\"legacy\"," +
                $"\"CarpetaApp\":\"{app}\",\"CarpetaDiagnosticos\":\"{carpeta}/diag\",\"CarpetaLogs\":\"{carpeta}/logs\"}}}}");
            var inicio = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, "ZalvaDex.exe --consola")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = carpeta,
            };
            inicio.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var servicio = Process.Start(inicio))
            {
                try
                {
                    servicio.BeginOutputReadLine();
                    servicio.BeginErrorReadLine();
                    bool lista = false, vivo = false;
                    string version = null;
                    for (var i = 0; i < 30 && !vivo && !servicio.HasExited; i++)
                        lista = ActualizadorLegacy.HayActualizacionLista(out version, out vivo);
                    Assert.True(vivo, "El servicio no contestó STATUS.");
                    Assert.False(lista);
                    Assert.Null(version);

                    // Pipe vivo: el atraso sale del STATUSJSON del servicio, sin tocar el SCM ni el feed.
                    var atraso = ActualizadorLegacy.EvaluarAtrasoAlIniciar();
                    Assert.Equal("2026.9.10.0", atraso.VersionLocal);
                    Assert.Equal("legacy", atraso.Canal);
                    Assert.False(atraso.Atrasado);
                }
                finally
                {
                    if (!servicio.HasExited) servicio.Kill();
                    servicio.WaitForExit(10000);
                    try { Directory.Delete(carpeta, true); } catch (IOException) { }
                }
            }
        }

        [Fact]
        public void Sin_servicio_que_conteste_no_falla_ni_avisa_un_atraso_sin_datos()
        {
            // STATUS sin respuesta: el arranque del servicio no es posible aquí (sin SCM) y no hay
            // Updater/appsettings.json para consultar el feed.
            var atraso = ActualizadorLegacy.EvaluarAtrasoAlIniciar();
            Assert.False(atraso.Atrasado);
            Assert.Null(atraso.Motivo);
        }
    }
}
