/*
 * Builds a temporary app folder holding the probe executable twice, a Bradaren.exe.config with the
 * given connection strings and a version.cfg, then runs UpdateService's structural health check on
 * it. The single test calls this helper three times and checks the outcome: a connection string
 * gives a confirmed healthy result, an empty one gives a degraded sqlserver result, and an
 * installed version other than 2026.9.20.0 fails.
 */
using System.IO;
using System.Threading;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Xunit;
using ZalvaDex.Core;

namespace ZalvaDex.Tests;

/// <summary>La sonda de salud (003) reporta por su pipe al HealthCheckServer que el servicio abre tras aplicar.</summary>
public class SondaSaludTests
{
    private static HealthCheckResult Verificar(string connectionStrings, string versionInstalada)
    {
        var app = Apoyo.CarpetaTemporal();
        File.Copy(Apoyo.Sonda, Path.Combine(app, Path.GetFileName(Apoyo.Sonda)));
        // A second copy named Bradaren.exe sits beside the Bradaren.exe.config written next.
        File.Copy(Apoyo.Sonda, Path.Combine(app, "Bradaren.exe"));
        File.WriteAllText(Path.Combine(app, "Bradaren.exe.config"),
            "<configuration><connectionStrings>" + connectionStrings + "</connectionStrings></configuration>");
        // This installed version is compared against the 2026.9.20.0 passed to VerificarSaludAsync
        // below.
        File.WriteAllText(Path.Combine(app, "version.cfg"), "VersionActual=" + versionInstalada + "\n");
        var opciones = new UpdaterOptions { Canal = "legacy", CarpetaApp = app, SegundosHealthCheck = 60 };
        var servicio = new UpdateService(Options.Create(opciones), new EcdsaManifestAuthenticityValidator(),
            new VersionHelper(NullLogger<VersionHelper>.Instance), new SessionLauncher(NullLogger<SessionLauncher>.Instance),
            NullLogger<UpdateService>.Instance);
        // Each call uses a fresh Guid and blocks on the task, so the helper stays synchronous for
        // the Fact.
        return servicio.VerificarSaludAsync(System.Guid.NewGuid().ToString(), "2026.9.20.0", HealthCheckMode.Estructural,
            CancellationToken.None).GetAwaiter().GetResult();
    }

    [Fact]
    public void LaSondaConfirmaUnaInstalacionSanaYUnaDegradadaYFallaConOtraVersion()
    {
        var sana = Verificar("<add name=\"Bradaren\" connectionString=\"Data Source=srv;Initial Catalog=bradaren\" />", "2026.9.20.0");
        Assert.Equal(HealthCheckOutcome.ConfirmadaFuncional, sana.Resultado);
        Assert.Equal("Healthy", sana.Etapa);

        var degradada = Verificar("", "2026.9.20.0");
        Assert.Equal(HealthCheckOutcome.Degradada, degradada.Resultado);
        Assert.Equal("sqlserver", degradada.Dependencia);

        // The config is as empty as the degraded case, but 2026.9.10.0 differs from the expected
        // 2026.9.20.0, so the outcome is Fallida.
        var otraVersion = Verificar("", "2026.9.10.0");
        Assert.Equal(HealthCheckOutcome.Fallida, otraVersion.Resultado);
    }
}
