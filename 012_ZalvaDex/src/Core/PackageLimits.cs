/*
 * Upper bounds for a package: 4 GiB uncompressed (4*1024*1024*1024 bytes) and 20,000 files.
 */
namespace ZalvaDex.Core;

public sealed class PackageLimits
{
    public long MaxTamanoDescomprimidoBytes { get; init; } = 4L * 1024 * 1024 * 1024;

    public int MaxArchivosPaquete { get; init; } = 20_000;
}
