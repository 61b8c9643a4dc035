/*
 * Keeps the per-machine update markers as small files in one folder: line lists of failed,
 * withdrawn and reverted versions and of executed orders, a version-to-hash JSON map, a downgrade
 * authorization, a version|count counter for reversions caused by a file in use, a startup record
 * and the status snapshot the GUI reads. Every public method takes one instance lock; Monitor
 * locks are reentrant, so nested calls such as Actualizar reading through Estado do not deadlock.
 * Readers swallow errors and return an empty set, default snapshot, zero or null. JSON files and
 * the counter are replaced whole through EscribirAtomico, while the line lists are appended to.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZalvaDex.Core;

/// <summary>Estado y marcas locales sin base de datos. Archivos atomicos y un snapshot para la UI.</summary>
public sealed class UpdateStateStore
{
    /// <summary>
    /// Same settings as the journal: enums by name and case-insensitive property matching on read.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOpts = new()
    {
        WriteIndented = true,
        PropertyNameCaseInsensitive = true,
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly string _carpeta;
    /// <summary>
    /// Orders calls on this instance only; separate instances or processes writing the same folder
    /// are not coordinated by it.
    /// </summary>
    private readonly object _gate = new();

    public UpdateStateStore(string carpetaEstado) => _carpeta = carpetaEstado;

    /// <summary>Versiones que ya fallaron en este equipo y no se vuelven a prometer.</summary>
    private string RutaFallidas => Path.Combine(_carpeta, "versiones-fallidas.txt");
    private string RutaRetiradas => Path.Combine(_carpeta, "versiones-retiradas.txt");
    private string RutaHashes => Path.Combine(_carpeta, "versiones-hashes.json");
    private string RutaStatus => Path.Combine(_carpeta, "status.json");
    private string RutaDowngrade => Path.Combine(_carpeta, "downgrade-autorizado.txt");
    private string RutaRevertidas => Path.Combine(_carpeta, "versiones-revertidas.txt");
    private string RutaOrdenes => Path.Combine(_carpeta, "ordenes-ejecutadas.txt");
    /// <summary>
    /// Holds a single line "version|count" written by RegistrarReversionPorArchivoEnUso.
    /// </summary>
    private string RutaEnUso => Path.Combine(_carpeta, "reversiones-archivo-en-uso.txt");
    public string RutaArranque => Path.Combine(_carpeta, ArchivoArranque);

    /// <summary>
    /// Each call rereads the file and returns a fresh case-insensitive set of trimmed, non-blank
    /// lines.
    /// </summary>
    public ISet<string> Fallidas() => LeerLineas(RutaFallidas);
    public ISet<string> Retiradas() => LeerLineas(RutaRetiradas);
    /// <summary>
    /// Blank versions and case-insensitive duplicates are skipped, and write errors are swallowed,
    /// so a lost mark is not reported.
    /// </summary>
    public void MarcarFallida(string version) => AgregarLinea(RutaFallidas, version);
    public void MarcarRetirada(string version) => AgregarLinea(RutaRetiradas, version);

    public ISet<string> Revertidas() => LeerLineas(RutaRevertidas);
    public void MarcarRevertida(string version) => AgregarLinea(RutaRevertidas, version);
    /// <summary>Borra las marcas de versiones revertidas y devuelve cuantas habia.</summary>
    public int LimpiarRevertidas()
    {
        lock (_gate)
        {
            // Counted from the set, so blank and duplicate lines are not included.
            int n = LeerLineas(RutaRevertidas).Count;
            try
            {
                // A failed delete is ignored but the count is still returned as if the marks were
                // cleared.
                if (File.Exists(RutaRevertidas))
                {
                    File.Delete(RutaRevertidas);
                }
            }
            catch
            {
                /* ignorado: si queda, solo mantiene la marca */
            }
            return n;
        }
    }
    public ISet<string> OrdenesEjecutadas() => LeerLineas(RutaOrdenes);
    public void MarcarOrdenEjecutada(string idOrden) => AgregarLinea(RutaOrdenes, idOrden);

    /// <summary>
    /// Cuenta las reversiones seguidas de la misma version por un archivo en uso. Otra version reinicia la cuenta en uno.
    /// </summary>
    public int RegistrarReversionPorArchivoEnUso(string version)
    {
        // A blank version returns 0 without touching the counter file.
        if (string.IsNullOrWhiteSpace(version))
        {
            return 0;
        }
        lock (_gate)
        {
            var (v, n) = LeerEnUso();
            // The argument is trimmed and compared without case: file "1.4.0|2" with "1.4.0" gives
            // 3, with "1.5.0" gives 1.
            n = string.Equals(v, version.Trim(), StringComparison.OrdinalIgnoreCase) ? n + 1 : 1;
            try
            {
                // A failed write is swallowed and the new count is still returned, though the file
                // keeps the old value.
                EscribirAtomico(RutaEnUso, version.Trim() + "|" + n);
            }
            catch
            {
                /* si no se guarda, el siguiente intento vuelve a contar desde uno */
            }
            return n;
        }
    }

    /// <summary>Cuantos intentos seguidos acumula esta misma version. Cero si no es la que viene contando.</summary>
    public int ReversionesPorArchivoEnUso(string version)
    {
        lock (_gate)
        {
            var (v, n) = LeerEnUso();
            // A null version gives 0, as does any version other than the one stored.
            return string.Equals(v, version?.Trim(), StringComparison.OrdinalIgnoreCase) ? n : 0;
        }
    }

    public void OlvidarReversionesPorArchivoEnUso()
    {
        lock (_gate)
        {
            try
            {
                if (File.Exists(RutaEnUso))
                {
                    File.Delete(RutaEnUso);
                }
            }
            catch
            {
                /* ignorado: el contador se recalcula solo */
            }
        }
    }

    /// <summary>
    /// Expects exactly one '|' and an integer count; anything else, including a version that itself
    /// contains '|', a missing file or a read error, yields (null, 0).
    /// </summary>
    private (string version, int intentos) LeerEnUso()
    {
        try
        {
            if (!File.Exists(RutaEnUso))
            {
                return (null, 0);
            }
            string[] p = File.ReadAllText(RutaEnUso).Trim().Split('|');
            return p.Length == 2 && int.TryParse(p[1], out int n) ? (p[0], n) : (null, 0);
        }
        catch
        {
            return (null, 0);
        }
    }

    /// <summary>Registra el arranque en disco.</summary>
    public void RegistrarArranque(string versionUpdater, int pid)
    {
        lock (_gate)
        {
            // The anonymous object has no naming policy applied, so the JSON keys are version,
            // pid, usuario and atUtc as written here.
            string json = JsonSerializer.Serialize(
                new { version = versionUpdater, pid, usuario = Environment.UserName, atUtc = DateTime.UtcNow }, JsonOpts);
            // Unlike the marker writers, an error here reaches the caller.
            EscribirAtomico(RutaArranque, json);
        }
    }

    public const string ArchivoArranque = "arranque.json";

    /// <summary>Version autorizada para descarga administrativa de regresion.</summary>
    public string? DowngradeAutorizado()
    {
        lock (_gate)
        {
            try
            {
                // Read errors count as no authorization; the stored text is trimmed.
                return File.Exists(RutaDowngrade) ? File.ReadAllText(RutaDowngrade).Trim() : null;
            }
            catch
            {
                return null;
            }
        }
    }

    public void AutorizarDowngrade(string version)
    {
        lock (_gate)
        {
            Directory.CreateDirectory(_carpeta);
            // Written directly rather than through EscribirAtomico, and errors propagate to the
            // caller.
            File.WriteAllText(RutaDowngrade, (version ?? "").Trim(), new System.Text.UTF8Encoding(false));
        }
    }

    public void ConsumirDowngrade()
    {
        lock (_gate)
        {
            try
            {
                if (File.Exists(RutaDowngrade))
                {
                    // If the delete fails the authorization remains and DowngradeAutorizado keeps
                    // returning it.
                    File.Delete(RutaDowngrade);
                }
            }
            catch
            {
                /* ignorado */
            }
        }
    }

    // --- Huella de cada version vista: detecta reuso de numeracion. ---

    public IReadOnlyDictionary<string, string> HashesConocidos()
    {
        // Always returns a new case-insensitive dictionary; a missing or unparsable file gives an
        // empty one.
        lock (_gate)
        {
            try
            {
                if (!File.Exists(RutaHashes))
                {
                    return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                }
                var d = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(RutaHashes), JsonOpts);
                // Re-wrapped because the deserialized dictionary compares keys by case; keys that
                // differ only in case make this constructor throw, which the catch turns into an
                // empty result.
                return new Dictionary<string, string>(d ?? new(), StringComparer.OrdinalIgnoreCase);
            }
            catch
            {
                return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }
        }
    }

    public void RegistrarHash(string version, string sha256)
    {
        if (string.IsNullOrWhiteSpace(version) || string.IsNullOrWhiteSpace(sha256))
        {
            return;
        }
        lock (_gate)
        {
            // Copied into a mutable dictionary; if the file was unreadable this starts empty, and
            // the write below replaces the file with only the new entry.
            var actual = HashesConocidos().ToDictionary(x => x.Key, x => x.Value, StringComparer.OrdinalIgnoreCase);
            // Version is trimmed and the hash lower-cased, so an existing entry for the same
            // version is overwritten and the latest registration wins.
            actual[version.Trim()] = sha256.Trim().ToLowerInvariant();
            EscribirAtomico(RutaHashes, JsonSerializer.Serialize(actual, JsonOpts));
        }
    }

    // --- Snapshot para la GUI (nada de base de datos). ---

    public UpdateStatusSnapshot Estado()
    {
        // Never returns null: a missing file, a file holding JSON null or a parse error all give a
        // default snapshot.
        lock (_gate)
        {
            try
            {
                if (!File.Exists(RutaStatus))
                {
                    return new UpdateStatusSnapshot();
                }
                return JsonSerializer.Deserialize<UpdateStatusSnapshot>(File.ReadAllText(RutaStatus), JsonOpts) ?? new UpdateStatusSnapshot();
            }
            catch
            {
                return new UpdateStatusSnapshot();
            }
        }
    }

    public void GuardarEstado(UpdateStatusSnapshot estado)
    {
        lock (_gate)
        {
            // Replaces the whole snapshot, so any field left at its default in the argument
            // overwrites what was stored.
            EscribirAtomico(RutaStatus, JsonSerializer.Serialize(estado, JsonOpts));
        }
    }

    /// <summary>Lee, muta y escribe bajo el mismo candado. Evita que dos escrituras concurrentes se pisen.</summary>
    public void Actualizar(Action<UpdateStatusSnapshot> mutar)
    {
        lock (_gate)
        {
            // Reentrant lock lets Estado run here; if status.json is unreadable the mutation
            // starts from a blank snapshot and the write replaces the bad file. An exception from
            // mutar skips the write.
            var estado = Estado();
            mutar(estado);
            EscribirAtomico(RutaStatus, JsonSerializer.Serialize(estado, JsonOpts));
        }
    }

    // --- Escritura atomica: temporal + rename para que un corte no deje el archivo a medias. ---

    private void EscribirAtomico(string ruta, string contenido)
    {
        // Takes no lock itself; every caller shown calls it while holding _gate.
        Directory.CreateDirectory(_carpeta);
        // A new Guid per write keeps temporary names unique even for the same target.
        string tmp = ruta + "." + Guid.NewGuid().ToString("N") + ".tmp";
        File.WriteAllText(tmp, contenido, new System.Text.UTF8Encoding(false));
        try
        {
            // Replacing via overwrite move means a reader sees the previous or the new content,
            // never a partial file.
            File.Move(tmp, ruta, overwrite: true);
        }
        catch
        {
            try
            {
                File.Delete(tmp);
            }
            catch
            {
                /* ignorado */
            }
            throw;
        }
    }

    /// <summary>
    /// Unreadable files count as empty so that no version is blocked by a read error.
    /// </summary>
    private ISet<string> LeerLineas(string ruta)
    {
        lock (_gate)
        {
            var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                if (File.Exists(ruta))
                {
                    foreach (var linea in File.ReadAllLines(ruta))
                    {
                        if (!string.IsNullOrWhiteSpace(linea))
                        {
                            set.Add(linea.Trim());
                        }
                    }
                }
            }
            catch
            {
                /* si no se puede leer, no se bloquea a nadie: se trata como lista vacia */
            }
            return set;
        }
    }

    private void AgregarLinea(string ruta, string valor)
    {
        if (string.IsNullOrWhiteSpace(valor))
        {
            return;
        }
        lock (_gate)
        {
            try
            {
                Directory.CreateDirectory(_carpeta);
                var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                if (File.Exists(ruta))
                {
                    foreach (var linea in File.ReadAllLines(ruta))
                    {
                        if (!string.IsNullOrWhiteSpace(linea))
                        {
                            set.Add(linea.Trim());
                        }
                    }
                }
                // A value already present in any case returns without writing, so the file holds
                // each value once.
                if (!set.Add(valor.Trim()))
                {
                    return;
                }
                // Appends rather than rewriting, so earlier lines stay untouched.
                File.AppendAllText(ruta, valor.Trim() + Environment.NewLine, new System.Text.UTF8Encoding(false));
            }
            catch
            {
                /* ignorado */
            }
        }
    }
}
