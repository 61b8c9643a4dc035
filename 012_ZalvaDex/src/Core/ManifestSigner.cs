using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Collections.Generic;
using System.Linq;

namespace ZalvaDex.Core;

/// <summary>
/// Firma y verificacion del manifiesto con ECDSA P-256 / SHA-256.
///
/// Se firma la forma canonica del manifiesto sin el campo de firma
/// (<see cref="ManifestCanonicalJson"/>); la firma, el algoritmo y el identificador de la llave
/// viajan dentro del mismo JSON. La llave privada no se embebe: el updater solo lleva las llaves
/// publicas con las que verifica.
/// </summary>
public static class ManifestSigner
{
    /// <summary>
    /// Verificar compares this value ordinally against the manifest, so any other spelling or
    /// casing is rejected.
    /// </summary>
    public const string Algoritmo = "ecdsa-p256-sha256";
    public const string CampoAlgoritmo = "signatureAlgorithm";
    public const string CampoKeyId = "signatureKeyId";
    public const string CampoFirma = "signature";

    /// <summary>
    /// Fixed r||s concatenation: for P-256 that is 64 bytes, 32 for r and 32 for s, not DER.
    /// Signing and verifying must use the same format, or every signature fails.
    /// </summary>
    private const DSASignatureFormat FormatoFirma = DSASignatureFormat.IeeeP1363FixedFieldConcatenation;

    /// <summary>
    /// Firma un manifest.json: añade (o reemplaza) algoritmo y keyId, firma la forma canonica del
    /// resultado sin el campo de firma y añade la firma al final del objeto.
    /// </summary>
    public static string Firmar(
        string json,
        ECDsa llavePrivada,
        string keyId)
    {
        // A blank keyId would produce a manifest that Verificar rejects for not declaring its key.
        if (llavePrivada == null) throw new ArgumentNullException(nameof(llavePrivada));
        if (string.IsNullOrWhiteSpace(keyId))
            throw new ArgumentException("El keyId es obligatorio.", nameof(keyId));

        // Algorithm and keyId are written before signing, so they are part of the signed content
        // and cannot be swapped afterwards without breaking the signature.
        string conCampos = ConCampos(json,
            (CampoAlgoritmo, JsonSerializer.Serialize(Algoritmo)),
            (CampoKeyId, JsonSerializer.Serialize(keyId)));

        // Only the signature field is left out of the canonical form. An existing signature from
        // an earlier run is therefore excluded, and signing again simply replaces it.
        byte[] canonico = ManifestCanonicalJson.Canonicalizar(conCampos, CampoFirma);
        byte[] firma = llavePrivada.SignData(canonico, HashAlgorithmName.SHA256, FormatoFirma);

        // Adding the signature last keeps the canonical bytes unchanged, because Canonicalizar
        // drops CampoFirma.
        return ConCampos(conCampos,
            (CampoFirma, JsonSerializer.Serialize(Convert.ToBase64String(firma))));
    }

    /// <summary>Verifica la firma del manifiesto con las llaves publicas embebidas.</summary>
    public static ResultadoVerificacion Verificar(string json)
    {
        // Production path: only the keys in BradarenSigningKeys.Activas are trusted.
        return Verificar(json, BradarenSigningKeys.Activas);
    }

    /// <summary>
    /// Verifica la firma del manifiesto con las llaves dadas. En produccion se usa la sobrecarga
    /// de BradarenSigningKeys.Activas.
    /// </summary>
    public static ResultadoVerificacion Verificar(
        string json,
        IReadOnlyList<BradarenSigningKey> llaves)
    {
        // Every outcome is reported through ResultadoVerificacion rather than thrown. Callers only
        // need to check Valida.
        if (string.IsNullOrWhiteSpace(json))
            return ResultadoVerificacion.Fallo("El manifiesto llego vacio.");
        // With no keys there is nothing to verify against, so the manifest is refused instead of
        // passing unchecked.
        if (llaves == null || llaves.Count == 0)
            return ResultadoVerificacion.Fallo(
                "Este updater no tiene ninguna llave publica embebida, asi que no puede comprobar el origen de ningun paquete.");

        // 1) Leer algoritmo, firma y keyId.
        string? algoritmo;
        string? keyId;
        string? firmaB64;
        try
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            JsonElement raiz = doc.RootElement;
            // An array or scalar at the root has none of the signature fields, so it is rejected
            // here with a clear message.
            if (raiz.ValueKind != JsonValueKind.Object)
                return ResultadoVerificacion.Fallo("La raiz del manifiesto no es un objeto JSON.");

            algoritmo = Texto(raiz, CampoAlgoritmo);
            keyId = Texto(raiz, CampoKeyId);
            firmaB64 = Texto(raiz, CampoFirma);
        }
        catch (JsonException ex)
        {
            return ResultadoVerificacion.Fallo($"El manifiesto no es JSON valido: {ex.Message}");
        }

        // A missing signature is reported before the algorithm. An unsigned manifest therefore
        // says "not signed" rather than "unsupported algorithm".
        if (string.IsNullOrWhiteSpace(firmaB64))
            return ResultadoVerificacion.Fallo("El manifiesto no viene firmado: falta el campo 'signature'.");

        // Only string values are read (see Texto). A number or null in signatureAlgorithm comes
        // back as null and is reported as "(ausente)".
        if (!string.Equals(algoritmo, Algoritmo, StringComparison.Ordinal))
            return ResultadoVerificacion.Fallo(
                $"Algoritmo de firma '{algoritmo ?? "(ausente)"}' no admitido. " +
                $"Este updater solo acepta '{Algoritmo}'.",
                keyId: keyId);

