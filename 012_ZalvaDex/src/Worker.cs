/*
 * Runs the updater's hosted-service loop. It logs the configuration, records the start, and runs
 * startup recovery. It then launches the pipe server and an apply monitor in the background and
 * repeats check-and-download on a timer until cancellation. Failures in each stage are logged and
 * the loop continues; only cancellation stops it.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;

namespace ZalvaDex;

using Microsoft.Extensions.Logging;

public class Worker : BackgroundService
{
    private readonly UpdaterOptions _opt;
    private readonly UpdateService _svc;
    private readonly UpdaterDiagnosticWriter _diagnostics;
    private readonly ILogger<Worker> _log;

    public Worker(IOptions<UpdaterOptions> opt, UpdateService svc, UpdaterDiagnosticWriter diagnostics, ILogger<Worker> log)
    {
        _opt = opt.Value; _svc = svc; _diagnostics = diagnostics; _log = log;
    }

    protected override async Task ExecuteAsync(CancellationToken ct)
    {
        _log.LogInformation("Bradaren Updater iniciado. App={App} Host={Host} Canal={Canal} Producto={Producto} Intervalo={Min}min Gestionados=[{Exes}] IdEquipo={IdEquipo}",
            _opt.CarpetaApp, _opt.BaseUrl, _opt.Canal, _opt.Producto, _opt.IntervaloMinutos, string.Join(",", _opt.ExesEfectivos), Core.IdentidadEquipo.Id);

        // A failure here is logged as critical, but startup continues.
        try { _svc.RegistrarArranque(); }
        catch (Exception ex) { _log.LogCritical(ex, "El servicio NO puede escribir en {Carpeta}. Sin eso no descarga ni aplica actualizaciones. Repare los permisos ejecutando el instalador como administrador con /REPARAR=si.", _opt.CarpetaEstado); }

        try
        {
            // Recovery runs before the pipe server and the apply monitor are started. A failure
            // here is logged and does not stop the service.
            var recovery = _svc.RecuperarAlArrancar(ct);
            if (recovery.HabiaOperacionAbierta)
                _log.LogWarning("Recuperacion de arranque: Estado={Estado} Recuperada={Recuperada} Intervencion={Intervencion} Detalle={Detalle}",
                    recovery.EstadoEncontrado, recovery.Recuperada, recovery.RequiereIntervencion, recovery.Detalle);
        }
        catch (Exception ex) { _log.LogCritical(ex, "Fallo la recuperacion de arranque del updater."); }

        var pipe = new PipeServer(_opt, _svc, _diagnostics, _log);
        // Both tasks are started without being awaited, so their exceptions are not observed here.
        // Each loop handles its own errors.
        _ = Task.Run(() => pipe.EscucharAsync(ct), ct);
        _ = Task.Run(() => MonitorAplicarAsync(ct), ct);

        // The interval is at least one minute. The first check runs at once, before the first
        // tick.
        using var timer = new PeriodicTimer(TimeSpan.FromMinutes(Math.Max(1, _opt.IntervaloMinutos)));
        while (!ct.IsCancellationRequested)
        {
            try { await _svc.RevisarYDescargarAsync(ct); }
            catch (OperationCanceledException) { break; }
            catch (Exception ex) { _log.LogWarning(ex, "Fallo en la revision de version."); }

            if (!await SeguroWaitAsync(timer, ct)) break;
        }
    }

    private async Task MonitorAplicarAsync(CancellationToken ct)
    {
        // The wait is at least 10 seconds, so a setting of 3 becomes 10.
        var espera = TimeSpan.FromSeconds(Math.Max(10, _opt.IntervaloAplicarSegundos));
        while (!ct.IsCancellationRequested)
        {
            try
            {
                // Applying is attempted only when a staged update is reported ready.
                if (_svc.HayStagingListo(out _, out _))
                    await _svc.AplicarAsync(false, ct);
            }
            catch (OperationCanceledException) { break; }
            catch (Exception ex) { _log.LogWarning(ex, "Fallo en el monitor de aplicacion."); }

            try { await _svc.EsperarCierreOIntervaloAsync(espera, ct); }
            catch (OperationCanceledException) { break; }
            catch (Exception ex)
            {
                _log.LogWarning(ex, "Fallo la espera del monitor de aplicacion.");
                // Falls back to a plain delay. Any exception from it, including cancellation, ends
                // the monitor.
                try { await Task.Delay(espera, ct); } catch { break; }
            }
        }
    }

    /// <summary>
    /// Turns cancellation into false so the main loop exits through its break instead of throwing.
    /// </summary>
    private static async Task<bool> SeguroWaitAsync(PeriodicTimer timer, CancellationToken ct)
    {
        try { return await timer.WaitForNextTickAsync(ct); }
        catch (OperationCanceledException) { return false; }
    }
}
