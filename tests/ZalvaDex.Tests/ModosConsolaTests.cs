/*
 * Runs the updater executable in its one-shot console modes and checks exit codes, stdout and
 * stderr. Ajustes splices the channel and folder into JSON text without escaping, so the folder
 * path must be valid inside a JSON string.
 */
using System.IO;
using Xunit;

namespace ZalvaDex.Tests;

public class ModosConsolaTests
{
    private static string Ajustes(string canal, string carpeta) =>
        "{\"Updater\":{\"BaseUrl\":\"http://127.0.0.1:5085\",\"IgnorarCertificado\":true,\"Canal\":\"" + canal + "\"," +
        "\"CarpetaApp\":\"" + carpeta + "\"}}";

    [Fact]
    public void VerificarInstalacionLeeAppsettingsYRechazaUnCanalDesconocido()
    {
        var carpeta = Apoyo.CarpetaTemporal();
        var exe = Apoyo.InstalarUpdater(carpeta, Ajustes("legacy", carpeta));
        // --verificar-instalacion reads the appsettings.json next to the exe, so rewriting that
        // file between runs changes the result.
        var ok = Apoyo.Ejecutar(exe, "--verificar-instalacion");
        Assert.Equal(0, ok.codigo);
        Assert.Contains("BRADAREN-UPDATER OK", ok.salida);
        Assert.Contains("producto  : legacy", ok.salida);
        Assert.Contains("llave     : bradaren-2026d3", ok.salida);

        File.WriteAllText(Path.Combine(carpeta, "appsettings.json"), Ajustes("nocturno", carpeta));
        // An unknown channel gives exit code 1 and puts the offending value on stderr.
        var mal = Apoyo.Ejecutar(exe, "--verificar-instalacion");
        Assert.Equal(1, mal.codigo);
        Assert.Contains("BRADAREN-UPDATER FALLO: Updater:Canal='nocturno'", mal.error);
    }

    [Fact]
    public void VerificarPaqueteRechazaUnPaqueteQueNingunPublicadorFirmo()
    {
        var (llave, _) = Apoyo.NuevaLlave("prueba-h7");
        var (zip, latest) = Apoyo.Paquete(Apoyo.CarpetaTemporal(), llave, "prueba-h7");
        var exe = Path.Combine(Apoyo.BinZalvaDex, "ZalvaDex.exe");

        // With --latest the feed is checked first, so the rejection message names latest.json.
        var conFeed = Apoyo.Ejecutar(exe, "--verificar-paquete", zip, "--latest", latest);
        Assert.Equal(1, conFeed.codigo);
        Assert.Contains("PAQUETE RECHAZADO: latest.json: El manifiesto dice estar firmado con la llave 'prueba-h7'", conFeed.error);

        // Without --latest a warning goes to stdout, and the manifest inside the zip is still
        // checked and fails on the unknown key.
        var sinFeed = Apoyo.Ejecutar(exe, "--verificar-paquete", zip);
        Assert.Equal(1, sinFeed.codigo);
        Assert.Contains("AVISO: sin --latest", sinFeed.salida);
        Assert.Contains("firmado con la llave 'prueba-h7', que este updater no reconoce", sinFeed.error);
    }

    [Fact]
    public void PrevalidarEInstalarRechazanElPaqueteSinTocarNada()
    {
        var (llave, _) = Apoyo.NuevaLlave("prueba-h7");
        var carpeta = Apoyo.CarpetaTemporal();
        var (zip, latest) = Apoyo.Paquete(carpeta, llave, "prueba-h7");
        var exe = Path.Combine(Apoyo.BinZalvaDex, "ZalvaDex.exe");

        // With no --latest, --prevalidar-paquete exits with 2, which is distinct from the 1 of a
        // rejection.
        Assert.Equal(2, Apoyo.Ejecutar(exe, "--prevalidar-paquete", zip).codigo);
        var prevalidar = Apoyo.Ejecutar(exe, "--prevalidar-paquete", zip, "--latest", latest);
        Assert.Equal(1, prevalidar.codigo);
        Assert.Contains("PAQUETE RECHAZADO", prevalidar.error);

        var destino = Path.Combine(carpeta, "destino");
        var instalar = Apoyo.Ejecutar(exe, "--instalar-paquete", zip, "--latest", latest, "--destino", destino);
        Assert.Equal(1, instalar.codigo);
        // A rejected install must not even create the destination folder.
        Assert.False(Directory.Exists(destino));
    }
}
