/*
 * Checks a downloaded update package and extracts its payload. Inspeccionar first re-validates the
 * feed, then caps the zip's entry count and recorded uncompressed size, reads manifest.json and
 * has the validator judge it against the feed. Next it pairs every declared file with exactly one
 * payload/ entry, refuses undeclared payload entries, and checks deletions and obsolete patterns.
 * Only then does it wipe the destination and extract, comparing each file's SHA-256 and size with
 * the manifest. Every failure comes back through Fallo with an error code and message.
 * CoincidePatron is a standalone wildcard matcher for the obsolete patterns.
 */
using System.Text.Json;

namespace ZalvaDex.Core;

/// <summary>Resultado de inspeccionar un paquete: lo que el manifiesto firmado declara y ya se extrajo.</summary>
public sealed class PackageInspection
{
    public bool Ok { get; init; }
    public string Codigo { get; init; }
    public string Motivo { get; init; }
    /// <summary>
    /// The lists default to empty, so a result built by Fallo still exposes non-null collections.
    /// </summary>
    public List<PackageFileEntry> Archivos { get; init; } = [];
    public List<string> Eliminaciones { get; init; } = [];
    public List<string> PatronesObsoletos { get; init; } = [];

    /// <summary>
    /// Only Ok, Codigo and Motivo are set; the three lists stay empty.
    /// </summary>
    public static PackageInspection Fallo(string codigo, string motivo) => new() { Ok = false, Codigo = codigo, Motivo = motivo };
}

/// <summary>
/// Comprueba un paquete ya autenticado contra el feed, sus limites y las reglas de rutas, y extrae a
/// <c>destino</c> solo los archivos de <c>payload/</c> que su manifest.json declara, con el hash declarado.
/// </summary>
public sealed class PackageInspector
{
    /// <summary>
    /// Only entries under this prefix become files. Other root entries, apart from manifest.json,
    /// are ignored, though they still count toward the limits.
    /// </summary>
    private const string Payload = "payload/";
    private readonly PackageLimits _limites;
    private readonly PathRules _rules;

    public PackageInspector(PackageLimits limites, PathRules rules)
    {
        _limites = limites;
        _rules = rules;
    }

