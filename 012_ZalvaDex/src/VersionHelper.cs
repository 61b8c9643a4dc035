/*
 * Reads and writes a single VersionActual=value line in a plain-text config file, and decides
 * whether a remote version string counts as newer than the local one.
 */
using Microsoft.Extensions.Logging;

namespace ZalvaDex;

public sealed class VersionHelper
{
    private readonly ILogger<VersionHelper> _log;
    public VersionHelper(ILogger<VersionHelper> log) { _log = log; }

    /// <summary>
    /// Returns the text after '=' on the first trimmed line starting with VersionActual. A missing
    /// file, no such line, or a read error all give "0.0.0".
    /// </summary>
    public string LeerVersionLocal(string rutaCfg)
    {
        try
        {
            if (!File.Exists(rutaCfg)) return "0.0.0";
            foreach (var linea in File.ReadAllLines(rutaCfg))
            {
                var t = linea.Trim();
                if (t.StartsWith("VersionActual", StringComparison.OrdinalIgnoreCase))
                {
                    var idx = t.IndexOf('=');
                    if (idx > 0) return t[(idx + 1)..].Trim();
                }
            }
        }
        catch (Exception ex) { _log.LogWarning(ex, "No se pudo leer la version local desde {RutaCfg}. Se usara 0.0.0.", rutaCfg); }
        return "0.0.0";
    }

    /// <summary>
    /// Only the first matching line is replaced, and the line is appended if none exists. Other
    /// lines are kept, and write errors are logged and rethrown.
    /// </summary>
    public void EscribirVersionLocal(string rutaCfg, string nueva)
    {
        try
        {
            var lineas = File.Exists(rutaCfg) ? new List<string>(File.ReadAllLines(rutaCfg)) : new List<string>();
            bool reemplazada = false;
            for (int i = 0; i < lineas.Count; i++)
            {
                if (lineas[i].TrimStart().StartsWith("VersionActual", StringComparison.OrdinalIgnoreCase))
                {
                    lineas[i] = $"VersionActual={nueva}"; reemplazada = true; break;
                }
            }
            if (!reemplazada) lineas.Add($"VersionActual={nueva}");
            var dir = Path.GetDirectoryName(rutaCfg);
             // Creates the parent folder so that writing to a new location does not fail.
             if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllLines(rutaCfg, lineas);
        }
        catch (Exception ex) { _log.LogError(ex, "No se pudo escribir la version {Version} en {RutaCfg}.", nueva, rutaCfg); throw; }
    }

    /// <summary>
    /// When both strings parse as Version, they are compared numerically, so "1.10" is newer than
    /// "1.9". Otherwise any case-insensitive difference counts as newer. An empty remote is never
    /// newer.
    /// </summary>
    public bool EsMasNueva(string local, string remota)
    {
        if (string.IsNullOrWhiteSpace(remota)) return false;
        if (Version.TryParse((local ?? "").Trim(), out var lv) && Version.TryParse(remota.Trim(), out var rv))
            return rv > lv;

        return !string.Equals((local ?? "").Trim(), remota.Trim(), StringComparison.OrdinalIgnoreCase);
    }
}
