/*
 * Starts the updater in --consola mode with a unique pipe name and its own app, diagnostics and
 * log folders, then drives it through that pipe. The test waits until STATUS answers. It checks
 * that CHECK against the unsigned feed fails authenticity and that STATUSJSON reports this, and
 * that APPLY, ROLLBACK and an unknown command each get their own reply. Finally it checks that
 * DIAGACK removes an acknowledged event file from the diagnostics folder.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading;
using Xunit;

namespace ZalvaDex.Tests;

/// <summary>El servicio con --consola contra el feed de prueba en 127.0.0.1:5085 (carpeta feed/, sin firmar).</summary>
public class ServicioTests
{
    [Fact]
    public void ElServicioAtiendeSuPipeYRechazaElFeedSinFirma()
    {
        var carpeta = Apoyo.CarpetaTemporal();
        var app = Path.Combine(carpeta, "app");
        Directory.CreateDirectory(app);
        File.WriteAllText(Path.Combine(app, "version.cfg"), "VersionActual=2026.9.10.0\n");
        // A GUID in the pipe name keeps parallel runs from reaching each other's service.
        var pipe = "BradarenUpdater." + Guid.NewGuid().ToString("N");
        var exe = Apoyo.InstalarUpdater(carpeta,
            "{\"Updater\":{\"BaseUrl\":\"http://127.0.0.1:5085\",\"IgnorarCertificado\":true,\"Canal\":\"legacy\"," +
            $"\"CarpetaApp\":\"{app}\",\"NombrePipe\":\"{pipe}\",\"CarpetaDiagnosticos\":\"{carpeta}/diag\",\"CarpetaLogs\":\"{carpeta}/logs\"}}}}");
        using var servicio = Apoyo.Iniciar(exe, "--consola");
        try
        {
            string status = null;
            // Polls up to 60 times while the service starts, sleeping 500 ms after each failed
            // connect. The loop stops early if the process exits, and the next assertion then
            // fails.
            for (var i = 0; i < 60 && status == null && !servicio.HasExited; i++)
            {
                try { status = Apoyo.Enviar(pipe, "STATUS", 2000); } catch (Exception) { Thread.Sleep(500); }
            }
            Assert.Equal("ACTIVO 2026.9.10.0", status);

            Assert.Equal("ERROR AUTENTICIDAD_INVALIDA", Apoyo.Enviar(pipe, "CHECK"));
            using (var estado = JsonDocument.Parse(Apoyo.Enviar(pipe, "STATUSJSON")))
            {
                Assert.Equal("legacy", estado.RootElement.GetProperty("Canal").GetString());
                Assert.Equal("2026.9.10.0", estado.RootElement.GetProperty("VersionLocal").GetString());
                Assert.Equal("AUTENTICIDAD_INVALIDA", estado.RootElement.GetProperty("ResultadoUltimaRevision").GetString());
                Assert.Contains("no viene firmado", estado.RootElement.GetProperty("AdvertenciaAutenticidad").GetString());
            }
            // The check failed, so there is nothing to apply and no earlier version to roll back
            // to.
            Assert.Equal("OK NADA_QUE_APLICAR", Apoyo.Enviar(pipe, "APPLY"));
            Assert.Equal("ERROR SIN_VERSION_ANTERIOR", Apoyo.Enviar(pipe, "ROLLBACK"));
            Assert.Equal("ERROR CMD_DESCONOCIDO", Apoyo.Enviar(pipe, "INSTALAR"));

            // Un evento ya importado por Bradaren se confirma y sale del spool; ninguna orden dejo fallos en el.
            var spool = Path.Combine(carpeta, "diag");
            Directory.CreateDirectory(spool);
            var evento = Guid.NewGuid();
            // The file name is the event GUID plus .updater.json. DIAGACK with that GUID must
            // answer OK 1 and leave the folder empty.
            File.WriteAllText(Path.Combine(spool, evento + ".updater.json"), "{}");
            Assert.Equal("OK 1", Apoyo.Enviar(pipe, "DIAGACK " + evento));
            Assert.Empty(Directory.GetFiles(spool));
        }
        finally
        {
            // The process is killed only if it is still running. The using declaration disposes
            // the handle either way.
            if (!servicio.HasExited) servicio.Kill();
        }
    }
}