    public PackageInspection Inspeccionar(string rutaPaquete, string destino, LatestManifest feed,
        ValidationContext ctx, ManifestValidator validador, CancellationToken ct)
    {
        // The feed is judged again before the zip is opened. A rejected feed returns its own code
        // and message without reading the package.
        var veredictoFeed = validador.Validar(feed, ctx);
        if (!veredictoFeed.Aceptado)
            return PackageInspection.Fallo(veredictoFeed.Codigo, veredictoFeed.Motivo);

        using var zip = ZipFile.OpenRead(rutaPaquete);
        // The count covers every entry, including directory entries and entries outside payload/.
        if (zip.Entries.Count > _limites.MaxArchivosPaquete)
            return PackageInspection.Fallo(UpdateErrorCodes.LimiteExcedido,
                $"El paquete trae {zip.Entries.Count} entradas (maximo {_limites.MaxArchivosPaquete}).");
        // Uses the uncompressed lengths recorded in the zip. For example, three 10 MB entries give
        // 30 MB, which is compared with the configured maximum.
        var descomprimido = zip.Entries.Sum(e => e.Length);
        if (descomprimido > _limites.MaxTamanoDescomprimidoBytes)
            return PackageInspection.Fallo(UpdateErrorCodes.LimiteExcedido,
                $"El paquete ocupa {descomprimido} bytes descomprimido (maximo {_limites.MaxTamanoDescomprimidoBytes}).");

        // Matches only at the archive root, ignoring case. An entry such as "docs/manifest.json"
        // does not match, because the whole FullName is compared.
        var entradaManifiesto = zip.Entries.FirstOrDefault(e =>
            string.Equals(e.FullName, "manifest.json", StringComparison.OrdinalIgnoreCase));
        // Stays null when there is no manifest entry, or when the JSON text is the literal null.
        // That null is passed to ValidarPaquete, and the loop below dereferences the manifest only
        // after an accepted verdict.
        PackageManifest manifiesto = null;
        if (entradaManifiesto != null)
        {
            using var lector = new StreamReader(entradaManifiesto.Open());
            try
            {
                // Property names match regardless of case. Malformed JSON becomes PaqueteInvalido,
                // carrying the parser's message.
                manifiesto = JsonSerializer.Deserialize<PackageManifest>(lector.ReadToEnd(),
                    new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            }
            catch (JsonException ex)
            {
                return PackageInspection.Fallo(UpdateErrorCodes.PaqueteInvalido, "manifest.json ilegible: " + ex.Message);
            }
        }
        var veredictoPaquete = validador.ValidarPaquete(manifiesto, feed, ctx);
        if (!veredictoPaquete.Aceptado)
            return PackageInspection.Fallo(veredictoPaquete.Codigo, veredictoPaquete.Motivo);

        // Keys are the path after payload/ with backslashes turned into slashes, ignoring case.
        // Entries with an empty Name, which are directory entries, are skipped. Duplicates are
        // grouped rather than collapsed, so "payload/a.dll" and "PAYLOAD\A.DLL" both land in the
        // list for "a.dll" and are refused below.
        var entradas = zip.Entries
            .Where(e => !string.IsNullOrEmpty(e.Name) && e.FullName.StartsWith(Payload, StringComparison.OrdinalIgnoreCase))
            .GroupBy(e => e.FullName.Substring(Payload.Length).Replace('\\', '/'), StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.ToList(), StringComparer.OrdinalIgnoreCase);
        // Each declared file is kept with its path verdict and zip entry, so extraction starts
        // only after every check has passed.
        var archivos = new List<(PackageFileEntry declarado, PathRules.Veredicto ruta, ZipArchiveEntry entrada)>();
        // Holds the normalized declared paths, ignoring case. It serves the duplicate check, the
        // leftover check and the deletion conflict check.
        var vistos = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var f in manifiesto!.Files)
        {
            ct.ThrowIfCancellationRequested();
            // A null entry or a null path fails here as "Ruta vacia.", which is why the
            // null-forgiving access on the next line holds.
            var ruta = _rules.Validar(f?.Path);
            if (!ruta.EsValida) return PackageInspection.Fallo(UpdateErrorCodes.RutaNoPermitida, ruta.Motivo);
            // Normalized the same way as the dictionary keys, so a declared "bin\x.dll" finds the
            // entry "payload/bin/x.dll".
            var clave = f!.Path!.Replace('\\', '/');
            if (!vistos.Add(clave))
                return PackageInspection.Fallo(UpdateErrorCodes.PaqueteInvalido, $"manifest.json declara dos veces '{clave}'.");
            if (!Hashing.EsHexSha256(f.Sha256))
                return PackageInspection.Fallo(UpdateErrorCodes.PaqueteInvalido, $"'{clave}' no declara un SHA-256 valido.");
            // Fails both when the entry is missing and when two archive entries collapse to the
            // same key.
            if (!entradas.TryGetValue(clave, out var lista) || lista.Count != 1)
                return PackageInspection.Fallo(UpdateErrorCodes.PaqueteInvalido,
                    $"El paquete no trae exactamente una entrada payload/{clave}.");
            archivos.Add((f, ruta, lista[0]));
        }
        // Payload entries that no declared file claimed. Only the first five are named in the
        // message.
        var sobrantes = entradas.Keys.Where(k => !vistos.Contains(k)).Take(5).ToList();
        if (sobrantes.Count > 0)
            return PackageInspection.Fallo(UpdateErrorCodes.PaqueteInvalido,
                "El paquete trae archivos que manifest.json no declara: " + string.Join(", ", sobrantes));

        var eliminaciones = new List<string>();
        // A null Deletions list counts as empty. A null item is refused by Validar before Replace
        // is reached.
        foreach (var d in manifiesto.Deletions ?? [])
        {
            var ruta = _rules.Validar(d);
            if (!ruta.EsValida) return PackageInspection.Fallo(UpdateErrorCodes.RutaNoPermitida, ruta.Motivo);
            // A path cannot be both written and deleted by the same package.
            if (vistos.Contains(d.Replace('\\', '/')))
                return PackageInspection.Fallo(UpdateErrorCodes.PaqueteInvalido, $"'{d}' se declara a la vez como archivo y como eliminacion.");
            eliminaciones.Add(d.Replace('\\', '/'));
        }
        var patrones = new List<string>();
        foreach (var p in manifiesto.ObsoletePatterns ?? [])
        {
            // A pattern must be a bare file-name pattern: no separators and no colon. After
            // stripping wildcards and dots, something must remain. So "*.bak" (leaving "bak")
            // passes, while "*.*" and "*" fail.
            if (string.IsNullOrWhiteSpace(p) || p.IndexOfAny(['/', '\\', ':']) >= 0 || p.Trim('*', '?', '.').Length == 0)
                return PackageInspection.Fallo(UpdateErrorCodes.PaqueteInvalido, $"Patron de obsoletos no permitido: '{p}'.");
            patrones.Add(p.Trim());
        }

        // Reached only when every manifest check has passed. Clearing the folder first leaves only
        // declared files in it.
        if (Directory.Exists(destino)) Directory.Delete(destino, recursive: true);
        foreach (var (declarado, ruta, entrada) in archivos)
        {
            ct.ThrowIfCancellationRequested();
            // Writes under destino, not under the installation root, using the platform-separator
            // relative path from PathRules.
            var salida = Path.Combine(destino, ruta.RutaNormalizada);
            Directory.CreateDirectory(Path.GetDirectoryName(salida)!);
            entrada.ExtractToFile(salida, overwrite: true);
            // The hash is taken from the extracted file on disk, not from the archive stream.
            var sha = Hashing.Sha256Archivo(salida);
            // Either a hash mismatch or a size mismatch fails. Files already extracted stay in
            // destino.
            if (!Hashing.Coincide(sha, declarado.Sha256) || new FileInfo(salida).Length != declarado.Size)
                return PackageInspection.Fallo(UpdateErrorCodes.HashArchivoDistinto,
                    $"'{declarado.Path}' no coincide con el manifiesto firmado (esperado {declarado.Sha256}, obtenido {sha}).");
        }

        // The files are returned in manifest order, together with the normalized deletions and the
        // trimmed patterns.
        return new PackageInspection
        {
            Ok = true,
            Archivos = archivos.Select(a => a.declarado).ToList(),
            Eliminaciones = eliminaciones,
            PatronesObsoletos = patrones,
        };
    }

    /// <summary>Comodines <c>*</c> y <c>?</c> sobre el nombre completo, sin distinguir mayusculas.</summary>
    public static bool CoincidePatron(string nombre, string patron)
        => System.Text.RegularExpressions.Regex.IsMatch(nombre ?? "",
            "^" + System.Text.RegularExpressions.Regex.Escape(patron ?? "").Replace(@"\*", ".*").Replace(@"\?", ".") + "$",
            System.Text.RegularExpressions.RegexOptions.IgnoreCase);
}
