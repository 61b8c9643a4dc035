using System;
using System.IO;
using System.Runtime.InteropServices;

namespace TorsaTor.Agent
{
    /// <summary>Fuera de Windows el Mutex con nombre de Mono no se ve entre procesos: la
    /// instancia única se toma con flock sobre un archivo de la carpeta temporal, que el
    /// sistema suelta al terminar el proceso.</summary>
    internal static class UnixInstanceLock
    {
        private const int LockExclusive = 2, LockNonBlocking = 4;

        [DllImport("libc", SetLastError = true)]
        private static extern int flock(IntPtr fd, int operation);

        /// <summary>El archivo abierto mientras dure la instancia, o null si otra lo tiene.</summary>
        public static FileStream TryTake(string name)
        {
            var stream = new FileStream(Path.Combine(Path.GetTempPath(), name + ".lock"),
                FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            if (flock(stream.SafeFileHandle.DangerousGetHandle(), LockExclusive | LockNonBlocking) == 0) return stream;
            stream.Dispose();
            return null;
        }
    }
}
