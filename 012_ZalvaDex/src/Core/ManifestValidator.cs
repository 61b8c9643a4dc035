using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace ZalvaDex.Core;

/// <summary>
/// Contexto local con el que se valida un manifiesto. Todo se inyecta: es lo que permite probar
/// los rechazos sin tocar disco, servicios, red ni reloj.
/// </summary>
public sealed class ValidationContext
{
    /// <summary>Canal LOGICO del equipo (estable/beta), ya resuelto. No es un literal del manifiesto.</summary>
    public string CanalLocal { get; init; } = null!;
    public string VersionInstalada { get; init; } = null!;
    public Version? VersionUpdater { get; init; }

    /// <summary>Version a la que se autoriza bajar aunque no sea mas nueva que la instalada.</summary>
    public string? DowngradeAutorizadoA { get; init; }

    /// <summary>Versiones que ya fallaron en este equipo; no se reintentan.</summary>
    public ISet<string> VersionesFallidas { get; init; } =
        new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>Versiones retiradas publicadas por el feed de este canal.</summary>
    public ISet<string> VersionesRetiradas { get; init; } =
        new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>Versiones que se revirtieron en este equipo; no se reinstalan solas.</summary>
    public ISet<string> VersionesRevertidas { get; init; } =
        new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// sha256 ya conocido para cada version. Una version con un sha256 DISTINTO al ya conocido se rechaza.
    /// </summary>
    public IReadOnlyDictionary<string, string> HashesConocidos { get; init; } =
        new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The default long.MaxValue means no upper limit is applied, only the check that the size is
    /// greater than zero.
    /// </summary>
    public long MaxTamanoPaqueteBytes { get; init; } = long.MaxValue;
}

/// <summary>
/// Aplica a un manifiesto las reglas que debe cumplir antes de poder mover el binario.
///
/// ORDEN DE LAS COMPROBACIONES:
///   1. presencia y esquema del manifiesto
///   2. producto y canal
///   3. forma de la identidad del paquete    (version, nombre, sha256, tamaño)
///   4. catalogos y compatibilidad           (politica, modo de salud, updater minimo)
///   5. version retirada/bloqueada/revertida/fallida y hash ya conocido
///   6. version instalada y downgrade
/// </summary>
public sealed class ManifestValidator
{
    private readonly VersionHelper _versions;

    public ManifestValidator(VersionHelper versions) => _versions = versions;

