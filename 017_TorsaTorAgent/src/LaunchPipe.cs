using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TorsaTor.Core;
using Microsoft.Win32.SafeHandles;

namespace TorsaTor.Agent
{
    /// <summary>Una sola instancia: la segunda entrega su trabajo por esta tubería en vez
    /// de abrir otra ventana. El cliente debe estar en la misma sesión.</summary>
    internal static class LaunchPipe
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetNamedPipeClientSessionId(SafePipeHandle pipe, out uint clientSessionId);

        private static int Session => Process.GetCurrentProcess().SessionId;

        /// <summary>Bucle de servidor: cada segunda invocación aporta su trabajo.
        /// Tienen acceso SYSTEM y la cuenta que abrió la primera; los usuarios
        /// interactivos solo pueden leer y escribir.</summary>
        public static async Task ServeAsync(Action<AgentLaunch> onLaunch, CancellationToken ct)
        {
            // Fuera de Windows (Mono) la tubería no admite ACL: queda la del sistema.
            var windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            var security = windows ? new PipeSecurity() : null;
            if (windows)
            {
            security.AddAccessRule(new PipeAccessRule(
                new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.LocalSystemSid, null),
                PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
            security.AddAccessRule(new PipeAccessRule(
                System.Security.Principal.WindowsIdentity.GetCurrent().User,
                PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
            security.AddAccessRule(new PipeAccessRule(
                new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.InteractiveSid, null),
                PipeAccessRights.ReadWrite | PipeAccessRights.Synchronize, System.Security.AccessControl.AccessControlType.Allow));
            }

            while (!ct.IsCancellationRequested)
            {
                try
                {
                    using var pipe = windows
                        ? new NamedPipeServerStream(
                        LaunchForwarding.PipeName(Session),
                        PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 4096, 4096, security)
                        : new NamedPipeServerStream(LaunchForwarding.PipeName(Session),
                        PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 4096, 4096);
                    await pipe.WaitForConnectionAsync(ct);

                    // Sin esto la tubería valdría para todas las sesiones y un
                    // residente de una sesión sin escritorio se quedaría unos Desk
                    // que puede no ver ningún usuario.
                    string reply;
                    if (!TryClientSession(pipe.SafePipeHandle, out var sessionId) || sessionId != Session)
                    {
                        reply = "error: otra sesión";
                    }
                    else
                    {
                        try
                        {
                            // Pocas decenas de bytes y tiene que llegar de inmediato: sin
                            // tope, un cliente que conecte y calle dejaría la tubería
                            // ocupada contra toda invocación.
                            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
                            timeout.CancelAfter(TimeSpan.FromSeconds(3));
                            var line = await ReadLineAsync(pipe, timeout.Token);
                            onLaunch(LaunchForwarding.Decode(line));
                            reply = "ok";
                        }
                        catch (ArgumentException ex)
                        {
                            reply = "error: " + ex.Message;
                        }
                        catch (OperationCanceledException) when (!ct.IsCancellationRequested)
                        {
                            reply = "error: tiempo agotado";
                        }
                    }

                    var answer = Encoding.UTF8.GetBytes(reply + "\n");
                    await pipe.WriteAsync(answer, 0, answer.Length, ct);
                    await pipe.FlushAsync(ct);
                }
                catch (OperationCanceledException) { break; }
                catch (IOException) { await Task.Delay(200); }
                catch (UnauthorizedAccessException) { break; }
            }
        }

        /// <summary>Avisa al residente. False si no hay ninguno que contestar, es de
        /// otra sesión, no acepta o no contesta a tiempo: hay que avisar al usuario.</summary>
        public static bool TryForward(System.Collections.Generic.IReadOnlyList<string> args)
        {
            try
            {
                using var pipe = new NamedPipeClientStream(".", LaunchForwarding.PipeName(Session), PipeDirection.InOut);
                pipe.Connect(10000);
                var message = LaunchForwarding.Encode(args);
                pipe.Write(message, 0, message.Length);
                pipe.Flush();
                using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(3));
                var reply = Encoding.UTF8.GetString(ReadLineAsync(pipe, timeout.Token).GetAwaiter().GetResult()).Trim();
                if (reply != "ok") AgentLog.Write("El Agent residente respondio: " + reply);
                return reply == "ok";
            }
            catch (Exception ex) when (ex is IOException or TimeoutException or UnauthorizedAccessException or OperationCanceledException or ArgumentException)
            {
                AgentLog.Write("No se pudo hablar con el Agent residente: " + ex.GetType().Name + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>Lee hasta el fin de línea, el fin del stream o el tope de
        /// 4096 bytes; un mensaje más largo se rechaza.</summary>
        private static async Task<byte[]> ReadLineAsync(Stream pipe, CancellationToken ct)
        {
            var buffer = new byte[LaunchForwarding.MaxBytes + 1];
            var length = 0;
            while (length < buffer.Length)
            {
                var read = await pipe.ReadAsync(buffer, length, buffer.Length - length, ct);
                if (read == 0) break;
                length += read;
                if (buffer[length - 1] == (byte)'\n') break;
            }
            if (length > LaunchForwarding.MaxBytes) throw new ArgumentException("Mensaje demasiado largo.");
            var line = new byte[length];
            Array.Copy(buffer, line, length);
            return line;
        }

        /// <summary>Sesión del cliente conectado a la tubería.</summary>
        private static bool TryClientSession(SafePipeHandle pipe, out int sessionId)
        {
            // Sin sesiones de Windows no hay a quién preguntar: vale la del nombre de la tubería.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                sessionId = Session;
                return true;
            }
            var ok = GetNamedPipeClientSessionId(pipe, out var session);
            sessionId = (int)session;
            return ok;
        }
    }
}
