/*
 * Checks that EcdsaManifestAuthenticityValidator accepts a signed feed only when it knows the
 * signing key and the text is unchanged. Feed deserializes latest.json case-insensitively and
 * keeps the exact text in JsonOriginal next to the parsed fields.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading;
using Xunit;
using ZalvaDex.Core;

namespace ZalvaDex.Tests;

public class FirmaTests
{
    private static LatestManifest Feed(string json)
    {
        var feed = JsonSerializer.Deserialize<LatestManifest>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true })!;
        feed.JsonOriginal = json;
        return feed;
    }

    [Fact]
    public void ElPaqueteSoloSeAceptaConLaLlaveQueLoFirmo()
    {
        var (privada, publica) = Apoyo.NuevaLlave("prueba-h7");
        var (zip, latest) = Apoyo.Paquete(Apoyo.CarpetaTemporal(), privada, "prueba-h7");
        var json = File.ReadAllText(latest);
        var conLlavePropia = new EcdsaManifestAuthenticityValidator([publica], [], []);

        // The parameterless validator has only its own built-in keys, so the test key id is
        // reported as unknown.
        var publicador = new EcdsaManifestAuthenticityValidator().Validar(Feed(json), zip, CancellationToken.None);
        Assert.False(publicador.Autenticado);
        Assert.Equal(UpdateErrorCodes.AutenticidadInvalida, publicador.Codigo);
        Assert.Contains("que este updater no reconoce", publicador.Detalle);

        // Changing the version in the signed text must break the signature even when the right
        // public key is known.
        var alterado = conLlavePropia.ValidarFeed(Feed(json.Replace("2026.9.20.0", "2026.9.21.0")));
        Assert.Contains("La firma no corresponde", alterado.Detalle);

        // Firmado con otra llave bajo el id de la llave vigente del publicador.
        var (_, suplantado) = Apoyo.Paquete(Apoyo.CarpetaTemporal(), privada, "bradaren-2026d3");
        var veredicto = new EcdsaManifestAuthenticityValidator().ValidarFeed(Feed(File.ReadAllText(suplantado)));
        Assert.False(veredicto.Autenticado);
        Assert.Contains("La firma no corresponde", veredicto.Detalle);
    }
}
