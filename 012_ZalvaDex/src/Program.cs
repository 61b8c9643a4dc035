/*
 * Runs a command-line mode from ModosConsola and exits with its code if one matched. Otherwise it
 * rejects a manual start with code 3, unless the process runs as a Windows service or was given
 * --consola. It then builds the hosted updater service and hooks fatal and unobserved exceptions
 * into the shared diagnostics writer before running the host.
 */
using System.Text.Json;
using ZalvaDex;
using ZalvaDex.Core;

// Modes are checked before the manual-run rejection, so a mode such as --verificar-instalacion
// works from a shell without --consola. Null means no mode matched, including when there are no
// args.
var codigoConsola = ModosConsola.Intentar(args);
if (codigoConsola.HasValue) return codigoConsola.Value;

if (ModosConsola.DebeRechazarEjecucionManual(
        Microsoft.Extensions.Hosting.WindowsServices.WindowsServiceHelpers.IsWindowsService(), args))
    return ModosConsola.RechazarEjecucionManual();

// --consola is removed so it never reaches the host's command-line configuration.
args = ModosConsola.SinBanderaConsola(args);

var builder = Host.CreateApplicationBuilder(args);
builder.Services.Configure<UpdaterOptions>(
    builder.Configuration.GetSection("Updater"));
builder.Services.AddSingleton<IManifestAuthenticityValidator,
    EcdsaManifestAuthenticityValidator>();
builder.Services.AddSingleton(sp => new UpdaterDiagnosticWriter(
    sp.GetRequiredService<Microsoft.Extensions.Options.IOptions<UpdaterOptions>>().Value));
builder.Services.AddSingleton<Microsoft.Extensions.Logging.ILoggerProvider, UpdaterDiagnosticLoggerProvider>();
builder.Services.AddSingleton<VersionHelper>();
builder.Services.AddSingleton<SessionLauncher>();
builder.Services.AddSingleton<UpdateService>();
builder.Services.AddHostedService<Worker>();
builder.Services.AddWindowsService(o => { o.ServiceName = "BradarenUpdater"; });
var host = builder.Build();
// Resolved once after Build, so every handler below reports through this same writer instance.
var diagnostics = host.Services.GetRequiredService<UpdaterDiagnosticWriter>();
AppDomain.CurrentDomain.UnhandledException += (_, eventArgs) =>
{
    var ex = eventArgs.ExceptionObject as Exception
        ?? new Exception(
            "Excepcion no administrada sin objeto Exception: "
            + Convert.ToString(eventArgs.ExceptionObject));
    diagnostics.Reportar(
        Microsoft.Extensions.Logging.LogLevel.Critical,
        "ZalvaDex.Program",
        new Microsoft.Extensions.Logging.EventId(9001, "AppDomain.UnhandledException"),
        "Excepcion fatal no controlada en el servicio de actualizacion.",
        ex,
        clave: "UPDATER_FATAL");
};
TaskScheduler.UnobservedTaskException += (_, eventArgs) =>
{
    diagnostics.Reportar(
        Microsoft.Extensions.Logging.LogLevel.Error,
        "ZalvaDex.Program",
        new Microsoft.Extensions.Logging.EventId(9002, "TaskScheduler.UnobservedTaskException"),
        "Una tarea del servicio fallo sin ser observada.",
        eventArgs.Exception,
        clave: "UPDATER_TAREA_NO_OBSERVADA");
    // Marking it observed stops the runtime from escalating the exception after it has been
    // logged.
    eventArgs.SetObserved();
};
try
{
    host.Run();
}
catch (Exception ex)
{
    diagnostics.Reportar(
        Microsoft.Extensions.Logging.LogLevel.Critical,
        "ZalvaDex.Program",
        new Microsoft.Extensions.Logging.EventId(9003, "Host.Run"),
        "El host del servicio de actualizacion termino por una excepcion.",
        ex,
        clave: "UPDATER_HOST_FATAL");
    // Rethrowing after the report makes the process end with a failure instead of reaching the
    // normal exit code 0.
    throw;
}
return 0;
