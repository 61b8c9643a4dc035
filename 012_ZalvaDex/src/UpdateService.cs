/*
 * Runs the update cycle for one installation. RevisarYDescargarAsync, serialized by a semaphore,
 * fetches the channel's latest.json and authenticates and validates it. It then downloads the
 * package into the descarga folder under a size cap, inspects it, and writes latest.json there
 * last. That file is what HayStagingListo and FeedDescargado treat as ready. ValidarAplicacion and
 * ValidarRegresion check the journal and take the OperationLock plus an .aplicando signal.
 * AplicarValidadaAsync and RegresarAsync then work through TransactionalApplier and record each
 * state in the journal, so RecuperarAlArrancar can revert or close an interrupted operation on the
 * next start. Estado and Registrar copy the outcomes into the state store.
 */
using System.Net.Http;
using System.Text.Json;
using Microsoft.Extensions.Options;
using ZalvaDex.Core;

namespace ZalvaDex;

/// <summary>Lo que encontro la recuperacion de arranque en el journal.</summary>
public sealed class ResultadoRecuperacion
{
    public bool HabiaOperacionAbierta { get; init; }
    public UpdateState? EstadoEncontrado { get; init; }
    public bool Recuperada { get; init; }
    public bool RequiereIntervencion { get; init; }
    public string Detalle { get; init; }
}

/// <summary>
/// El trabajo del servicio: revisa el feed firmado del canal, descarga y comprueba el paquete en
/// <c>.updates\descarga</c>, lo aplica de forma transaccional, corre la sonda de salud y revierte
/// si la version nueva no confirma su arranque.
/// Feed: <c>{BaseUrl}/{Canal}/latest.json</c> y el paquete en <c>{BaseUrl}/{Canal}/{packageFile}</c>.
/// </summary>
public sealed class UpdateService
{
    private readonly UpdaterOptions _opt;
    private readonly IManifestAuthenticityValidator _auth;
    private readonly VersionHelper _versions;
    private readonly SessionLauncher _launcher;
    private readonly ILogger<UpdateService> _log;
    private readonly UpdateStateStore _estado;
    private readonly JournalStore _journal;
    private readonly PathRules _rules;
    /// <summary>
    /// Serializes only revisions. Apply and rollback are kept apart by the OperationLock instead.
    /// </summary>
    private readonly SemaphoreSlim _revision = new(1, 1);

    public UpdateService(IOptions<UpdaterOptions> opt, IManifestAuthenticityValidator auth, VersionHelper versions,
        SessionLauncher launcher, ILogger<UpdateService> log)
    {
        _opt = opt.Value;
        _auth = auth;
        _versions = versions;
        _launcher = launcher;
        _log = log;
        _estado = new UpdateStateStore(_opt.CarpetaEstado);
        _journal = new JournalStore(_opt.CarpetaJournal);
        // ZalvaDex.exe is always preserved, together with the profile's preserved files, so no
        // package may write or delete them.
        _rules = new PathRules(_opt.CarpetaApp,
            new[] { "ZalvaDex.exe" }.Concat(_opt.Perfil.ArchivosPreservados).ToArray());
    }

    /// <summary>
    /// Holds the downloaded package, its extracted payload and, once verified, latest.json.
    /// </summary>
    private string CarpetaDescarga => Path.Combine(_opt.CarpetaStaging, "descarga");
    /// <summary>
    /// One subfolder per operation, named by the operation id.
    /// </summary>
    private string CarpetaOperaciones => Path.Combine(_opt.CarpetaStaging, "operaciones");
    /// <summary>
    /// Re-read from version.cfg on every access, so it reflects an apply that has just finished.
    /// </summary>
    private string VersionLocal => _versions.LeerVersionLocal(_opt.RutaVersionCfg);
    private static string VersionUpdater => typeof(UpdateService).Assembly.GetName().Version?.ToString();

    /// <summary>Deja constancia del arranque; lanza si la carpeta de estado no se puede escribir.</summary>
    public void RegistrarArranque()
    {
        _estado.RegistrarArranque(VersionUpdater, Environment.ProcessId);
        // Called so that the persisted state is refreshed right after the start is recorded.
        Estado();
    }

