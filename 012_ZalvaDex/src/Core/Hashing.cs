/*
 * Computes SHA-256 digests of files or streams as lowercase hex and compares hex digests, ignoring
 * case and surrounding whitespace.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace ZalvaDex.Core;

public static class Hashing
{
    public static string Sha256Archivo(string ruta)
    {
        using var sha = SHA256.Create();
        // Read-only with FileShare.Read, so other readers can keep the file open; SequentialScan
        // suits one forward pass.
        using var fs = new FileStream(ruta, FileMode.Open, FileAccess.Read, FileShare.Read, 81920, FileOptions.SequentialScan);
        return Convert.ToHexString(sha.ComputeHash(fs)).ToLowerInvariant();
    }

    public static string Sha256Stream(Stream stream)
    {
        using var sha = SHA256.Create();
        // Hashes from the stream's current position to its end and leaves the stream open for the
        // caller.
        return Convert.ToHexString(sha.ComputeHash(stream)).ToLowerInvariant();
    }

    /// <summary>
    /// Requires exactly 64 hex digits with no trimming, so a padded value fails here.
    /// </summary>
    public static bool EsHexSha256(string? valor) =>
        !string.IsNullOrWhiteSpace(valor) && valor.Length == 64 && valor.All(Uri.IsHexDigit);

    /// <summary>
    /// A null or blank value on either side returns false, so two missing digests never match.
    /// </summary>
    public static bool Coincide(string? a, string? b) =>
        !string.IsNullOrWhiteSpace(a)
        && !string.IsNullOrWhiteSpace(b)
        && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
}
