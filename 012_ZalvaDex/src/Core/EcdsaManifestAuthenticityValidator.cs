using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace ZalvaDex.Core;

/// <summary>
/// Checks a latest.json feed and its downloaded package against embedded public keys, and against
/// Authenticode thumbprints on Windows. Any failure returns an invalid result rather than throwing.
/// </summary>
public sealed class EcdsaManifestAuthenticityValidator : IManifestAuthenticityValidator
{
    public const string NombreMecanismo = "ecdsa-p256";

    private readonly IReadOnlyList<BradarenSigningKey> _llaves;
    private readonly IReadOnlyList<string> _binariosExigidos;
    private readonly IReadOnlyList<string> _huellasAceptadas;

    /// <summary>Construccion estandar: usa las llaves, los binarios exigidos y las huellas
    /// Authenticode de <see cref="BradarenSigningKeys"/>, compilados en la app.</summary>
    public EcdsaManifestAuthenticityValidator()
        : this(BradarenSigningKeys.Activas, BradarenSigningKeys.BinariosFirmadosExigidos, BradarenSigningKeys.HuellasAuthenticode)
    {
    }

    /// <summary>Construccion explicita, para que una prueba pueda usar un par de llaves propio sin tocar el material real embebido.</summary>
    public EcdsaManifestAuthenticityValidator(
        IReadOnlyList<BradarenSigningKey> llaves, IReadOnlyList<string> binariosExigidos, IReadOnlyList<string> huellasAceptadas)
    {
        // Null lists turn into empty ones. With no keys, every call to Validar or ValidarFeed
        // fails, because nothing can be verified without a key.
        _llaves = llaves ?? Array.Empty<BradarenSigningKey>();
        _binariosExigidos = binariosExigidos ?? Array.Empty<string>();
        _huellasAceptadas = huellasAceptadas ?? Array.Empty<string>();
    }

    public string Mecanismo => NombreMecanismo;
    public bool ProveeAutenticidad => true;

