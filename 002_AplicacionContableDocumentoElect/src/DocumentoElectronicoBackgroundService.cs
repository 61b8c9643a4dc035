/*
 * Runs the document-authorization loop. Each cycle lists the pending documents of the configured
 * companies, records when each key was first seen, and hands documents to the processor one at a
 * time, with a random pause between them, once they have waited long enough and are not
 * authorized. The first-seen map is loaded from the state store at construction, changed by
 * discovery, stale removal and processing, and saved at the end of a cycle only when it changed.
 * Cycles repeat after the poll interval, or sooner when a file appears in the trigger folder.
 * Every two hours a pass also saves the XML of recent invoices and retentions to disk.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Entidades;

namespace AplicacionContable.DocumentoElectronicoWorker
{
    internal sealed class DocumentoElectronicoBackgroundService
    {
        private readonly WorkerOptions _options;
        private readonly PendingDocumentRepository _repository;
        private readonly DocumentoElectronicoProcessor _processor;
        private readonly PendingDocumentStateStore _stateStore;
        private readonly WorkerFileLogger _logger;
        /// <summary>
        /// Maps each pending document key to the UTC time it was first listed. A document becomes
        /// eligible only once DelayBeforeProcessing has passed since that time.
        /// </summary>
        private readonly IDictionary<string, DateTime> _firstSeenUtc;
        /// <summary>
        /// Lets only one cycle run at a time, so an outside call to RunOnceAsync cannot overlap the
        /// loop's cycle and change the first-seen map or the in-flight set at the same time.
        /// </summary>
        private readonly SemaphoreSlim _cycleGate = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Holds the keys currently handed to the processor, compared case-insensitively. An
        /// eligible key that is already here is logged and skipped rather than processed twice.
        /// </summary>
        private readonly ISet<string> _inFlight = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Starts at zero with a maximum of one, so any number of trigger events between cycles
        /// collapse into a single early wake-up.
        /// </summary>
        private readonly SemaphoreSlim _triggerSignal = new SemaphoreSlim(0, 1);
        private System.IO.FileSystemWatcher _watcher;

        // Caché de configuraciones de empresa para evitar consultas a BD en cada ciclo.
        private readonly IDictionary<int, CompanySettings> _companyCache = new Dictionary<int, CompanySettings>();
        
        // Cronómetros e intervalos para revisión de XML faltantes
        private readonly DateTime _firstRunUtc = DateTime.UtcNow;
        /// <summary>
        /// MinValue makes the first XML check due as soon as the two-minute start-up window has
        /// passed.
        /// </summary>
        private DateTime _lastXmlDownloadCheck = DateTime.MinValue;
        /// <summary>
        /// Bounds in seconds for the random pause between documents. With 60 and 120 the pause
        /// ranges from 60.0 seconds up to just under 120, because Random.Next excludes its upper
        /// bound.
        /// </summary>
        private int _minDelaySeconds = 60;
        private int _maxDelaySeconds = 120;
        private readonly Random _random = new Random();

        // Inicializa dependencias del servicio y devuelve el servicio de fondo listo para ejecutarse.
        public DocumentoElectronicoBackgroundService(
            WorkerOptions options,
            PendingDocumentRepository repository,
            DocumentoElectronicoProcessor processor,
            PendingDocumentStateStore stateStore,
            WorkerFileLogger logger)
        {
            _options = options;
            _repository = repository;
            _processor = processor;
            _stateStore = stateStore;
            _logger = logger;
            // The persisted map is loaded once here, so documents first seen before a restart keep
            // their original times and do not wait the full delay again.
            _firstSeenUtc = stateStore.Load();
            // The watcher starts in the constructor, so a trigger file created before RunAsync
            // begins still leaves one pending wake-up.
            InitializeTriggerWatcher();
        }

        /// <summary>
        /// Watches the fixed trigger folder and creates it if it is absent. Any failure here is
        /// swallowed, which leaves the service running on the poll interval alone.
        /// </summary>
        private void InitializeTriggerWatcher()
        {
            try
            {
                string triggerDir = @"C:\Bradaren\Triggers";
                if (!System.IO.Directory.Exists(triggerDir))
                {
                    System.IO.Directory.CreateDirectory(triggerDir);
                }

                _watcher = new System.IO.FileSystemWatcher(triggerDir);
                // Both creation and writes count, so overwriting an existing trigger file also
                // wakes the loop.
                _watcher.NotifyFilter = System.IO.NotifyFilters.FileName | System.IO.NotifyFilters.LastWrite;
                _watcher.Created += OnTriggerDetected;
                _watcher.Changed += OnTriggerDetected;
                _watcher.EnableRaisingEvents = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Wakes the main loop, then deletes the trigger file. The count check keeps Release from
        /// going past the maximum of one. Two events that both see zero still make one Release
        /// throw, and the catch absorbs that. Deletion raises no subscribed event, so removing the
        /// file does not trigger again.
        /// </summary>
        private void OnTriggerDetected(object sender, System.IO.FileSystemEventArgs e)
        {
            try
            {
                // Liberar semáforo sin lanzar SemaphoreFullException si ya está liberado
                if (_triggerSignal.CurrentCount == 0)
                {
                    _triggerSignal.Release();
                }

                // Limpiar archivo para evitar acumulación
                if (System.IO.File.Exists(e.FullPath))
                {
                    System.IO.File.Delete(e.FullPath);
                }
            }
            catch
            {
                // Ignorar errores de semáforo o eliminación
            }
        }

        // Ejecuta el procesamiento periodico hasta que el servicio reciba una cancelacion.
        public async Task RunAsync(CancellationToken cancellationToken)
        {
            _logger.Info("SERVICE", "Loop principal iniciado. PollInterval=" + _options.PollInterval + ", DelayBeforeProcessing=" + _options.DelayBeforeProcessing);

            // Each pass runs one cycle, then waits for whichever comes first: the poll interval or
            // a trigger signal.
            while (!cancellationToken.IsCancellationRequested)
            {
                // An exception other than cancellation from a cycle is logged and the loop
                // continues with the next cycle.
                try
                {
                    await RunOnceAsync(cancellationToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // Cancelacion del ciclo.
                }
                catch (Exception ex)
                {
                    _logger.Error("SERVICE", ex);
                }
                try
                {
                    // A linked source lets the losing wait be cancelled without cancelling the
                    // service token.
                    using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                    {
                        Task delayTask = Task.Delay(_options.PollInterval, cts.Token);
                        Task triggerTask = _triggerSignal.WaitAsync(cts.Token);
                        await Task.WhenAny(delayTask, triggerTask).ConfigureAwait(false);
                        // Cancelling the leftover wait matters. If the delay wins, a WaitAsync
                        // left pending would take the next trigger release, and the following pass
                        // would miss that early wake-up.
                        cts.Cancel();
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancelacion del loop principal.
                }
            }
        }

        // Ejecuta un ciclo de lectura, espera configurada y procesamiento de documentos pendientes.
        public async Task RunOnceAsync(CancellationToken cancellationToken)
        {
            // The gate wait honours cancellation. The try begins only after the wait succeeds, so
            // the Release in finally always pairs with an acquired gate.
            await _cycleGate.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                _logger.Info("SERVICE", "Iniciando ciclo de procesamiento.");
                
                // Revisión y descarga de XML faltantes cada 2 horas, pasados 2 minutos desde el arranque
                if ((DateTime.UtcNow - _firstRunUtc).TotalMinutes > 2 && (DateTime.UtcNow - _lastXmlDownloadCheck).TotalMinutes >= 120)
                {
                    _logger.Info("XML", "Iniciando revisión periódica de XML faltantes de los últimos 5 días.");

                    var companyIds = _repository.GetCompanyIds(_options.CompanyId);
                    foreach (int cid in companyIds)
                    {
                        // Companies are handled one at a time, without the cancellation token.
                        // Each call catches its own errors, so one company's failure does not stop
                        // the others or the cycle.
                        await DownloadMissingXmlsAsync(cid);
                    }
                    // The check time is recorded after all companies, even when some downloads
                    // failed, so failures are retried only at the next two-hour check.
                    _lastXmlDownloadCheck = DateTime.UtcNow;
                }

                IList<PendingDocument> candidates = LoadCandidates();
                DateTime nowUtc = DateTime.UtcNow;
                // Synchronization must run before the filter below. It gives each new key the
                // current time, so a document seen for the first time is eligible in the same
                // cycle only when DelayBeforeProcessing is zero or less.
                bool stateChanged = SynchronizeState(candidates, nowUtc);

                // A document is eligible when it has waited at least DelayBeforeProcessing since
                // it was first seen and is not marked AUTORIZADO in any letter case. The oldest go
                // first. Example: with a 5-minute delay, a key first seen at 10:00 is picked by
                // the first cycle at or after 10:05.
                List<PendingDocument> eligible = candidates
                    .Where(candidate => _firstSeenUtc.ContainsKey(candidate.Key))
                    .Where(candidate => nowUtc - _firstSeenUtc[candidate.Key] >= _options.DelayBeforeProcessing)
                    .Where(candidate => !string.Equals(candidate.CurrentStatus, "AUTORIZADO", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(candidate => _firstSeenUtc[candidate.Key])
                    .ToList();

                _logger.Info("SERVICE", "Candidatos=" + candidates.Count + ", Elegibles=" + eligible.Count + ", EnProceso=" + _inFlight.Count);

                foreach (PendingDocument candidate in eligible)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // An unset CurrentUser becomes an empty string before the processor logs it
                    // and writes it to the user global.
                    candidate.RequestedByUser = _options.CurrentUser ?? string.Empty;
                    
                    if (_inFlight.Contains(candidate.Key))
                    {
                        _logger.Warn("SERVICE", "Documento omitido por procesamiento concurrente: " + candidate.Key);
                        continue;
                    }

                    _inFlight.Add(candidate.Key);
                    try
                    {
                        _logger.Info("SERVICE", "Procesando documento " + candidate.Key + " para empresa " + candidate.CompanyId + ".");
                        // Settings are loaded once per company and then reused from the cache.
                        CompanySettings company = GetCompanySettings(candidate.CompanyId);
                        // The returned status string is not inspected. Success, a missing
                        // signature file and a timeout all lead to the same cleanup below.
                        await _processor.ProcessAsync(candidate, company, cancellationToken).ConfigureAwait(false);
                        _logger.Info("SERVICE", "Documento finalizado " + candidate.Key + ".");
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation leaves the cycle. The finally block still clears the key,
                        // but the state save below is skipped for this cycle.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is logged for that document, and the loop moves on to
                        // the next one.
                        _logger.Error("PROCESS_" + candidate.Key, ex);
                    }
                    finally
                    {
                        _inFlight.Remove(candidate.Key);
                        
                        // Eliminar del diccionario después de procesar para permitir reintentos en el siguiente ciclo
                        if (_firstSeenUtc.Remove(candidate.Key))
                        {
                            stateChanged = true;
                        }
                    }

                    // Pausa aleatoria entre documentos
                    if (eligible.IndexOf(candidate) < eligible.Count - 1 || !_options.RunOnce)
                    {
                        int nextDelayMs = _random.Next(_minDelaySeconds * 1000, _maxDelaySeconds * 1000);
                        _logger.Info("SERVICE", string.Format("Pausa estratégica: Esperando {0:F1}s antes del siguiente paso...", nextDelayMs / 1000.0));
                        await Task.Delay(nextDelayMs, cancellationToken).ConfigureAwait(false);
                    }
                }

                if (stateChanged)
                {
                    // The map is saved once per cycle, and only when discovery, stale removal or
                    // processing changed it.
                    _stateStore.Save(_firstSeenUtc);
                    _logger.Info("SERVICE", "Estado de documentos pendientes persistido. Registros=" + _firstSeenUtc.Count);
                }
                _logger.Info("SERVICE", "Ciclo de procesamiento completado.");
            }
            finally
            {
                _cycleGate.Release();
            }
        }

        // Descarga los XML faltantes de los últimos 5 días al repositorio de disco local
        private async Task DownloadMissingXmlsAsync(int companyId)
        {
            try
            {
                DateTime hoy = DateTime.Today;
                DateTime hace5Dias = hoy.AddDays(-5);

                ArticuloProv3 emd = new ArticuloProv3();

                // Consultar facturas y retenciones recientes de la empresa
                DataTable facturas = emd.ObtenerProv_Compras_PorRangoFechas(companyId, "Factura", hace5Dias, hoy);
                DataTable retenciones = emd.ObtenerProv4_PorRangoFechas(companyId, "RETVenta", hace5Dias, hoy);

                List<string> claves = new List<string>();

                if (facturas != null)
                {
                    foreach (DataRow row in facturas.Rows)
                    {
                        string claveAac = row["ClaveAac"] != DBNull.Value ? row["ClaveAac"].ToString() : string.Empty;
                        if (!string.IsNullOrEmpty(claveAac)) claves.Add(claveAac);
                    }
                }
                if (retenciones != null)
                {
                    foreach (DataRow row in retenciones.Rows)
                    {
                        string claveAac = row["ClaveAac"] != DBNull.Value ? row["ClaveAac"].ToString() : string.Empty;
                        if (!string.IsNullOrEmpty(claveAac)) claves.Add(claveAac);
                    }
                }

                if (claves.Count > 0)
                {
                    // Obtener carpeta configurada via Reflection
                    System.Type globalsType = typeof(AplicacionContable.FE.Fe.AutorizacionUnicoDoc).Assembly.GetType("AplicacionContable.VariablesGlobales");
                    // The folder name comes from a public static field found by reflection. If the
                    // type or field is missing, or the value is empty, a fixed name is used
                    // instead.
                    string carpeta = globalsType?.GetField("Carpeta", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)?.GetValue(null) as string;
                    if (string.IsNullOrEmpty(carpeta))
                    {
                        carpeta = "Bradaren";
                    }

                    string mdoc = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"\" + carpeta + @"\XML";
                    if (!Directory.Exists(mdoc))
                    {
                        Directory.CreateDirectory(mdoc);
                    }

                    int descargados = 0;
                    // Distinct uses the default case-sensitive string comparison.
                    foreach (string clave in claves.Distinct())
                    {
                        string mdocRuta = mdoc + @"\" + clave + ".xml";
                        // A file already on disk is never fetched again or overwritten.
                        if (!File.Exists(mdocRuta))
                        {
                            string tmpXML = emd.ObtenerXML(clave, companyId);
                            // Content of 20 characters or fewer is treated as no XML. A parse
                            // failure is logged and the loop continues with the next key.
                            if (!string.IsNullOrEmpty(tmpXML) && tmpXML.Length > 20)
                            {
                                try
                                {
                                    // Parsing before saving lets only well-formed XML reach disk.
                                    // XDocument writes the file itself, so it is not a
                                    // byte-for-byte copy of the fetched text.
                                    XDocument doc = XDocument.Parse(tmpXML);
                                    doc.Save(mdocRuta);
                                    descargados++;
                                }
                                catch (System.Xml.XmlException ex)
                                {
                                    _logger.Error("XML_DOWNLOAD", ex);
                                }
                                // Pausa corta entre descargas de XML
                                await Task.Delay(50);
                            }
                        }
                    }

                    // A message is logged only when at least one file was written. Parse and fetch
                    // failures appear as separate error entries.
                    if (descargados > 0)
                    {
                        _logger.Info("XML", $"Empresa {companyId}: Se descargaron {descargados} XML faltantes a disco.");
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("XML_DOWNLOAD", ex);
            }
        }

        // Obtiene todos los documentos pendientes desde Bradaren dentro de la ventana de consulta configurada.
        private IList<PendingDocument> LoadCandidates()
        {
            // Collects the pending documents of each company id returned for the configured
            // company, limited to the configured lookback in days. The lists are joined in company
            // order without removing duplicates.
            var result = new List<PendingDocument>();
            IList<int> companyIds = _repository.GetCompanyIds(_options.CompanyId);
            _logger.Info("SERVICE", "Empresas a revisar=" + companyIds.Count);
            foreach (int companyId in companyIds)
            {
                result.AddRange(_repository.GetPendingDocuments(companyId, _options.LookbackDays));
            }
            return result;
        }

        // Registra nuevos pendientes y elimina registros que ya dejaron de estar activos.
        private bool SynchronizeState(IList<PendingDocument> candidates, DateTime nowUtc)
        {
            bool changed = false;
            // Keys that no query returns any more are dropped from the map, so it holds only
            // currently pending documents. The match is case-insensitive.
            var activeKeys = new HashSet<string>(candidates.Select(candidate => candidate.Key), StringComparer.OrdinalIgnoreCase);

            List<string> staleKeys = _firstSeenUtc.Keys.Where(key => !activeKeys.Contains(key)).ToList();
            foreach (string staleKey in staleKeys)
            {
                _firstSeenUtc.Remove(staleKey);
                changed = true;
            }

            foreach (PendingDocument candidate in candidates)
            {
                if (_firstSeenUtc.ContainsKey(candidate.Key))
                {
                    continue;
                }
                // Every new key gets the same cycle timestamp, so documents discovered together
                // become eligible together.
                _firstSeenUtc[candidate.Key] = nowUtc;
                _logger.Info("Descubierto " + candidate);
                changed = true;
            }

            return changed;
        }

        // Resuelve ambiente y rutas de la empresa, y guarda un cache para reducir consultas repetidas.
        private CompanySettings GetCompanySettings(int companyId)
        {
            CompanySettings settings;
            // A company stays cached once loaded, so later changes to its settings are seen only
            // by a new service instance.
            if (_companyCache.TryGetValue(companyId, out settings))
            {
                return settings;
            }
            settings = _repository.GetCompanySettings(companyId);
            _companyCache[companyId] = settings;
            _logger.Info("SERVICE", "Configuracion de empresa cargada en cache. Empresa=" + companyId + ", Ambiente=" + settings.EnvironmentId);
            return settings;
        }
    }
}
