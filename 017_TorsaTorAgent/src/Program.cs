using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using TorsaTor.Core;
using TorsaTor.Desktop;

namespace TorsaTor.Agent
{
    internal static class Program
    {
        // Si la entrega al residente ya falló, los procesos hijos (la copia local)
        // no la vuelven a intentar. Va por el entorno, que heredan.
        private const string SkipForwardVariable = "TORSATOR_SIN_RESIDENTE";

        [STAThread]
        private static void Main(string[] args)
        {
            // Antes que nada el registro, para que quede constancia de cualquier fallo posterior.
            AgentLog.Use("agent");
            AppDomain.CurrentDomain.UnhandledException += (_, e) => Crashed(e.ExceptionObject as Exception);
            System.Windows.Forms.Application.ThreadException += (_, e) => Crashed(e.Exception);
            try
            {
                Run(args);
            }
            catch (Exception ex)
            {
                Crashed(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] // que las bibliotecas se carguen al entrar, dentro del try de Main
        private static void Run(string[] args)
        {
            using (var process = Process.GetCurrentProcess())
            {
                AgentLog.Write($"Inicio: {ExePath} (pid {process.Id}, sesion {process.SessionId}, usuario {Environment.UserName}, solicitud {args.Contains("--request")}, bandeja {args.Contains("--tray")})");
            }
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            AgentLaunch launch;
            try
            {
                launch = AgentLaunch.Parse(args);
            }
            catch (ArgumentException ex)
            {
                Fail(ex.Message, AgentExitCode.InvalidUsage, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            using var single = new Mutex(true, "Local\\TorsaTor.Agent", out var first);
            // Mono no comparte el Mutex con nombre entre procesos fuera de Windows.
            var unix = Environment.OSVersion.Platform == PlatformID.Unix;
            using var unixLock = unix ? UnixInstanceLock.TryTake("TorsaTor.Agent." + Environment.UserName) : null;
            if (unix && unixLock is null) first = false;
            if (!first)
            {
                // En la bandeja no hay segunda vuelta: el residente ya está.
                if (launch.Tray)
                {
                    Environment.ExitCode = (int)AgentExitCode.AlreadyRunning;
                    return;
                }
                // La entrega solo vale con un residente abierto de la misma sesión;
                // es una tubería y regresa rápido.
                if (Environment.GetEnvironmentVariable(SkipForwardVariable) != "1" && LaunchPipe.TryForward(args))
                {
                    AgentLog.Write("Solicitud entregada al Agent residente.");
                    Environment.ExitCode = (int)AgentExitCode.Forwarded;
                    return;
                }
                if (!launch.Request)
                {
                    Fail("Ya hay una solicitud de soporte abierta en este equipo. Use esa ventana.", AgentExitCode.AlreadyRunning, System.Windows.Forms.MessageBoxIcon.Information);
                    return;
                }
                // Una solicitud que el residente no aceptó la atiende esta ventana.
                AgentLog.Write("No se pudo entregar al Agent residente; esta ventana atiende la solicitud.");
                System.Environment.SetEnvironmentVariable(SkipForwardVariable, "1");
            }
            if (!launch.Tray && TryRelocate(args, single, first))
            {
                // La copia local ya corre; este proceso soltó el mutex antes de arrancarla.
                return;
            }
            ShowDesk(args, launch, first);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] // que las bibliotecas se carguen al entrar, dentro del try de Main
        private static void ShowDesk(string[] args, AgentLaunch launch, bool first)
        {
            DesktopApplication.Initialize();
            AgentConfiguration configuration;
            try
            {
                configuration = AgentConfiguration.Load(Path.Combine(AppContext.BaseDirectory, "agent.json"));
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidDataException)
            {
                if (!launch.Tray)
                {
                    Fail(ex.Message, AgentExitCode.InvalidConfiguration, System.Windows.Forms.MessageBoxIcon.Error);
                }
                else
                {
                    Environment.ExitCode = (int)AgentExitCode.InvalidConfiguration;
                }
                return;
            }
            using var form = new DeskForm(true, configuration.ServerUrl, configuration.EnrollmentKey, launch);
            using var stopPipe = new CancellationTokenSource();
            if (first) form.HandleCreated += (_, _) => LaunchPipe.ServeAsync(l => form.BeginInvoke((Action)(() => form.HandleForwardedLaunch(l))), stopPipe.Token);
            using var icon = launch.Tray ? Tray(form) : null;
            DesktopApplication.Run(form, args);
            // Parar el aceptador de la tubería con el Desk aún sin liberar.
            stopPipe.Cancel();
            Environment.ExitCode = (int)form.Outcome;
            AgentLog.Write($"Fin: {form.Outcome}");
        }

        // El ensamblado de entrada y no el módulo del proceso, que con Mono es el propio mono.
        private static string ExePath => System.Reflection.Assembly.GetEntryAssembly().Location;

        /// <summary>Si la carpeta de origen lo requiere, copia el Agent a la carpeta
        /// local del usuario, limpia las copias viejas y sigue desde allí en otro
        /// proceso. Si falla, se sigue desde la carpeta de origen.</summary>
        private static bool TryRelocate(string[] args, Mutex single, bool ownsLock)
        {
            var source = Path.GetDirectoryName(ExePath);
            if (!AgentRelocation.Applies(source)) return false;
            var released = false;
            try
            {
                var folder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "TorsaTor", "Agent");
                var target = AgentRelocation.Prepare(source, folder);
                AgentRelocation.CleanOld(folder, target);
                // Soltarlo antes de arrancar la copia, para que ella lo tome.
                if (ownsLock)
                {
                    single.ReleaseMutex();
                    released = true;
                }
                // La copia sigue sola; aquí solo se suelta su manejador.
                using (AgentRelocation.Start(target, Path.GetFileName(ExePath), args))
                {
                }
                AgentLog.Write("Continua desde la copia local: " + target);
                Environment.ExitCode = (int)AgentExitCode.Relocated;
                return true;
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidDataException or InvalidOperationException or Win32Exception)
            {
                // Sin copia local se sigue desde la carpeta de origen, con el mutex recuperado.
                AgentLog.Write("No se pudo usar la copia local: " + ex);
                if (released)
                {
                    single.WaitOne(0);
                }
                return false;
            }
        }

        /// <summary>Residente sin ventana a la vista: fuera de la barra de tareas, y al
        /// cerrar el usuario la ventana el Desk se oculta en vez de cerrar el proceso.</summary>
        private static System.Windows.Forms.NotifyIcon Tray(DeskForm form)
        {
            var icon = new System.Windows.Forms.NotifyIcon
            {
                Icon = System.Drawing.Icon.ExtractAssociatedIcon(ExePath) ?? System.Drawing.SystemIcons.Application,
                Text = "TorsaTor · soporte remoto",
                Visible = true
            };
            icon.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            icon.ContextMenuStrip.Items.Add("Solicitar soporte", null, (_, _) => form.HandleForwardedLaunch(new AgentLaunch(true, null, null, null, false)));
            icon.ContextMenuStrip.Items.Add("Abrir TorsaTor", null, (_, _) => form.HandleForwardedLaunch(AgentLaunch.Manual));
            icon.DoubleClick += (_, _) => form.HandleForwardedLaunch(AgentLaunch.Manual);
            form.Opacity = 0;
            form.ShowInTaskbar = false;
            form.Shown += (_, _) => form.Hide();
            form.FormClosing += (_, e) =>
            {
                if (e.CloseReason != System.Windows.Forms.CloseReason.UserClosing) return;
                e.Cancel = true;
                form.Hide();
            };
            return icon;
        }

        private static void Fail(string message, AgentExitCode code, System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Hand)
        {
            AgentLog.Write($"Aviso ({code}): {message}");
            System.Windows.Forms.MessageBox.Show(message, "TorsaTor Agent", System.Windows.Forms.MessageBoxButtons.OK, icon);
            Environment.ExitCode = (int)code;
        }

        private static void Crashed(Exception ex)
        {
            AgentLog.Write("ERROR no controlado: " + ex);
            Environment.ExitCode = (int)AgentExitCode.UnexpectedError;
            try
            {
                System.Windows.Forms.MessageBox.Show("No se pudo abrir el soporte remoto.\r\n\r\nDetalle en: " + AgentLog.Folder, "TorsaTor Agent", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
            catch (InvalidOperationException)
            {
                // Sin escritorio interactivo no hay ventana posible: solo queda el código y el registro.
            }
            Environment.Exit((int)AgentExitCode.UnexpectedError);
        }
    }
}