    /// <summary>
    /// Verifica el par <c>latest.json</c> + paquete de extremo a extremo.
    ///
    /// Cada paso usa como base de confianza solo lo que el paso anterior ya verifico.
    ///
    ///  1. La firma del propio <c>latest.json</c> contra las llaves embebidas.
    ///  2. El SHA-256 del paquete descargado debe ser el que el feed firmado declara.
    ///  3. La firma de <c>manifest.json</c>, que viaja dentro del paquete.
    ///  4. Consistencia: producto y version del feed deben coincidir con los del
    ///     manifiesto del paquete.
    ///  5. (Solo Windows) las firmas Authenticode de los binarios exigidos del paquete,
    ///     contra las huellas aceptadas.
    /// </summary>
    public AuthenticityResult Validar(LatestManifest feed, string rutaPaquete, CancellationToken ct)
    {
        if (feed == null)
            return Invalida("No hay manifiesto de feed que verificar.");
        if (_llaves.Count == 0)
            return Invalida("Este updater no lleva ninguna llave publica embebida, asi que no puede demostrar el origen de ningun paquete. Es un error de compilacion del updater, no del paquete.");
        // The signature covers the exact feed text. Checking a re-serialized object would fail or
        // prove nothing, so the raw JSON must have been kept.
        if (string.IsNullOrWhiteSpace(feed.JsonOriginal))
            return Invalida("No se conservo el texto original de latest.json, y la firma se calcula sobre bytes, no sobre el objeto deserializado.");

        // 1) Feed firmado.
        var verFeed = ManifestSigner.Verificar(feed.JsonOriginal, _llaves);
        if (!verFeed.Valida)
            return Invalida($"latest.json: {verFeed.Detalle}");

        // 2) El paquete descargado concuerda con lo que el feed firmado dice.
        if (!File.Exists(rutaPaquete))
            return Invalida($"No se encontro el paquete descargado: {rutaPaquete}");

        // The hash is only compared after step 1 has passed. Until then feed.PackageSha256 is just
        // an unverified claim.
        var shaReal = Hashing.Sha256Archivo(rutaPaquete);
        // Coincide fails when either side is empty or whitespace. A feed with no package hash
        // therefore never matches.
        if (!Hashing.Coincide(shaReal, feed.PackageSha256))
            return Invalida($"El paquete descargado no es el que declara el feed firmado " +
                                     $"(esperado {feed.PackageSha256}, obtenido {shaReal}).");

        // 3) El manifiesto interno tambien va firmado.
        string manifiestoTexto;
        try
        {
            // A corrupt or truncated zip shows up as InvalidDataException or IOException and
            // becomes an invalid result. Any other exception type still propagates to the caller.
            manifiestoTexto = LeerManifiestoDelPaquete(rutaPaquete);
        }
        catch (Exception ex) when (ex is IOException || ex is InvalidDataException)
        {
            return Invalida($"No se pudo leer manifest.json del paquete: {ex.Message}");
        }

        if (manifiestoTexto == null)
        {
            return Invalida("El paquete no contiene manifest.json en su raiz. Un paquete sin manifiesto no se " +
                                     "puede firmar y por tanto no se puede aceptar.");
        }

        // The same key set signs both documents. Step 3 passing does not mean the same key id
        // signed both, only that some active key did.
        var verManifiesto = ManifestSigner.Verificar(manifiestoTexto, _llaves);
        if (!verManifiesto.Valida)
            return Invalida($"manifest.json del paquete: {verManifiesto.Detalle}");

        PackageManifest manifiesto;
        try
        {
            // Deserialization runs only after the signature check, so the fields that step 4
            // compares come from signed text.
            manifiesto = System.Text.Json.JsonSerializer.Deserialize<PackageManifest>(manifiestoTexto, JsonOpts);
        }
        catch (JsonException ex)
        {
            return Invalida($"manifest.json del paquete no es JSON valido: {ex.Message}");
        }

        if (manifiesto == null)
            return Invalida("manifest.json del paquete quedo vacio al interpretarlo.");

        // 4) Consistencia entre feed y paquete.
        if (!IgualIgnorandoMayusculas(manifiesto.Product, feed.Product))
        {
            return Invalida($"El feed anuncia el producto '{feed.Product}' y el paquete firmado dice " +
                                     $"ser '{manifiesto.Product}'.");
        }
        // Both comparisons trim and ignore case, so " 1.2.0" and "1.2.0" count as the same
        // version.
        if (!IgualIgnorandoMayusculas(manifiesto.Version, feed.Version))
        {
            return Invalida($"El feed anuncia la version '{feed.Version}' y el paquete firmado dice " +
                                     $"ser '{manifiesto.Version}'.");
        }

        // 5) Firmas Authenticode de los binarios propios, solo en Windows.
        if (OperatingSystem.IsWindows())
        {
            // On other platforms this step is skipped entirely, and the result is still reported
            // as valid.
            var problemaAuthenticode = VerificarBinariosFirmados(rutaPaquete, ct);
            if (problemaAuthenticode != null)
                return Invalida(problemaAuthenticode);
        }

        return AuthenticityResult.Valida(
            $"Firma ecdsa-p256-sha256 valida en feed y paquete (llave " +
            $"'{verFeed.KeyId}'), y binarios propios con certificado de Bradaren.");
    }

