/*
 * Shape of the manifest.json carried inside a downloaded package: schema number, product, channel
 * and version identity, signature fields, and the declared files with size and sha256.
 * ManifestValidator.ValidarPaquete checks the schema, product, channel and version against the
 * feed's announcement.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZalvaDex.Core;

public sealed class PackageManifest
{
    public int SchemaVersion { get; set; }
    public string? Product { get; set; }
    public string? Channel { get; set; }
    public string? Version { get; set; }
    public DateTime? PublishedAtUtc { get; set; }
    public string? EntryExecutable { get; set; }
    public string? HealthCheckMode { get; set; }
    public string? MinimumUpdaterVersion { get; set; }
    public string? ReleaseNotes { get; set; }

    /// <summary>
    /// These JSON names match ManifestSigner's CampoAlgoritmo, CampoKeyId and CampoFirma constants.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("signatureAlgorithm")]
    public string? SignatureAlgorithm { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("signatureKeyId")]
    public string? SignatureKeyId { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("signature")]
    public string? Signature { get; set; }
    /// <summary>
    /// Starts empty, so a missing key gives no entries; ValidarPaquete still rejects a null or
    /// empty list.
    /// </summary>
    public List<PackageFileEntry> Files { get; set; } = new();
    public List<string> Deletions { get; set; } = new();
    public List<string> ObsoletePatterns { get; set; } = new();
}

public sealed class PackageFileEntry
{
    public string? Path { get; set; }
    public long Size { get; set; }
    public string? Sha256 { get; set; }
}
