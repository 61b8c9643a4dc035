namespace TorsaTor.Core;


/// <summary>
/// El Agent vive en dos sesiones y sin esto un error en la instancia servicio
/// se perdía: cada una escribe en la carpeta que le corresponde.
/// </summary>
public static class AgentLog
{
    private const long MaxBytesPerDay = 5L * 1024 * 1024;
    private const int KeepDays = 14;
    private static readonly object Gate = new();
    private static string prefix = "agent";

    /// <summary>Carpeta elegida; la sesión 0 no tiene perfil.</summary>
    public static string Folder { get; } = ResolveFolder();

    public static void Use(string filePrefix)
    {
        prefix = filePrefix;
        Clean();
    }

    private static string ResolveFolder() => Path.Combine(
        Environment.GetFolderPath(IsSystem() ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.LocalApplicationData),
        "TorsaTor", "Logs");

    /// <summary>
    /// Una línea con la hora. Un fallo al escribir no detiene al Agent, y pasado
    /// el tope del día se deja de escribir hasta el siguiente.
    /// </summary>
    public static void Write(string message)
    {
        try
        {
            lock (Gate)
            {
                Directory.CreateDirectory(Folder);
                var file = new FileInfo(Path.Combine(Folder, prefix + "-" + DateTime.Now.ToString("yyyy-MM-dd") + ".log"));
                if (file.Exists && file.Length >= MaxBytesPerDay) return;
                File.AppendAllText(file.FullName, DateTime.Now.ToString("HH:mm:ss.fff") + " " + message + Environment.NewLine);
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
    }

    private static bool IsSystem() => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
        .IndexOf("systemprofile", StringComparison.OrdinalIgnoreCase) >= 0;

    private static void Clean()
    {
        try
        {
            if (!Directory.Exists(Folder)) return;
            foreach (var f in Directory.GetFiles(Folder, prefix + "-*.log"))
                if (File.GetLastWriteTime(f) < DateTime.Now.AddDays(-KeepDays)) File.Delete(f);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
    }
}
