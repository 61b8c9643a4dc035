/*
 * Serves the updater's named pipe, one request line and one reply line per connection.
 * EscucharAsync keeps creating server instances, waits for a client and hands each connection to
 * AtenderAsync on the thread pool, so clients can be served concurrently. AtenderAsync reads one
 * line, gets the reply from ResponderAsync, writes it and disposes the stream. ResponderAsync maps
 * each command to UpdateService or the diagnostic writer. For APPLY and ROLLBACK it validates
 * synchronously, replies at once and runs the operation in the background, disposing the
 * validation when that work ends.
 */
using System.IO.Pipes;
using System.Security.Principal;
using System.Text;
using System.Text.Json;
using ZalvaDex.Core;

namespace ZalvaDex;

/// <summary>
/// Pipe local del servicio (<c>Updater:NombrePipe</c>): una linea de orden y una de respuesta, en UTF-8.
/// STATUS, STATUSJSON, CHECK, APPLY, ROLLBACK y DIAGACK &lt;guid,guid...&gt;.
/// </summary>
public sealed class PipeServer
{
    private readonly UpdaterOptions _opt;
    private readonly UpdateService _svc;
    private readonly UpdaterDiagnosticWriter _diagnostics;
    private readonly ILogger _log;

    public PipeServer(UpdaterOptions opt, UpdateService svc, UpdaterDiagnosticWriter diagnostics, ILogger log)
    {
        _opt = opt;
        _svc = svc;
        _diagnostics = diagnostics;
        _log = log;
    }