    /// <summary>Estado actual para la GUI, refrescado con lo que hay en disco.</summary>
    public UpdateStatusSnapshot Estado()
    {
        var lista = HayStagingListo(out var version, out _);
        var abierta = _journal.Cargar();
        // Only the most recent history entry decides whether a rollback is offered.
        var ultima = _journal.Historial(1).FirstOrDefault();
        _estado.Actualizar(s =>
        {
            s.Canal = _opt.Canal;
            s.Producto = _opt.Producto;
            s.VersionLocal = VersionLocal;
            s.VersionUpdater = VersionUpdater;
            s.IdEquipo = IdentidadEquipo.Id;
            s.MecanismoAutenticidad = _auth.Mecanismo;
            s.VersionListaParaAplicar = lista ? version : null;
            s.EstadoDescarga = lista ? "lista" : null;
            s.RequiereIntervencion = abierta is { Estado: UpdateState.RequiereIntervencion };
            s.Aplicando = abierta is { EstaAbierta: true };
            s.VersionAplicando = s.Aplicando ? abierta!.VersionDestino : null;
            // The previous version is shown only when EsRegresable accepts the last entry.
            s.RegresionDisponible = EsRegresable(ultima);
            s.VersionAnterior = s.RegresionDisponible ? ultima!.VersionOrigen : null;
        });
        return _estado.Estado();
    }

    /// <summary>
    /// Resuelve una operacion que el servicio dejo a medias: si ya toco la instalacion se revierte
    /// desde el respaldo; si no, solo se cierra.
    /// </summary>
    public ResultadoRecuperacion RecuperarAlArrancar(CancellationToken ct)
    {
        var j = _journal.Cargar();
        // With no journal there is nothing to recover, and every flag stays false.
        if (j == null) return new ResultadoRecuperacion();
        // A journal that needs intervention is left open and untouched, so it keeps blocking apply
        // and rollback.
        if (j.Estado == UpdateState.RequiereIntervencion)
            return new ResultadoRecuperacion
            {
                HabiaOperacionAbierta = true, EstadoEncontrado = j.Estado, RequiereIntervencion = true, Detalle = j.Error,
            };
        var estado = j.Estado;
        // If files were already changed, they are restored from the backup. A failed restore
        // leaves the journal open and reports intervention.
        if (j.TocoInstalacion)
        {
            var r = Aplicador().Revertir(j, _journal, ct);
            if (!r.Ok)
                return new ResultadoRecuperacion
                {
                    HabiaOperacionAbierta = true, EstadoEncontrado = estado, RequiereIntervencion = true, Detalle = r.Motivo,
                };
            // The target version is marked failed only when the operation was not a user rollback.
            if (string.IsNullOrEmpty(j.OrigenRegresion)) _estado.MarcarFallida(j.VersionDestino);
        }
        else if (j.EstaAbierta)
        {
            // An open operation that never changed files is closed as failed.
            j.Estado = UpdateState.Fallida;
            j.Error = "Interrumpida antes de tocar la instalacion.";
        }
        _journal.Cerrar(j);
        // EstadoEncontrado holds the state read from disk, while Detalle shows the state the
        // journal was closed with.
        return new ResultadoRecuperacion
        {
            HabiaOperacionAbierta = true, EstadoEncontrado = estado, Recuperada = true,
            Detalle = $"Operacion {j.IdOperacion} ({j.VersionOrigen} -> {j.VersionDestino}) cerrada como {j.Estado}.",
        };
    }

    /// <summary>Revisa el feed y, si trae una version aplicable, la descarga y la comprueba.</summary>
    public async Task<CheckResult> RevisarYDescargarAsync(CancellationToken ct)
    {
        // Waiting ends early if ct is cancelled. The release in finally runs only once the wait
        // has succeeded.
        await _revision.WaitAsync(ct);
        try
        {
            LatestManifest feed = null;
            bool autentico = false;
            CheckResult r;
            try
            {
                (r, feed, autentico) = await RevisarAsync(ct);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _log.LogWarning(ex, "Fallo la revision de version.");
                r = CheckResult.SinNovedad("ERROR_REVISION", ex.Message);
            }
            Registrar(r, feed, autentico);
            return r;
        }
        finally
        {
            _revision.Release();
        }
    }

