using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using TorsaTor.Core;

namespace TorsaTor.Desktop;

/// <summary>
/// Un hilo propio para capturar y aplicar la entrada. En Windows se pasa antes
/// de cada trabajo al escritorio que recibe la entrada (el del usuario, el de
/// bloqueo o el de UAC), porque el hilo de la ventana no puede cambiar de escritorio.
/// </summary>
public sealed class InputDesktopThread
{
    private const uint GenericAll = 0x10000000;
    private readonly BlockingCollection<Action> work = new();
    private IntPtr desktop;

    [DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr OpenInputDesktop(uint flags, bool inherit, uint desiredAccess);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool SetThreadDesktop(IntPtr desktop);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool CloseDesktop(IntPtr desktop);

    public InputDesktopThread()
    {
        new Thread(Loop) { IsBackground = true, Name = "TorsaTor escritorio de entrada" }.Start();
    }

    public void Post(Action action) => work.Add(action);

    public Task<T> Run<T>(Func<T> function)
    {
        var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Post(() =>
        {
            try { result.SetResult(function()); }
            catch (Exception ex) { result.SetException(ex); }
        });
        return result.Task;
    }

    private void Loop()
    {
        foreach (var action in work.GetConsumingEnumerable())
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT) FollowInputDesktop();
            try { action(); }
            catch (Exception ex) { AgentLog.Write("No se aplicó la entrada: " + ex.GetType().Name + ": " + ex.Message); }
        }
    }

    // Sin permiso sobre el escritorio nuevo (p. ej. sin ser SYSTEM) se sigue en el actual.
    private void FollowInputDesktop()
    {
        var input = OpenInputDesktop(0, false, GenericAll);
        if (input == IntPtr.Zero) return;
        if (!SetThreadDesktop(input))
        {
            CloseDesktop(input);
            return;
        }
        if (desktop != IntPtr.Zero) CloseDesktop(desktop);
        desktop = input;
    }
}
