/*
 * Persists each HTTP operation as a series of encrypted version files, one file per saved state,
 * all in a single per-user directory. Every save serializes the operation to JSON and encrypts it
 * with DPAPI for the current user. It writes the result through a temp file, reads it back to
 * verify it, and then deletes the operation's older versions. Readers take the newest readable
 * version per operation id and hand out clones from a process-wide cache keyed by path, length and
 * write time. A static lock serializes work inside the process. A per-operation named mutex
 * serializes writes and deletes across processes in the same session.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Entidades.Client.Outbox
{
    /// <summary>
    /// Almacén durable por operación. No comparte estado entre operaciones y permite
    /// reanudar exclusivamente el mismo endpoint con la misma carga lógica.
    /// </summary>
    public sealed class DurableHttpOperationStore
    {
        /// <summary>
        /// Static, so all store instances in the process share one lock, even when they point at
        /// different directories.
        /// </summary>
        private static readonly object Sync = new object();
        private const string FileExtension = ".idop";
        /// <summary>
        /// Passed to both Protect and Unprotect. A file protected with other entropy, or by another
        /// Windows user, throws CryptographicException and is treated as unreadable.
        /// </summary>
        private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("Bradaren.DurableHttpOperation.v1");
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            WriteIndented = false
        };

        /// <summary>
        /// Process-wide flag, 0 or 1, set with Interlocked so that background prewarm starts at
        /// most once per process, whichever constructor or caller triggers it.
        /// </summary>
        private static int _prewarmStarted;
        private readonly string _directory;

        /// <summary>
        /// Días que se conserva una operación aplicada antes de purgar su huella.
        /// Cero o un valor negativo desactiva la purga.
        /// </summary>
        public static int RetencionAplicadasDias { get; set; } = 7;

        /// <summary>
        /// Shared by all instances. Keys are full file paths, so several directories can coexist in
        /// it. Lookups ignore case, matching the file comparisons elsewhere in the class.
        /// </summary>
        static readonly ConcurrentDictionary<string, CachedVersion> VersionCache = new ConcurrentDictionary<string, CachedVersion>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A cached decoded version, valid only while the file's length and last-write time still
        /// match. Operation is null for a file that failed to decrypt or deserialize.
        /// </summary>
        sealed class CachedVersion
        {
            public long Length;
            public DateTime LastWriteUtc;
            public DurableHttpOperation Operation;
        }
        /// <summary>
        /// Only this constructor starts prewarm, and it prewarms with this instance. The
        /// directory-taking constructor never starts it.
        /// </summary>
        public DurableHttpOperationStore() : this(GetDefaultDirectory())
        {
            StartPrewarm(this);
        }

        /// <summary>
        /// The cheap volatile check avoids building a store once prewarm has started.
        /// StartPrewarm's Exchange still decides the race if two callers pass this check together.
        /// </summary>
        public static void Prewarm()
        {
            if (Volatile.Read(ref _prewarmStarted) != 0) return;
            StartPrewarm(new DurableHttpOperationStore(GetDefaultDirectory()));
        }

        private static void StartPrewarm(DurableHttpOperationStore store)
        {
            // Exchange returns the previous value, so only the first caller sees 0 and schedules
            // the fire-and-forget task.
            if (Interlocked.Exchange(ref _prewarmStarted, 1) == 0)
            {
                _ = Task.Run(() =>
                {
                    store.PrewarmAndRetain();
                });
            }
        }
        /// <summary>
        /// Stores the absolute path so that cache keys and the prefix test in LoadAllInternal
        /// compare like with like. Creating the directory up front means enumeration never hits a
        /// missing folder.
        /// </summary>
        public DurableHttpOperationStore(string directory)
        {
            if (string.IsNullOrWhiteSpace(directory)) throw new ArgumentException("El directorio durable es obligatorio.", nameof(directory));
            _directory = Path.GetFullPath(directory);
            Directory.CreateDirectory(_directory);
        }
        /// <summary>
        /// LoadAll fills VersionCache with every readable version before PurgeRetained runs. Any
        /// exception is swallowed because nobody awaits the task.
        /// </summary>
        private void PrewarmAndRetain()
        {
            // Best-effort y nunca fatal.
            try
            {
                LoadAll();
                PurgeRetained();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Elimina las versiones obsoletas y la huella de operaciones aplicadas cuyo
        /// término supera la ventana de retención, para que el directorio no crezca
        /// sin límite. No toca operaciones pendientes/confirmadas.
        /// </summary>
        public int PurgeRetained()
        {
            // Read once, so changing the static setting mid-purge does not mix two cutoffs.
            int diasRetencion = RetencionAplicadasDias;
            if (diasRetencion <= 0) return 0;
            // Example: with 7 days and a current time of day 20, the cutoff is day 13, so an
            // operation applied on day 12 qualifies.
            DateTime limiteUtc = DateTime.UtcNow.AddDays(-diasRetencion);
            int purgadas = 0;

            lock (Sync)
            {
                // Maps each operation id to its determining version, meaning the newest one by
                // IsNewer, together with that version's path.
                var determinantes = new Dictionary<string, KeyValuePair<string, DurableHttpOperation>>(StringComparer.OrdinalIgnoreCase);
                var todas = new List<KeyValuePair<string, DurableHttpOperation>>();
                foreach (FileInfo file in EnumerateVersionFiles("*" + FileExtension))
                {
                    DurableHttpOperation operation = ReadVersion(file);
                    if (operation == null) continue;
                    var entry = new KeyValuePair<string, DurableHttpOperation>(file.FullName, operation);
                    todas.Add(entry);
                    if (!determinantes.TryGetValue(operation.OperationId, out var existing)
                        || IsNewer(operation, existing.Value))
                    {
                        determinantes[operation.OperationId] = entry;
                    }
                }

                foreach (KeyValuePair<string, DurableHttpOperation> version in todas)
                {
                    KeyValuePair<string, DurableHttpOperation> actual = determinantes[version.Value.OperationId];
                    // Any file that is not the determining version for its id is stale and is
                    // deleted, whatever state the operation is in.
                    bool obsoleta = !string.Equals(version.Key, actual.Key, StringComparison.OrdinalIgnoreCase);
                    // Only Applied operations are retired whole. AppliedAtUtc is used when set,
                    // otherwise UpdatedAtUtc. All files of such an operation, including the
                    // newest, are removed.
                    bool terminalInactiva = string.Equals(actual.Value.State, DurableHttpOperationStates.Applied, StringComparison.Ordinal)
                        && (actual.Value.AppliedAtUtc ?? actual.Value.UpdatedAtUtc) < limiteUtc;
                    if ((obsoleta || terminalInactiva)
                        && TryDeleteVersion(version.Value.OperationId, version.Key))
                        purgadas++;
                }
            }

            return purgadas;
        }

        /// <summary>
        /// Orders versions by UpdatedAtUtc, and on equal timestamps by attempt count. Example: two
        /// versions stamped 10:00:00.000 with Attempts 2 and 3 make the Attempts 3 version the
        /// newer one.
        /// </summary>
        private static bool IsNewer(DurableHttpOperation candidate, DurableHttpOperation current)
        {
            return candidate.UpdatedAtUtc > current.UpdatedAtUtc
                || (candidate.UpdatedAtUtc == current.UpdatedAtUtc && candidate.Attempts > current.Attempts);
        }

        private bool TryDeleteVersion(string operationId, string path)
        {
            // Takes the same named mutex as SaveInternal, so a version is never deleted while
            // another process is writing that operation.
            using (var mutex = new Mutex(false, BuildOperationMutexName(operationId)))
            {
                bool acquired;
                // Waits only 200 ms. A busy operation is skipped and not counted, so a later purge
                // can retry it. An abandoned mutex counts as owned and is released in the finally.
                try { acquired = mutex.WaitOne(TimeSpan.FromMilliseconds(200)); }
                catch (AbandonedMutexException) { acquired = true; }
                if (!acquired) return false; // la operación se escribe: no se purga
                try
                {
                    File.Delete(path);
                    // Removing the cache entry keeps later reads from returning a decoded copy of
                    // a file that no longer exists.
                    VersionCache.TryRemove(path, out _);
                    return true;
                }
                catch (IOException) { return false; }
                catch (UnauthorizedAccessException) { return false; }
                finally { mutex.ReleaseMutex(); }
            }
        }


        public string DirectoryPath { get { return _directory; } }

        public static string GetDefaultDirectory()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Bradaren", "Outbox", "operaciones-http-v1");
        }

        /// <summary>Crea la operación antes del primer intento o recupera la pendiente idéntica.</summary>
        public DurableHttpOperation GetOrCreate(
            string method,
            string route,
            string logicalPayloadHash,
            string requestedOperationId,
            Func<string, string> exactPayloadFactory)
        {
            // Method, route and hash are required because together they form the identity that
            // ValidateIdentity checks. requestedOperationId may be blank.
            if (string.IsNullOrWhiteSpace(method)) throw new ArgumentException("El metodo HTTP es obligatorio.", nameof(method));
            if (string.IsNullOrWhiteSpace(route)) throw new ArgumentException("La ruta HTTP es obligatoria.", nameof(route));
            if (string.IsNullOrWhiteSpace(logicalPayloadHash)) throw new ArgumentException("El hash logico es obligatorio.", nameof(logicalPayloadHash));
            if (exactPayloadFactory == null) throw new ArgumentNullException(nameof(exactPayloadFactory));

            // Normalizes before both the search and the save, so stored Method and Route are
            // always in this canonical form.
            method = method.Trim().ToUpperInvariant();
            route = NormalizeRoute(route);

            lock (Sync)
            {
                DurableHttpOperation existing = null;
                Guid operationGuid = Guid.Empty;
                // A non-blank key that is not a GUID throws rather than falling back to a search.
                bool explicitKey = !string.IsNullOrWhiteSpace(requestedOperationId);
                if (explicitKey && !Guid.TryParse(requestedOperationId, out operationGuid))
                    throw new InvalidOperationException("La clave durable solicitada no es un GUID valido.");

                if (explicitKey)
                {
                    // An explicit key returns that operation in any state, including Applied or
                    // Rejected. The identity check still rejects it if it belongs to a different
                    // method, route or hash.
                    existing = LoadInternal(operationGuid.ToString("D"));
                }
                else
                {
                    // Without a key, only Pending or Confirmed operations with the same method,
                    // route and hash can be resumed. The most recently updated one wins.
                    existing = LoadAllInternal()
                        .Where(IsResumable)
                        .Where(item => string.Equals(item.Method, method, StringComparison.OrdinalIgnoreCase))
                        .Where(item => string.Equals(item.Route, route, StringComparison.OrdinalIgnoreCase))
                        .Where(item => string.Equals(item.LogicalPayloadHash, logicalPayloadHash, StringComparison.Ordinal))
                        .OrderByDescending(item => item.UpdatedAtUtc)
                        .FirstOrDefault();
                }

                if (existing != null)
                {
                    ValidateIdentity(existing, method, route, logicalPayloadHash);
                    return existing;
                }

                string operationId = explicitKey ? operationGuid.ToString("D") : Guid.NewGuid().ToString("D");
                // The factory receives the final id, so the exact payload can embed it. The
                // factory runs only when a new operation is created.
                string payloadJson = exactPayloadFactory(operationId);
                if (string.IsNullOrWhiteSpace(payloadJson)) throw new InvalidOperationException("La carga JSON durable no puede estar vacia.");

                DateTime now = DateTime.UtcNow;
                var operation = new DurableHttpOperation
                {
                    OperationId = operationId,
                    Method = method,
                    Route = route,
                    LogicalPayloadHash = logicalPayloadHash,
                    PayloadJson = payloadJson,
                    State = DurableHttpOperationStates.Pending,
                    CreatedAtUtc = now,
                    UpdatedAtUtc = now
                };
                // The operation is written before it is returned, so a crash after the first
                // attempt can still find it on disk.
                SaveInternal(operation);
                return operation;
            }
        }

        public DurableHttpOperation RegisterAttempt(string operationId)
        {
            lock (Sync)
            {
                DurableHttpOperation operation = RequireInternal(operationId);
                // Example: the third call sets Attempts to 3 and Retries to 2. The first call sets
                // Retries to 0.
                operation.Attempts++;
                operation.Retries = Math.Max(0, operation.Attempts - 1);
                operation.LastAttemptAtUtc = DateTime.UtcNow;
                operation.UpdatedAtUtc = operation.LastAttemptAtUtc.Value;
                // Clears any previous error so that a new attempt does not show the last one's
                // failure.
                operation.LastError = "";
                SaveInternal(operation);
                return operation;
            }
        }

        public void RecordTransportFailure(string operationId, string error)
        {
            lock (Sync)
            {
                DurableHttpOperation operation = RequireInternal(operationId);
                // A transport failure leaves the outcome unknown, so the operation returns to
                // Pending and stays resumable by GetOrCreate.
                operation.State = DurableHttpOperationStates.Pending;
                operation.LastError = error ?? "";
                operation.UpdatedAtUtc = DateTime.UtcNow;
                SaveInternal(operation);
            }
        }

        public void RecordResponse(string operationId, int statusCode, string contentType, string responseBody,
            bool businessConfirmed, bool retryableOrOutcomeUnknown)
        {
            lock (Sync)
            {
                DurableHttpOperation operation = RequireInternal(operationId);
                // Confirmed wins. Otherwise a retryable or unknown outcome keeps it Pending, and
                // anything else is Rejected, which IsResumable excludes from implicit resume.
                operation.State = businessConfirmed
                    ? DurableHttpOperationStates.Confirmed
                    : (retryableOrOutcomeUnknown ? DurableHttpOperationStates.Pending : DurableHttpOperationStates.Rejected);
                operation.ResponseStatusCode = statusCode;
                operation.ResponseContentType = contentType ?? "";
                operation.ConfirmedResponse = responseBody ?? "";
                operation.ConfirmedAtUtc = businessConfirmed ? DateTime.UtcNow : (DateTime?)null;
                operation.UpdatedAtUtc = DateTime.UtcNow;
                // On a non-confirmed response the body is stored both as ConfirmedResponse and as
                // LastError.
                operation.LastError = businessConfirmed ? "" : (responseBody ?? "");
                SaveInternal(operation);
            }
        }

        public bool MarkApplied(string operationId)
        {
            lock (Sync)
            {
                // Only a Confirmed operation can become Applied. A missing, non-GUID, or
                // other-state id returns false without writing anything.
                DurableHttpOperation operation = LoadInternal(operationId);
                if (operation == null || !string.Equals(operation.State, DurableHttpOperationStates.Confirmed, StringComparison.Ordinal))
                    return false;
                operation.State = DurableHttpOperationStates.Applied;
                operation.AppliedAtUtc = DateTime.UtcNow;
                operation.UpdatedAtUtc = operation.AppliedAtUtc.Value;
                SaveInternal(operation);
                return true;
            }
        }

        public DurableHttpOperation Get(string operationId)
        {
            lock (Sync) return LoadInternal(operationId);
        }

        public IReadOnlyList<DurableHttpOperation> LoadAll()
        {
            lock (Sync) return LoadAllInternal();
        }

        /// <summary>
        /// Uppercase hex of the SHA-256 of the UTF-8 text, always 64 characters. Null hashes the
        /// same as an empty string.
        /// </summary>
        public static string ComputePayloadHash(string logicalPayloadJson)
        {
            using (var sha256 = SHA256.Create())
                return BitConverter.ToString(sha256.ComputeHash(Encoding.UTF8.GetBytes(logicalPayloadJson ?? ""))).Replace("-", "");
        }

        private static bool IsResumable(DurableHttpOperation operation)
        {
            return operation != null &&
                (string.Equals(operation.State, DurableHttpOperationStates.Pending, StringComparison.Ordinal) ||
                 string.Equals(operation.State, DurableHttpOperationStates.Confirmed, StringComparison.Ordinal));
        }

        /// <summary>
        /// Example: " \api\cobros " becomes "api/cobros". A trailing slash is kept.
        /// </summary>
        private static string NormalizeRoute(string route)
        {
            return route.Trim().Replace('\\', '/').TrimStart('/');
        }

        /// <summary>
        /// Method and route compare case-insensitively. The hash compares ordinally, because it is
        /// case-sensitive hex text.
        /// </summary>
        private static void ValidateIdentity(DurableHttpOperation operation, string method, string route, string logicalPayloadHash)
        {
            if (!string.Equals(operation.Method, method, StringComparison.OrdinalIgnoreCase) ||
                !string.Equals(operation.Route, route, StringComparison.OrdinalIgnoreCase) ||
                !string.Equals(operation.LogicalPayloadHash, logicalPayloadHash, StringComparison.Ordinal))
                throw new InvalidOperationException("La clave durable ya pertenece a otra ruta o carga logica.");
        }

        private DurableHttpOperation RequireInternal(string operationId)
        {
            DurableHttpOperation operation = LoadInternal(operationId);
            if (operation == null) throw new InvalidOperationException("No existe la operacion HTTP durable solicitada.");
            return operation;
        }

        private DurableHttpOperation LoadInternal(string operationId)
        {
            // A non-GUID id reads as not found. The canonical D format then builds a file pattern
            // that matches every version of that id.
            if (!Guid.TryParse(operationId, out Guid guid)) return null;
            string pattern = guid.ToString("D") + "*" + FileExtension;
            return EnumerateVersionFiles(pattern)
                .Select(ReadVersion)
                .Where(item => item != null)
                .OrderByDescending(item => item.UpdatedAtUtc)
                .ThenByDescending(item => item.Attempts)
                .FirstOrDefault();
        }

        /// <summary>
        /// Uses the same newest-version rule as LoadInternal, applied to each id. Cache entries
        /// under this directory whose files have disappeared are evicted along the way.
        /// </summary>
        private List<DurableHttpOperation> LoadAllInternal()
        {
            var items = new List<DurableHttpOperation>();
            var filesOnDisk = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (FileInfo file in EnumerateVersionFiles("*" + FileExtension))
            {
                filesOnDisk.Add(file.FullName);
                DurableHttpOperation operation = ReadVersion(file);
                if (operation != null)
                    items.Add(operation);
            }
            // The trailing separator stops one directory from matching the cache keys of a sibling
            // directory that shares its name prefix.
            var allPrefix = _directory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (string key in VersionCache.Keys.ToList())
            {
                if (key.StartsWith(allPrefix, StringComparison.OrdinalIgnoreCase) && !filesOnDisk.Contains(key))
                    VersionCache.TryRemove(key, out _);
            }
            return items
                .GroupBy(item => item.OperationId, StringComparer.OrdinalIgnoreCase)
                .Select(group => group
                    .OrderByDescending(item => item.UpdatedAtUtc)
                    .ThenByDescending(item => item.Attempts)
                    .First())
                .ToList();
        }

        private IEnumerable<FileInfo> EnumerateVersionFiles(string pattern)
        {
            var directory = new DirectoryInfo(_directory);
            return directory.EnumerateFiles(pattern, SearchOption.TopDirectoryOnly);
        }

        private DurableHttpOperation ReadVersion(FileInfo file)
        {
            // A cache hit needs both length and write time to match. A rewritten file therefore
            // forces a fresh decrypt.
            if (VersionCache.TryGetValue(file.FullName, out CachedVersion cached) &&
                cached.Length == file.Length && cached.LastWriteUtc == file.LastWriteTimeUtc)
                return cached.Operation?.Clone();
            DurableHttpOperation operation;
            // Undecryptable or malformed files are cached as null, so they are not decrypted again
            // until they change. I/O errors return null without caching, so the next read retries.
            try { operation = ReadProtected(file.FullName); }
            catch (CryptographicException) { operation = null; }
            catch (JsonException) { operation = null; }
            catch (FileNotFoundException) { return null; }
            catch (IOException) { return null; }
            VersionCache[file.FullName] = new CachedVersion
            {
                Length = file.Length,
                LastWriteUtc = file.LastWriteTimeUtc,
                Operation = operation
            };
            // Returns a clone so that callers which mutate the operation, as RegisterAttempt does,
            // never alter the cached copy.
            return operation == null ? (DurableHttpOperation)null : operation.Clone();
        }

        private DurableHttpOperation ReadProtected(string path)
        {
            byte[] protectedBytes = File.ReadAllBytes(path);
            byte[] plainBytes = ProtectedData.Unprotect(protectedBytes, Entropy, DataProtectionScope.CurrentUser);
            return JsonSerializer.Deserialize<DurableHttpOperation>(plainBytes, JsonOptions);
        }

        private void SaveInternal(DurableHttpOperation operation)
        {
            // The mutex name comes from the directory and the id, so other processes in the same
            // session that write this operation are serialized with this one.
            using (var mutex = new Mutex(false, BuildOperationMutexName(operation.OperationId)))
            {
                bool acquired = false;
                try
                {
                    try
                    {
                        // Waits up to 30 seconds. A timeout throws IOException and nothing is
                        // written.
                        acquired = mutex.WaitOne(TimeSpan.FromSeconds(30));
                    }
                    catch (AbandonedMutexException)
                    {
                        // El adquirente anterior terminó sin liberar. El mutex queda propiedad
                        // de este hilo y se libera una sola vez en el finally.
                        acquired = true;
                    }
                    if (!acquired) throw new IOException("No se pudo bloquear la operacion durable para persistirla.");
                    SaveInternalCore(operation);
                }
                finally
                {
                    if (acquired) mutex.ReleaseMutex();
                }
            }
        }

        private void SaveInternalCore(DurableHttpOperation operation)
        {
            byte[] plainBytes = JsonSerializer.SerializeToUtf8Bytes(operation, JsonOptions);
            byte[] protectedBytes = ProtectedData.Protect(plainBytes, Entropy, DataProtectionScope.CurrentUser);
            // Ticks plus a new GUID make every version's file name unique, so a save never
            // overwrites an existing version.
            string suffix = DateTime.UtcNow.Ticks.ToString() + "." + Guid.NewGuid().ToString("N");
            string path = Path.Combine(_directory, operation.OperationId + "." + suffix + FileExtension);
            string temp = path + ".tmp";
            try
            {
                // CreateNew fails if the temp file already exists. WriteThrough and Flush(true)
                // push the bytes to disk before the move.
                using (var stream = new FileStream(temp, FileMode.CreateNew, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough))
                {
                    stream.Write(protectedBytes, 0, protectedBytes.Length);
                    stream.Flush(true);
                }
                // Renaming only after the full write means that readers enumerating the extension
                // never see a partially written version.
                File.Move(temp, path);
                // Reads the file back through DPAPI and JSON to confirm it decodes to the same id
                // and UpdatedAtUtc. On a mismatch it throws before older versions are compacted,
                // so they survive.
                DurableHttpOperation written = ReadProtected(path);
                if (written == null ||
                    !string.Equals(written.OperationId, operation.OperationId, StringComparison.OrdinalIgnoreCase) ||
                    written.UpdatedAtUtc != operation.UpdatedAtUtc)
                    throw new IOException("No se pudo verificar la version durable recien escrita.");
                var info = new FileInfo(path);
                VersionCache[info.FullName] = new CachedVersion
                {
                    Length = info.Length,
                    LastWriteUtc = info.LastWriteTimeUtc,
                    Operation = written.Clone()
                };
                // Deletes every other version of this id. Deletions that fail are ignored, which
                // is harmless because readers always pick the newest version.
                CompactVersionsInternal(operation.OperationId, path);
            }
            finally
            {
                // The temp file remains only if the write or the move failed. Cleanup errors are
                // ignored so they do not hide the original exception.
                if (File.Exists(temp))
                {
                    try { File.Delete(temp); }
                    catch (IOException) { }
                    catch (UnauthorizedAccessException) { }
                }
            }
        }

        /// <summary>
        /// Uppercasing both parts makes differently cased paths or ids map to the same mutex. The
        /// Local prefix limits the mutex to the current session.
        /// </summary>
        private string BuildOperationMutexName(string operationId)
        {
            string keyFile = _directory.ToUpperInvariant() + "|" + (operationId ?? "").ToUpperInvariant();
            using (var sha256 = SHA256.Create())
            {
                string hash = BitConverter.ToString(sha256.ComputeHash(Encoding.UTF8.GetBytes(keyFile))).Replace("-", "");
                return @"Local\Bradaren.DurableHttpOperation." + hash;
            }
        }

        private void CompactVersionsInternal(string operationId, string currentPath)
        {
            string pattern = operationId + "*" + FileExtension;
            foreach (string path in Directory.EnumerateFiles(_directory, pattern, SearchOption.TopDirectoryOnly))
            {
                if (!string.Equals(Path.GetFullPath(path), Path.GetFullPath(currentPath), StringComparison.OrdinalIgnoreCase))
                {
                    try { File.Delete(path); VersionCache.TryRemove(Path.GetFullPath(path), out _); }
                    catch (IOException) { }
                    catch (UnauthorizedAccessException) { }
                }
            }
        }
    }
}