    private async Task<(CheckResult, LatestManifest, bool)> RevisarAsync(CancellationToken ct)
    {
        var local = VersionLocal;
        // The channel name is normalized and escaped, and both the feed and the package are
        // fetched from this folder URL.
        var lane = _opt.BaseUrl.TrimEnd('/') + "/" + Uri.EscapeDataString(UpdateChannel.Normalizar(_opt.Canal)) + "/";
        using var http = CrearHttp();
        string json;
        try
        {
            // An HTTP failure is reported as SIN_MANIFIESTO and not as an error.
            json = await http.GetStringAsync(lane + "latest.json");
        }
        catch (HttpRequestException ex)
        {
            return (CheckResult.SinNovedad("SIN_MANIFIESTO", ex.Message), null, false);
        }
        // Malformed JSON throws JsonException, which the caller turns into ERROR_REVISION. A
        // literal null gives SIN_MANIFIESTO.
        var feed = JsonSerializer.Deserialize<LatestManifest>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        if (feed == null) return (CheckResult.SinNovedad("SIN_MANIFIESTO", "latest.json vacio."), null, false);
        // The raw text is kept on the feed and is later written unchanged to descarga/latest.json.
        feed.JsonOriginal = json;
        feed.Normalizado(_opt.Canal);

        // An unauthenticated feed is still returned, so Registrar can record the version seen and
        // the authenticity warning.
        var firma = _auth.ValidarFeed(feed);
        if (!firma.Autenticado)
            return (CheckResult.SinNovedad(firma.Codigo ?? UpdateErrorCodes.AutenticidadInvalida, firma.Detalle), feed, false);

        var veredicto = new ManifestValidator(_versions).Validar(feed, Contexto(local));
        // EsSinNovedad lets callers tell a legitimate "nothing new" apart from a real rejection.
        if (!veredicto.Aceptado)
            return (new CheckResult
            {
                Codigo = veredicto.Codigo, Motivo = veredicto.Motivo, SinNovedadLegitima = veredicto.EsSinNovedad,
                VersionLocal = local, VersionServidor = feed.Version,
            }, feed, true);
        // The package hash is recorded once the feed is authentic and accepted, before any
        // download.
        _estado.RegistrarHash(feed.Version, feed.PackageSha256);

        // If this version is already staged and still valid, it is reported as new without
        // downloading again.
        if (HayStagingListo(out var lista, out _) && string.Equals(lista, feed.Version, StringComparison.OrdinalIgnoreCase))
            return (CheckResult.Novedad(feed.Version), feed, true);

        // Se descarga junto a la carpeta de destino y se da por lista solo al escribir latest.json.
        if (Directory.Exists(CarpetaDescarga)) Directory.Delete(CarpetaDescarga, recursive: true);
        // The folder is recreated empty, so the staged marker latest.json is gone until the end of
        // this method.
        Directory.CreateDirectory(CarpetaDescarga);
        var paquete = Path.Combine(CarpetaDescarga, feed.PackageFile!);
        // The smaller of the announced size and the configured maximum is the cap. For example, an
        // announced 50 MB with a 200 MB maximum caps at 50 MB.
        var limite = Math.Min(feed.PackageSize, _opt.MaxTamanoPaqueteBytes);
        // The body is read as a stream after the headers, so the cap can stop the transfer part
        // way through.
        using (var respuesta = await http.GetAsync(lane + Uri.EscapeDataString(feed.PackageFile!), HttpCompletionOption.ResponseHeadersRead, ct))
        {
            // A non-success status throws, which the caller turns into ERROR_REVISION.
            respuesta.EnsureSuccessStatusCode();
            using var origen = await respuesta.Content.ReadAsStreamAsync();
            using var destino = File.Create(paquete + ".parcial");
            var buffer = new byte[81920];
            long total = 0;
            int leidos;
            while ((leidos = await origen.ReadAsync(buffer, 0, buffer.Length, ct)) > 0)
            {
                total += leidos;
                // Exceeding the cap stops the download and leaves the .parcial file behind. No
                // latest.json is written, so nothing is staged.
                if (total > limite)
                    return (CheckResult.SinNovedad(UpdateErrorCodes.LimiteExcedido,
                        $"La descarga supera los {limite} bytes anunciados."), feed, true);
                await destino.WriteAsync(buffer, 0, leidos, ct);
            }
        }
        // The final name appears only after the whole body arrived within the cap.
        File.Move(paquete + ".parcial", paquete);

        var inspeccion = ComprobarPaquete(feed, paquete, Path.Combine(CarpetaDescarga, "payload"), local, ct);
        if (!inspeccion.Ok)
        {
            // On a failed check the whole download folder goes, so HayStagingListo cannot report
            // it.
            Directory.Delete(CarpetaDescarga, recursive: true);
            return (CheckResult.SinNovedad(inspeccion.Codigo, inspeccion.Motivo), feed, true);
        }
        // Written last, because this file is what marks the download as ready.
        File.WriteAllText(Path.Combine(CarpetaDescarga, "latest.json"), json);
        _log.LogInformation("Version {Version} descargada y verificada; lista para aplicar.", feed.Version);
        return (CheckResult.Novedad(feed.Version), feed, true);
    }

