namespace TorsaTor.Core;

using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// El Agent se arrancaba de su carpeta para resolver sus dependencias y eso
/// bloqueaba actualizar Comercial mientras corría.
///
/// La salvedad es una copia completa y no solo las dependencias: si no, una de
/// las partes se actualiza y la otra no y se ejecuta una mezcla otra vez.
/// </summary>
public static class AgentRelocation
{
    /// <summary>El paquete activo solo deja este archivo, sin código.</summary>
    public const string MarkerFile = "dependencias-comercial.txt";

    /// <summary>Solo actúa donde el paquete activo no trae las dependencias.</summary>
    public static bool Applies(string agentDir) => File.Exists(Path.Combine(agentDir, MarkerFile));

    /// <summary>Carpeta de Comercial: dos niveles por encima de la del Agent.</summary>
    public static string ComercialRoot(string agentDir) => Path.GetFullPath(Path.Combine(agentDir, "..", ".."));

    /// <summary>
    /// Las dependencias están nombradas a mano en el marcador y no salen de un
    /// listado de la carpeta ni del tamaño: una falta o sobra se nota al probar.
    /// </summary>
    public static string[] Dependencies(string agentDir) => File.ReadAllLines(Path.Combine(agentDir, MarkerFile))
        .Select(x => x.Trim()).Where(x => x.Length > 0 && !x.StartsWith("#", StringComparison.Ordinal))
        .Select(x => Path.GetFileName(x) == x && x.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)
            ? x : throw new InvalidDataException("Nombre no válido en " + MarkerFile + ": " + x))
        .ToArray();

    /// <summary>
    /// Quién es la copia: el paquete y sus dependencias en Comercial. Incluye
    /// tamaño y hora porque una reinstalación cambia ambos lados sin cambiar de
    /// nombre, y sin eso se quedaría la copia de la versión anterior.
    /// </summary>
    public static string Fingerprint(string agentDir, IEnumerable<string> dependencies, string comercialRoot)
    {
        var paquete = Directory.GetFiles(agentDir, "*", SearchOption.AllDirectories)
            .Select(f => new FileInfo(f))
            .Select(f => RelativePath(agentDir, f.FullName) + "|" + f.Length + "|" + f.LastWriteTimeUtc.Ticks);
        var deps = dependencies.Select(d => new FileInfo(Path.Combine(comercialRoot, d)))
            .Select(f => "dep:" + f.Name + "|" + (f.Exists ? f.Length : -1) + "|" + (f.Exists ? f.LastWriteTimeUtc.Ticks : 0L));
        var bytes = Encoding.UTF8.GetBytes(string.Join("\n", paquete.Concat(deps).OrderBy(x => x, StringComparer.OrdinalIgnoreCase)));
        using var sha = SHA256.Create();
        return BitConverter.ToString(sha.ComputeHash(bytes), 0, 8).Replace("-", "").ToLowerInvariant();
    }

    /// <summary>
    /// Devuelve la copia lista, hacia donde relanzar. Si ya está hecha con esa
    /// huella no toca nada: dos arranques no se pisan a medio escribir.
    /// </summary>
    public static string Prepare(string agentDir, string cacheRoot)
    {
        var root = ComercialRoot(agentDir);
        var deps = Dependencies(agentDir);
        foreach (var d in deps)
            if (!File.Exists(Path.Combine(root, d)))
                throw new FileNotFoundException("Falta " + d + " en la carpeta de Comercial (" + root + ").");

        var target = Path.Combine(cacheRoot, Fingerprint(agentDir, deps, root));
        if (Directory.Exists(target)) return target;

        // Se escribe en una carpeta temporal y se mueve al terminar: con que algo
        // falle a la mitad, la copia no queda "lista" y el arranque lo vuelve a hacer.
        var staging = target + ".tmp-" + Guid.NewGuid().ToString("N");
        foreach (var f in Directory.GetFiles(agentDir, "*", SearchOption.AllDirectories))
        {
            var rel = RelativePath(agentDir, f);
            if (string.Equals(rel, MarkerFile, StringComparison.OrdinalIgnoreCase)) continue;
            var dest = Path.Combine(staging, rel);
            Directory.CreateDirectory(Path.GetDirectoryName(dest)!);
            File.Copy(f, dest);
        }
        // Encima del código del cliente y no al revés: esas son las de Comercial.
        foreach (var d in deps) File.Copy(Path.Combine(root, d), Path.Combine(staging, d), true);
        try { Directory.Move(staging, target); }
        catch (IOException)
        {
            // Un solo intento: si el nombre ya existe es que otra copia llegó antes y vale.
            if (!Directory.Exists(target)) throw;
            TryDelete(staging);
        }
        return target;
    }

    /// <summary>
    /// Lo que no se puede borrar porque esa versión sigue corriendo se queda; se
    /// vuelve a intentar cuando no haya nadie encima.
    /// </summary>
    public static void CleanOld(string cacheRoot, string keep)
    {
        if (!Directory.Exists(cacheRoot)) return;
        foreach (var d in Directory.GetDirectories(cacheRoot))
            if (!string.Equals(Path.GetFullPath(d).TrimEnd('\\'), Path.GetFullPath(keep).TrimEnd('\\'), StringComparison.OrdinalIgnoreCase))
                TryDelete(d);
    }

    /// <summary>
    /// Arranca el Agent desde la copia, con <paramref name="folder"/> como
    /// carpeta de trabajo.
    /// </summary>
    public static Process Start(string folder, string exeName, IEnumerable<string> args) => Process.Start(
        new ProcessStartInfo(Path.Combine(folder, exeName), QuoteArguments(args))
        {
            UseShellExecute = false,
            WorkingDirectory = folder
        }) ?? throw new InvalidOperationException("No se pudo iniciar la copia local del Agent.");

    /// <summary>
    /// En la .NET de Framework el argumento va sin tocar y el codificador de C#
    /// no siempre coincide con el que espera windows: una ruta con espacios se
    /// partía y el hijo no recibía los flags.
    /// </summary>
    public static string QuoteArguments(IEnumerable<string> args) => string.Join(" ", args.Select(Quote));

    // Las barras solo se doblan si detrás va una comilla.
    private static string Quote(string value)
    {
        var sb = new StringBuilder("\"");
        var bs = 0;
        foreach (var c in value)
        {
            if (c == '\\') bs++;
            else if (c == '"') { sb.Append('\\', bs * 2 + 1).Append('"'); bs = 0; }
            else { sb.Append('\\', bs).Append(c); bs = 0; }
        }
        return sb.Append('\\', bs * 2).Append('"').ToString();
    }

    private static string RelativePath(string root, string file) =>
        Path.GetFullPath(file).Substring(Path.GetFullPath(root).TrimEnd('\\').Length + 1);

    private static void TryDelete(string dir)
    {
        try { Directory.Delete(dir, true); }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
    }
}
