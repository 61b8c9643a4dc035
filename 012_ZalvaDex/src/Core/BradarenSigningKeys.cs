/*
 * Holds pinned verification material: elliptic-curve public keys by id, accepted Authenticode
 * thumbprints and a list of binary file names. Buscar finds a key by exact id among Activas, and
 * CrearVerificador turns that key's base64 SubjectPublicKeyInfo into an ECDsa instance.
 */
using System.Security.Cryptography;

namespace ZalvaDex.Core;

public sealed class BradarenSigningKey
{
    public required string KeyId { get; init; }
    public required string SubjectPublicKeyInfoBase64 { get; init; }
    public string? Nota { get; init; }

    /// <summary>
    /// Returns a new instance that the caller must dispose. If the base64 or the key import fails,
    /// the instance is disposed before the exception propagates.
    /// </summary>
    public ECDsa CrearVerificador()
    {
        ECDsa ecdsa = new EcdsaBouncyCastle();
        try { ecdsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(SubjectPublicKeyInfoBase64), out _); return ecdsa; }
        catch { ecdsa.Dispose(); throw; }
    }
}

public static class BradarenSigningKeys
{
    /// <summary>
    /// False only when Activas is empty.
    /// </summary>
    public static bool HayLlaves => Activas.Count > 0;

    /// <summary>
    /// Null or blank ids return null. Matching is ordinal and case-sensitive, so "Bradaren-2026"
    /// finds nothing.
    /// </summary>
    public static BradarenSigningKey? Buscar(string? keyId)
        => string.IsNullOrWhiteSpace(keyId)
            ? null
            : Activas.FirstOrDefault(k => string.Equals(k.KeyId, keyId, StringComparison.Ordinal));

    /// <summary>
    /// A retired key stays in this list, so Buscar still resolves its id.
    /// </summary>
    public static IReadOnlyList<BradarenSigningKey> Activas { get; } = new BradarenSigningKey[]
    {
        // RETIRADA el 2026-09-13: la passphrase de su llave privada se perdio (nunca quedo guardada) y no se puede
        // volver a firmar con ella. Se mantiene aqui solo para poder seguir verificando paquetes ya publicados que la
        // usaron (2026.9.10.0, 2026.9.11.0). Reemplazada por bradaren-2026d3 en 2026.9.13.0.
        new BradarenSigningKey
        {
            KeyId = "bradaren-2026",
            SubjectPublicKeyInfoBase64 = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEHKlZCIuljEngIVJTwJS/0zSNwWD/OC3FDBfa42R9IDUSDqEtkThM7y05KJCLxyMHoAX7+cTHTXq5WDc6V751SQ==",
            Nota = "Generada el 2026-09-11. RETIRADA el 2026-09-13: la passphrase de su llave privada se perdio (nunca quedo guardada) y no se puede volver a firmar con ella. Se mantiene aqui solo para poder seguir verificando paquetes ya publicados que la usaron (2026.9.10.0, 2026.9.11.0)."
        },
        new BradarenSigningKey
        {
            KeyId = "bradaren-2026d3",
            SubjectPublicKeyInfoBase64 = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAERzWnMOMD2pzn4B00DE1wwBmdbSNE0Q7eiqpYXU5AzEZwSNX6xXafRtrSMojbSOdNlsbjLQi2G4SSscTDQXfgXQ==",
            Nota = "Generada el 2026-09-13, en reemplazo de bradaren-2026 (llave privada perdida). Llave vigente de firma de manifiestos desde 2026.9.13.0."
        },
    };

    /// <summary>
    /// Written uppercase with no spaces, the same form Verificar produces before its
    /// case-insensitive comparison.
    /// </summary>
    public static IReadOnlyList<string> HuellasAuthenticode { get; } = new[]
    {
        "B142F7B0639AED47BF65A1BD83806138F25D4399",
    };

    /// <summary>
    /// Bare file names with no folder part.
    /// </summary>
    public static IReadOnlyList<string> BinariosFirmadosExigidos { get; } = new[]
    {
        "Bradaren.exe", "Bradaren2.exe", "Bradaren3.exe", "SignalRBridge.dll",
        "Entidades.Client.dll", "Entidades.Contracts.dll", "BradarenDocs.exe"
    };
}
