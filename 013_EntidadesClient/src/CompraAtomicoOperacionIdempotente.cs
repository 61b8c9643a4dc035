/*
 * Holds one purchase request whose outcome is not yet known, so it can be resent with the same
 * idempotency key until a final server answer arrives. PrepararNueva clones the input, makes sure
 * it has a non-empty GUID key and stores its canonical JSON; when a path is configured it also
 * writes an envelope encrypted with DPAPI for the current user, using a temp file that is then
 * moved into place. RegistrarResultado classifies each server answer: uncertain outcomes are kept
 * and re-persisted, rejections delete the file, and successes stay pending until
 * ConfirmarAplicacionResultado removes them. ConfigurarPersistencia reloads a file left by an
 * earlier run. The non-empty _snapshotJson marks a pending operation, and ErrorPersistencia
 * receives the failures that the update and delete paths catch instead of throwing.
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
    /// <summary>
    /// Retiene una operacion de compra ambigua y durable hasta obtener una
    /// respuesta final del servidor.
    /// </summary>
    public sealed class CompraAtomicoOperacionIdempotente
    {
        /// <summary>
        /// Entropy passed to both Protect and Unprotect. DPAPI needs the same value to decrypt, so
        /// changing it makes existing pending files unreadable.
        /// </summary>
        private static readonly byte[] Entropia =
            Encoding.UTF8.GetBytes("Bradaren.CompraAtomica.Outbox.v1");
        /// <summary>
        /// Used for the snapshot and for the envelope alike. Canonical comparisons rely on these
        /// options never changing between a write and a later read.
        /// </summary>
        private static readonly JsonSerializerOptions SnapshotOptions =
            new JsonSerializerOptions(JsonSerializerDefaults.Web)
            {
                PropertyNameCaseInsensitive = true
            };
        /// <summary>
        /// Written into every envelope. A file with any other version is rejected by
        /// RecuperarDesdeDisco and counts as non-matching in ArchivoPersistidoCoincide.
        /// </summary>
        private const int VersionPersistencia = 1;
        /// <summary>
        /// Canonical JSON of the pending input, and the only in-memory copy. Callers always receive
        /// fresh deserializations, so they cannot mutate it. Null or empty means nothing is
        /// pending.
        /// </summary>
        private string _snapshotJson;
        private string _rutaPersistencia;
        /// <summary>
        /// Meaningful only while something is pending. LimpiarMemoria resets it to Finalizado.
        /// </summary>
        private EstadoResultadoCompraAtomica _estadoPendiente;

        /// <summary>
        /// Message of the last persistence failure that was caught rather than thrown. Each
        /// successful write or delete empties it.
        /// </summary>
        public string ErrorPersistencia { get; private set; } = String.Empty;

        public CompraAtomicoOperacionIdempotente()
        {
        }

        /// <summary>
        /// Can throw if a file already exists at the path and cannot be decrypted or parsed,
        /// because ConfigurarPersistencia loads it.
        /// </summary>
        public CompraAtomicoOperacionIdempotente(string rutaPersistencia)
        {
            ConfigurarPersistencia(rutaPersistencia);
        }

        public bool TienePendiente
        {
            get { return !String.IsNullOrEmpty(_snapshotJson); }
        }

        public bool RequiereConciliacion
        {
            get
            {
                // True only while something is pending and its stored state is
                // ConciliacionRequerida.
                return TienePendiente &&
                    _estadoPendiente == EstadoResultadoCompraAtomica.ConciliacionRequerida;
            }
        }

        public bool PersistenciaConfigurada
        {
            get { return !String.IsNullOrEmpty(_rutaPersistencia); }
        }

        public bool PendientePersistido
        {
            get
            {
                // Checks that the file decrypts and that its canonical snapshot equals the one in
                // memory. The stored state is not compared, and any read, decrypt or parse failure
                // gives false instead of an exception.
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
                    return String.Empty;
                }
                // Deserializes on every call. Deserializar already rejects missing or empty GUID
                // keys, so a returned snapshot always carries one.
                return DeserializarSnapshot().IdempotencyKey ?? String.Empty;
            }
        }

        public string RutaPersistencia
        {
            get { return _rutaPersistencia ?? String.Empty; }
        }

        /// <summary>
        /// Configura un archivo durable por empresa y usuario bajo LocalAppData.
        /// Los nombres son hashes para evitar logins legibles en rutas persistidas.
        /// </summary>
        public void ConfigurarPersistencia(int codempresa, string usuario)
        {
            if (codempresa <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(codempresa));
            }
            if (String.IsNullOrWhiteSpace(usuario))
            {
                throw new ArgumentException(
                    "El usuario es obligatorio para recuperar la compra pendiente.",
                    nameof(usuario));
            }

            // Example: company 7 gives LocalApplicationData plus two fixed folders and a file
            // named "compra-atomica-7-" followed by 24 hex characters and ".pending".
            string principal = Environment.GetFolderPath(
                Environment.SpecialFolder.LocalApplicationData);
            string ruta = Path.Combine(
                principal,
                "Bradaren",
                "Outbox",
                CrearNombreArchivo(codempresa, usuario));
            ConfigurarPersistencia(ruta);
        }

        public void ConfigurarPersistencia(string rutaPersistencia)
        {
            if (String.IsNullOrWhiteSpace(rutaPersistencia))
            {
                throw new ArgumentException(
                    "La ruta de persistencia es obligatoria.",
                    nameof(rutaPersistencia));
            }

            // The full path is normalized so that relative and absolute forms of the same file
            // compare equal below. The comparison also ignores case.
            string ruta = Path.GetFullPath(rutaPersistencia);
            // Switching to a different file is refused only while something is pending. Re-setting
            // the same path, or any path when nothing is pending, is allowed.
            if (PersistenciaConfigurada &&
                !String.Equals(_rutaPersistencia, ruta, StringComparison.OrdinalIgnoreCase) &&
                TienePendiente)
            {
                throw new InvalidOperationException(
                    "No se puede cambiar la ruta de una compra pendiente.");
            }

            _rutaPersistencia = ruta;
            // A leftover file is loaded only when memory holds nothing. If loading throws, the new
            // path has already been stored.
            if (!TienePendiente && File.Exists(_rutaPersistencia))
            {
                RecuperarDesdeDisco();
            }
        }

        public CompraAtomicoInputDto PrepararNueva(CompraAtomicoInputDto input)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }
            if (TienePendiente)
            {
                throw new InvalidOperationException(
                    "Existe una compra pendiente de confirmar.");
            }

            // The JSON round trip detaches the snapshot, so later changes to the caller's object
            // are not seen.
            CompraAtomicoInputDto snapshot = Clonar(input);
            Guid clave;
            // A caller-supplied non-empty GUID is kept. This lets a retry of the same logical
            // purchase reuse its key; anything else gets a new key.
            if (!Guid.TryParse(snapshot.IdempotencyKey, out clave) || clave == Guid.Empty)
            {
                snapshot.IdempotencyKey = IdempotencyKeyHelper.NewKey();
            }

            string snapshotJson = SerializarCanonico(snapshot);
            // A new operation starts as uncertain because no response has been classified yet.
            EstadoResultadoCompraAtomica estado =
                EstadoResultadoCompraAtomica.TransporteIncierto;
            // The file is written before memory is set, so a write that throws leaves memory
            // unchanged. The exception is PersistirNueva loading an existing file before it
            // throws.
            if (PersistenciaConfigurada)
            {
                PersistirNueva(snapshotJson, estado);
            }

            _snapshotJson = snapshotJson;
            _estadoPendiente = estado;
            ErrorPersistencia = String.Empty;
            // Returns a copy carrying the final key. The caller should send this copy rather than
            // its original input.
            return DeserializarSnapshot();
        }

        public CompraAtomicoInputDto ObtenerPendiente()
        {
            if (!TienePendiente)
            {
                throw new InvalidOperationException(
                    "No existe una compra pendiente para reintentar.");
            }

            return DeserializarSnapshot();
        }

        public EstadoResultadoCompraAtomica RegistrarResultado(CompraAtomicoResultDto resultado)
        {
            // With nothing pending, the result is only classified and no state changes.
            if (!TienePendiente)
            {
                return ClasificarPendiente(resultado);
            }

            // Any non-final classification is stored and re-persisted. ActualizarEstadoPersistido
            // never throws and reports problems through ErrorPersistencia.
            EstadoResultadoCompraAtomica estado = ClasificarPendiente(resultado);
            if (estado != EstadoResultadoCompraAtomica.Finalizado)
            {
                _estadoPendiente = estado;
                ActualizarEstadoPersistido();
                return estado;
            }

            // A success keeps the operation pending, stored as uncertain, until
            // ConfirmarAplicacionResultado. A crash before confirmation therefore reloads it as
            // still unresolved. If the file cannot be verified afterwards, TransporteIncierto is
            // returned instead of Finalizado.
            if (resultado != null && resultado.Success)
            {
                _estadoPendiente = EstadoResultadoCompraAtomica.TransporteIncierto;
                ActualizarEstadoPersistido();
                if (PersistenciaConfigurada && !PendientePersistido)
                {
                    return EstadoResultadoCompraAtomica.TransporteIncierto;
                }
                return EstadoResultadoCompraAtomica.Finalizado;
            }

            // A final rejection deletes the file and clears memory. Example: Success false, Code
            // "IDEMPOTENCY_KEY_PAYLOAD_MISMATCH" gives ConciliacionRequerida, ClasificarPendiente
            // turns it into Finalizado, and the operation ends here.
            if (EliminarPersistenciaFinal())
            {
                LimpiarMemoria();
                return EstadoResultadoCompraAtomica.Finalizado;
            }

            // If the delete failed, the operation stays pending as uncertain, and
            // ErrorPersistencia holds the reason.
            _estadoPendiente = EstadoResultadoCompraAtomica.TransporteIncierto;
            return _estadoPendiente;
        }

        /// <summary>
        /// Called once the caller has applied a successful result. Returns true when nothing is
        /// pending; if the file cannot be deleted, the operation stays pending and false is
        /// returned.
        /// </summary>
        public bool ConfirmarAplicacionResultado()
        {
            if (!TienePendiente)
            {
                return true;
            }

            if (!EliminarPersistenciaFinal())
            {
                _estadoPendiente = EstadoResultadoCompraAtomica.TransporteIncierto;
                return false;
            }

            LimpiarMemoria();
            return true;
        }

        /// <summary>
        /// El timeout, la cancelacion, la interrupcion de red y los errores
        /// inesperados en el cliente no se consideran rechazos seguros.
        /// </summary>
        public static EstadoResultadoCompraAtomica ClasificarPendiente(
            CompraAtomicoResultDto resultado)
        {
            // Folds key-mismatch answers into Finalizado, so a pending operation ends on them
            // instead of being retried.
            EstadoResultadoCompraAtomica estado = Clasificar(resultado);
            if (estado == EstadoResultadoCompraAtomica.ConciliacionRequerida)
            {
                return EstadoResultadoCompraAtomica.Finalizado;
            }
            return estado;
        }

        /// <summary>
        /// Clears memory whether or not the file was deleted. A file that survives is reloaded by a
        /// later ConfigurarPersistencia on the same path.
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
        /// Decides from Code first, then from PasoQueFallo; Success is not read. Example: Code null
        /// and PasoQueFallo " HTTP_TIMEOUT " are trimmed and lower-cased to "http_timeout", which
        /// gives TransporteIncierto. A null result is likewise uncertain.
        /// </summary>
        public static EstadoResultadoCompraAtomica Clasificar(CompraAtomicoResultDto resultado)
        {
            if (resultado == null)
            {
                return EstadoResultadoCompraAtomica.TransporteIncierto;
            }

            string codigo = (resultado.Code ?? String.Empty).Trim();
            if (codigo.Equals(
                    "IDEMPOTENCY_KEY_PAYLOAD_MISMATCH",
                    StringComparison.OrdinalIgnoreCase))
            {
                return EstadoResultadoCompraAtomica.ConciliacionRequerida;
            }

            if (codigo.Equals(
                    "IDEMPOTENCY_OUTCOME_UNKNOWN",
                    StringComparison.OrdinalIgnoreCase))
            {
                return EstadoResultadoCompraAtomica.TransporteIncierto;
            }

            string paso = (resultado.PasoQueFallo ?? String.Empty).Trim();
            return EsPasoIncierto(paso)
                ? EstadoResultadoCompraAtomica.TransporteIncierto
                : EstadoResultadoCompraAtomica.Finalizado;
        }

        /// <summary>
        /// The user is trimmed and upper-cased, so " abc " and "ABC" share a file. Only the first
        /// 12 bytes of the SHA-256 hash are kept, giving 24 lowercase hex characters.
        /// </summary>
        private static string CrearNombreArchivo(int codempresa, string usuario)
        {
            byte[] texto = Encoding.UTF8.GetBytes(usuario.Trim().ToUpperInvariant());
            byte[] hash;
            using (SHA256 sha256 = SHA256.Create())
            {
                hash = sha256.ComputeHash(texto);
            }
            string identificador = String.Concat(
                hash.Take(12).Select(b => b.ToString("x2")));
            return "compra-atomica-" + codempresa.ToString() + "-" +
                   identificador + ".pending";
        }

        /// <summary>
        /// Deep copy through the same canonical serialization. A null deserialization becomes
        /// InvalidOperationException.
        /// </summary>
        private static CompraAtomicoInputDto Clonar(CompraAtomicoInputDto input)
        {
            CompraAtomicoInputDto clone = JsonSerializer.Deserialize<CompraAtomicoInputDto>(
                SerializarCanonico(input),
                SnapshotOptions);
            if (clone == null)
            {
                throw new InvalidOperationException(
                    "No se pudo preparar la operacion atomica de compra.");
            }
            return clone;
        }

        /// <summary>
        /// Always uses the same options, so equal data gives identical strings.
        /// ArchivoPersistidoCoincide relies on this for its ordinal comparison.
        /// </summary>
        private static string SerializarCanonico(CompraAtomicoInputDto input)
        {
            return JsonSerializer.Serialize(input, SnapshotOptions);
        }

        /// <summary>
        /// Malformed JSON propagates the serializer's exception. A null payload or a missing or
        /// empty GUID key raises InvalidDataException.
        /// </summary>
        private static CompraAtomicoInputDto Deserializar(string json)
        {
            CompraAtomicoInputDto clone = JsonSerializer.Deserialize<CompraAtomicoInputDto>(
                json,
                SnapshotOptions);
            if (clone == null)
            {
                throw new InvalidDataException(
                    "El snapshot de compra no contiene un payload valido.");
            }
            Guid clave;
            if (!Guid.TryParse(clone.IdempotencyKey, out clave) || clave == Guid.Empty)
            {
                throw new InvalidDataException(
                    "El snapshot de compra no contiene una clave valida.");
            }
            return clone;
        }

        private CompraAtomicoInputDto DeserializarSnapshot()
        {
            return Deserializar(_snapshotJson);
        }

        /// <summary>
        /// Never overwrites an existing file. It first loads that file into memory, so the caller
        /// sees the earlier operation, and then throws. RecuperarDesdeDisco itself may throw first.
        /// </summary>
        private void PersistirNueva(
            string snapshotJson,
            EstadoResultadoCompraAtomica estado)
        {
            AsegurarDirectorio();

            if (File.Exists(_rutaPersistencia))
            {
                RecuperarDesdeDisco();
                throw new InvalidOperationException(
                    "Ya existe una compra pendiente para esta empresa y usuario.");
            }

            // The data is written to a unique temp file, flushed, then moved into place. The move
            // fails if the target appeared in the meantime, so a partly written file is never
            // visible at the final path.
            string temporal = CrearRutaTemporal();
            try
            {
                byte[] sobre = CrearSobre(snapshotJson, estado);
                EscribirCifrado(temporal, sobre);
                File.Move(temporal, _rutaPersistencia);
            }
            catch
            {
                // On any failure the temp file is removed, and a file that now exists is loaded
                // when nothing is pending. If that load throws, its exception replaces the
                // original one.
                EliminarTemporalSilencioso(temporal);
                if (File.Exists(_rutaPersistencia) && !TienePendiente)
                {
                    RecuperarDesdeDisco();
                }
                throw;
            }
        }

        /// <summary>
        /// Never throws. A missing file is recreated from memory; a file holding a different
        /// snapshot is left alone; a matching file is swapped atomically with File.Replace and no
        /// backup.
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
                string temporal = CrearRutaTemporal();
                try
                {
                    byte[] sobre = CrearSobre(_snapshotJson, _estadoPendiente);
                    EscribirCifrado(temporal, sobre);
                    File.Move(temporal, _rutaPersistencia);
                    ErrorPersistencia = String.Empty;
                }
                catch (Exception ex)
                {
                    ErrorPersistencia = ex.Message;
                    EliminarTemporalSilencioso(temporal);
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

            string nuevo = CrearRutaTemporal();
            try
            {
                byte[] sobre = CrearSobre(_snapshotJson, _estadoPendiente);
                EscribirCifrado(nuevo, sobre);
                File.Replace(nuevo, _rutaPersistencia, null);
                ErrorPersistencia = String.Empty;
            }
            catch (Exception ex)
            {
                ErrorPersistencia = ex.Message;
                EliminarTemporalSilencioso(nuevo);
            }
        }

        /// <summary>
        /// Returns true when no path is configured. A file whose snapshot differs, or that cannot
        /// be decrypted, is not deleted and false is returned. The second existence check confirms
        /// the delete took effect.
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
                if (File.Exists(_rutaPersistencia))
                {
                    throw new IOException(
                        "El snapshot durable continua presente.");
                }
                ErrorPersistencia = String.Empty;
                return true;
            }
            catch (Exception ex)
            {
                ErrorPersistencia = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Throws on unreadable, unsupported or keyless content, and memory changes only after
        /// validation passes. The snapshot is re-canonicalized so later comparisons match what this
        /// code writes.
        /// </summary>
        private void RecuperarDesdeDisco()
        {
            PersistenciaCompra sobre = LeerSobrePersistido();

            if (sobre == null || sobre.Version != VersionPersistencia ||
                String.IsNullOrWhiteSpace(sobre.SnapshotJson))
            {
                throw new InvalidDataException(
                    "El archivo de compra pendiente tiene un formato no soportado.");
            }

            CompraAtomicoInputDto snapshot = Deserializar(sobre.SnapshotJson);
            _snapshotJson = SerializarCanonico(snapshot);
            // An unknown stored state (for example 99) becomes TransporteIncierto. So does
            // Finalizado, since a file still on disk means the outcome was never confirmed.
            _estadoPendiente = Enum.IsDefined(typeof(EstadoResultadoCompraAtomica), sobre.Estado)
                ? (EstadoResultadoCompraAtomica)sobre.Estado
                : EstadoResultadoCompraAtomica.TransporteIncierto;
            if (_estadoPendiente == EstadoResultadoCompraAtomica.Finalizado)
            {
                _estadoPendiente = EstadoResultadoCompraAtomica.TransporteIncierto;
            }
            ErrorPersistencia = String.Empty;
        }

        /// <summary>
        /// Compares only the snapshot. An invalid envelope gives false, but a corrupt snapshot or a
        /// decryption error throws, and the callers catch it.
        /// </summary>
        private bool ArchivoPersistidoCoincide()
        {
            PersistenciaCompra sobre = LeerSobrePersistido();
            if (sobre == null || sobre.Version != VersionPersistencia ||
                String.IsNullOrWhiteSpace(sobre.SnapshotJson))
            {
                return false;
            }

            string canonico = SerializarCanonico(Deserializar(sobre.SnapshotJson));
            return String.Equals(canonico, _snapshotJson, StringComparison.Ordinal);
        }

        private PersistenciaCompra LeerSobrePersistido()
        {
            byte[] cifrado = File.ReadAllBytes(_rutaPersistencia);
            // With the CurrentUser scope, only the same Windows account can decrypt. Any other
            // account gets CryptographicException. Both buffers are zeroed once parsing ends.
            byte[] plano = ProtectedData.Unprotect(
                cifrado,
                Entropia,
                DataProtectionScope.CurrentUser);
            try
            {
                return JsonSerializer.Deserialize<PersistenciaCompra>(plano, SnapshotOptions);
            }
            finally
            {
                Array.Clear(plano, 0, plano.Length);
                Array.Clear(cifrado, 0, cifrado.Length);
            }
        }

        /// <summary>
        /// The snapshot is nested as a string, so the exact canonical text survives the envelope
        /// round trip unchanged.
        /// </summary>
        private static byte[] CrearSobre(
            string snapshotJson,
            EstadoResultadoCompraAtomica estado)
        {
            PersistenciaCompra sobre = new PersistenciaCompra
            {
                Version = VersionPersistencia,
                Estado = (int)estado,
                SnapshotJson = snapshotJson
            };
            return JsonSerializer.SerializeToUtf8Bytes(sobre, SnapshotOptions);
        }

        /// <summary>
        /// CreateNew fails if the path already exists. Flush(true) forces the data to disk before
        /// the caller renames the file. The caller's plaintext buffer is zeroed here and must not
        /// be reused.
        /// </summary>
        private static void EscribirCifrado(string ruta, byte[] sobrePlano)
        {
            byte[] cifrado = null;
            try
            {
                cifrado = ProtectedData.Protect(
                    sobrePlano,
                    Entropia,
                    DataProtectionScope.CurrentUser);
                using (FileStream stream = new FileStream(
                           ruta,
                           FileMode.CreateNew,
                           FileAccess.Write,
                           FileShare.None))
                {
                    stream.Write(cifrado, 0, cifrado.Length);
                    stream.Flush(true);
                }
            }
            finally
            {
                Array.Clear(sobrePlano, 0, sobrePlano.Length);
                if (cifrado != null)
                {
                    Array.Clear(cifrado, 0, cifrado.Length);
                }
            }
        }

        /// <summary>
        /// Creates the whole directory chain. A path without a directory part throws before any
        /// write.
        /// </summary>
        private void AsegurarDirectorio()
        {
            string directorio = Path.GetDirectoryName(_rutaPersistencia);
            if (String.IsNullOrWhiteSpace(directorio))
            {
                throw new InvalidOperationException(
                    "La ruta de persistencia no tiene directorio.");
            }
            Directory.CreateDirectory(directorio);
        }

        /// <summary>
        /// The temp file sits beside the target, so Move and Replace stay on the same volume.
        /// </summary>
        private string CrearRutaTemporal()
        {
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
                // El diagnostico principal ya describe la falla de persistencia.
            }
        }

        /// <summary>
        /// After this, TienePendiente is false and the state is reset to Finalizado.
        /// </summary>
        private void LimpiarMemoria()
        {
            _snapshotJson = null;
            _estadoPendiente = EstadoResultadoCompraAtomica.Finalizado;
            ErrorPersistencia = String.Empty;
        }

        /// <summary>
        /// Expects an already trimmed value. These steps are ones where the request may have
        /// reached the server without a usable answer.
        /// </summary>
        private static bool EsPasoIncierto(string paso)
        {
            string valor = paso.ToLowerInvariant();
            return valor == "network_error"
                || valor == "http_timeout"
                || valor == "client_unexpected"
                || valor == "http_response_sin_body"
                || valor == "http_response_json_invalido"
                || valor == "http_response_sin_contrato";
        }

        /// <summary>
        /// Encrypted envelope layout. It is serialized with the Web options, so its property names
        /// are camelCase.
        /// </summary>
        private sealed class PersistenciaCompra
        {
            public int Version { get; set; }

            public int Estado { get; set; }

            public string SnapshotJson { get; set; }
        }
    }
}
