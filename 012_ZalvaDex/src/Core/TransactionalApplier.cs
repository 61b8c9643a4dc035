/*
 * Updates an installation in three phases that share an UpdateJournal saved through JournalStore.
 * Preparar turns a package inspection into a list of file actions, checks disk space, and copies
 * each existing file it will replace or delete into the journal's backup folder. Commit then
 * copies files from the payload or the operation folder into Raiz, and moves deletions into
 * _obsoletos. Revertir uses the recorded backups and hashes to undo whatever state each action
 * reached. Each phase saves the journal as its state changes, so the stored journal shows how far
 * a run got. Commit relies on the actions and backups that Preparar recorded.
 */
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Logging;

namespace ZalvaDex.Core;

/// <summary>
/// Aplica un payload sobre la instalación DE FORMA TRANSACCIONAL:
/// valida espacio, respalda cada archivo que vaya a tocar,
/// aplica las escrituras contra la raíz de la instalación y, si algo falla, revierte desde el respaldo.
/// </summary>
public sealed class TransactionalApplier
{
    /// <summary>
    /// Checks package paths and supplies Raiz, the installation root that every relative path in
    /// the actions is combined with.
    /// </summary>
    private readonly PathRules _rules;
    private readonly VersionHelper _versions;
    private readonly ILogger _log;
    /// <summary>
    /// Location of version.cfg. Preparar backs it up, Commit writes the target version into it, and
    /// Revertir restores it.
    /// </summary>
    private readonly string _rutaVersionCfg;
    /// <summary>
    /// Names of extra executables kept as copies of ExePrincipalClones. Each active one also gets a
    /// matching .config from AgregarConfigsDeClones.
    /// </summary>
    private readonly string[] _clones;

    /// <summary>
    /// Location of the version.cfg copy inside the backup folder. Wherever it is used, '/' is
    /// swapped for the platform separator, so Preparar and Revertir build the same path.
    /// </summary>
    private const string RespaldoVersionCfg = "__updater__/version.cfg";
    private const string ExePrincipalClones = "Bradaren.exe";
    private const string ConfigPrincipalClones = "Bradaren.exe.config";
    /// <summary>
    /// Folder name under the staging folder where operation-local sources are frozen;
    /// CarpetaOrigenLocal builds the full path.
    /// </summary>
    public const string CarpetaLocalOperacion = "__local__";
    /// <summary>
    /// Service settings file, relative to Raiz, whose Updater:Canal value the migration rewrites.
    /// </summary>
    public const string AppSettingsServicio = "Updater\\appsettings.json";

    /// <summary>Cuánto se reintenta un archivo en bloqueo (proceso residual) antes de fallar.</summary>
    public int ReintentosArchivoEnUso { get; set; } = 5;

    /// <summary>Pausa entre reintentos: da tiempo a que el cierre de <c>Bradaren.exe</c> libere el archivo.</summary>
    public TimeSpan PausaArchivoEnUso { get; set; } = TimeSpan.FromSeconds(1);

    /// <summary>
    /// Acción que cierra las instancias que bloquean el archivo antes de cada reintento.
    /// Null = reintentar sin cerrar nada.
    /// </summary>
    public Action? AntesDeReintentarArchivoEnUso { get; set; }

    public TransactionalApplier(
        PathRules rules,
        VersionHelper versions,
        ILogger log,
        string rutaVersionCfg,
        IEnumerable<string>? clones = null)
    {
        _rules = rules;
        _versions = versions;
        _log = log;
        _rutaVersionCfg = rutaVersionCfg;
        // Without a clone list, the two default clone names are used. ToArray takes a snapshot, so
        // later changes to the passed sequence do not affect this instance.
        _clones = (clones ?? ["Bradaren2.exe", "Bradaren3.exe"]).ToArray();
    }

    /// <summary>Violación de uso compartido (32) o de bloqueo (33) de Windows.</summary>
    public static bool EsArchivoEnUso(Exception ex) =>
        ex is IOException io && (io.HResult & 0xFFFF) is 32 or 33;

    /// <summary>
    /// Runs accion and retries only the failures that EsArchivoEnUso reports as sharing or lock
    /// violations. For example, HResult 0x80070020 has low word 0x20 = 32 and counts as in use.
    /// With ReintentosArchivoEnUso = 5, attempts 1 to 5 are caught, so accion runs at most six
    /// times and the sixth in-use failure propagates. Any other exception propagates on the first
    /// try, and a count of 0 disables retrying.
    /// </summary>
    private void ConReintentoSiEnUso(Action accion, string ruta)
    {
        for (var intento = 1; ; intento++)
        {
            try
            {
                accion();
                return;
            }
            catch (Exception ex) when (EsArchivoEnUso(ex) && intento <= ReintentosArchivoEnUso)
            {
                _log.LogWarning(
                    "{Ruta} esta en uso por otro proceso; se cierran las instancias y se reintenta ({Intento}/{Max}).",
                    ruta, intento, ReintentosArchivoEnUso);
                // The closing hook runs before each pause. If it fails, that is only logged and
                // the retry still happens.
                try { AntesDeReintentarArchivoEnUso?.Invoke(); }
                catch (Exception exCierre) { _log.LogWarning(exCierre, "No se pudieron cerrar las instancias."); }
                // Blocks the calling thread for PausaArchivoEnUso; no CancellationToken is
                // consulted while waiting or retrying.
                Thread.Sleep(PausaArchivoEnUso);
            }
        }
    }

