/*
 * Deletes old backup directories and stale staging directories under two root folders, skipping
 * any directory in a protected list. Both methods normalize paths to their full form without
 * trailing separators, so protected entries match directory paths case-insensitively. Enumeration
 * and deletion errors are logged and skipped, and each method returns how many directories it
 * removed.
 */
using Microsoft.Extensions.Logging;

namespace ZalvaDex.Core;

public sealed class BackupRetention
{
    private readonly string _carpetaRespaldos;
    private readonly string _carpetaStaging;
    private readonly ILogger _log;

    public BackupRetention(string carpetaRespaldos, string carpetaStaging, ILogger log)
    {
        _carpetaRespaldos = carpetaRespaldos;
        _carpetaStaging = carpetaStaging;
        _log = log;
    }

    /// <summary>
    /// Directories are sorted newest first by creation time, and the newest max are kept. With
    /// conservar 3 and five backups, the two oldest are candidates. With conservar 0, one is still
    /// kept. Protected candidates survive and are not counted.
    /// </summary>
    public int Purgar(int conservar, IEnumerable<string?>? protegidos)
    {
        var max = Math.Max(1, conservar);
        // Null and whitespace entries are dropped before normalizing, so a null list protects
        // nothing.
        var carpetas = protegidos is null
            ? new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            : new HashSet<string>(protegidos.Where(static x => !string.IsNullOrWhiteSpace(x))!.Select(NormalizarRuta)!, StringComparer.OrdinalIgnoreCase);

        if (!Directory.Exists(_carpetaRespaldos))
            return 0;

        List<DirectoryInfo> respaldos;
        try
        {
            respaldos = new DirectoryInfo(_carpetaRespaldos).GetDirectories()
                .OrderByDescending(static x => x.CreationTimeUtc)
                .ToList();
        }
        catch (Exception ex)
        {
            _log.LogWarning(ex, "No se pudo enumerar los respaldos en {Carpeta}.", _carpetaRespaldos);
            return 0;
        }

        var borrados = 0;
        foreach (var respaldo in respaldos.Skip(max))
        {
            if (carpetas.Contains(NormalizarRuta(respaldo.FullName)))
            {
                _log.LogInformation("Respaldo {Carpeta} conservado: pertenece a una operacion abierta o pendiente.", respaldo.Name);
                continue;
            }

            try
            {
                respaldo.Delete(recursive: true);
                borrados++;
            }
            catch (Exception ex)
            {
                _log.LogWarning(ex, "No se pudo borrar el respaldo {Carpeta}.", respaldo.FullName);
            }
        }

        if (borrados > 0)
            _log.LogInformation("Limpieza de respaldos: {Borrados} eliminados, {Conservados} conservados.", borrados, Math.Min(max, respaldos.Count));

        return borrados;
    }

    /// <summary>
    /// A directory is removed only if its last write is at least antiguedadMinima old. With one
    /// hour, a directory written 30 minutes ago stays. Unlike Purgar, no minimum count is kept.
    /// </summary>
    public int PurgarStaging(IEnumerable<string?>? protegidos, TimeSpan antiguedadMinima)
    {
        if (!Directory.Exists(_carpetaStaging))
            return 0;

        var carpetas = protegidos is null
            ? new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            : new HashSet<string>(protegidos.Where(static x => !string.IsNullOrWhiteSpace(x))!.Select(NormalizarRuta)!, StringComparer.OrdinalIgnoreCase);

        var borrados = 0;
        var limite = DateTime.UtcNow - antiguedadMinima;

        foreach (var directorio in EnumerarSeguro(_carpetaStaging))
        {
            if (carpetas.Contains(NormalizarRuta(directorio.FullName)))
                continue;
            if (directorio.LastWriteTimeUtc > limite)
                continue;

            try
            {
                directorio.Delete(recursive: true);
                borrados++;
            }
            catch (Exception ex)
            {
                _log.LogWarning(ex, "No se pudo borrar el staging {Carpeta}.", directorio.FullName);
            }
        }

        return borrados;
    }

    private IEnumerable<DirectoryInfo> EnumerarSeguro(string carpeta)
    {
        try { return new DirectoryInfo(carpeta).GetDirectories(); }
        catch (Exception ex)
        {
            _log.LogWarning(ex, "No se pudo enumerar {Carpeta}.", carpeta);
            return Array.Empty<DirectoryInfo>();
        }
    }

    /// <summary>
    /// If GetFullPath throws, the path is returned unchanged, so such entries match only by exact
    /// text.
    /// </summary>
    private static string NormalizarRuta(string ruta)
    {
        try { return Path.GetFullPath(ruta).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); }
        catch { return ruta ?? ""; }
    }
}