    /// <summary>Atiende conexiones hasta que se cancela; cada una en su propia tarea.</summary>
    public async Task EscucharAsync(CancellationToken ct)
    {
        // Each pass creates a fresh instance, because a server stream handles a single client.
        while (!ct.IsCancellationRequested)
        {
            NamedPipeServerStream servidor;
            try
            {
                servidor = Crear();
                await servidor.WaitForConnectionAsync(ct);
            }
            catch (OperationCanceledException)
            {
                // Cancellation during creation or while waiting for a client ends the loop.
                break;
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "No se pudo abrir el pipe {Pipe}.", _opt.NombrePipe);
                // After a failure it waits one second before retrying. A cancellation during that
                // wait also ends the loop.
                try { await Task.Delay(TimeSpan.FromSeconds(1), ct); } catch (OperationCanceledException) { break; }
                continue;
            }
            // The stream is not awaited here. AtenderAsync owns it from this point and disposes
            // it.
            _ = Task.Run(() => AtenderAsync(servidor, ct), ct);
        }
    }

    private async Task AtenderAsync(NamedPipeServerStream servidor, CancellationToken ct)
    {
        using (servidor)
        {
            try
            {
                // BOM detection is off, and leaveOpen lets the outer using be the only thing that
                // disposes the pipe.
                var lector = new StreamReader(servidor, Encoding.UTF8, false, 1024, leaveOpen: true);
                var linea = await lector.ReadLineAsync(ct);
                // When the client closes without sending a line, the order is "", which ends in
                // ERROR CMD_DESCONOCIDO.
                var respuesta = await ResponderAsync(linea?.Trim() ?? "", ct);
                // The encoding writes no BOM, so the client reads only the reply text.
                var escritor = new StreamWriter(servidor, new UTF8Encoding(false), 1024, leaveOpen: true) { AutoFlush = true };
                await escritor.WriteLineAsync(respuesta);
                // On Windows this waits until the client has read the reply before the stream is
                // disposed.
                if (OperatingSystem.IsWindows()) servidor.WaitForPipeDrain();
            }
            catch (Exception ex) when (ex is IOException or OperationCanceledException or ObjectDisposedException)
            {
                // El cliente se fue o el servicio se detiene.
            }
            catch (Exception ex)
            {
                _log.LogWarning(ex, "Fallo atendiendo una orden del pipe.");
            }
        }
    }

    /// <summary>Respuesta de una linea para una orden.</summary>
    public async Task<string> ResponderAsync(string orden, CancellationToken ct)
    {
        // The command is the text before the first space, made upper case. For example, "diagack
        // a,b" gives the command "DIAGACK" and the argument "a,b".
        var espacio = orden.IndexOf(' ');
        var comando = (espacio < 0 ? orden : orden.Substring(0, espacio)).ToUpperInvariant();
        var argumento = espacio < 0 ? "" : orden.Substring(espacio + 1).Trim();
        switch (comando)
        {
            case "STATUS":
                // Returns "LISTO <version>" when a staged package is ready, otherwise "ACTIVO
                // <local version>". Estado also rewrites the persisted state.
                return _svc.HayStagingListo(out var lista, out _) ? "LISTO " + lista : "ACTIVO " + _svc.Estado().VersionLocal;
            case "STATUSJSON":
                return JsonSerializer.Serialize(_svc.Estado());
            case "CHECK":
                // Runs a full check and may download the package before replying, so the reply can
                // take as long as the download.
                return RespuestaCheck(await _svc.RevisarYDescargarAsync(ct));
            case "APPLY":
            {
                // An accepted validation holds the installation lock and the .aplicando signal
                // until it is disposed.
                var validacion = _svc.ValidarAplicacion();
                if (!validacion.Aceptada)
                {
                    // A rejected validation is disposed at once. Any result other than the two
                    // named ones maps to OPERACION_EN_CURSO.
                    validacion.Dispose();
                    return validacion.Resultado switch
                    {
                        ResultadoValidacionAplicacion.NadaQueAplicar => "OK NADA_QUE_APLICAR",
                        ResultadoValidacionAplicacion.RequiereIntervencion => "ERROR REQUIERE_INTERVENCION",
                        _ => "ERROR OPERACION_EN_CURSO",
                    };
                }
                // Se responde antes de aplicar: el cliente se cierra para liberar sus archivos.
                _ = Task.Run(async () =>
                {
                    // The validation, and with it the lock and the signal, is released only after
                    // AplicarValidadaAsync finishes.
                    using (validacion) await _svc.AplicarValidadaAsync(validacion, ct);
                }, ct);
                return "OK " + validacion.Version;
            }
            case "ROLLBACK":
            {
                // The same pattern as APPLY: validate and lock now, reply, then roll back in the
                // background.
                var validacion = _svc.ValidarRegresion();
                if (!validacion.Aceptada)
                {
                    validacion.Dispose();
                    return "ERROR " + validacion.Resultado switch
                    {
                        ResultadoValidacionRegresion.SinVersionAnterior => "SIN_VERSION_ANTERIOR",
                        ResultadoValidacionRegresion.InstalacionModificada => "INSTALACION_MODIFICADA",
                        ResultadoValidacionRegresion.RequiereIntervencion => "REQUIERE_INTERVENCION",
                        _ => "OPERACION_EN_CURSO",
                    };
                }
                _ = Task.Run(async () =>
                {
                    // Disposing here releases the lock taken by ValidarRegresion once the rollback
                    // ends.
                    using (validacion) await _svc.RegresarAsync(validacion, ct);
                }, ct);
                return "OK ACEPTADO";
            }
            case "DIAGACK":
            {
                // Ids are comma-separated, and empty items are dropped.
                var ids = argumento.Split([','], StringSplitOptions.RemoveEmptyEntries);
                // An id counts only if it parses as a GUID and ConfirmarRecepcion returns true for
                // it.
                var confirmados = ids.Count(i => Guid.TryParse(i.Trim(), out var g) && _diagnostics.ConfirmarRecepcion(g));
                // Every id must be confirmed. "a,b" with one bad id gives ERROR
                // DIAGACK_INCOMPLETO, and so does an empty argument.
                return ids.Length > 0 && confirmados == ids.Length ? "OK " + confirmados : "ERROR DIAGACK_INCOMPLETO";
            }
            default:
                return "ERROR CMD_DESCONOCIDO";
        }
    }

    /// <summary>
    /// A new version gives "OK LISTO". Up-to-date and downgrade codes are OK replies, with the
    /// downgrade reply carrying both versions. Other legitimate no-news results are OK with their
    /// code, and anything else is ERROR with the code.
    /// </summary>
    private static string RespuestaCheck(CheckResult r)
    {
        if (r.HayNovedad) return "OK LISTO " + r.Version;
        return r.Codigo switch
        {
            UpdateErrorCodes.AlDia => "OK AL_DIA " + r.VersionLocal,
            UpdateErrorCodes.Downgrade => $"OK AL_DIA_DISTINTA {r.VersionLocal} {r.VersionServidor}",
            _ when r.SinNovedadLegitima => "OK SIN_NOVEDAD " + r.Codigo,
            _ => "ERROR " + r.Codigo,
        };
    }

    /// <summary>
    /// Authenticated users get read/write and LocalSystem gets full control. With the maximum
    /// instance count, several connections can be open at once. Byte mode is used, and the 0 buffer
    /// sizes leave sizing to the system.
    /// </summary>
    private NamedPipeServerStream Crear()
    {
        var seguridad = new PipeSecurity();
        seguridad.AddAccessRule(new PipeAccessRule(
            new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null),
            PipeAccessRights.ReadWrite, System.Security.AccessControl.AccessControlType.Allow));
        seguridad.AddAccessRule(new PipeAccessRule(
            new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
            PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
        return NamedPipeServerStreamAcl.Create(_opt.NombrePipe, PipeDirection.InOut,
            NamedPipeServerStream.MaxAllowedServerInstances,
            PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 0, 0, seguridad);
    }
}
