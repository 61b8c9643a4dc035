/*
 * Keeps one outgoing provisioning request as a canonical JSON snapshot with a GUID idempotency
 * key, so every retry sends the same payload and key. PrepararNueva clones the input and stores
 * the snapshot, and RegistrarResultado turns the server reply into a pending state.
 * ConfirmarAplicacionResultado or Descartar then removes the snapshot, and until then a second
 * PrepararNueva is refused. When a path is configured, the snapshot and its state also live in a
 * per-user DPAPI-encrypted file, written through a temporary file and then moved or replaced.
 * ConfigurarPersistencia reloads that file later, and disk errors after the first write go to
 * ErrorPersistencia instead of being thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public sealed class ProvisionAtomicoOperacionIdempotente
    {
        /// <summary>
        /// Extra entropy given to both Protect and Unprotect; a file protected with different
        /// entropy cannot be decrypted, so existing files load only while this value stays the
        /// same.
        /// </summary>
        private static readonly byte[] Entropia = Encoding.UTF8.GetBytes("Bradaren.ProvisionAtomica.Outbox.v1");
        /// <summary>
        /// Web defaults plus case-insensitive reading; every serialize and deserialize in this
        /// class uses these same options, which is what lets canonical JSON strings be compared for
        /// equality.
        /// </summary>
        private static readonly JsonSerializerOptions SnapshotOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            PropertyNameCaseInsensitive = true
        };

        /// <summary>
        /// Written into each envelope; a file with any other version is rejected by
        /// RecuperarDesdeDisco and treated as not matching by ArchivoPersistidoCoincide.
        /// </summary>
        private const int VersionPersistencia = 1;
        /// <summary>
        /// Canonical JSON of the pending input; null or empty means nothing is pending, and every
        /// comparison against the file on disk is made against this string.
        /// </summary>
        private string _snapshotJson;
        private string _rutaPersistencia;
        /// <summary>
        /// Only meaningful while TienePendiente is true; LimpiarMemoria resets it to Finalizado.
        /// </summary>
        private EstadoResultadoProvisionAtomica _estadoPendiente;

        /// <summary>
        /// Message of the last failed disk write, update or delete; each successful disk operation
        /// sets it back to empty.
        /// </summary>
        public string ErrorPersistencia { get; private set; } = string.Empty;

        public ProvisionAtomicoOperacionIdempotente()
        {
        }

        public ProvisionAtomicoOperacionIdempotente(string rutaPersistencia)
        {
            ConfigurarPersistencia(rutaPersistencia);
        }

        public bool TienePendiente => !string.IsNullOrEmpty(_snapshotJson);

        public bool RequiereConciliacion =>
            TienePendiente &&
            _estadoPendiente == EstadoResultadoProvisionAtomica.ConciliacionRequerida;

        public bool PersistenciaConfigurada => !string.IsNullOrEmpty(_rutaPersistencia);

        /// <summary>
        /// True only when the file exists and decrypts to the same canonical snapshot held in
        /// memory; any read, decryption or parse error gives false instead of throwing.
        /// </summary>
        public bool PendientePersistido
        {
            get
            {
                if (!TienePendiente || !PersistenciaConfigurada || !File.Exists(_rutaPersistencia))
                {
                    return false;
                }

                try
                {
                    return ArchivoPersistidoCoincide();
                }
                catch
                {
                    return false;
                }
            }
        }

        public string ClavePendiente
        {
            get
            {
                if (!TienePendiente)
                {
                    return string.Empty;
                }

                // Parses the snapshot on each call; the stored snapshot always passed key
                // validation before it was kept, so Deserializar does not reject it here.
                return DeserializarSnapshot().IdempotencyKey ?? string.Empty;
            }
        }

        public string RutaPersistencia => _rutaPersistencia ?? string.Empty;

        public void ConfigurarPersistencia(int codempresa, string usuario)
        {
            if (codempresa <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(codempresa));
            }

            if (string.IsNullOrWhiteSpace(usuario))
            {
                throw new ArgumentException(
                    "El usuario es obligatorio para recuperar la provision pendiente.",
                    nameof(usuario));
            }

            string directorio = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Bradaren",
                "Outbox");
            // The file name depends only on the company and the hashed user, so each company and
            // user pair has one pending slot; for example, company 5 with " admin " or "ADMIN"
            // maps to provision-atomica-5- followed by 24 hex characters and .pending.
            ConfigurarPersistencia(
                Path.Combine(directorio, CrearNombreArchivo(codempresa, usuario)));
        }

        public void ConfigurarPersistencia(string rutaPersistencia)
        {
            if (string.IsNullOrWhiteSpace(rutaPersistencia))
            {
                throw new ArgumentException(
                    "La ruta de persistencia es obligatoria.",
                    nameof(rutaPersistencia));
            }

            // Made absolute so that relative and absolute forms of the same file compare equal
            // below, where case is also ignored.
            string rutaAbsoluta = Path.GetFullPath(rutaPersistencia);
            // Moving to another file while something is pending would leave the stored snapshot
            // behind, so it is refused; setting the same path again is allowed.
            if (PersistenciaConfigurada &&
                !string.Equals(_rutaPersistencia, rutaAbsoluta, StringComparison.OrdinalIgnoreCase) &&
                TienePendiente)
            {
                throw new InvalidOperationException(
                    "No se puede cambiar la ruta de una provision pendiente.");
            }

            _rutaPersistencia = rutaAbsoluta;
            // With nothing pending, an existing file is adopted as the pending operation; a read
            // or format error propagates, with the new path already set.
            if (!TienePendiente && File.Exists(_rutaPersistencia))
            {
                RecuperarDesdeDisco();
            }
        }

        public ProvisionAtomicoInputDto PrepararNueva(ProvisionAtomicoInputDto input)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            if (TienePendiente)
            {
                throw new InvalidOperationException(
                    "Existe una provision pendiente de confirmar.");
            }

            // The JSON round trip makes a private copy, so later changes to the caller's object do
            // not alter what gets retried.
            ProvisionAtomicoInputDto snapshot = Clonar(input);
            // A caller-supplied key is kept only if it is a non-empty GUID; otherwise a new one is
            // generated.
            if (!Guid.TryParse(snapshot.IdempotencyKey, out Guid key) || key == Guid.Empty)
            {
                snapshot.IdempotencyKey = IdempotencyKeyHelper.NewKey();
            }

            string snapshotJson = SerializarCanonico(snapshot);
            EstadoResultadoProvisionAtomica estado =
                EstadoResultadoProvisionAtomica.TransporteIncierto;
            // Disk is written before memory: if PersistirNueva throws, this input never becomes
            // pending, although an already existing file may have been loaded in its place.
            if (PersistenciaConfigurada)
            {
                PersistirNueva(snapshotJson, estado);
            }

            _snapshotJson = snapshotJson;
            _estadoPendiente = estado;
            ErrorPersistencia = string.Empty;

            // Returns a fresh copy carrying the final key; this copy, not the caller's input, is
            // what should be sent.
            return DeserializarSnapshot();
        }

        public ProvisionAtomicoInputDto ObtenerPendiente()
        {
            if (!TienePendiente)
            {
                throw new InvalidOperationException(
                    "No existe una provision pendiente para reintentar.");
            }

            // Every call returns the same payload and key until the snapshot is removed.
            return DeserializarSnapshot();
        }

        /// <summary>
        /// With nothing pending the reply is only classified. An uncertain reply keeps the snapshot
        /// and saves the new state. A successful reply also keeps the snapshot, in
        /// TransporteIncierto, until ConfirmarAplicacionResultado deletes it, and Finalizado is
        /// returned only if no path is configured or the file still matches. A definitive failure
        /// deletes the file and clears memory; if that delete fails, the same key stays pending.
        /// </summary>
        public EstadoResultadoProvisionAtomica RegistrarResultado(
            ProvisionAtomicoResultDto resultado)
        {
            if (!TienePendiente)
            {
                return ClasificarPendiente(resultado);
            }

            EstadoResultadoProvisionAtomica estado = ClasificarPendiente(resultado);
            if (estado != EstadoResultadoProvisionAtomica.Finalizado)
            {
                _estadoPendiente = estado;
                ActualizarEstadoPersistido();
                return estado;
            }

            if (resultado != null && resultado.Success)
            {
                _estadoPendiente = EstadoResultadoProvisionAtomica.TransporteIncierto;
                ActualizarEstadoPersistido();
                return PersistenciaConfigurada && !PendientePersistido
                    ? EstadoResultadoProvisionAtomica.TransporteIncierto
                    : EstadoResultadoProvisionAtomica.Finalizado;
            }

            // Un DTO no exitoso prueba que el servidor respondio, de modo que
            // el snapshot ya no tiene autoridad y debe desaparecer.
            if (EliminarPersistenciaFinal())
            {
                LimpiarMemoria();
                return EstadoResultadoProvisionAtomica.Finalizado;
            }

            // ErrorPersistencia now holds the delete failure, and the snapshot remains for a later
            // retry with the same key.
            _estadoPendiente = EstadoResultadoProvisionAtomica.TransporteIncierto;
            return _estadoPendiente;
        }

        /// <summary>
        /// Borra el snapshot de confirmacion. Si falla, el pendiente queda
        /// para reconciliacion con la misma clave; nunca se reinicia la
        /// provision automaticamente.
        /// </summary>
        public bool ConfirmarAplicacionResultado()
        {
            // Nothing pending counts as already confirmed.
            if (!TienePendiente)
            {
                return true;
            }

            if (!EliminarPersistenciaFinal())
            {
                _estadoPendiente = EstadoResultadoProvisionAtomica.TransporteIncierto;
                return false;
            }

            LimpiarMemoria();
            return true;
        }

        /// <summary>
        /// A null reply, the outcome-unknown code or a failed step accepted by EsPasoIncierto means
        /// the server may or may not have applied the request; anything else is final. This method
        /// never returns ConciliacionRequerida.
        /// </summary>
        public static EstadoResultadoProvisionAtomica ClasificarPendiente(ProvisionAtomicoResultDto resultado)
        {
            if (resultado == null)
            {
                return EstadoResultadoProvisionAtomica.TransporteIncierto;
            }

            string code = (resultado.Code ?? string.Empty).Trim();
            if (code.Equals(
                    "IDEMPOTENCY_OUTCOME_UNKNOWN",
                    StringComparison.OrdinalIgnoreCase))
            {
                return EstadoResultadoProvisionAtomica.TransporteIncierto;
            }

            string paso = (resultado.PasoQueFallo ?? string.Empty).Trim();
            return EsPasoIncierto(paso)
                ? EstadoResultadoProvisionAtomica.TransporteIncierto
                : EstadoResultadoProvisionAtomica.Finalizado;
        }

        /// <summary>
        /// Clears memory even when the file cannot be deleted, including when it holds another
        /// snapshot; such a file stays on disk, and a later ConfigurarPersistencia on that path
        /// loads it again.
        /// </summary>
        public void Descartar()
        {
            if (!TienePendiente)
            {
                return;
            }

            try
            {
                EliminarPersistenciaFinal();
            }
            catch (Exception)
            {
            }

            LimpiarMemoria();
        }

        /// <summary>
        /// Unlike ClasificarPendiente, a retryable reply counts as uncertain and the key/payload
        /// mismatch code yields ConciliacionRequerida; because Retryable is checked first, a
        /// retryable mismatch reply is uncertain.
        /// </summary>
        public static EstadoResultadoProvisionAtomica Clasificar(ProvisionAtomicoResultDto resultado)
        {
            if (resultado == null)
            {
                return EstadoResultadoProvisionAtomica.TransporteIncierto;
            }

            if (resultado.Retryable)
            {
                return EstadoResultadoProvisionAtomica.TransporteIncierto;
            }

            string code = (resultado.Code ?? string.Empty).Trim();
            if (code.Equals(
                    "IDEMPOTENCY_KEY_PAYLOAD_MISMATCH",
                    StringComparison.OrdinalIgnoreCase))
            {
                return EstadoResultadoProvisionAtomica.ConciliacionRequerida;
            }

            if (code.Equals(
                    "IDEMPOTENCY_OUTCOME_UNKNOWN",
                    StringComparison.OrdinalIgnoreCase))
            {
                return EstadoResultadoProvisionAtomica.TransporteIncierto;
            }

            string paso = (resultado.PasoQueFallo ?? string.Empty).Trim();
            return EsPasoIncierto(paso)
                ? EstadoResultadoProvisionAtomica.TransporteIncierto
                : EstadoResultadoProvisionAtomica.Finalizado;
        }

        private static string CrearNombreArchivo(int codempresa, string usuario)
        {
            // Trimmed and upper-cased before hashing, so user names that differ only in case or
            // surrounding spaces share one file.
            byte[] bytes = Encoding.UTF8.GetBytes(usuario.Trim().ToUpperInvariant());
            byte[] hash;
            using (SHA256 sha256 = SHA256.Create())
            {
                hash = sha256.ComputeHash(bytes);
            }

            // The first 12 of the 32 hash bytes, as lowercase hex, give a 24-character suffix, so
            // the user name itself does not appear in the file name.
            string sufijoUsuario = string.Concat(hash.Take(12)
                .Select(static b => b.ToString("x2")));
            return "provision-atomica-" + codempresa.ToString() +
                "-" + sufijoUsuario + ".pending";
        }

        private static ProvisionAtomicoInputDto Clonar(ProvisionAtomicoInputDto input)
        {
            ProvisionAtomicoInputDto inmutable = JsonSerializer.Deserialize<ProvisionAtomicoInputDto>(
                SerializarCanonico(input),
                SnapshotOptions);
            if (inmutable == null)
            {
                throw new InvalidOperationException(
                    "No se pudo preparar la operacion atomica de provision.");
            }

            return inmutable;
        }

        private static string SerializarCanonico(ProvisionAtomicoInputDto input)
        {
            return JsonSerializer.Serialize(input, SnapshotOptions);
        }

        private static ProvisionAtomicoInputDto Deserializar(string json)
        {
            ProvisionAtomicoInputDto instancia =
                JsonSerializer.Deserialize<ProvisionAtomicoInputDto>(json, SnapshotOptions);
            if (instancia == null)
            {
                throw new InvalidDataException(
                    "El snapshot de provision no contiene un payload valido.");
            }

            // Both in-memory and on-disk snapshots pass through here, so any key that is not a
            // non-empty GUID surfaces as InvalidDataException.
            if (!Guid.TryParse(instancia.IdempotencyKey, out Guid key) || key == Guid.Empty)
            {
                throw new InvalidDataException(
                    "El snapshot de provision no contiene una clave valida.");
            }

            return instancia;
        }

        private ProvisionAtomicoInputDto DeserializarSnapshot()
        {
            return Deserializar(_snapshotJson);
        }

        private void PersistirNueva(string snapshotJson, EstadoResultadoProvisionAtomica estado)
        {
            AsegurarDirectorio();
            // An existing file is another pending operation: it is loaded into memory so the
            // caller can retry or confirm it, and the new request is refused.
            if (File.Exists(_rutaPersistencia))
            {
                RecuperarDesdeDisco();
                throw new InvalidOperationException(
                    "Ya existe una provision pendiente para esta empresa y usuario.");
            }

            string temporal = CrearRutaTemporal();
            try
            {
                // Written to a temporary file and then moved; File.Move without overwrite fails if
                // the target already exists, so one writer cannot replace another's snapshot.
                EscribirCifrado(temporal, CrearSobre(snapshotJson, estado));
                File.Move(temporal, _rutaPersistencia);
            }
            catch
            {
                EliminarTemporalSilencioso(temporal);
                // If the target appeared during the move, it is adopted as the pending operation
                // before the error is rethrown.
                if (File.Exists(_rutaPersistencia) && !TienePendiente)
                {
                    RecuperarDesdeDisco();
                }

                throw;
            }
        }

        /// <summary>
        /// Saves the in-memory state without throwing. A missing file is recreated from memory, a
        /// file holding another snapshot is left untouched, and a matching file is swapped for a
        /// freshly written temporary file with File.Replace. Every failure ends up in
        /// ErrorPersistencia.
        /// </summary>
        private void ActualizarEstadoPersistido()
        {
            if (!PersistenciaConfigurada)
            {
                return;
            }

            if (!File.Exists(_rutaPersistencia))
            {
                AsegurarDirectorio();
                string temporalNuevo = CrearRutaTemporal();
                try
                {
                    EscribirCifrado(
                        temporalNuevo,
                        CrearSobre(_snapshotJson, _estadoPendiente));
                    File.Move(temporalNuevo, _rutaPersistencia);
                    ErrorPersistencia = string.Empty;
                }
                catch (Exception ex)
                {
                    ErrorPersistencia = ex.Message;
                    EliminarTemporalSilencioso(temporalNuevo);
                }

                return;
            }

            try
            {
                if (!ArchivoPersistidoCoincide())
                {
                    ErrorPersistencia =
                        "Existe otro snapshot pendiente en la ruta configurada.";
                    return;
                }
            }
            catch (Exception ex)
            {
                ErrorPersistencia = ex.Message;
                return;
            }

            string temporal = CrearRutaTemporal();
            try
            {
                EscribirCifrado(temporal, CrearSobre(_snapshotJson, _estadoPendiente));
                File.Replace(temporal, _rutaPersistencia, null);
                ErrorPersistencia = string.Empty;
            }
            catch (Exception ex)
            {
                ErrorPersistencia = ex.Message;
                EliminarTemporalSilencioso(temporal);
            }
        }

        /// <summary>
        /// Returns true when no path is configured or the file is gone afterwards; a file holding
        /// another snapshot is not deleted and counts as failure, as does any I/O or decryption
        /// error.
        /// </summary>
        private bool EliminarPersistenciaFinal()
        {
            if (!PersistenciaConfigurada)
            {
                return true;
            }

            try
            {
                if (File.Exists(_rutaPersistencia))
                {
                    if (!ArchivoPersistidoCoincide())
                    {
                        throw new IOException(
                            "El archivo durable pertenece a otra operacion.");
                    }

                    File.Delete(_rutaPersistencia);
                }

                // Checked again after the delete, because callers clear memory only once the file
                // is really gone.
                if (File.Exists(_rutaPersistencia))
                {
                    throw new IOException("El snapshot durable continua presente.");
                }

                ErrorPersistencia = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                ErrorPersistencia = ex.Message;
                return false;
            }
        }

        private void RecuperarDesdeDisco()
        {
            PersistenciaProvision? sobre = LeerSobrePersistido();
            if (sobre == null ||
                sobre.Version != VersionPersistencia ||
                string.IsNullOrWhiteSpace(sobre.SnapshotJson))
            {
                throw new InvalidDataException(
                    "El archivo de provision pendiente tiene un formato no soportado.");
            }

            ProvisionAtomicoInputDto snapshot = Deserializar(sobre.SnapshotJson);
            _snapshotJson = SerializarCanonico(snapshot);
            // A state number that is not defined in the enum makes the operation need
            // reconciliation instead of guessing its outcome.
            _estadoPendiente = Enum.IsDefined(
                    typeof(EstadoResultadoProvisionAtomica),
                    sobre.Estado)
                ? (EstadoResultadoProvisionAtomica)sobre.Estado
                : EstadoResultadoProvisionAtomica.ConciliacionRequerida;
            // A stored snapshot is never taken as finished; a leftover file still needs a retry or
            // a confirmation.
            if (_estadoPendiente == EstadoResultadoProvisionAtomica.Finalizado)
            {
                _estadoPendiente = EstadoResultadoProvisionAtomica.TransporteIncierto;
            }

            ErrorPersistencia = string.Empty;
        }

        /// <summary>
        /// Compares canonical forms ordinally, so formatting differences in the stored JSON do not
        /// matter while any field or key difference does; it can throw from reading, decryption or
        /// Deserializar, and callers catch that.
        /// </summary>
        private bool ArchivoPersistidoCoincide()
        {
            PersistenciaProvision? sobre = LeerSobrePersistido();
            if (sobre == null ||
                sobre.Version != VersionPersistencia ||
                string.IsNullOrWhiteSpace(sobre.SnapshotJson))
            {
                return false;
            }

            ProvisionAtomicoInputDto persistido =
                Deserializar(sobre.SnapshotJson);
            string persistidoJson = SerializarCanonico(persistido);
            return string.Equals(persistidoJson, _snapshotJson, StringComparison.Ordinal);
        }

        /// <summary>
        /// CurrentUser scope means only the same Windows account can decrypt, and otherwise
        /// Unprotect throws; both buffers are zeroed after parsing.
        /// </summary>
        private PersistenciaProvision? LeerSobrePersistido()
        {
            byte[] cifrado = File.ReadAllBytes(_rutaPersistencia);
            byte[] plano = ProtectedData.Unprotect(
                cifrado,
                Entropia,
                DataProtectionScope.CurrentUser);
            try
            {
                return System.Text.Json.JsonSerializer.Deserialize<PersistenciaProvision>(
                    plano,
                    SnapshotOptions);
            }
            finally
            {
                Array.Clear(plano, 0, plano.Length);
                Array.Clear(cifrado, 0, cifrado.Length);
            }
        }

        private static byte[] CrearSobre(
            string snapshotJson,
            EstadoResultadoProvisionAtomica estado)
        {
            PersistenciaProvision sobre = new PersistenciaProvision
            {
                Version = VersionPersistencia,
                Estado = (int)estado,
                SnapshotJson = snapshotJson
            };
            return JsonSerializer.SerializeToUtf8Bytes(sobre, SnapshotOptions);
        }

        private static void EscribirCifrado(string ruta, byte[] sobrePlano)
        {
            byte[] cifrado = null;
            try
            {
                cifrado = ProtectedData.Protect(
                    sobrePlano,
                    Entropia,
                    DataProtectionScope.CurrentUser);
                // CreateNew fails if the path already exists, so a temporary file is never
                // silently overwritten.
                using (FileStream stream = new FileStream(
                           ruta,
                           FileMode.CreateNew,
                           FileAccess.Write,
                           FileShare.None))
                {
                    stream.Write(cifrado, 0, cifrado.Length);
                    // Flushed to disk before the caller moves or replaces the file, so the target
                    // never points at unwritten data.
                    stream.Flush(flushToDisk: true);
                }
            }
            finally
            {
                // Also zeroes the plaintext array passed in, so a buffer from CrearSobre holds
                // nothing usable after this call.
                Array.Clear(sobrePlano, 0, sobrePlano.Length);
                if (cifrado != null)
                {
                    Array.Clear(cifrado, 0, cifrado.Length);
                }
            }
        }

        /// <summary>
        /// Creates the folder on demand; a path without a directory part is rejected.
        /// </summary>
        private void AsegurarDirectorio()
        {
            string directorio = Path.GetDirectoryName(_rutaPersistencia);
            if (string.IsNullOrWhiteSpace(directorio))
            {
                throw new InvalidOperationException(
                    "La ruta de persistencia no tiene directorio.");
            }

            Directory.CreateDirectory(directorio);
        }

        private string CrearRutaTemporal()
        {
            // For example, X.pending becomes X.pending, a dot, 32 hex characters and .tmp, in the
            // same folder as the target it will replace.
            return _rutaPersistencia + "." + Guid.NewGuid().ToString("N") + ".tmp";
        }

        private static void EliminarTemporalSilencioso(string temporal)
        {
            try
            {
                if (File.Exists(temporal))
                {
                    File.Delete(temporal);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Touches memory only; callers delete the file first where that is required.
        /// </summary>
        private void LimpiarMemoria()
        {
            _snapshotJson = null;
            _estadoPendiente = EstadoResultadoProvisionAtomica.Finalizado;
            ErrorPersistencia = string.Empty;
        }

        /// <summary>
        /// Failure steps after which the request may have reached the server, so its outcome is
        /// unknown; matching ignores case, and callers have already trimmed the value.
        /// </summary>
        private static bool EsPasoIncierto(string paso)
        {
            string p = paso.ToLowerInvariant();
            if (p == "network_error" || p == "http_timeout" ||
                p == "client_unexpected" || p == "http_response_sin_body" ||
                p == "http_response_json_invalido" ||
                p == "http_response_sin_contrato")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Plain JSON envelope that is stored encrypted; Estado holds the enum as its integer
        /// value.
        /// </summary>
        private sealed class PersistenciaProvision
        {
            public int Version { get; set; }
            public int Estado { get; set; }
            public string SnapshotJson { get; set; }
        }
    }
}
