/*
 * Defines which relative paths an update may write or delete inside the installation, and whether
 * a path crosses a link. Validar turns backslashes into slashes and rejects rooted or drive paths,
 * empty or dot segments, invalid or reserved names, the updater's own top-level folders and exact
 * preserved paths. It then resolves the path against Raiz and requires the result to stay below
 * it. On success it returns both the platform-separator relative form and the absolute form.
 * CadenaSinEnlaces walks from a path up toward Raiz, asking EsReparsePoint at each level.
 */
namespace ZalvaDex.Core;

/// <summary>
/// Reglas de las rutas relativas que un paquete puede tocar dentro de la instalacion: nada fuera de
/// la raiz, nada en las carpetas del propio updater y nada de lo preservado.
/// </summary>
public sealed class PathRules
{
    /// <summary>
    /// Compared only with the first segment, so ".updates/x" is refused but "bin/.updates" is not.
    /// </summary>
    private static readonly string[] CarpetasPropias = [".updates", "_obsoletos"];
    /// <summary>
    /// Compared with the extension removed, so "con.txt" and "LPT1.log" are refused. Only the names
    /// in this list count.
    /// </summary>
    private static readonly string[] NombresReservados =
        ["CON", "PRN", "AUX", "NUL", "COM1", "COM2", "COM3", "COM4", "LPT1", "LPT2", "LPT3"];
    private readonly HashSet<string> _preservados;

    public PathRules(string raiz, string[] preservados)
    {
        // Trailing separators are trimmed, so the prefix test in Validar can append exactly one
        // separator.
        Raiz = Path.GetFullPath(raiz).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        // Stored as slash-separated paths with no leading or trailing slash, ignoring case. For
        // example, "\Updater\appsettings.json" becomes "Updater/appsettings.json".
        _preservados = new HashSet<string>(
            (preservados ?? []).Select(p => p.Replace('\\', '/').Trim('/')), StringComparer.OrdinalIgnoreCase);
    }

    public string Raiz { get; }

    public sealed class Veredicto
    {
        public bool EsValida { get; init; }
        public string Motivo { get; init; }
        public string RutaAbsoluta { get; init; }
        /// <summary>Ruta relativa con el separador de esta plataforma.</summary>
        public string RutaNormalizada { get; init; }
    }

    public Veredicto Validar(string relativa)
    {
        Veredicto No(string motivo) => new() { EsValida = false, Motivo = motivo };

        if (string.IsNullOrWhiteSpace(relativa)) return No("Ruta vacia.");
        var r = relativa.Replace('\\', '/');
        // The colon test catches drive paths such as "C:x" and also names with a stream suffix
        // such as "a.txt:s".
        if (r.StartsWith("/") || r.Contains(':')) return No($"'{relativa}' no es una ruta relativa.");
        var partes = r.Split('/');
        foreach (var parte in partes)
        {
            if (parte.Length == 0 || parte == "." || parte == "..")
                return No($"'{relativa}' tiene segmentos vacios o de navegacion.");
            if (parte.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || parte.IndexOfAny(['<', '>', '"', '|', '?', '*']) >= 0)
                return No($"'{relativa}' tiene caracteres no permitidos.");
            // Segments ending in a dot or a space are refused along with the reserved device
            // names.
            if (parte.EndsWith(".") || parte.EndsWith(" ")
                || NombresReservados.Contains(Path.GetFileNameWithoutExtension(parte), StringComparer.OrdinalIgnoreCase))
                return No($"'{relativa}' usa un nombre reservado.");
        }
        if (CarpetasPropias.Contains(partes[0], StringComparer.OrdinalIgnoreCase))
            return No($"'{relativa}' esta en una carpeta del updater.");
        var unida = string.Join("/", partes);
        // Only an exact whole-path match counts as preserved.
        if (_preservados.Contains(unida)) return No($"'{relativa}' es un archivo preservado de la instalacion.");

        var normalizada = string.Join(Path.DirectorySeparatorChar.ToString(), partes);
        var absoluta = Path.GetFullPath(Path.Combine(Raiz, normalizada));
        // Appending the separator keeps a root of "C:\App" from accepting "C:\App2\x". The test
        // ignores case.
        if (!absoluta.StartsWith(Raiz + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            return No($"'{relativa}' sale de la instalacion.");
        return new Veredicto { EsValida = true, RutaAbsoluta = absoluta, RutaNormalizada = normalizada };
    }

    /// <summary>
    /// Falso si algun componente existente entre la raiz y <paramref name="ruta"/> es un enlace o
    /// reparse point; <paramref name="enlace"/> nombra el primero encontrado.
    /// </summary>
    public bool CadenaSinEnlaces(string ruta, out string enlace)
    {
        enlace = null;
        var actual = Path.GetFullPath(ruta);
        // The loop checks the given path first, then each parent, and stops once the path is
        // shorter than Raiz. Raiz itself is still checked, because its length is equal.
        while (actual.Length >= Raiz.Length)
        {
            if (EsReparsePoint(actual))
            {
                enlace = actual;
                return false;
            }
            var padre = Path.GetDirectoryName(actual);
            // GetDirectoryName returns null or the same value at a filesystem root, which ends the
            // walk.
            if (string.IsNullOrEmpty(padre) || padre == actual) break;
            actual = padre;
        }
        return true;
    }

    public static bool EsReparsePoint(string ruta)
    {
        try
        {
            // A path that does not exist, and any exception while reading attributes, both count
            // as not a reparse point.
            return (File.Exists(ruta) || Directory.Exists(ruta))
                   && File.GetAttributes(ruta).HasFlag(FileAttributes.ReparsePoint);
        }
        catch
        {
            return false;
        }
    }
}
