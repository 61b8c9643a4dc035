/*
 * Keeps a local disk queue of error diagnostics and sends it to the diagnostics service in
 * batches. Each report is normalized and written as one JSON file under the user's local data
 * folder, and then a background flush starts. The flush reads up to 50 queued files in name order,
 * fills in session data, posts them as one batch whose key is derived from their content, and
 * deletes only the files the service confirms. Before each batch it also copies diagnostics that
 * an updater leaves in a shared machine-wide folder, and acknowledges confirmed ones back over a
 * named pipe. Once per process it imports old local log files as chunked events. All disk access
 * goes through one lock, only one flush runs at a time, and failures are appended to a local
 * envio.log instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public static class DiagnosticoReporter
    {
        /// <summary>
        /// Queue cap: LimpiarCola deletes the oldest files so that, once the new file is written,
        /// at most this many pending files remain.
        /// </summary>
        private const int MaxPendientes = 10000;
        /// <summary>
        /// Number of events taken into the single batch that one FlushPendingAsync call sends.
        /// </summary>
        private const int MaxPorLote = 50;
        /// <summary>
        /// Characters per chunk when historical log files are split into events.
        /// </summary>
        private const int MaxFragmentoLog = 24000;
        /// <summary>
        /// Pending files whose creation time is older than this are deleted by LimpiarCola.
        /// </summary>
        private static readonly TimeSpan Retencion = TimeSpan.FromDays(90);
        /// <summary>
        /// Guards reads, writes, moves and deletes of queue files and the import state file within
        /// this process.
        /// </summary>
        private static readonly object FileGate = new object();
        /// <summary>
        /// Lets only one FlushPendingAsync run at a time, so two flushes never send or delete the
        /// same files.
        /// </summary>
        private static readonly SemaphoreSlim FlushGate = new SemaphoreSlim(1, 1);
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        /// <summary>
        /// Interlocked 0/1 flags: one background flush loop at a time, historical import at most
        /// once per process, and one updater-folder monitor at a time.
        /// </summary>
        private static int _flushEnSegundoPlano;
        private static int _importacionHistoricaIniciada;
        private static int _monitorUpdaterIniciado;

        /// <summary>
        /// Per-user queue folder. Each pending event is one "*.pending.json" file here, alongside
        /// envio.log, legacy-imported.txt and an Invalidos subfolder.
        /// </summary>
        public static string DirectorioPendientes =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Bradaren", "DiagnosticosPendientes");

        /// <summary>
        /// Machine-wide folder from which "&lt;guid&gt;.updater.json" files are imported into the
        /// queue.
        /// </summary>
        public static string DirectorioDiagnosticosUpdaterCompartidos =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Bradaren", "Diagnosticos", "Updater");

        // No lanza excepciones.
        public static string Reportar(LogErrorInputDto input)
        {
            // The event is stored on disk before any network work, so it survives even if sending
            // never happens. The result is the event's GUID, or an empty string if preparing or
            // saving failed.
            try
            {
                var preparado = PrepararNuevo(input);
                Guardar(preparado, null);
                FlushPendingInBackground();
                return preparado.IdEvento;
            }
            catch
            {
                return string.Empty;
            }
        }

        public static string Reportar(string mensaje, string stackTrace, string app, string origen, byte severidad)
        {
            // Wraps the arguments in a DTO. Every other field gets its default in PrepararNuevo.
            return Reportar(new LogErrorInputDto
            {
                Mensaje = mensaje,
                StackTrace = stackTrace,
                App = app,
                Origen = origen,
                Severidad = severidad
            });
        }

        /// <summary>
        /// Starts the send loop without waiting for it. Nothing happens without a diagnostic
        /// session whose company code is positive.
        /// </summary>
        public static void FlushPendingInBackground()
        {
            int codempresa;
            if (!HttpFactory.TryGetDiagnosticSession(out _, out codempresa, out _) || codempresa <= 0)
            {
                return;
            }

            // The monitor has its own start flag, so it is started even when a flush loop is
            // already running.
            IniciarMonitorUpdaterCompartido();

            // Exchange returns the old value. A caller that finds 1 returns at once and leaves its
            // file to the loop that is already running.
            if (Interlocked.Exchange(ref _flushEnSegundoPlano, 1) != 0)
            {
                return;
            }

            // Suppressing flow keeps the caller's execution context, such as async-local values,
            // from being captured by the background task.
            using (ExecutionContext.SuppressFlow())
            {
                _ = Task.Run(async () =>
                {
                    try
                    {
                        ImportarLogsLocalesHistoricosUnaVez();
                        // Loops while the last batch deleted at least one file and files still
                        // remain, pausing 250 ms between batches. A batch that confirms nothing
                        // ends the loop, so a failing service is not hit in a tight loop.
                        while (await FlushPendingAsync().ConfigureAwait(false) > 0 && ContarPendientes() > 0)
                        {
                            await Task.Delay(250).ConfigureAwait(false);
                        }
                    }
                    catch
                    {
                        // El catalogo de errores no debe alterar el flujo de la aplicacion.
                    }
                    finally
                    {
                        // The flag is reset in finally so a later report can start a new loop even
                        // after an exception.
                        Interlocked.Exchange(ref _flushEnSegundoPlano, 0);
                    }
                });
            }
        }

        /// <summary>
        /// Checks the shared updater folder every five minutes and starts a flush when any
        /// "*.updater.json" file is present. Updater diagnostics are therefore sent even when the
        /// application reports nothing itself.
        /// </summary>
        private static void IniciarMonitorUpdaterCompartido()
        {
            if (Interlocked.Exchange(ref _monitorUpdaterIniciado, 1) != 0)
            {
                return;
            }

            _ = Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        await Task.Delay(TimeSpan.FromMinutes(5)).ConfigureAwait(false);
                        // Once the session is gone the loop ends and the flag is cleared in
                        // finally. The next FlushPendingInBackground call made with a session
                        // starts a new monitor.
                        if (!HttpFactory.TryGetDiagnosticSession(out _, out var codempresa, out _) || codempresa <= 0)
                        {
                            break;
                        }

                        try
                        {
                            var directorio = DirectorioDiagnosticosUpdaterCompartidos;
                            if (Directory.Exists(directorio) &&
                                Directory.GetFiles(directorio, "*.updater.json", SearchOption.TopDirectoryOnly).Length > 0)
                            {
                                FlushPendingInBackground();
                            }
                        }
                        catch
                        {
                            // Es un vigilante opcional; cualquier error transitorio se reintenta en el siguiente ciclo.
                        }
                    }
                }
                finally
                {
                    Interlocked.Exchange(ref _monitorUpdaterIniciado, 0);
                }
            });
        }

        /// <summary>
        /// Sends one batch and returns how many queued files the service confirmed and were
        /// deleted. It returns 0 when there is no session, nothing to send, or sending failed.
        /// </summary>
        public static async Task<int> FlushPendingAsync()
        {
            if (!HttpFactory.TryGetDiagnosticSession(out var usuario, out var codempresa, out var empresaAlias) ||
                codempresa <= 0)
            {
                return 0;
            }

            await FlushGate.WaitAsync().ConfigureAwait(false);
            try
            {
                // Updater spool files are copied into the queue first, so they can go in this same
                // batch.
                ImportarDiagnosticosUpdaterCompartidos();
                var seleccion = new List<KeyValuePair<string, LogErrorInputDto>>();
                // File names begin with the client timestamp as yyyyMMddHHmmssfffffff, so name
                // order takes the oldest events first.
                foreach (var file in ObtenerPendientes().Take(MaxPorLote))
                {
                    try
                    {
                        var input = Leer(file);
                        // Null or GUID-less files are moved aside so they don't stay at the head
                        // of the queue on every flush.
                        if (input is null || !Guid.TryParse(input.IdEvento, out _))
                        {
                            MoverInvalido(file);
                            continue;
                        }

                        // Events queued without a session get company, alias and user now. The
                        // file is rewritten only if something changed, so the stored copy matches
                        // what is sent.
                        if (CompletarContextoSesion(input, usuario, codempresa, empresaAlias))
                        {
                            Guardar(input, file);
                        }
                        seleccion.Add(new KeyValuePair<string, LogErrorInputDto>(file, input));
                    }
                    catch (Exception ex)
                    {
                        RegistrarFalloEnvio(ex, file);
                        MoverInvalido(file);
                    }
                }

                if (seleccion.Count == 0)
                {
                    return 0;
                }

                // The batch key is computed from the events themselves, so resending the same
                // unchanged events after a failure reuses the same key.
                var lote = new LogErrorBatchInputDto
                {
                    IdLote = CalcularIdLote(seleccion.Select(x => x.Value)),
                    Eventos = seleccion.Select(x => x.Value).ToList()
                };

                try
                {
                    var respuesta = await ServiceLocator.Diagnostico.LogErrorsAsync(lote).ConfigureAwait(false);
                    // A null answer or Guardado false leaves every file queued for a later flush.
                    if (respuesta is null || !respuesta.Guardado)
                    {
                        return 0;
                    }

                    // Only ids the service lists are deleted, compared ignoring case. Events it
                    // does not confirm stay queued and are sent again later.
                    var confirmados = new HashSet<string>(respuesta.IdsConfirmados ?? new List<string>(), StringComparer.OrdinalIgnoreCase);
                    var eliminados = 0;
                    var updaterConfirmados = new List<Guid>();
                    foreach (var item in seleccion)
                    {
                        if (confirmados.Contains(item.Value.IdEvento))
                        {
                            lock (FileGate)
                            {
                                if (File.Exists(item.Key))
                                {
                                    File.Delete(item.Key);
                                }
                            }

                            // Confirmed events that came from the updater spool are collected so
                            // the updater can be told about them.
                            if (EsDiagnosticoUpdater(item.Value) &&
                                Guid.TryParse(item.Value.IdEvento, out var idUpdaterConfirmado))
                            {
                                updaterConfirmados.Add(idUpdaterConfirmado);
                            }

                            eliminados++;
                        }
                    }

                    // Runs after the local deletes. A failed acknowledgement is only logged and
                    // does not change the count returned.
                    ConfirmarDiagnosticosUpdater(updaterConfirmados);
                    return eliminados;
                }
                catch (DiagnosticoHttpException ex) when (ex.StatusCodeValue == 409 &&
                    string.Equals(ex.Code, "IDEMPOTENCY_KEY_PAYLOAD_MISMATCH", StringComparison.OrdinalIgnoreCase))
                {
                    // When the service answers 409 with code IDEMPOTENCY_KEY_PAYLOAD_MISMATCH, the
                    // whole selection is moved to Invalidos so the same set is not resent under
                    // that key.
                    RegistrarFalloEnvio(ex, "lote:" + lote.IdLote);
                    foreach (var item in seleccion)
                    {
                        MoverInvalido(item.Key);
                    }
                    return 0;
                }
                catch (Exception ex)
                {
                    // Any other error is logged under the batch key, and the files stay queued.
                    RegistrarFalloEnvio(ex, "lote:" + lote.IdLote);
                    return 0;
                }
            }
            finally
            {
                // Released in finally so an exception never leaves later flushes waiting forever.
                FlushGate.Release();
            }
        }

        /// <summary>
        /// Counts the "*.pending.json" files in the queue. Any error counts as 0, which also ends
        /// the background loop.
        /// </summary>
        public static int ContarPendientes()
        {
            try
            {
                return ObtenerPendientes().Count;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Normalizes an event before it is queued. It fills defaults, attaches session, machine
        /// and installation data, and passes each text field through DiagnosticoSanitizer with a
        /// length limit. It changes and returns the same instance, or a new one when input is null.
        /// </summary>
        private static LogErrorInputDto PrepararNuevo(LogErrorInputDto input)
        {
            input ??= new LogErrorInputDto();
            // A valid existing GUID is kept, so re-preparing an event that is already queued, as
            // the updater import does, still maps to the same file.
            if (!Guid.TryParse(input.IdEvento, out var id))
            {
                id = Guid.NewGuid();
            }

            // The success flag is ignored and the out values are used as they come. Missing
            // company, alias or user can still be filled during flush by CompletarContextoSesion.
            HttpFactory.TryGetDiagnosticSession(out var usuario, out var codempresa, out var empresaAlias);
            input.IdEvento = id.ToString("D");
            if (input.FechaClienteUtc == default)
            {
                input.FechaClienteUtc = DateTime.UtcNow;
            }
            input.Mensaje = DiagnosticoSanitizer.Limpiar(input.Mensaje, 4000);
            input.StackTrace = DiagnosticoSanitizer.Limpiar(input.StackTrace, 30000);
            input.App = DiagnosticoSanitizer.Limpiar(string.IsNullOrWhiteSpace(input.App) ? "AplicacionContable" : input.App, 50);
            input.Origen = DiagnosticoSanitizer.Limpiar(input.Origen, 100);
            // Severity 0 means unset and becomes 3. Likewise, Canal outside 1 to 3 becomes 1, and
            // StatusHttp outside 100 to 599 is cleared, while null stays null.
            input.Severidad = input.Severidad == 0 ? (byte)3 : input.Severidad;
            // The user falls back to the operating system account name when the session has none.
            input.Usuario = DiagnosticoSanitizer.Limpiar(string.IsNullOrWhiteSpace(usuario) ? Environment.UserName : usuario, 128);
            input.Maquina = DiagnosticoSanitizer.Limpiar(Environment.MachineName, 128);
            input.Codempresa = codempresa;
            input.EmpresaAlias = DiagnosticoSanitizer.Limpiar(empresaAlias, 100);
            input.InstalacionId = DiagnosticoSanitizer.Limpiar(DeviceIdentity.Current, 128);
            input.VersionApp = DiagnosticoSanitizer.Limpiar(string.IsNullOrWhiteSpace(input.VersionApp) ? ObtenerVersion() : input.VersionApp, 50);
            input.Canal = input.Canal is >= 1 and <= 3 ? input.Canal : (byte)0x01;
            input.Categoria = DiagnosticoSanitizer.LimpiarToken(input.Categoria, 40, "APLICACION");
            input.TipoCaptura = DiagnosticoSanitizer.LimpiarToken(input.TipoCaptura, 50, "MANUAL");
            input.ExcepcionTipo = DiagnosticoSanitizer.Limpiar(input.ExcepcionTipo, 300);
            input.ExcepcionInternaTipo = DiagnosticoSanitizer.Limpiar(input.ExcepcionInternaTipo, 300);
            input.Formulario = DiagnosticoSanitizer.Limpiar(input.Formulario, 150);
            input.Operacion = DiagnosticoSanitizer.Limpiar(input.Operacion, 200);
            input.CorrelationId = DiagnosticoSanitizer.LimpiarToken(input.CorrelationId, 100, null);
            input.Endpoint = DiagnosticoSanitizer.Limpiar(input.Endpoint, 500);
            input.MetodoHttp = DiagnosticoSanitizer.LimpiarToken(input.MetodoHttp, 10, null);
            if (input.StatusHttp is < 100 or > 599)
            {
                input.StatusHttp = null;
            }
            input.Conectividad = DiagnosticoSanitizer.LimpiarToken(input.Conectividad, 30, "DESCONOCIDA");
            input.HiloNombre = DiagnosticoSanitizer.Limpiar(input.HiloNombre, 100);
            input.SistemaOperativo = DiagnosticoSanitizer.Limpiar(input.SistemaOperativo, 200);
            input.Runtime = DiagnosticoSanitizer.Limpiar(input.Runtime, 100);
            // Only the file name of ArchivoOrigen is kept; any directory part is dropped.
            input.ArchivoOrigen = DiagnosticoSanitizer.Limpiar(Path.GetFileName(input.ArchivoOrigen), 260);
            input.DatosContexto = DiagnosticoSanitizer.Limpiar(input.DatosContexto, 8000);
            return input;
        }

        /// <summary>
        /// Fills only the session fields that are still empty and returns true if any was set. For
        /// example, an event queued with Codempresa 0 gets the current company code, and the caller
        /// then rewrites its file.
        /// </summary>
        private static bool CompletarContextoSesion(LogErrorInputDto input, string usuario, int codempresa, string empresaAlias)
        {
            var cambio = false;
            if (input.Codempresa <= 0)
            {
                input.Codempresa = codempresa;
                cambio = true;
            }

            if (string.IsNullOrWhiteSpace(input.EmpresaAlias))
            {
                input.EmpresaAlias = DiagnosticoSanitizer.Limpiar(empresaAlias, 100);
                cambio = true;
            }

            if (string.IsNullOrWhiteSpace(input.Usuario))
            {
                input.Usuario = DiagnosticoSanitizer.Limpiar(usuario, 128);
                cambio = true;
            }

            return cambio;
        }

        private static string ObtenerVersion()
        {
            // Uses the entry assembly's version, else this assembly's, else an empty string, which
            // is also the result on any exception.
            try
            {
                return System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version?.ToString()
                    ?? System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString()
                    ?? "";
            }
            catch
            {
                return "";
            }
        }

        private static IReadOnlyList<string> ObtenerPendientes()
        {
            // Sorted ordinally ignoring case and read under the file lock. The result is empty
            // when the folder does not exist.
            lock (FileGate)
            {
                return Directory.Exists(DirectorioPendientes)
                    ? Directory.GetFiles(DirectorioPendientes, "*.pending.json", SearchOption.TopDirectoryOnly)
                        .OrderBy(x => x, StringComparer.OrdinalIgnoreCase)
                        .ToArray()
                    : Array.Empty<string>();
            }
        }

        private static LogErrorInputDto Leer(string file)
        {
            // Throws on unreadable or malformed JSON. FlushPendingAsync catches that, logs it and
            // moves the file aside.
            lock (FileGate)
            {
                return JsonSerializer.Deserialize<LogErrorInputDto>(File.ReadAllText(file), JsonOptions);
            }
        }

        /// <summary>
        /// Writes an event to the queue. If existingFile is given, that file is overwritten.
        /// Otherwise a file already holding the same IdEvento is reused, and only if none exists is
        /// a new "&lt;timestamp&gt;_&lt;id&gt;.pending.json" name built, so saving one id twice
        /// never makes a duplicate.
        /// </summary>
        private static void Guardar(LogErrorInputDto input, string existingFile)
        {
            lock (FileGate)
            {
                Directory.CreateDirectory(DirectorioPendientes);
                // Trimming runs before the write, so the cap leaves room for this file.
                LimpiarCola();
                var path = existingFile;
                if (string.IsNullOrWhiteSpace(path))
                {
                    path = Directory.GetFiles(DirectorioPendientes, "*_" + input.IdEvento + ".pending.json", SearchOption.TopDirectoryOnly)
                        .FirstOrDefault();
                    if (string.IsNullOrWhiteSpace(path))
                    {
                        path = Path.Combine(DirectorioPendientes,
                            input.FechaClienteUtc.ToString("yyyyMMddHHmmssfffffff") + "_" + input.IdEvento + ".pending.json");
                    }
                }

                // The JSON goes to a temp file first and is then moved or replaced onto the
                // target, so a reader never sees a half-written pending file. The finally removes
                // the temp file if either step failed.
                var temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
                try
                {
                    File.WriteAllText(temp, JsonSerializer.Serialize(input, JsonOptions));
                    if (File.Exists(path))
                    {
                        File.Replace(temp, path, null, ignoreMetadataErrors: true);
                    }
                    else
                    {
                        File.Move(temp, path);
                    }
                }
                finally
                {
                    if (File.Exists(temp))
                    {
                        File.Delete(temp);
                    }
                }
            }
        }

        /// <summary>
        /// Sorts the events by IdEvento, serializes them whole and hashes that with a fixed prefix.
        /// The same events in any order give the same batch GUID, and any change in content gives a
        /// different one.
        /// </summary>
        private static string CalcularIdLote(IEnumerable<LogErrorInputDto> eventos)
        {
            var ids = JsonSerializer.Serialize(eventos.OrderBy(x => x.IdEvento).ToList(), JsonOptions);
            return GuidDeterministico("lote-diagnostico|" + ids).ToString("D");
        }

        /// <summary>
        /// Copies up to 250 of the oldest updater spool files, by creation time, into the queue.
        /// Each file must be between 1 byte and 1 MiB and be named "&lt;guid&gt;.updater.json",
        /// with that GUID equal to its IdEvento. A file failing any check is logged and left in
        /// place, and spool files are never deleted here.
        /// </summary>
        private static void ImportarDiagnosticosUpdaterCompartidos()
        {
            try
            {
                var directorio = DirectorioDiagnosticosUpdaterCompartidos;
                if (!Directory.Exists(directorio))
                {
                    return;
                }

                var archivos = Directory.GetFiles(directorio, "*.updater.json", SearchOption.TopDirectoryOnly)
                    .Select(x => new FileInfo(x))
                    .OrderBy(x => x.CreationTimeUtc)
                    .Take(250);

                foreach (var archivo in archivos)
                {
                    try
                    {
                        if (archivo.Length <= 0 || archivo.Length > 1048576)
                        {
                            throw new InvalidDataException("El diagnostico compartido excede el tamano permitido.");
                        }

                        var nombre = Path.GetFileName(archivo.Name);
                        var idArchivo = nombre.EndsWith(".updater.json", StringComparison.OrdinalIgnoreCase)
                            ? nombre.Substring(0, nombre.Length - ".updater.json".Length)
                            : "";
                        var input = JsonSerializer.Deserialize<LogErrorInputDto>(File.ReadAllText(archivo.FullName), JsonOptions);
                        if (input is null || !Guid.TryParse(input.IdEvento, out var idEvento) ||
                            !Guid.TryParse(idArchivo, out var idNombre) || idEvento != idNombre)
                        {
                            throw new InvalidDataException("IdEvento invalido o distinto al nombre del archivo.");
                        }

                        // App is set to the updater name that EsDiagnosticoUpdater checks for
                        // after confirmation.
                        input.App = "BradarenUpdater";
                        input.Categoria = "ACTUALIZADOR";
                        input.ArchivoOrigen = archivo.Name;
                        input.DatosContexto += ";spoolCompartido=updater";
                        // Because the IdEvento is kept, a spool file read again on a later flush
                        // overwrites its existing pending file. If the spool file is still present
                        // after its pending file was confirmed and deleted, it is queued again.
                        Guardar(PrepararNuevo(input), null);
                    }
                    catch (Exception ex)
                    {
                        RegistrarFalloEnvio(ex, "updater:" + archivo.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                RegistrarFalloEnvio(ex, "spool-updater");
            }
        }

        private static bool EsDiagnosticoUpdater(LogErrorInputDto input)
        {
            // True only for events tagged with the updater app name whose id parses as a GUID.
            return input is not null &&
                string.Equals(input.App, "BradarenUpdater", StringComparison.OrdinalIgnoreCase) &&
                Guid.TryParse(input.IdEvento, out _);
        }

        private static void ConfirmarDiagnosticosUpdater(IReadOnlyCollection<Guid> ids)
        {
            // Sends the confirmed ids as one line, "DIAGACK " followed by the GUIDs joined by
            // commas, and expects a reply line starting with OK. Connect waits up to one second,
            // and any failure is logged under DIAGACK rather than thrown.
            if (ids == null || ids.Count == 0)
            {
                return;
            }

            try
            {
                using var pipe = new NamedPipeClientStream(".", "BradarenUpdater", PipeDirection.InOut);
                pipe.Connect(1000);
                // UTF-8 without a byte order mark makes the line start exactly with the command.
                // AutoFlush sends it before the reply is read.
                using var writer = new StreamWriter(pipe, new UTF8Encoding(false), 1024, leaveOpen: true) { AutoFlush = true };
                using var reader = new StreamReader(pipe, Encoding.UTF8, false, 1024, leaveOpen: true);
                writer.WriteLine("DIAGACK " + string.Join(",", ids.Select(x => x.ToString("D"))));
                var respuesta = reader.ReadLine();
                if (respuesta == null || !respuesta.StartsWith("OK", StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException("El updater no confirmo DIAGACK: " + (respuesta ?? "(sin respuesta)"));
                }
            }
            catch (Exception ex)
            {
                RegistrarFalloEnvio(ex, "DIAGACK");
            }
        }

        private static void ImportarLogsLocalesHistoricosUnaVez()
        {
            // Runs at most once per process, even after a failure. Each .log or .txt file in
            // LogsUI and LogsApi is read in order of oldest write time, split into chunks and
            // queued as imported events. Keys of fully queued files go into legacy-imported.txt so
            // later processes skip them.
            if (Interlocked.Exchange(ref _importacionHistoricaIniciada, 1) != 0)
            {
                return;
            }

            try
            {
                var raiz = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Bradaren");
                var statePath = Path.Combine(DirectorioPendientes, "legacy-imported.txt");
                var importados = new HashSet<string>(StringComparer.Ordinal);
                if (File.Exists(statePath))
                {
                    foreach (var linea in File.ReadAllLines(statePath))
                    {
                        var valor = (linea ?? "").Trim();
                        if (valor.Length > 0)
                        {
                            importados.Add(valor);
                        }
                    }
                }

                var logs = new List<KeyValuePair<string, string>>();
                AgregarArchivosLog(logs, Path.Combine(raiz, "LogsUI"), "LOG_UI");
                AgregarArchivosLog(logs, Path.Combine(raiz, "LogsApi"), "LOG_API");
                var cambio = false;
                foreach (var log in logs.OrderBy(x => new FileInfo(x.Key).LastWriteTimeUtc))
                {
                    // The key is the SHA-256 hex of the upper-cased full path, so the same file is
                    // recognized whatever the letter case of its path.
                    var claveArchivo = HashTexto(Path.GetFullPath(log.Key).ToUpperInvariant());
                    if (importados.Contains(claveArchivo))
                    {
                        continue;
                    }

                    string contenido;
                    try
                    {
                        contenido = File.ReadAllText(log.Key);
                    }
                    catch
                    {
                        // An unreadable file is skipped without being marked, so a later process
                        // tries it again.
                        continue;
                    }

                    // Example: 50,000 characters at 24,000 per chunk gives 3 chunks of 24,000,
                    // 24,000 and 2,000. An empty file still gives one chunk holding a placeholder
                    // text.
                    var totalFragmentos = Math.Max(1, (int)Math.Ceiling(contenido.Length / (double)MaxFragmentoLog));
                    var completo = true;
                    for (var f = 0; f < totalFragmentos; f++)
                    {
                        var inicio = f * MaxFragmentoLog;
                        var fragmento = contenido.Length == 0
                            ? "(archivo vacio)"
                            : contenido.Substring(inicio, Math.Min(MaxFragmentoLog, contenido.Length - inicio));
                        try
                        {
                            // The id is derived from the file key, chunk index and chunk hash. A
                            // retry after a partial failure rewrites the same pending files rather
                            // than adding new ones.
                            var input = new LogErrorInputDto
                            {
                                IdEvento = GuidDeterministico(claveArchivo + "|" + f + "|" + HashTexto(fragmento)).ToString("D"),
                                FechaClienteUtc = File.GetLastWriteTimeUtc(log.Key),
                                Mensaje = "Fragmento " + (f + 1) + " de " + totalFragmentos + " importado desde un log local.",
                                StackTrace = fragmento,
                                App = "AplicacionContable",
                                Origen = "DiagnosticoReporter.ImportarLogsLocales",
                                Severidad = 3,
                                Categoria = log.Value,
                                TipoCaptura = "ARCHIVO_LOCAL",
                                EsImportado = true,
                                ArchivoOrigen = Path.GetFileName(log.Key),
                                Operacion = "ImportarLogsLocales",
                                SistemaOperativo = Environment.OSVersion.ToString(),
                                Runtime = Environment.Version.ToString(),
                                DatosContexto = "fragmento=" + (f + 1) + ";total=" + totalFragmentos + ";longitudArchivo=" + contenido.Length
                            };
                            Guardar(PrepararNuevo(input), null);
                        }
                        catch
                        {
                            // One failed save stops this file and leaves it unmarked, so a later
                            // process imports it again.
                            completo = false;
                            break;
                        }
                    }

                    if (completo)
                    {
                        importados.Add(claveArchivo);
                        cambio = true;
                    }
                }

                // The state file is rewritten only when at least one new file was marked.
                if (cambio)
                {
                    GuardarEstadoImportacion(statePath, importados);
                }
            }
            catch
            {
                // La importacion historica es best-effort.
            }
        }

        private static void AgregarArchivosLog(ICollection<KeyValuePair<string, string>> destino, string directorio, string categoria)
        {
            // Adds every .log or .txt file at the top of the folder, paired with its category
            // label. A missing folder adds nothing.
            if (!Directory.Exists(directorio))
            {
                return;
            }

            foreach (var file in Directory.GetFiles(directorio, "*.*", SearchOption.TopDirectoryOnly)
                .Where(x => x.EndsWith(".log", StringComparison.OrdinalIgnoreCase) ||
                            x.EndsWith(".txt", StringComparison.OrdinalIgnoreCase)))
            {
                destino.Add(new KeyValuePair<string, string>(file, categoria));
            }
        }

        private static void GuardarEstadoImportacion(string statePath, IEnumerable<string> values)
        {
            // Writes the sorted keys one per line, through a temp file and a move or replace under
            // the file lock, the same way Guardar writes events.
            lock (FileGate)
            {
                Directory.CreateDirectory(DirectorioPendientes);
                var temp = statePath + "." + Guid.NewGuid().ToString("N") + ".tmp";
                try
                {
                    File.WriteAllLines(temp, values.OrderBy(x => x).ToArray());
                    if (File.Exists(statePath))
                    {
                        File.Replace(temp, statePath, null, ignoreMetadataErrors: true);
                    }
                    else
                    {
                        File.Move(temp, statePath);
                    }
                }
                finally
                {
                    if (File.Exists(temp))
                    {
                        File.Delete(temp);
                    }
                }
            }
        }

        private static Guid GuidDeterministico(string value)
        {
            // Turns a string into a repeatable GUID from the first 16 bytes of its SHA-256 hash,
            // with the version and variant bit fields set as for a version-4 GUID. Equal inputs
            // always give equal ids.
            using var sha = SHA256.Create();
            var bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(value ?? ""));
            var guidBytes = new byte[16];
            Array.Copy(bytes, guidBytes, guidBytes.Length);
            guidBytes[7] = (byte)((guidBytes[7] & 0x0F) | 0x40);
            guidBytes[8] = (byte)((guidBytes[8] & 0x3F) | 0x80);
            return new Guid(guidBytes);
        }

        private static string HashTexto(string value)
        {
            // Upper-case hex of the SHA-256 of the UTF-8 text, 64 characters long.
            using var sha = SHA256.Create();
            return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(value ?? ""))).Replace("-", "");
        }

        private static void LimpiarCola()
        {
            // Called only from Guardar while it holds the file lock. Files older than Retencion,
            // by creation time, are deleted first. Then the oldest remaining files go until at
            // most MaxPendientes − 1 are left. Delete failures are ignored.
            var ahora = DateTime.UtcNow;
            var limiteTiempo = ahora.Subtract(Retencion);
            var archivos = Directory.GetFiles(DirectorioPendientes, "*.pending.json", SearchOption.TopDirectoryOnly)
                .Select(path => new FileInfo(path))
                .OrderBy(info => info.CreationTimeUtc)
                .ToList();

            foreach (var archivo in archivos.Where(x => x.CreationTimeUtc < limiteTiempo))
            {
                try { archivo.Delete(); } catch { }
            }

            // Keeps only entries still reported as existing, so files removed by the age pass are
            // not counted again.
            archivos = archivos.Where(x => x.Exists).ToList();
            // Example: 10,000 files remain after the age pass, so 10,000 − 10,000 + 1 = 1 oldest
            // file is removed, and the new file brings the total back to 10,000.
            var sobrantes = archivos.Count - MaxPendientes + 1;
            if (sobrantes <= 0)
            {
                return;
            }

            foreach (var archivo in archivos.Take(sobrantes))
            {
                try { archivo.Delete(); } catch { }
            }
        }

        private static void MoverInvalido(string file)
        {
            // Moves the file into the Invalidos subfolder with a random suffix, so equal names
            // never clash and the file leaves the queue. If the move fails, the file stays where
            // it is.
            lock (FileGate)
            {
                try
                {
                    var carpeta = Path.Combine(DirectorioPendientes, "Invalidos");
                    Directory.CreateDirectory(carpeta);
                    var destino = Path.Combine(carpeta, Path.GetFileName(file) + "." + Guid.NewGuid().ToString("N"));
                    File.Move(file, destino);
                }
                catch
                {
                    // Si tambien falla moverlo, se reintenta en otra sesion sin bloquear la aplicacion.
                }
            }
        }

        private static void RegistrarFalloEnvio(Exception ex, string file)
        {
            // Appends one line to envio.log with the UTC time in round-trip format, the last path
            // segment of the given file or label, and the exception type and message, sanitized to
            // 1,000 characters. It never throws.
            try
            {
                Directory.CreateDirectory(DirectorioPendientes);
                var texto = DiagnosticoSanitizer.Limpiar(ex?.GetType().Name + ": " + ex?.Message, 1000);
                File.AppendAllText(Path.Combine(DirectorioPendientes, "envio.log"),
                    DateTime.UtcNow.ToString("O") + " | " + Path.GetFileName(file ?? "") + " | " + texto + Environment.NewLine);
            }
            catch
            {
                // El log de diagnostico no debe perturbar la operacion contable.
            }
        }
    }
}
