using System.Diagnostics;

namespace ZalvaDex;

/// <summary>
/// Arranca, busca y cierra los procesos que el updater gestiona. Fuera de Windows los .exe se
/// arrancan con el mismo runtime de Mono que ejecuta el servicio.
/// </summary>
public sealed class SessionLauncher
{
    private readonly ILogger<SessionLauncher> _log;

    public SessionLauncher(ILogger<SessionLauncher> log) => _log = log;

    /// <summary>Arranca <paramref name="exe"/> en su carpeta. Falso si no existe o no se pudo arrancar.</summary>
    public bool Lanzar(string exe, IEnumerable<string> argumentos)
    {
        if (!File.Exists(exe))
        {
            _log.LogWarning("No existe {Exe}; no se lanza.", exe);
            return false;
        }
        var args = argumentos.Select(a => "\"" + a.Replace("\"", "\\\"") + "\"");
        var inicio = OperatingSystem.IsWindows()
            ? new ProcessStartInfo(exe, string.Join(" ", args))
            : new ProcessStartInfo(Process.GetCurrentProcess().MainModule!.FileName,
                string.Join(" ", new[] { "\"" + exe + "\"" }.Concat(args)));
        inicio.UseShellExecute = false;
        inicio.WorkingDirectory = Path.GetDirectoryName(exe)!;
        try
        {
            using var proceso = Process.Start(inicio);
            return proceso != null;
        }
        catch (Exception ex)
        {
            _log.LogWarning(ex, "No se pudo lanzar {Exe}.", exe);
            return false;
        }
    }

    /// <summary>Procesos en ejecucion con alguno de los nombres dados (sin extension).</summary>
    public List<InstanciaActiva> Instancias(IEnumerable<string> procesos)
    {
        var lista = new List<InstanciaActiva>();
        foreach (var nombre in procesos)
            foreach (var p in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(nombre)))
                using (p)
                {
                    string ruta = null;
                    uint? sesion = null;
                    try { ruta = p.MainModule?.FileName; } catch { }
                    try { sesion = (uint)p.SessionId; } catch { }
                    lista.Add(new InstanciaActiva { Ruta = ruta ?? nombre, Sesion = sesion });
                }
        return lista;
    }

    /// <summary>Pide el cierre de cada proceso y, pasado <paramref name="espera"/>, termina los que sigan vivos.</summary>
    public void Cerrar(IEnumerable<string> procesos, TimeSpan espera)
    {
        foreach (var nombre in procesos)
            foreach (var p in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(nombre)))
                using (p)
                {
                    try
                    {
                        p.CloseMainWindow();
                        if (!p.WaitForExit((int)espera.TotalMilliseconds)) p.Kill();
                    }
                    catch (Exception ex)
                    {
                        _log.LogWarning(ex, "No se pudo cerrar {Proceso} ({Pid}).", nombre, p.Id);
                    }
                }
    }
}