    /// <summary>Autenticidad del paquete contra el feed firmado y despues el inspector.</summary>
    private PackageInspection ComprobarPaquete(LatestManifest feed, string paquete, string destino, string local, CancellationToken ct)
    {
        // The package is authenticated against the signed feed before the inspector opens it.
        var autenticidad = _auth.Validar(feed, paquete, ct);
        if (!autenticidad.Autenticado)
            return PackageInspection.Fallo(autenticidad.Codigo ?? UpdateErrorCodes.AutenticidadInvalida, autenticidad.Detalle);
        var limites = new PackageLimits
        {
            MaxArchivosPaquete = _opt.MaxArchivosPaquete, MaxTamanoDescomprimidoBytes = _opt.MaxTamanoDescomprimidoBytes,
        };
        // A new inspector is built per call, with limits from the options and the service's path
        // rules.
        return new PackageInspector(limites, _rules)
            .Inspeccionar(paquete, destino, feed, Contexto(local), new ManifestValidator(_versions), ct);
    }

    private void Registrar(CheckResult r, LatestManifest feed, bool autentico)
    {
        // Records whether any managed executable is running, for EvaluadorAtraso.
        var abiertas = _launcher.Instancias(_opt.ExesEfectivos).Count > 0;
        _estado.Actualizar(s =>
        {
            s.UltimaRevisionUtc = DateTime.UtcNow;
            // Stored as "novedad", "sin-manifiesto" or the raw result code.
            s.ResultadoUltimaRevision = r.HayNovedad ? "novedad" : r.Codigo == "SIN_MANIFIESTO" ? "sin-manifiesto" : r.Codigo;
            s.VersionDisponible = feed?.Version ?? s.VersionDisponible;
            s.AutenticidadVerificada = autentico;
            // The warning is set only when a feed was read but not authenticated, and is cleared
            // otherwise.
            s.AdvertenciaAutenticidad = feed != null && !autentico ? r.Motivo : null;
            // Up-to-date results and legitimate no-news results leave the last recorded error in
            // place.
            if (!r.HayNovedad && !r.SinNovedadLegitima && r.Codigo != UpdateErrorCodes.AlDia)
            {
                s.UltimoError = r.Motivo;
                s.UltimoCodigoError = r.Codigo;
                s.UltimoErrorUtc = DateTime.UtcNow;
            }
            // The lag evaluator receives the state being updated, and its return value decides
            // whether a warning is logged.
            var emitir = EvaluadorAtraso.Evaluar(s, new EntradaAtraso
            {
                AhoraUtc = DateTime.UtcNow, VersionLocal = VersionLocal, FeedLeido = feed != null, FeedAutentico = autentico,
                VersionFeed = feed?.Version, Fallidas = _estado.Fallidas(), Retiradas = _estado.Retiradas(),
                Revertidas = _estado.Revertidas(), RequiereIntervencion = _journal.Cargar() is { Estado: UpdateState.RequiereIntervencion },
                CodigoRevision = r.Codigo, RevisionConNovedad = r.HayNovedad,
                RevisionFallo = !r.HayNovedad && !r.SinNovedadLegitima && r.Codigo != UpdateErrorCodes.AlDia, AppAbierta = abiertas,
            }, _versions.EsMasNueva);
            if (emitir)
                _log.LogWarning("Equipo atrasado ({Motivo}): {Texto}", s.MotivoAtraso, s.MotivoAtrasoTexto);
        });
    }

    /// <summary>Hay un paquete descargado y comprobado, mas nuevo que lo instalado y no descartado.</summary>
    public bool HayStagingListo(out string version, out string rutaPaquete)
    {
        // Both out values are null whenever the method returns false.
        version = rutaPaquete = null;
        var feed = FeedDescargado();
        if (feed == null) return false;
        var paquete = Path.Combine(CarpetaDescarga, feed.PackageFile ?? "");
        // A staged package is refused if its file is missing, if it is not newer than the
        // installed version, or if that version is listed as failed or reverted. For example,
        // staged 2.0 with 2.0 installed gives false.
        if (!File.Exists(paquete) || !_versions.EsMasNueva(VersionLocal, feed.Version)
            || _estado.Fallidas().Contains(feed.Version) || _estado.Revertidas().Contains(feed.Version))
            return false;
        version = feed.Version;
        rutaPaquete = paquete;
        return true;
    }