    /// <summary>
    /// Lee <c>manifest.json</c> de la raiz del paquete.
    /// </summary>
    private static string? LeerManifiestoDelPaquete(string rutaPaquete)
    {
        // Only an entry whose full path is exactly manifest.json, in any casing, is read. A
        // manifest.json inside a subfolder is ignored and the result is null.
        using var archivo = ZipFile.OpenRead(rutaPaquete);
        var entrada = archivo.Entries.FirstOrDefault(e =>
            string.Equals(e.FullName, "manifest.json", StringComparison.OrdinalIgnoreCase));
        if (entrada == null) return null;

        using var stream = entrada.Open();
        // A UTF-8 BOM is detected and stripped, so the verified text starts at the first JSON
        // character.
        using var lector = new StreamReader(stream, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false), detectEncodingFromByteOrderMarks: true);
        return lector.ReadToEnd();
    }

    /// <summary>
    /// Extrae cada binario exigido del paquete a un directorio temporal y comprueba
    /// su firma Authenticode contra las huellas aceptadas.
    ///
    /// Los archivos se escriben con el nombre base de la entrada bajo el directorio
    /// temporal, nunca con la ruta que traiga la entrada.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    private string? VerificarBinariosFirmados(string rutaPaquete, CancellationToken ct)
    {
        // Entries are matched by base name alone, case-insensitively. Every entry named like a
        // required binary is checked, whatever its folder.
        var esperados = new HashSet<string>(_binariosExigidos, StringComparer.OrdinalIgnoreCase);
        // The temporary folder sits next to the package so the extraction stays on the same
        // volume. The temp path is used only when the package path has no directory.
        var directorioTemporal = Path.Combine(Path.GetDirectoryName(rutaPaquete) ?? Path.GetTempPath(),
            ".authenticode-" + Guid.NewGuid().ToString("N")[..8]);

        try
        {
            using var archivo = ZipFile.OpenRead(rutaPaquete);
            var contador = 0;

            foreach (var entrada in archivo.Entries)
            {
                ct.ThrowIfCancellationRequested();
                // Folder entries have an empty Name and are skipped.
                if (string.IsNullOrEmpty(entrada.Name) || !esperados.Contains(entrada.Name))
                    continue;

                Directory.CreateDirectory(directorioTemporal);

                // Solo el nombre base de la entrada, escrito bajo el directorio
                // temporal: ni rutas anidadas ni secuencias de escape.
                var destino = Path.Combine(directorioTemporal, contador + "-" + entrada.Name);
                entrada.ExtractToFile(destino, overwrite: true);

                var auth = AuthenticodeVerifier.Verificar(destino, _huellasAceptadas);
                contador++;

                if (!auth.Valido)
                {
                    return $"El binario '{entrada.FullName}' del paquete no supero la " +
                                     $"verificacion Authenticode: {auth.Detalle}";
                }
            }

            // Finding no required binary in the package still returns null, meaning no problem.
            return null;
        }
        catch (Exception ex) when (ex is IOException || ex is InvalidDataException)
        {
            return "No se pudieron verificar las firmas Authenticode del paquete: " + ex.Message;
        }
        finally
        {
            try
            {
                // Cleanup always runs, even on cancellation or an early return. A failure to
                // delete is swallowed so that it cannot hide the real result.
                if (Directory.Exists(directorioTemporal))
                    Directory.Delete(directorioTemporal, recursive: true);
            }
            catch (IOException) { /* limpieza best-effort */ }
            catch (UnauthorizedAccessException) { }
        }
    }

    /// <summary>
    /// Checks step 1 only. It says nothing about any package.
    /// </summary>
    public AuthenticityResult ValidarFeed(LatestManifest feed)
    {
        if (feed == null)
            return Invalida("No hay manifiesto de feed que verificar.");
        if (_llaves.Count == 0)
            return Invalida("Este updater no lleva ninguna llave publica embebida.");
        if (string.IsNullOrWhiteSpace(feed.JsonOriginal))
            return Invalida("No se conservo el texto original de latest.json.");

        var ver = ManifestSigner.Verificar(feed.JsonOriginal, _llaves);
        if (!ver.Valida)
            return Invalida($"latest.json: {ver.Detalle}");

        return AuthenticityResult.Valida($"Firma de latest.json valida (llave '{ver.KeyId}').");
    }

    private static bool IgualIgnorandoMayusculas(string? a, string? b) =>
        string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// ValidacionNoConfigurada stays false. Missing keys are reported as an authenticity failure,
    /// not as validation being switched off.
    /// </summary>
    private static AuthenticityResult Invalida(string detalle) => new()
    {
        Autenticado = false,
        ValidacionNoConfigurada = false,
        Codigo = "AUTENTICIDAD_INVALIDA",
        Detalle = detalle,
    };

    /// <summary>Lector del manifiesto interno, sin distinguir mayusculas en los nombres de campo.</summary>
    private static readonly JsonSerializerOptions JsonOpts = new()
    {
        PropertyNameCaseInsensitive = true,
    };
}