    /// <summary>
    /// Arma las acciones del paquete, verifica espacio y respalda cada archivo que se va a reemplazar
    /// o eliminar. No escribe nada en la instalación.
    /// </summary>
    public ApplyResult Preparar(UpdateJournal journal, PackageInspection paquete, JournalStore store, CancellationToken ct)
    {
        // All actions are collected and validated first, so a rejected path returns before the
        // backup loop below copies anything.
        var acciones = new List<JournalFileAction>();
        // Paths the package delivers, compared case-insensitively. Used later so that
        // obsolete-pattern matches and clone handling leave those files to their own payload
        // actions.
        var declarados = new HashSet<string>(
            paquete.Archivos.Select(x => x.Path), StringComparer.OrdinalIgnoreCase);

        foreach (var archivo in paquete.Archivos)
        {
            ct.ThrowIfCancellationRequested();
            // Each payload path must pass Validar; the first rejected path fails the whole
            // preparation with its reason.
            var veredicto = _rules.Validar(archivo.Path);
            if (!veredicto.EsValida)
                return ApplyResult.Fallo(UpdateErrorCodes.RutaNoPermitida, veredicto.Motivo, false);
            // The absolute target is also checked with CadenaSinEnlaces. As the failure message
            // says, a link or reparse point along it rejects the package.
            if (!_rules.CadenaSinEnlaces(veredicto.RutaAbsoluta, out var enlace))
                return ApplyResult.Fallo(UpdateErrorCodes.RutaNoPermitida,
                    "El destino atraviesa un enlace/reparse point (" + enlace + "): " + archivo.Path, false);
            // Tipo depends on whether the target exists now. Existing files become Reemplazar and
            // are backed up later; new files become Crear and are simply deleted on rollback. For
            // ordinary payload files, OrigenPayload equals the target path.
            acciones.Add(new JournalFileAction
            {
                RutaRelativa = veredicto.RutaNormalizada,
                OrigenPayload = veredicto.RutaNormalizada,
                Tipo = File.Exists(veredicto.RutaAbsoluta) ? FileActionKind.Reemplazar : FileActionKind.Crear,
                Estado = FileActionStatus.Pendiente,
                TamanoNuevo = archivo.Size,
                Sha256Nuevo = archivo.Sha256
            });
        }

        foreach (var r in paquete.Eliminaciones)
        {
            ct.ThrowIfCancellationRequested();
            var veredicto = _rules.Validar(r);
            if (!veredicto.EsValida)
                return ApplyResult.Fallo(UpdateErrorCodes.RutaNoPermitida, veredicto.Motivo, false);
            // A deletion whose file is already absent is recorded as Aplicado with a Detalle.
            // Preparar then skips its backup, Commit skips it, and Revertir accepts it without a
            // backup.
            if (!File.Exists(veredicto.RutaAbsoluta))
            {
                acciones.Add(new JournalFileAction
                {
                    RutaRelativa = veredicto.RutaNormalizada,
                    Tipo = FileActionKind.Eliminar,
                    Estado = FileActionStatus.Aplicado,
                    Detalle = "No existia en este equipo."
                });
                continue;
            }
            // The link check only runs for deletions whose file exists on this machine.
            if (!_rules.CadenaSinEnlaces(veredicto.RutaAbsoluta, out var enlace))
                return ApplyResult.Fallo(UpdateErrorCodes.RutaNoPermitida,
                    "La eliminacion atraviesa un enlace/reparse point (" + enlace + "): " + r, false);
            acciones.Add(new JournalFileAction
            {
                RutaRelativa = veredicto.RutaNormalizada,
                Tipo = FileActionKind.Eliminar,
                Estado = FileActionStatus.Pendiente
            });
        }

        // Obsolete patterns are matched only against file names directly in the root, because
        // EnumerateFiles without options does not descend into subfolders.
        if (paquete.PatronesObsoletos.Count > 0)
        {
            // Estos no figuran en el paquete: se descubren listando la raíz.
            var yaIncluidos = new HashSet<string>(
                acciones.Select(a => a.RutaRelativa), StringComparer.OrdinalIgnoreCase);
            IEnumerable<string> nombres;
            try
            {
                // ToList materializes the listing inside the try, so an enumeration error is
                // caught here and not later in the loop.
                nombres = Directory.EnumerateFiles(_rules.Raiz).Select(Path.GetFileName).OfType<string>().ToList();
            }
            catch (Exception ex)
            {
                _log.LogWarning(ex, "No se pudo enumerar la raiz para los patrones obsoletos; se omiten.");
                nombres = Array.Empty<string>();
            }
            foreach (var nombre in nombres)
            {
                // A root file is retired by pattern only when the package neither delivers it nor
                // already lists it, and at least one pattern matches its name.
                if (declarados.Contains(nombre) || yaIncluidos.Contains(nombre)
                    || !paquete.PatronesObsoletos.Any(p => PackageInspector.CoincidePatron(nombre, p)))
                    continue;
                var veredicto = _rules.Validar(nombre);
                // Matches that fail validation, cross a link, or are reparse points themselves are
                // skipped silently instead of failing the preparation.
                if (veredicto.EsValida
                    && _rules.CadenaSinEnlaces(veredicto.RutaAbsoluta, out _)
                    && !PathRules.EsReparsePoint(veredicto.RutaAbsoluta))
                {
                    acciones.Add(new JournalFileAction
                    {
                        RutaRelativa = veredicto.RutaNormalizada,
                        Tipo = FileActionKind.Eliminar,
                        Estado = FileActionStatus.Pendiente,
                        Detalle = "Obsoleto por patron."
                    });
                    // Recording the name keeps a second pattern from adding another action for the
                    // same file.
                    yaIncluidos.Add(nombre);
                }
            }
        }

        // Set only by a migration. It points clone configs at the frozen template copy instead of
        // the installed main config.
        string? configParaClones = null;
        if (journal.EsMigracion)
        {
            // Migration actions are added before clone actions so that clone configs are
            // synchronised from the template.
            var falloMigracion = AgregarAccionesDeMigracion(acciones, journal, out configParaClones);
            if (falloMigracion is not null)
                return falloMigracion;
        }

        // May add Crear or Reemplazar actions for clone executables and their .config files, or
        // fail on a link in a clone path.
        var falloClones = AgregarClones(acciones, declarados, paquete, journal, configParaClones);
        if (falloClones is not null)
            return falloClones;
        // Obsolete-pattern deletions that collide with a path another action writes are dropped.
        // Commit does all writes before any deletion, so keeping such a deletion would move the
        // freshly written file into _obsoletos.
        var escritas = new HashSet<string>(
            acciones.Where(a => a.Tipo != FileActionKind.Eliminar).Select(a => a.RutaRelativa),
            StringComparer.OrdinalIgnoreCase);
        acciones.RemoveAll(a => a.Tipo == FileActionKind.Eliminar
            && a.Detalle == "Obsoleto por patron." && escritas.Contains(a.RutaRelativa));

        // An empty plan is reported as an invalid package, not as a successful no-op.
        if (acciones.Count == 0)
            return ApplyResult.Fallo(UpdateErrorCodes.PaqueteInvalido, "No hay nada que aplicar.", false);

        // The space check runs before any backup is copied, since the backups themselves take
        // space.
        if (!EspacioSuficiente(paquete, acciones, out var detalleEspacio))
            return ApplyResult.Fallo(UpdateErrorCodes.LimiteExcedido, detalleEspacio, false);

        var carpetaRespaldo = journal.CarpetaRespaldo;
        try
        {
            Directory.CreateDirectory(carpetaRespaldo);
        }
        catch (Exception ex)
        {
            return ApplyResult.Fallo(UpdateErrorCodes.CopiaFallida, "No se pudo crear la carpeta de respaldo: " + ex.Message, false);
        }

        // Crear actions have nothing to back up and become Preparado, and actions already Aplicado
        // keep that state. Every other action copies the current file to the same relative path
        // under the backup folder. Its size and SHA-256 are recorded so Revertir can detect an
        // already restored file and verify the backup.
        foreach (var accion in acciones)
        {
            ct.ThrowIfCancellationRequested();
            if (accion.Tipo == FileActionKind.Crear || accion.Estado == FileActionStatus.Aplicado)
            {
                accion.Estado = accion.Estado == FileActionStatus.Aplicado
                    ? FileActionStatus.Aplicado
                    : FileActionStatus.Preparado;
                continue;
            }
            var actual = Path.Combine(_rules.Raiz, accion.RutaRelativa);
            var respaldo = Path.Combine(carpetaRespaldo, accion.RutaRelativa);
            try
            {
                accion.TamanoPrevio = new FileInfo(actual).Length;
                accion.Sha256Previo = Hashing.Sha256Archivo(actual);
                Directory.CreateDirectory(Path.GetDirectoryName(respaldo)!);
                File.Copy(actual, respaldo, true);
                // RespaldoRelativo is set only after the copy succeeds, so an action without it
                // has no usable backup.
                accion.RespaldoRelativo = accion.RutaRelativa;
                accion.Estado = FileActionStatus.Preparado;
            }
            catch (Exception ex)
            {
                // A failed backup stops preparation. Backups already copied stay in the folder,
                // and the journal is not saved with these actions.
                return ApplyResult.Fallo(UpdateErrorCodes.CopiaFallida,
                    "No se pudo respaldar " + accion.RutaRelativa + ": " + ex.Message, false);
            }
        }

        try
        {
            // version.cfg is backed up only if it exists; otherwise Revertir falls back to writing
            // VersionOrigen.
            if (File.Exists(_rutaVersionCfg))
            {
                var respaldoVersion = Path.Combine(carpetaRespaldo,
                    RespaldoVersionCfg.Replace('/', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(respaldoVersion)!);
                File.Copy(_rutaVersionCfg, respaldoVersion, true);
            }
        }
        catch (Exception ex)
        {
            return ApplyResult.Fallo(UpdateErrorCodes.CopiaFallida, "No se pudo respaldar version.cfg: " + ex.Message, false);
        }

        // The actions and the Preparada state are saved together, after every backup exists.
        journal.Acciones = acciones;
        journal.Estado = UpdateState.Preparada;
        store.Guardar(journal);
        _log.LogInformation(
            "Operacion {IdOperacion}: preparada. Reemplazos={Reemplazos} Nuevos={Nuevos} Eliminaciones={Eliminaciones}.",
            journal.IdOperacion,
            acciones.Count(x => x.Tipo == FileActionKind.Reemplazar),
            acciones.Count(x => x.Tipo == FileActionKind.Crear),
            acciones.Count(x => x.Tipo == FileActionKind.Eliminar));
        // The count is the number of planned actions, including deletions already recorded as
        // applied.
        return ApplyResult.Exito(acciones.Count);
    }

    /// <summary>Los clones se copian desde el Bradaren.exe del paquete (si el paquete lo trae).</summary>
    private ApplyResult? AgregarClones(
        List<JournalFileAction> acciones, HashSet<string> declarados, PackageInspection paquete,
        UpdateJournal journal, string? configOrigen = null)
    {
        // The clone source is the payload entry whose path equals ExePrincipalClones. Only a
        // package that ships that file at its root can create or refresh clones.
        var fuente = paquete.Archivos.FirstOrDefault(
            x => string.Equals(x.Path, ExePrincipalClones, StringComparison.OrdinalIgnoreCase));
        var clonesActivos = new List<string>();
        // There are three cases per clone. If the package declares the clone itself, it is active
        // through its own payload action. If the package lacks the main executable, an existing
        // clone stays active and untouched, and a missing one is ignored. Otherwise an action
        // copies the main executable over the clone, as Reemplazar if it exists and Crear if not.
        foreach (var clon in _clones)
        {
            var destino = Path.Combine(_rules.Raiz, clon);
            var existe = File.Exists(destino);
            if (declarados.Contains(clon))
            {
                clonesActivos.Add(clon);
            }
            else if (fuente is null)
            {
                if (existe)
                    clonesActivos.Add(clon);
            }
            else
            {
                if (!_rules.CadenaSinEnlaces(destino, out var enlace))
                    return ApplyResult.Fallo(UpdateErrorCodes.RutaNoPermitida,
                        "El clon atraviesa un enlace/reparse point (" + enlace + "): " + clon, false);
                // OrigenPayload names the main executable, so Commit reads the same payload file
                // for every clone. The recorded size and hash are those of that file.
                acciones.Add(new JournalFileAction
                {
                    RutaRelativa = clon,
                    OrigenPayload = ExePrincipalClones,
                    Tipo = existe ? FileActionKind.Reemplazar : FileActionKind.Crear,
                    Estado = FileActionStatus.Pendiente,
                    TamanoNuevo = fuente.Size,
                    Sha256Nuevo = fuente.Sha256,
                    Detalle = (existe ? "Clon sincronizado desde " : "Clon creado desde ") + ExePrincipalClones
                });
                clonesActivos.Add(clon);
            }
        }
        // Only clones collected in clonesActivos get their .config synchronised.
        return AgregarConfigsDeClones(acciones, declarados, clonesActivos, journal, configOrigen);
    }

    /// <summary>
    /// Congela una copia del .config principal en la carpeta de la operación y sincroniza con ella
    /// el .config de cada clon que no declare el paquete.
    /// </summary>
    private ApplyResult? AgregarConfigsDeClones(
        List<JournalFileAction> acciones, HashSet<string> declarados, List<string> clones,
        UpdateJournal journal, string? configOrigen = null)
    {
        if (clones.Count == 0)
            return null;

        // The source is the migration template copy when one is given, otherwise the installed
        // main config under Raiz.
        var configLocal = configOrigen ?? Path.Combine(_rules.Raiz, ConfigPrincipalClones);
        // A missing main config is not an error. A warning goes into the journal and the log, and
        // the clone configs are left as they are.
        if (!File.Exists(configLocal))
        {
            var aviso = $"No existe {ConfigPrincipalClones} local: no se sincronizan los .config de {string.Join(", ", clones)}.";
            AgregarAviso(journal, aviso);
            _log.LogWarning("Operacion {IdOperacion}: {Aviso}", journal.IdOperacion, aviso);
            return null;
        }

        // Fails only when the journal has neither a staging nor a backup folder.
        var carpetaLocal = CarpetaOrigenLocal(journal);
        if (carpetaLocal is null)
            return ApplyResult.Fallo(UpdateErrorCodes.CopiaFallida,
                "La operacion no tiene carpeta de staging ni de respaldo para congelar la configuracion local.", false);

        string congelada;
        string shaConfig;
        long tamanoConfig;
        try
        {
            Directory.CreateDirectory(carpetaLocal);
            congelada = Path.Combine(carpetaLocal, ConfigPrincipalClones);
            // In a migration the source already is the frozen file at this path, so copying it
            // onto itself is skipped. Otherwise the installed config is copied, so later edits to
            // it cannot change what Commit writes.
            if (!string.Equals(Path.GetFullPath(configLocal), Path.GetFullPath(congelada), StringComparison.OrdinalIgnoreCase))
            {
                QuitarSoloLectura(congelada);
                File.Copy(configLocal, congelada, true);
            }
            // This hash and size are stored on every clone config action, and Commit checks the
            // frozen file against the hash before copying it.
            shaConfig = Hashing.Sha256Archivo(congelada);
            tamanoConfig = new FileInfo(congelada).Length;
        }
        catch (Exception ex)
        {
            return ApplyResult.Fallo(UpdateErrorCodes.CopiaFallida,
                "No se pudo copiar " + ConfigPrincipalClones + " local para los clones: " + ex.Message, false);
        }

        foreach (var clon in clones)
        {
            var config = clon + ".config";
            // A config the package ships itself takes precedence over synchronisation; the skip is
            // only reported as a warning.
            if (declarados.Contains(config))
            {
                var aviso = $"El paquete declara {config}; no se sincroniza desde {ConfigPrincipalClones} local.";
                AgregarAviso(journal, aviso);
                _log.LogWarning("Operacion {IdOperacion}: {Aviso}", journal.IdOperacion, aviso);
                continue;
            }
            var destino = Path.Combine(_rules.Raiz, config);
            if (!_rules.CadenaSinEnlaces(destino, out var enlace))
                return ApplyResult.Fallo(UpdateErrorCodes.RutaNoPermitida,
                    "El .config del clon atraviesa un enlace/reparse point (" + enlace + "): " + config, false);
            var existe = File.Exists(destino);
            // An existing config that already matches the frozen copy needs no action. If its hash
            // cannot be read, it is replaced anyway.
            if (existe)
            {
                string? shaActual = null;
                try
                {
                    shaActual = Hashing.Sha256Archivo(destino);
                }
                catch (Exception ex)
                {
                    _log.LogWarning(ex, "No se pudo leer {Config} para compararlo; se reemplaza.", config);
                }
                if (shaActual is not null && Hashing.Coincide(shaActual, shaConfig))
                    continue;
            }
            // OrigenLocalOperacion makes Commit copy from the frozen file instead of the payload
            // folder.
            acciones.Add(new JournalFileAction
            {
                RutaRelativa = config,
                OrigenLocalOperacion = congelada,
                Tipo = existe ? FileActionKind.Reemplazar : FileActionKind.Crear,
                Estado = FileActionStatus.Pendiente,
                TamanoNuevo = tamanoConfig,
                Sha256Nuevo = shaConfig,
                Detalle = "Config del clon sincronizada desde " + ConfigPrincipalClones + " local"
            });
        }
        return null;
    }

    /// <summary>
    /// La migración instala la plantilla de configuración del paquete y cambia el canal del servicio,
    /// ambos desde copias preparadas en la carpeta de la operación.
    /// </summary>
    private ApplyResult? AgregarAccionesDeMigracion(
        List<JournalFileAction> acciones, UpdateJournal journal, out string? configParaClones)
    {
        // configParaClones is assigned only after the template copy and its action have been
        // added.
        configParaClones = null;
        var carpetaLocal = CarpetaOrigenLocal(journal);
        if (carpetaLocal is null)
            return ApplyResult.Fallo(UpdateErrorCodes.CopiaFallida, "La migracion no tiene carpeta de operacion.", false);

        var plantilla = journal.PlantillaConfig;
        // A migration needs both the template entry and the payload folder it lives in; without
        // either, it fails as an invalid package.
        if (plantilla is null || string.IsNullOrWhiteSpace(plantilla.Path) || string.IsNullOrWhiteSpace(journal.CarpetaPayload))
            return ApplyResult.Fallo(UpdateErrorCodes.PaqueteInvalido,
                "El paquete Comercial no trae la plantilla de " + ConfigPrincipalClones + ": no se migra.", false);

        try
        {
            Directory.CreateDirectory(carpetaLocal);
            var origenPlantilla = Path.Combine(journal.CarpetaPayload, plantilla.Path);
            // A template whose current hash differs from plantilla.Sha256 fails with
            // HashArchivoDistinto before anything is copied from it.
            if (!File.Exists(origenPlantilla) || !Hashing.Coincide(Hashing.Sha256Archivo(origenPlantilla), plantilla.Sha256))
                return ApplyResult.Fallo(UpdateErrorCodes.HashArchivoDistinto,
                    "La plantilla de configuracion del paquete no coincide con la validada.", false);

            var configLocal = Path.Combine(carpetaLocal, ConfigPrincipalClones);
            // Clearing the read-only bit lets an existing copy in the operation folder be
            // overwritten.
            QuitarSoloLectura(configLocal);
            File.Copy(origenPlantilla, configLocal, true);
            // The template replaces any action already planned for the main config. The installed
            // file is then a Reemplazar target, so the backup loop keeps the old one.
            AgregarAccionLocal(acciones, ConfigPrincipalClones, configLocal,
                "Configuracion Comercial (plantilla del paquete); la Legacy queda en el respaldo");
            configParaClones = configLocal;

            var appSettingsActual = Path.Combine(_rules.Raiz, AppSettingsServicio);
            var appSettingsNuevo = Path.Combine(carpetaLocal, "appsettings.json");
            // The new settings are built from the installed file when it exists, so its other keys
            // are kept. The file is written as UTF-8 without a byte order mark.
            File.WriteAllText(
                appSettingsNuevo,
                AppSettingsConCanal(File.Exists(appSettingsActual) ? File.ReadAllText(appSettingsActual) : null, UpdateChannel.DestinoMigracion),
                new UTF8Encoding(false));
            AgregarAccionLocal(acciones, AppSettingsServicio, appSettingsNuevo,
                "Canal del servicio: " + (journal.CanalOrigen ?? "?") + " -> comercial");
            return null;
        }
        catch (Exception ex)
        {
            // Any I/O error, a JSON parse error from the installed settings, or the link check in
            // AgregarAccionLocal ends here as CopiaFallida.
            return ApplyResult.Fallo(UpdateErrorCodes.CopiaFallida, "No se pudo preparar la migracion: " + ex.Message, false);
        }
    }

    /// <summary>
    /// Adds an action that copies a file from the operation folder to rutaRelativa under Raiz. It
    /// first removes every earlier action for that path, so only one action writes it. Unlike the
    /// other helpers it throws on a link or reparse point, and the caller's catch turns that into a
    /// failure. Size and hash are taken from the local source now, and Commit checks them again.
    /// </summary>
    private void AgregarAccionLocal(List<JournalFileAction> acciones, string rutaRelativa, string origen, string detalle)
    {
        var destino = Path.Combine(_rules.Raiz, rutaRelativa);
        if (!_rules.CadenaSinEnlaces(destino, out var enlace))
            throw new InvalidOperationException(rutaRelativa + " atraviesa un enlace/reparse point (" + enlace + ").");
        acciones.RemoveAll(a => string.Equals(a.RutaRelativa, rutaRelativa, StringComparison.OrdinalIgnoreCase));
        acciones.Add(new JournalFileAction
        {
            RutaRelativa = rutaRelativa,
            OrigenLocalOperacion = origen,
            Tipo = File.Exists(destino) ? FileActionKind.Reemplazar : FileActionKind.Crear,
            Estado = FileActionStatus.Pendiente,
            TamanoNuevo = new FileInfo(origen).Length,
            Sha256Nuevo = Hashing.Sha256Archivo(origen),
            Detalle = detalle
        });
    }

    /// <summary>Devuelve el appsettings dado con <c>Updater:Canal</c> fijado al canal pedido.</summary>
    public static string AppSettingsConCanal(string? json, string canal)
    {
        // Input may contain comments and trailing commas. A root that is not an object is replaced
        // by an empty object, and so is an Updater value that is not an object. For example,
        // {"Updater":{"Canal":"a","X":1}} with canal b gives Canal b and keeps X, while blank
        // input gives only Updater with Canal b. Input comments are not carried into the indented
        // output.
        JsonObject? raiz = null;
        if (!string.IsNullOrWhiteSpace(json))
        {
            var opciones = new JsonDocumentOptions
            {
                CommentHandling = JsonCommentHandling.Skip,
                AllowTrailingCommas = true
            };
            // Malformed JSON makes Parse throw; the exception is not caught here.
            raiz = JsonNode.Parse(json, documentOptions: opciones) as JsonObject;
        }
        raiz ??= new JsonObject();
        if (raiz["Updater"] is not JsonObject updater)
        {
            updater = new JsonObject();
            raiz["Updater"] = updater;
        }
        updater["Canal"] = canal;
        return raiz.ToJsonString(new JsonSerializerOptions { WriteIndented = true });
    }

    /// <summary>
    /// Staging takes precedence over the backup folder. With neither set, the callers fail the
    /// operation. OrigenLocalPermitido accepts both places.
    /// </summary>
    private static string? CarpetaOrigenLocal(UpdateJournal journal)
    {
        if (!string.IsNullOrWhiteSpace(journal.CarpetaStaging))
            return Path.Combine(journal.CarpetaStaging, CarpetaLocalOperacion);
        if (!string.IsNullOrWhiteSpace(journal.CarpetaRespaldo))
            return Path.Combine(journal.CarpetaRespaldo, "__updater__", "local");
        return null;
    }

    /// <summary>Un origen local sólo vale si cuelga del staging o del respaldo de la operación.</summary>
    private static bool OrigenLocalPermitido(UpdateJournal journal, string origen)
    {
        // Both paths are made absolute and compared case-insensitively by prefix. The separator
        // appended to each folder keeps a file under C:\op\staging2 from matching the folder
        // C:\op\staging. An origin that cannot be resolved is rejected, and blank or unresolvable
        // folders are skipped.
        string completo;
        try
        {
            completo = Path.GetFullPath(origen);
        }
        catch
        {
            return false;
        }
        foreach (var carpeta in new[] { journal.CarpetaStaging, journal.CarpetaRespaldo })
        {
            if (string.IsNullOrWhiteSpace(carpeta))
                continue;
            string prefijo;
            try
            {
                prefijo = Path.GetFullPath(carpeta)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            }
            catch
            {
                continue;
            }
            if (completo.StartsWith(prefijo, StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }

    private static void AgregarAviso(UpdateJournal journal, string aviso)
    {
        // The warning list is created on first use.
        journal.Avisos ??= [];
        journal.Avisos.Add(aviso);
    }

    /// <summary>
    /// Estima lo que ocupan el payload y los respaldos, con un 10% de margen. Si no se puede estimar,
    /// no bloquea.
    /// </summary>
    private bool EspacioSuficiente(PackageInspection paquete, List<JournalFileAction> acciones, out string? detalle)
    {
        // The estimate is the total payload size plus the current size of each existing file that
        // a replacement or deletion will back up, times 1.1. For example, 100,000,000 payload
        // bytes and 40,000,000 existing bytes give 154,000,000 bytes needed. Any error while
        // estimating is logged and the check passes.
        detalle = null;
        try
        {
            var necesario = paquete.Archivos.Sum(x => x.Size);
            foreach (var accion in acciones.Where(x => x.Tipo != FileActionKind.Crear))
            {
                var actual = Path.Combine(_rules.Raiz, accion.RutaRelativa);
                if (File.Exists(actual))
                    necesario += new FileInfo(actual).Length;
            }
            necesario = (long)(necesario * 1.1);
            // Only the free space of the drive holding Raiz is checked.
            var unidad = new DriveInfo(Path.GetPathRoot(_rules.Raiz)!);
            if (unidad.AvailableFreeSpace >= necesario)
                return true;
            detalle = $"Espacio insuficiente en {unidad.Name}: se necesitan ~{necesario} bytes y hay {unidad.AvailableFreeSpace}.";
            return false;
        }
        catch (Exception ex)
        {
            _log.LogWarning(ex, "No se pudo estimar el espacio libre antes de aplicar.");
            return true;
        }
    }

    /// <summary>Escribe los archivos preparados, retira los eliminados y actualiza version.cfg.</summary>
    public ApplyResult Commit(UpdateJournal journal, JournalStore store, CancellationToken ct)
    {
        // Aplicando is saved before the first write, so a stored journal shows the installation
        // may be partly changed.
        journal.Estado = UpdateState.Aplicando;
        store.Guardar(journal);
        var carpetaPayload = journal.CarpetaPayload;
        var completados = 0;
        try
        {
            // All writes happen before any deletion. Every non-deletion action is copied whatever
            // its state, so running Commit again rewrites files already applied.
            foreach (var accion in journal.Acciones.Where(x => x.Tipo != FileActionKind.Eliminar))
            {
                ct.ThrowIfCancellationRequested();
                var destino = Path.Combine(_rules.Raiz, accion.RutaRelativa);
                string origen;
                // An operation-local source must lie under the staging or backup folder and still
                // exist. When a hash was recorded, it must still match.
                if (!string.IsNullOrWhiteSpace(accion.OrigenLocalOperacion))
                {
                    origen = accion.OrigenLocalOperacion;
                    if (!OrigenLocalPermitido(journal, origen))
                        throw new InvalidDataException(
                            "Origen local fuera de la carpeta de la operacion para " + accion.RutaRelativa + ".");
                    if (!File.Exists(origen))
                        throw new FileNotFoundException(
                            "Falta la copia local que alimenta " + accion.RutaRelativa + ".", origen);
                    if (!string.IsNullOrEmpty(accion.Sha256Nuevo)
                        && !Hashing.Coincide(Hashing.Sha256Archivo(origen), accion.Sha256Nuevo))
                        throw new InvalidDataException(
                            "La copia local que alimenta " + accion.RutaRelativa + " cambio despues de prepararse.");
                }
                else
                {
                    // Payload sources use OrigenPayload when set, which lets clone actions read
                    // the main executable; otherwise they use the target's own relative path.
                    origen = Path.Combine(carpetaPayload, accion.OrigenPayload ?? accion.RutaRelativa);
                    if (!File.Exists(origen))
                        throw new FileNotFoundException(
                            "El payload no contiene " + (accion.OrigenPayload ?? accion.RutaRelativa) + ".", origen);
                }
                var carpetaDestino = Path.GetDirectoryName(destino);
                if (!string.IsNullOrEmpty(carpetaDestino))
                    Directory.CreateDirectory(carpetaDestino);
                QuitarSoloLectura(destino);
                // The copy is retried while the target is locked, and the closing hook runs
                // between tries.
                ConReintentoSiEnUso(() => File.Copy(origen, destino, true), destino);
                accion.Estado = FileActionStatus.Aplicado;
                completados++;
            }

            // Deletions already Aplicado, such as files absent during preparation, are skipped. A
            // target that has vanished since then counts as done.
            foreach (var accion in journal.Acciones.Where(
                         x => x.Tipo == FileActionKind.Eliminar && x.Estado != FileActionStatus.Aplicado))
            {
                ct.ThrowIfCancellationRequested();
                var destino = Path.Combine(_rules.Raiz, accion.RutaRelativa);
                if (File.Exists(destino))
                {
                    QuitarSoloLectura(destino);
                    // Retired files go to _obsoletos/<target version>/<relative path> under Raiz.
                    var retirado = Path.Combine(_rules.Raiz, "_obsoletos", NombreCarpetaObsoletos(journal), accion.RutaRelativa);
                    ConReintentoSiEnUso(() => RetirarArchivo(destino, retirado), destino);
                }
                accion.Estado = FileActionStatus.Aplicado;
                completados++;
            }
        }
        catch (Exception ex)
        {
            // On failure the journal stays in Aplicando and records the error; actions applied so
            // far are already marked Aplicado. Nothing is undone here, since Revertir does that
            // from the backups. A locked file maps to ArchivoEnUso and anything else to
            // CopiaFallida.
            var codigo = EsArchivoEnUso(ex) ? UpdateErrorCodes.ArchivoEnUso : UpdateErrorCodes.CopiaFallida;
            journal.CodigoError = codigo;
            journal.Error = ex.Message;
            store.Guardar(journal);
            return ApplyResult.Fallo(codigo,
                $"Fallo aplicando archivos ({completados} completados antes del error): {ex.Message}", false);
        }

        try
        {
            // version.cfg is written only after every file action has succeeded.
            _versions.EscribirVersionLocal(_rutaVersionCfg, journal.VersionDestino);
        }
        catch (Exception ex)
        {
            journal.CodigoError = UpdateErrorCodes.CopiaFallida;
            journal.Error = "No se pudo escribir version.cfg: " + ex.Message;
            store.Guardar(journal);
            return ApplyResult.Fallo(UpdateErrorCodes.CopiaFallida, journal.Error, false);
        }

        // Commit ends in Verificando, not a finished state; the returned count includes deletions.
        journal.Estado = UpdateState.Verificando;
        store.Guardar(journal);
        return ApplyResult.Exito(completados);
    }

    /// <summary>
    /// Uses the target version as a folder name and replaces characters that are invalid in file
    /// names with underscores. For example, 2.1/b becomes 2.1_b, and a blank version becomes
    /// sin-version.
    /// </summary>
    private static string NombreCarpetaObsoletos(UpdateJournal journal)
    {
        var nombre = string.IsNullOrWhiteSpace(journal.VersionDestino) ? "sin-version" : journal.VersionDestino;
        foreach (var invalido in Path.GetInvalidFileNameChars())
            nombre = nombre.Replace(invalido, '_');
        return nombre;
    }

    /// <summary>Mueve el archivo a la carpeta de obsoletos; si no se puede mover, lo elimina.</summary>
    private void RetirarArchivo(string origen, string retirado)
    {
        // The move overwrites, so an earlier retired copy for the same version is replaced. In-use
        // errors are not caught here, so ConReintentoSiEnUso can retry them. Any other move
        // failure falls back to deleting the file, whose copy remains in the backup folder, and a
        // failing delete propagates.
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(retirado)!);
            File.Move(origen, retirado, true);
        }
        catch (Exception ex) when (!EsArchivoEnUso(ex))
        {
            _log.LogWarning(ex, "No se pudo mover {Origen} a {Retirado}; se elimina (queda en el respaldo).", origen, retirado);
            File.Delete(origen);
        }
    }

    /// <summary>
    /// Restaura desde el respaldo lo reemplazado o eliminado y borra lo creado, verificando hashes.
    /// Si algo no se puede revertir, la operación queda pidiendo intervención.
    /// </summary>
    public ApplyResult Revertir(UpdateJournal journal, JournalStore store, CancellationToken ct)
    {
        // Revirtiendo is saved before any file is touched.
        journal.Estado = UpdateState.Revirtiendo;
        store.Guardar(journal);
        var carpetaRespaldo = journal.CarpetaRespaldo;
        var restaurados = 0;
        var eliminados = 0;
        var fallos = new List<string>();

        // Every action is visited whatever its state, so actions that Commit never reached go
        // through the same checks.
        foreach (var accion in journal.Acciones)
        {
            // A stop mid-rollback leaves the journal in Revirtiendo, so the next start resumes the
            // rollback. Actions not reached keep their earlier state.
            if (ct.IsCancellationRequested)
            {
                store.Guardar(journal);
                return ApplyResult.Fallo(UpdateErrorCodes.RollbackIncompleto, "Rollback interrumpido; se retoma al arrancar el servicio.");
            }
            var destino = Path.Combine(_rules.Raiz, accion.RutaRelativa);
            try
            {
                switch (accion.Tipo)
                {
                    case FileActionKind.Reemplazar:
                    case FileActionKind.Eliminar:
                    {
                        // Without RespaldoRelativo, only a deletion recorded as Aplicado with a
                        // Detalle counts as reverted, such as one whose file was absent during
                        // preparation. Any other action without a backup is a failure.
                        if (string.IsNullOrEmpty(accion.RespaldoRelativo))
                        {
                            if (accion.Estado == FileActionStatus.Aplicado
                                && accion.Tipo == FileActionKind.Eliminar
                                && !string.IsNullOrEmpty(accion.Detalle))
                            {
                                accion.Estado = FileActionStatus.Revertido;
                            }
                            else
                            {
                                fallos.Add(accion.RutaRelativa + ": no hay respaldo registrado.");
                                accion.Estado = FileActionStatus.NoRevertido;
                            }
                            break;
                        }
                        // If the target already has its previous hash, as with an action Commit
                        // never reached or one restored by an earlier rollback, nothing is copied.
                        if (!string.IsNullOrEmpty(accion.Sha256Previo) && File.Exists(destino))
                        {
                            var shaActual = SeguroSha(destino);
                            if (shaActual is not null && Hashing.Coincide(shaActual, accion.Sha256Previo))
                            {
                                accion.Estado = FileActionStatus.Revertido;
                                break;
                            }
                        }
                        var origen = Path.Combine(carpetaRespaldo, accion.RespaldoRelativo);
                        if (!File.Exists(origen))
                        {
                            fallos.Add(accion.RutaRelativa + ": falta el respaldo " + accion.RespaldoRelativo + ".");
                            accion.Estado = FileActionStatus.NoRevertido;
                            break;
                        }
                        // The backup is used only if its hash matches Sha256Previo. An unreadable
                        // or different backup is not restored and is logged as critical.
                        if (!string.IsNullOrEmpty(accion.Sha256Previo))
                        {
                            var shaRespaldo = SeguroSha(origen);
                            if (shaRespaldo is null || !Hashing.Coincide(shaRespaldo, accion.Sha256Previo))
                            {
                                fallos.Add($"{accion.RutaRelativa}: el respaldo no coincide con el hash registrado "
                                    + $"(esperado {accion.Sha256Previo}, obtenido {shaRespaldo ?? "(ilegible)"}).");
                                accion.Estado = FileActionStatus.NoRevertido;
                                _log.LogCritical("Rollback {IdOperacion}: respaldo corrupto de {Ruta}; no se restaura.",
                                    journal.IdOperacion, accion.RutaRelativa);
                                break;
                            }
                        }
                        var carpetaDestino = Path.GetDirectoryName(destino);
                        if (!string.IsNullOrEmpty(carpetaDestino))
                            Directory.CreateDirectory(carpetaDestino);
                        QuitarSoloLectura(destino);
                        // For a deletion the file is recreated from the backup, and the copy moved
                        // into _obsoletos is left where it is.
                        ConReintentoSiEnUso(() => File.Copy(origen, destino, true), destino);
                        accion.Estado = FileActionStatus.Revertido;
                        restaurados++;
                        break;
                    }
                    // A created file is deleted only if it still holds the installed content or
                    // its hash cannot be read. If its content changed, it is kept and marked
                    // NoRevertido without being added to fallos, so this case alone does not lead
                    // to RequiereIntervencion.
                    case FileActionKind.Crear:
                    {
                        if (!File.Exists(destino))
                        {
                            accion.Estado = FileActionStatus.Revertido;
                            break;
                        }
                        var shaActual = SeguroSha(destino);
                        if (shaActual is not null && !string.IsNullOrEmpty(accion.Sha256Nuevo)
                            && !Hashing.Coincide(shaActual, accion.Sha256Nuevo))
                        {
                            accion.Estado = FileActionStatus.NoRevertido;
                            accion.Detalle = "No se elimino: el contenido cambio despues de instalarse.";
                            _log.LogWarning("Rollback {IdOperacion}: {Ruta} no se elimina porque su contenido cambio.",
                                journal.IdOperacion, accion.RutaRelativa);
                            break;
                        }
                        QuitarSoloLectura(destino);
                        ConReintentoSiEnUso(() => File.Delete(destino), destino);
                        accion.Estado = FileActionStatus.Revertido;
                        eliminados++;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including an in-use failure left after the retries, marks only
                // this action, and the loop goes on to the next one.
                accion.Estado = FileActionStatus.NoRevertido;
                fallos.Add(accion.RutaRelativa + ": " + ex.Message);
            }
        }

        try
        {
            // version.cfg is restored from its backup when one exists; otherwise VersionOrigen is
            // written. With neither, the file is left as it is.
            var respaldoVersion = Path.Combine(carpetaRespaldo, RespaldoVersionCfg.Replace('/', Path.DirectorySeparatorChar));
            if (File.Exists(respaldoVersion))
                File.Copy(respaldoVersion, _rutaVersionCfg, true);
            else if (!string.IsNullOrWhiteSpace(journal.VersionOrigen))
                _versions.EscribirVersionLocal(_rutaVersionCfg, journal.VersionOrigen);
        }
        catch (Exception ex)
        {
            fallos.Add("version.cfg: " + ex.Message);
        }

        // Any failure leaves the operation in RequiereIntervencion. The journal keeps at most 20
        // messages and the returned message at most 5.
        if (fallos.Count > 0)
        {
            journal.Estado = UpdateState.RequiereIntervencion;
            journal.RequiereIntervencion = true;
            journal.CodigoError = UpdateErrorCodes.RollbackIncompleto;
            journal.Error = string.Join(" | ", fallos.Take(20));
            store.Guardar(journal);
            _log.LogCritical(
                "Rollback INCOMPLETO de la operacion {IdOperacion}. Fallos={Fallos}. El equipo requiere intervencion.",
                journal.IdOperacion, fallos.Count);
            return ApplyResult.Fallo(UpdateErrorCodes.RollbackIncompleto,
                $"Rollback incompleto ({fallos.Count} fallos): {string.Join(" | ", fallos.Take(5))}", true);
        }

        // Revertida is reached only with no failures. The count covers restored and deleted files,
        // not actions that were already in their previous state.
        journal.Estado = UpdateState.Revertida;
        store.Guardar(journal);
        _log.LogWarning(
            "Rollback completo de {IdOperacion}: {Restaurados} restaurados, {Eliminados} eliminados. Version {Version}.",
            journal.IdOperacion, restaurados, eliminados, journal.VersionOrigen);
        return ApplyResult.Exito(restaurados + eliminados);
    }

    /// <summary>
    /// Returns null instead of throwing, and the callers treat null as a hash that cannot be
    /// compared.
    /// </summary>
    private string? SeguroSha(string ruta)
    {
        try
        {
            return Hashing.Sha256Archivo(ruta);
        }
        catch (Exception ex)
        {
            _log.LogWarning(ex, "No se pudo calcular el hash de {Ruta} durante el rollback.", ruta);
            return null;
        }
    }

    /// <summary>
    /// Clears only the ReadOnly bit and keeps the other attributes. Every error is swallowed, so a
    /// file that stays read-only is left for the following copy or delete to report.
    /// </summary>
    private static void QuitarSoloLectura(string ruta)
    {
        try
        {
            if (!File.Exists(ruta))
                return;
            var atributos = File.GetAttributes(ruta);
            if (atributos.HasFlag(FileAttributes.ReadOnly))
                File.SetAttributes(ruta, atributos & ~FileAttributes.ReadOnly);
        }
        catch
        {
        }
    }
}