    /// <summary>
    /// Reads descarga/latest.json. A missing file, an IO error or bad JSON all give null, which
    /// means nothing is staged.
    /// </summary>
    private LatestManifest FeedDescargado()
    {
        try
        {
            var ruta = Path.Combine(CarpetaDescarga, "latest.json");
            if (!File.Exists(ruta)) return null;
            var json = File.ReadAllText(ruta);
            var feed = JsonSerializer.Deserialize<LatestManifest>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            if (feed != null) feed.JsonOriginal = json;
            return feed?.Normalizado(_opt.Canal);
        }
        catch (Exception ex) when (ex is IOException or JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Toma el bloqueo de la instalacion para aplicar lo descargado; el llamador libera el resultado.
    /// </summary>
    public ValidacionAplicacion ValidarAplicacion()
    {
        // The order of checks decides the reply: intervention first, then an open operation, then
        // nothing staged, and finally the lock.
        var abierta = _journal.Cargar();
        if (abierta is { Estado: UpdateState.RequiereIntervencion })
            return new ValidacionAplicacion { Resultado = ResultadoValidacionAplicacion.RequiereIntervencion };
        if (abierta is { EstaAbierta: true })
            return new ValidacionAplicacion { Resultado = ResultadoValidacionAplicacion.OperacionEnCurso };
        if (!HayStagingListo(out var version, out _))
            return new ValidacionAplicacion { Resultado = ResultadoValidacionAplicacion.NadaQueAplicar };
        // TimeSpan.Zero means no waiting, so a lock already held elsewhere reads as an operation
        // in progress.
        if (!OperationLock.TryAdquirir(_opt.CarpetaApp, TimeSpan.Zero, out var bloqueo))
            return new ValidacionAplicacion { Resultado = ResultadoValidacionAplicacion.OperacionEnCurso };
        // The accepted result owns the lock and the .aplicando signal in CarpetaStaging. Whoever
        // receives it must dispose it.
        return new ValidacionAplicacion
        {
            Resultado = ResultadoValidacionAplicacion.Aceptada, Version = version, Bloqueo = bloqueo,
            Senal = new SenalAplicando(_opt.CarpetaStaging, _log).Activar("aplicar " + version),
        };
    }

    /// <summary>
    /// Aplica lo descargado. Sin <paramref name="solicitada"/> solo aplica con la aplicacion cerrada;
    /// con ella cierra las instancias y las relanza al terminar.
    /// </summary>
    public async Task<ApplyResult> AplicarAsync(bool solicitada, CancellationToken ct)
    {
        // An unrequested apply is skipped while any managed instance is running, and so is a
        // rejected validation. Both return null.
        if (!solicitada && _launcher.Instancias(_opt.ExesEfectivos).Count > 0) return null;
        // Disposing at the end of the method releases the lock and the signal after the apply.
        using var validacion = ValidarAplicacion();
        if (!validacion.Aceptada) return null;
        return await AplicarValidadaAsync(validacion, ct);
    }

    public async Task<ApplyResult> AplicarValidadaAsync(ValidacionAplicacion validacion, CancellationToken ct)
    {
        // Depends on ValidarAplicacion having found a staged feed.
        var feed = FeedDescargado()!;
        var local = VersionLocal;
        // The id names both the operation's staging folder and its backup folder.
        var id = Guid.NewGuid().ToString("N");
        var carpetaOperacion = Path.Combine(CarpetaOperaciones, id);
        var paquete = Path.Combine(CarpetaDescarga, feed.PackageFile!);
        // Se vuelve a comprobar y extraer: lo descargado pudo cambiar desde la revision.
        var inspeccion = ComprobarPaquete(feed, paquete, Path.Combine(carpetaOperacion, "payload"), local, ct);
        if (!inspeccion.Ok)
        {
            // A failed re-check deletes the whole download, so the next revision downloads again.
            Directory.Delete(CarpetaDescarga, recursive: true);
            return Fallo(inspeccion.Codigo, inspeccion.Motivo);
        }
        feed.TryResolverHealthCheck(out var modo);

        // The instances are captured before closing them, so Relanzar knows whether to start the
        // application again afterwards.
        var abiertas = _launcher.Instancias(_opt.ExesEfectivos);
        if (abiertas.Count > 0) _launcher.Cerrar(_opt.ExesEfectivos, TimeSpan.FromSeconds(_opt.SegundosEsperaCierre));

        var journal = new UpdateJournal
        {
            IdOperacion = id, Producto = _opt.Producto, Canal = _opt.Canal, VersionOrigen = local,
            VersionDestino = feed.Version, Estado = UpdateState.Validada, CreadaUtc = DateTime.UtcNow,
            Equipo = IdentidadEquipo.Id, Intento = 1, CarpetaStaging = carpetaOperacion,
            CarpetaPayload = Path.Combine(carpetaOperacion, "payload"), CarpetaRespaldo = Path.Combine(_opt.CarpetaRespaldos, id),
            RutaPaquete = paquete, Sha256Paquete = feed.PackageSha256, ModoSalud = modo.ToString(),
            EntryExecutable = feed.EntryExecutable, PoliticaFeed = feed.Policy, AutenticidadVerificada = true,
            MecanismoAutenticidad = _auth.Mecanismo, InventarioValidado = inspeccion.Archivos,
            EliminacionesValidadas = inspeccion.Eliminaciones, PatronesObsoletosValidados = inspeccion.PatronesObsoletos,
        };
        // The journal is saved in state Validada before any installation file changes, so
        // RecuperarAlArrancar can find it after a crash.
        _journal.Guardar(journal);
        var aplicador = Aplicador();
        var resultado = aplicador.Preparar(journal, inspeccion, _journal, ct);
        // Commit runs only after a successful Preparar.
        if (resultado.Ok) resultado = aplicador.Commit(journal, _journal, ct);
        if (resultado.Ok)
        {
            // The health check runs only once the commit has succeeded.
            var salud = await VerificarSaludAsync(id, feed.Version, modo, ct);
            journal.ResultadoSalud = salud.Resultado.ToString();
            journal.DependenciaDegradada = salud.Dependencia;
            // A failed probe turns the result into HealthCheckFallido, which leads to a rollback
            // below. Pending and structural-only results are kept as AplicadaPendienteValidacion.
            if (salud.Resultado == HealthCheckOutcome.Fallida)
                resultado = ApplyResult.Fallo(UpdateErrorCodes.HealthCheckFallido, salud.Detalle);
            else
                journal.Estado = salud.Resultado is HealthCheckOutcome.Pendiente or HealthCheckOutcome.SoloEstructural
                    ? UpdateState.AplicadaPendienteValidacion
                    : UpdateState.Aplicada;
        }
        if (!resultado.Ok)
        {
            // An error already recorded in the journal is kept, and this result fills only empty
            // fields.
            journal.CodigoError ??= resultado.Codigo;
            journal.Error ??= resultado.Motivo;
            // A rollback is attempted only if the installation was touched. If it fails, the
            // journal stays open for recovery and the application is still relaunched.
            if (journal.TocoInstalacion && !aplicador.Revertir(journal, _journal, ct).Ok)
            {
                Relanzar(abiertas);
                return Fallo(UpdateErrorCodes.RollbackIncompleto, journal.Error);
            }
            if (journal.Estado != UpdateState.Revertida) journal.Estado = UpdateState.Fallida;
            // Marking the version failed keeps HayStagingListo from offering it again.
            _estado.MarcarFallida(feed.Version);
            if (resultado.Codigo == UpdateErrorCodes.ArchivoEnUso) _estado.RegistrarReversionPorArchivoEnUso(feed.Version);
        }
        // Closing happens on success and on a completed rollback, and is followed by the history
        // and retention purges.
        _journal.Cerrar(journal);
        _journal.PurgarHistorial(_opt.HistorialOperacionesAConservar);
        var retencion = new BackupRetention(_opt.CarpetaRespaldos, CarpetaOperaciones, _log);
        // The backup of this operation is excluded from the purge.
        retencion.Purgar(_opt.RespaldosAConservar, [journal.CarpetaRespaldo]);
        retencion.PurgarStaging([carpetaOperacion], TimeSpan.FromHours(_opt.StagingRetencionHoras));
        if (resultado.Ok)
        {
            // The download is removed only on success, since the installed version now matches it.
            Directory.Delete(CarpetaDescarga, recursive: true);
            _estado.OlvidarReversionesPorArchivoEnUso();
            _log.LogInformation("Version {Version} aplicada ({Salud}).", feed.Version, journal.ResultadoSalud);
        }
        else
        {
            _log.LogWarning("La version {Version} no se aplico: [{Codigo}] {Motivo}", feed.Version, resultado.Codigo, resultado.Motivo);
        }
        _estado.Actualizar(s =>
        {
            s.EstadoOperacion = journal.Estado.ToString();
            s.IdOperacion = id;
            s.EstadoValidacion = journal.ResultadoSalud;
            s.Decision = resultado.Ok ? null : resultado.Codigo;
        });
        // The main executable is relaunched only if some managed instance was running before the
        // apply.
        Relanzar(abiertas);
        return resultado;
    }

    /// <summary>
    /// Corre la sonda de salud de la instalacion y espera su reporte por el pipe de la operacion.
    /// </summary>
    public Task<HealthCheckResult> VerificarSaludAsync(string idOperacion, string version, HealthCheckMode modo, CancellationToken ct)
    {
        // A new token is made for each check, and the expectation carries it.
        var token = HealthCheckServer.NuevoToken();
        var exe = Path.Combine(_opt.CarpetaApp, _opt.ExePrincipalEfectivo);
        var expectativa = new HealthCheckExpectativa
        {
            IdOperacion = idOperacion, Token = token, VersionEsperada = version, ProductoEsperado = _opt.Producto,
            ExigeFuncional = modo == HealthCheckMode.Funcional,
            ShaEjecutableEsperado = File.Exists(exe) ? Hashing.Sha256Archivo(exe) : null,
        };
        var sonda = Path.Combine(_opt.CarpetaApp, _opt.SondaSalud);
        // The server calls back with its pipe name, and the probe is launched with arguments built
        // from that pipe, the token and the expected version.
        return new HealthCheckServer(_log).EsperarConfirmacionAsync(expectativa,
            TimeSpan.FromSeconds(_opt.SegundosHealthCheck),
            pipe => Task.FromResult(_launcher.Lanzar(sonda,
                HealthCheckProtocol.ConstruirArgumentos(idOperacion, token, pipe, version, _opt.Producto))),
            ct);
    }

    /// <summary>Comprueba que se puede volver a la version anterior y toma el bloqueo para hacerlo.</summary>
    public ValidacionRegresion ValidarRegresion()
    {
        var abierta = _journal.Cargar();
        if (abierta is { Estado: UpdateState.RequiereIntervencion })
            return new ValidacionRegresion { Resultado = ResultadoValidacionRegresion.RequiereIntervencion };
        if (abierta is { EstaAbierta: true })
            return new ValidacionRegresion { Resultado = ResultadoValidacionRegresion.OperacionEnCurso };
        // Only the most recent history entry can be rolled back.
        var ultima = _journal.Historial(1).FirstOrDefault();
        if (!EsRegresable(ultima))
            return new ValidacionRegresion { Resultado = ResultadoValidacionRegresion.SinVersionAnterior };
        var local = VersionLocal;
        // The installation counts as modified if version.cfg differs from the operation's target.
        // It also counts as modified if any applied non-delete action's file is missing or no
        // longer hashes to Sha256Nuevo.
        var modificada = !string.Equals(local, ultima!.VersionDestino, StringComparison.OrdinalIgnoreCase)
            || ultima.Acciones.Any(a => a.Tipo != FileActionKind.Eliminar && a.Estado == FileActionStatus.Aplicado
                && !(File.Exists(Path.Combine(_rules.Raiz, a.RutaRelativa))
                     && Hashing.Coincide(Hashing.Sha256Archivo(Path.Combine(_rules.Raiz, a.RutaRelativa)), a.Sha256Nuevo)));
        if (modificada)
            return new ValidacionRegresion
            {
                Resultado = ResultadoValidacionRegresion.InstalacionModificada, VersionActual = local,
                Motivo = "La instalacion cambio despues de la ultima actualizacion.",
            };
        if (!OperationLock.TryAdquirir(_opt.CarpetaApp, TimeSpan.Zero, out var bloqueo))
            return new ValidacionRegresion { Resultado = ResultadoValidacionRegresion.OperacionEnCurso };
        // The target of the rollback is the origin version of the last operation, and the lock is
        // held by this result.
        return new ValidacionRegresion
        {
            Resultado = ResultadoValidacionRegresion.Aceptada, VersionActual = local, VersionDestino = ultima.VersionOrigen,
            Journal = ultima, Bloqueo = bloqueo,
            Senal = new SenalAplicando(_opt.CarpetaStaging, _log).Activar("regresar a " + ultima.VersionOrigen),
        };
    }

    /// <summary>Restaura desde el respaldo la operacion validada y marca su version como revertida.</summary>
    public Task<ApplyResult> RegresarAsync(ValidacionRegresion validacion, CancellationToken ct)
    {
        var abiertas = _launcher.Instancias(_opt.ExesEfectivos);
        if (abiertas.Count > 0) _launcher.Cerrar(_opt.ExesEfectivos, TimeSpan.FromSeconds(_opt.SegundosEsperaCierre));
        var j = validacion.Journal;
        // Marking the rollback as user-initiated keeps RecuperarAlArrancar from marking the
        // version failed if the service stops mid-way.
        j.OrigenRegresion = "usuario";
        j.RegresionUtc = DateTime.UtcNow;
        var resultado = Aplicador().Revertir(j, _journal, ct);
        // A failed rollback leaves the journal unclosed and the version unmarked.
        if (resultado.Ok)
        {
            _journal.Cerrar(j);
            // A version marked reverted is excluded by HayStagingListo and passed to the validator
            // through Contexto.
            _estado.MarcarRevertida(j.VersionDestino);
            _estado.Actualizar(s =>
            {
                s.UltimaRegresion = j.VersionDestino + " -> " + j.VersionOrigen;
                s.UltimaRegresionUtc = j.RegresionUtc;
            });
        }
        Relanzar(abiertas);
        // The work runs synchronously, and the result is only wrapped in a completed task.
        return Task.FromResult(resultado);
    }

    /// <summary>
    /// Espera a que se cierren las instancias abiertas con una version lista, o a que pase el intervalo.
    /// </summary>
    public async Task EsperarCierreOIntervaloAsync(TimeSpan espera, CancellationToken ct)
    {
        var fin = DateTime.UtcNow + espera;
        // Decided once: the wait can end early only if a package was staged and instances were
        // open when it began.
        var esperaCierre = HayStagingListo(out _, out _) && _launcher.Instancias(_opt.ExesEfectivos).Count > 0;
        while (DateTime.UtcNow < fin)
        {
            // Sleeps for the remaining time, limited to between 0.1 and 2 seconds. With 5 s left
            // it sleeps 2 s, and with 0.05 s left it sleeps 0.1 s.
            await Task.Delay(TimeSpan.FromSeconds(Math.Min(2, Math.Max(0.1, (fin - DateTime.UtcNow).TotalSeconds))), ct);
            if (esperaCierre && _launcher.Instancias(_opt.ExesEfectivos).Count == 0) return;
        }
    }

    /// <summary>
    /// A rollback needs an applied last operation with a known origin version and a backup folder
    /// that still exists.
    /// </summary>
    private static bool EsRegresable(UpdateJournal ultima)
        => ultima is { Estado: UpdateState.Aplicada or UpdateState.AplicadaPendienteValidacion }
           && !string.IsNullOrWhiteSpace(ultima.VersionOrigen) && Directory.Exists(ultima.CarpetaRespaldo);

    /// <summary>
    /// Each call takes a fresh snapshot of the failed, withdrawn and reverted versions and of the
    /// known hashes from the state store.
    /// </summary>
    private ValidationContext Contexto(string local) => new()
    {
        CanalLocal = _opt.Canal, VersionInstalada = local, VersionUpdater = typeof(UpdateService).Assembly.GetName().Version,
        DowngradeAutorizadoA = _estado.DowngradeAutorizado(), VersionesFallidas = _estado.Fallidas(),
        VersionesRetiradas = _estado.Retiradas(), VersionesRevertidas = _estado.Revertidas(),
        HashesConocidos = _estado.HashesConocidos(), MaxTamanoPaqueteBytes = _opt.MaxTamanoPaqueteBytes,
    };

    /// <summary>
    /// Before retrying a file in use, the applier closes the managed executables again.
    /// </summary>
    private TransactionalApplier Aplicador() => new(_rules, _versions, _log, _opt.RutaVersionCfg)
    {
        AntesDeReintentarArchivoEnUso = () => _launcher.Cerrar(_opt.ExesEfectivos, TimeSpan.FromSeconds(_opt.SegundosEsperaCierre)),
    };

    private void Relanzar(List<InstanciaActiva> abiertas)
    {
        if (abiertas.Count > 0) _launcher.Lanzar(Path.Combine(_opt.CarpetaApp, _opt.ExePrincipalEfectivo), []);
    }

    private ApplyResult Fallo(string codigo, string motivo)
    {
        // Records the error in the persisted state, then returns the same failure.
        _estado.Actualizar(s =>
        {
            s.UltimoCodigoError = codigo;
            s.UltimoError = motivo;
            s.UltimoErrorUtc = DateTime.UtcNow;
        });
        return ApplyResult.Fallo(codigo, motivo);
    }

    private HttpClient CrearHttp()
    {
        var manejador = new HttpClientHandler();
        if (_opt.IgnorarCertificado) manejador.ServerCertificateCustomValidationCallback = (_, _, _, _) => true;
        return new HttpClient(manejador) { Timeout = TimeSpan.FromMinutes(10) };
    }
}