    /// <summary>
    /// Returns the first failing check, in the order listed above. Reordering the checks changes
    /// which code is reported when several apply.
    /// </summary>
    public ManifestVerdict Validar(LatestManifest? man, ValidationContext ctx)
    {
        // 1) Presencia y esquema.
        if (man == null)
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.ManifiestoNulo,
                "El feed no devolvio un manifiesto.");
        }
        // The schema is checked before anything else, so no field is read from a format this code
        // does not understand.
        if (!ManifestSchema.Soportados.Contains(man.SchemaVersion))
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.SchemaDesconocido,
                $"schemaVersion {man.SchemaVersion} no soportado (soportados: {string.Join(",", ManifestSchema.Soportados)}).");
        }

        // 2) Producto y canal. Se comparan contra el canal LOGICO y su producto, no contra un
        //    literal suelto.
        if (!UpdateChannel.EsConocido(ctx.CanalLocal))
        {
            // An unknown local channel gives the same code as a channel mismatch.
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.CanalDistinto,
                $"El canal local '{ctx.CanalLocal}' no pertenece al catalogo.");
        }
        // The product is derived from the local channel, so a manifest for another product is
        // refused even when it carries the same channel name.
        string productoLocal = UpdateChannel.Producto(ctx.CanalLocal);
        if (!string.Equals(man.Product?.Trim(), productoLocal, StringComparison.OrdinalIgnoreCase))
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.ProductoDistinto,
                $"El manifiesto es del producto '{man.Product}' y este equipo es '{productoLocal}'.");
        }
        // The manifest's channel is compared with the normalized form of the local channel. A raw
        // local alias would not match it directly.
        if (!string.Equals(man.Channel?.Trim(), UpdateChannel.Normalizar(ctx.CanalLocal), StringComparison.OrdinalIgnoreCase))
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.CanalDistinto,
                $"El manifiesto declara el canal '{man.Channel}' y este equipo esta en '{ctx.CanalLocal}'.");
        }

        // 3) Forma de la identidad del paquete.
        if (!Version.TryParse((man.Version ?? "").Trim(), out _))
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.VersionInvalida,
                $"Version '{man.Version}' mal formada.");
        }
        // The name must be a bare file name ending in .zip: no directory parts and no characters
        // that are invalid in file names. For example, "a.zip" passes, while "..\\a.zip" and
        // "sub/a.zip" fail.
        if (string.IsNullOrWhiteSpace(man.PackageFile)
            || !man.PackageFile.Equals(Path.GetFileName(man.PackageFile), StringComparison.Ordinal)
            || !man.PackageFile.EndsWith(".zip", StringComparison.OrdinalIgnoreCase)
            || man.PackageFile.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.ArchivoInvalido,
                $"Nombre de paquete no permitido: '{man.PackageFile}'.");
        }
        // A valid value has exactly 64 hexadecimal characters, that is, the 32 bytes of a SHA-256
        // hash.
        if (!Hashing.EsHexSha256(man.PackageSha256))
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.ShaInvalido,
                "packageSha256 no es un SHA-256 hexadecimal de 64 caracteres.");
        }
        // Zero and negative sizes are refused, as is anything over the context's limit.
        if (man.PackageSize <= 0 || man.PackageSize > ctx.MaxTamanoPaqueteBytes)
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.TamanoInvalido,
                $"packageSize {man.PackageSize} fuera del rango permitido (max {ctx.MaxTamanoPaqueteBytes}).");
        }

        // 4) Catalogos cerrados y compatibilidad del updater.
        if (!man.TryResolverPolitica(out var politica))
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.PoliticaDesconocida,
                $"Politica '{man.Policy}' no reconocida.");
        }
        if (!man.TryResolverHealthCheck(out var modoSalud))
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.HealthCheckDesconocido,
                $"healthCheckMode '{man.HealthCheckMode}' no reconocido.");
        }
        // An absent minimum updater version imposes no requirement.
        if (!string.IsNullOrWhiteSpace(man.MinimumUpdaterVersion))
        {
            if (!Version.TryParse(man.MinimumUpdaterVersion.Trim(), out var minimo))
            {
                return ManifestVerdict.Rechazo(
                    UpdateErrorCodes.VersionInvalida,
                    $"minimumUpdaterVersion '{man.MinimumUpdaterVersion}' mal formada.");
            }
            // An unknown updater version (null) is treated as too old whenever a minimum is
            // declared.
            if (ctx.VersionUpdater == null || ctx.VersionUpdater < minimo)
            {
                return ManifestVerdict.Rechazo(
                    UpdateErrorCodes.UpdaterDesactualizado,
                    $"El paquete exige updater >= {minimo}; este es {ctx.VersionUpdater?.ToString() ?? "(desconocido)"}.");
            }
        }

        // 5) Vigencia administrativa y versiones ya conocidas. Retirada antes que bloqueada.
        if (politica == UpdatePolicy.Retirada
            || ctx.VersionesRetiradas.Contains(man.Version!.Trim()))
        {
            // Retirement is checked both from the manifest's own policy and from the feed's
            // retired list. This is the only code in this group that is a real error; the rest are
            // "nothing to do".
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.VersionRetirada,
                $"La version {man.Version} esta retirada y no se aplicara.");
        }
        if (politica == UpdatePolicy.Bloqueada)
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.VersionBloqueada,
                $"La version {man.Version} esta publicada pero bloqueada.",
                sinNovedad: true);
        }
        // man.Version is non-null here, because step 3 already parsed it. Version lookups here
        // ignore case.
        if (ctx.VersionesRevertidas.Contains(man.Version!.Trim()))
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.VersionRevertida,
                $"La version {man.Version} se revirtio en este equipo; no se reinstala sola.",
                sinNovedad: true);
        }
        if (ctx.VersionesFallidas.Contains(man.Version!.Trim()))
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.VersionFallida,
                $"La version {man.Version} ya fallo en este equipo; no se reintenta.",
                sinNovedad: true);
        }
        // A version that is already known may only come back with the same SHA-256. A different
        // package under the same version number is rejected.
        if (ctx.HashesConocidos.TryGetValue(man.Version!.Trim(), out var shaConocido)
            && !Hashing.Coincide(shaConocido, man.PackageSha256))
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.VersionRepetidaHashDistinto,
                $"La version {man.Version} ya se conocia con sha256 {shaConocido} y el feed publica {man.PackageSha256}.");
        }

        // 6) Comparacion con la version instalada y downgrade.
        string versionInstalada = (ctx.VersionInstalada ?? "0.0.0").Trim();
        // A null installed version is treated as "0.0.0". Equality is a plain text comparison, so
        // "1.0" and "1.0.0" are not equal here and go on to EsMasNueva.
        if (string.Equals(versionInstalada, man.Version!.Trim(), StringComparison.OrdinalIgnoreCase))
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.AlDia, $"Ya esta instalada la version {man.Version}.", sinNovedad: true);
        }
        // An older or non-newer version passes only when DowngradeAutorizadoA names exactly that
        // version.
        if (!_versions.EsMasNueva(versionInstalada, man.Version!)
            && !(!string.IsNullOrWhiteSpace(ctx.DowngradeAutorizadoA)
                 && string.Equals(ctx.DowngradeAutorizadoA.Trim(), man.Version.Trim(), StringComparison.OrdinalIgnoreCase)))
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.Downgrade,
                $"El feed ofrece {man.Version} y el equipo tiene {versionInstalada}: no se degrada sin autorizacion administrativa.");
        }

        // Only an accepted verdict carries the resolved policy and health check mode.
        return ManifestVerdict.Ok(politica, modoSalud);
    }

    /// <summary>
    /// Comprobacion DESPUES de bajar el paquete y antes de mover un solo archivo: el manifest.json
    /// del paquete tiene que nombrar al mismo producto y a la misma version que lo anunciado por el
    /// feed, y declarar al menos un archivo.
    /// </summary>
    public ManifestVerdict ValidarPaquete(PackageManifest? paquete, LatestManifest feed, ValidationContext ctx)
    {
        if (paquete == null)
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.ManifiestoNulo, "El paquete no trae manifest.json.");
        }
        if (!ManifestSchema.Soportados.Contains(paquete.SchemaVersion))
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.SchemaDesconocido,
                $"manifest.json con schemaVersion {paquete.SchemaVersion} no soportado.");
        }

        string productoLocal = UpdateChannel.Producto(ctx.CanalLocal);
        if (!string.Equals(paquete.Product?.Trim(), productoLocal, StringComparison.OrdinalIgnoreCase))
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.ProductoDistinto,
                $"manifest.json es del producto '{paquete.Product}' y este equipo es '{productoLocal}'.");
        }
        // El canal de origen dentro del paquete debe ser del mismo producto; el canal exacto ya lo
        // decide el feed, que se verifica antes.
        if (!string.IsNullOrWhiteSpace(paquete.Channel))
        {
            if (!UpdateChannel.EsConocido(paquete.Channel)
                || !string.Equals(UpdateChannel.Producto(paquete.Channel), productoLocal, StringComparison.OrdinalIgnoreCase))
            {
                return ManifestVerdict.Rechazo(
                    UpdateErrorCodes.ProductoDistinto,
                    $"manifest.json declara el canal de origen '{paquete.Channel}', ajeno al producto '{productoLocal}'.");
            }
        }
        // The package must carry the exact version the feed announced. Otherwise the downloaded
        // file is not the one that was validated.
        if (!string.Equals(paquete.Version?.Trim(), feed.Version?.Trim(), StringComparison.OrdinalIgnoreCase))
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.VersionInvalida,
                $"manifest.json dice version {paquete.Version} y latest.json anuncia {feed.Version}.");
        }
        if (paquete.Files == null || paquete.Files.Count == 0)
        {
            return ManifestVerdict.Rechazo(
                UpdateErrorCodes.PaqueteInvalido, "manifest.json no declara archivos.");
        }

        // The policy and mode here are fixed values. The effective ones come from Validar on the
        // feed.
        return ManifestVerdict.Ok(UpdatePolicy.Opcional, HealthCheckMode.Estructural);
    }
}