        // This must come after the algorithm check, which already lets a null keyId pass into its
        // error message.
        if (string.IsNullOrWhiteSpace(keyId))
            return ResultadoVerificacion.Fallo(
                "El manifiesto no declara con que llave se firmo ('signatureKeyId').");

        // Key ids match exactly and case-sensitively. The first key with that id wins.
        var llave = llaves.FirstOrDefault(k => string.Equals(k.KeyId, keyId, StringComparison.Ordinal));
        if (llave == null)
            return ResultadoVerificacion.Fallo(
                $"El manifiesto dice estar firmado con la llave '{keyId}', que este updater no reconoce. " +
                $"Llaves aceptadas: {string.Join(", ", llaves.Select(k => k.KeyId))}.",
                keyId: keyId);

        // 2) Decodificar la firma.
        byte[] firma;
        // Malformed base64 is a verification failure, not an exception for the caller.
        try
        { firma = Convert.FromBase64String(firmaB64); }
        catch (FormatException)
        { return ResultadoVerificacion.Fallo("La firma no es base64 valido.", keyId: keyId); }

        // 3) Reconstruir el canonico sin el campo de firma.
        byte[] canonico;
        // Canonicalization is redone from the received text, so any change to a field other than
        // signature changes these bytes.
        try
        { canonico = ManifestCanonicalJson.Canonicalizar(json, CampoFirma); }
        catch (Exception ex) when (ex is InvalidDataException or JsonException)
        { return ResultadoVerificacion.Fallo($"No se pudo canonicalizar el manifiesto: {ex.Message}", keyId: keyId); }

        // 4) Verificar contra la clave publica del keyId declarado.
        try
        {
            using ECDsa ecdsa = llave.CrearVerificador();
            // VerifyData returns false on mismatch. A CryptographicException here means a problem
            // with the key or the data, and it is reported the same way as a failure.
            return ecdsa.VerifyData(canonico, firma, HashAlgorithmName.SHA256, FormatoFirma)
                ? ResultadoVerificacion.Ok(keyId)
                : ResultadoVerificacion.Fallo(
                    "La firma no corresponde al contenido del manifiesto " +
                    $"(llave '{keyId}'). El archivo fue alterado despues de firmarse, o lo firmo otra llave.",
                    keyId: keyId);
        }
        catch (CryptographicException ex)
        {
            return ResultadoVerificacion.Fallo($"Error criptografico al verificar la firma: {ex.Message}", keyId: keyId);
        }
    }

    /// <summary>
    /// Returns null when the property is missing or is not a JSON string.
    /// </summary>
    private static string? Texto(JsonElement raiz, string propiedad) =>
        raiz.TryGetProperty(propiedad, out var valor) && valor.ValueKind == JsonValueKind.String
            ? valor.GetString()
            : null;

    /// <summary>
    /// Reescribe el objeto raiz con los campos dados: los que ya existen toman el valor nuevo en su
    /// sitio y los que faltan se añaden al final. Los demas valores se copian tal cual.
    /// </summary>
    private static string ConCampos(string json, params (string Nombre, string ValorJson)[] campos)
    {
        using JsonDocument doc = JsonDocument.Parse(json);
        // Firmar can throw here, unlike Verificar, which turns every problem into a result.
        if (doc.RootElement.ValueKind != JsonValueKind.Object)
            throw new InvalidDataException("La raiz del manifiesto debe ser un objeto JSON.");

        // A name repeated in campos would make ToDictionary throw.
        Dictionary<string, string> pendientes =
            campos.ToDictionary(c => c.Nombre, c => c.ValorJson, StringComparer.Ordinal);

        var sb = new StringBuilder(json.Length + 256);
        sb.Append('{');
        bool primero = true;
        // Root properties keep their original order and raw text. Only the values of the named
        // fields are replaced.
        foreach (JsonProperty propiedad in doc.RootElement.EnumerateObject())
        {
            // Values in campos must already be JSON text (for example a serialized string with its
            // quotes), because they are appended as they are.
            string valor = pendientes.TryGetValue(propiedad.Name, out var nuevo)
                ? nuevo
                : propiedad.Value.GetRawText();
            // Removing the name means that, if the root has the same name twice, only the first
            // occurrence gets the new value. Later ones copy their own raw value.
            pendientes.Remove(propiedad.Name);
            if (!primero) sb.Append(',');
            primero = false;
            sb.Append(JsonSerializer.Serialize(propiedad.Name)).Append(':').Append(valor);
        }
        // Fields not present in the root are added at the end in the order they appear in the
        // dictionary. Example: {"a":1} with signature set becomes {"a":1,"signature":"..."}.
        foreach (KeyValuePair<string, string> par in pendientes)
        {
            if (!primero) sb.Append(',');
            primero = false;
            sb.Append(JsonSerializer.Serialize(par.Key)).Append(':').Append(par.Value);
        }
        sb.Append('}');
        return sb.ToString();
    }

    /// <summary>Resultado de la verificacion.</summary>
    public sealed class ResultadoVerificacion
    {
        public bool Valida { get; init; }
        public string? KeyId { get; init; }
        public string? Detalle { get; init; }

        public static ResultadoVerificacion Ok(string keyId) =>
            new() { Valida = true, KeyId = keyId, Detalle = "Firma valida." };

        public static ResultadoVerificacion Fallo(string detalle, string? keyId = null) =>
            new() { Valida = false, KeyId = keyId, Detalle = detalle };
    }
}
