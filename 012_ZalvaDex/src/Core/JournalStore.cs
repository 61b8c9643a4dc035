/*
 * Persists the single open update journal as JSON in one file inside the journal folder, always
 * replacing it whole through a temporary file and a rename. Guardar writes it, Cargar reads it
 * back and moves an unreadable copy into historial with a corrupto- prefix, and Cerrar copies the
 * journal into historial under a name made of its creation time and id before deleting the current
 * file. Historial and PurgarHistorial read and trim that folder newest first. Each public method
 * runs under one instance lock.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZalvaDex.Core;

/// <summary>
/// Journal append-friendly: write-then-rename. Un corte de energia deja la version anterior o la nueva, nunca un archivo a medias.
/// </summary>
public sealed class JournalStore
{
    /// <summary>
    /// Enums are written by name, so renaming an UpdateState or FileActionKind member makes older
    /// journals fail to parse, and Cargar then archives them as corrupt. Property names are matched
    /// case-insensitively on read.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOpts = new()
    {
        WriteIndented = true,
        PropertyNameCaseInsensitive = true,
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly string _carpeta;
    /// <summary>
    /// Serializes file work only among calls on this same instance; two JournalStore objects on one
    /// folder, or two processes, are not ordered by it.
    /// </summary>
    private readonly object _gate = new();

    public JournalStore(string carpetaJournal) => _carpeta = carpetaJournal;

    public string CarpetaJournal => _carpeta;
    /// <summary>
    /// Holds at most one open operation; Cargar reports its absence as null.
    /// </summary>
    public string RutaActual => Path.Combine(_carpeta, "operacion-actual.json");
    private string CarpetaHistorial => Path.Combine(_carpeta, "historial");

    public void Guardar(UpdateJournal journal)
    {
        ArgumentNullException.ThrowIfNull(journal);
        // Stamped before serializing, so the stored value is the time of this save; the caller's
        // object is changed as well.
        journal.ActualizadaUtc = DateTime.UtcNow;

        lock (_gate)
        {
            Directory.CreateDirectory(_carpeta);
            string contenido = JsonSerializer.Serialize(journal, JsonOpts);

            // A new Guid per call keeps concurrent or leftover temporary files from colliding with
            // one another.
            string tmp = RutaActual + "." + Guid.NewGuid().ToString("N") + ".tmp";
            File.WriteAllText(tmp, contenido, new System.Text.UTF8Encoding(false));
            try
            {
                // The overwrite move replaces the file in one step, so a reader finds either the
                // previous or the new content.
                File.Move(tmp, RutaActual, overwrite: true);
            }
            catch
            {
                if (File.Exists(tmp))
                {
                    TryDelete(tmp);
                }
                throw;
            }
        }
    }

    public UpdateJournal? Cargar()
    {
        lock (_gate)
        {
            if (!File.Exists(RutaActual))
            {
                return null;
            }
            try
            {
                // A file whose JSON is just null yields null here without being archived.
                return JsonSerializer.Deserialize<UpdateJournal>(File.ReadAllText(RutaActual), JsonOpts);
            }
            catch
            {
                // Any read or parse failure moves the file aside and reports no operation; if that
                // move fails, the bad file stays and the next Cargar tries again.
                TryArchivarCorrupto();
                return null;
            }
        }
    }

    /// <summary>Mueve el journal actual al historial y deja el lugar libre. Siempre termina sin operacion abierta.</summary>
    public void Cerrar(UpdateJournal journal)
    {
        if (journal is null)
        {
            return;
        }
        lock (_gate)
        {
            journal.ActualizadaUtc = DateTime.UtcNow;
            Directory.CreateDirectory(CarpetaHistorial);
            // The name starts with CreadaUtc to the second, which is what lets ArchivosHistorial
            // order history by path; a repeated creation second and id overwrites the earlier
            // entry.
            string destino = Path.Combine(CarpetaHistorial, $"{journal.CreadaUtc:yyyyMMdd-HHmmss}-{journal.IdOperacion}.json");
            try
            {
                File.WriteAllText(destino, JsonSerializer.Serialize(journal, JsonOpts), new System.Text.UTF8Encoding(false));
            }
            catch
            {
                /* el cierre no depende de conservar el historial */
            }
            // Runs even when the history copy failed, so the operation is closed regardless; it
            // deletes whatever file is current, not only one matching this journal's IdOperacion.
            TryDelete(RutaActual);
        }
    }

    public IReadOnlyList<UpdateJournal> Historial(int maximo = 50)
    {
        lock (_gate)
        {
            if (!Directory.Exists(CarpetaHistorial))
            {
                return [];
            }
            // Take counts files before parsing, so unreadable entries shorten the result: maximo
            // 50 with 3 corrupt files among the newest 50 returns 47 journals.
            var archivos = ArchivosHistorial().Take(maximo);
            var res = new List<UpdateJournal>();
            foreach (var a in archivos)
            {
                try
                {
                    var j = JsonSerializer.Deserialize<UpdateJournal>(File.ReadAllText(a), JsonOpts);
                    if (j is not null)
                    {
                        res.Add(j);
                    }
                }
                catch
                {
                    /* historial ilegible: se omite, no bloquea al servicio */
                }
            }
            return res;
        }
    }

    public void PurgarHistorial(int conservar)
    {
        lock (_gate)
        {
            if (!Directory.Exists(CarpetaHistorial))
            {
                return;
            }
            // Math.Max keeps at least the newest file, so conservar 0 or a negative value behaves
            // like 1. Corrupt archives sort last and are therefore the first deleted.
            foreach (var a in ArchivosHistorial().Skip(Math.Max(1, conservar)))
            {
                TryDelete(a);
            }
        }
    }

    /// <summary>
    /// Historial y PurgarHistorial recorren los archivos en este mismo orden, el mas reciente primero.
    /// </summary>
    private IEnumerable<string> ArchivosHistorial() =>
        // Sorting by full path is chronological only because every history name starts with a
        // timestamp; "corrupto-" files go after the dated ones.
        Directory.GetFiles(CarpetaHistorial, "*.json")
            .OrderBy(x => Path.GetFileName(x).StartsWith("corrupto-", StringComparison.Ordinal)).ThenByDescending(x => x);

    private void TryArchivarCorrupto()
    {
        try
        {
            Directory.CreateDirectory(CarpetaHistorial);
            // Timestamp to the second with overwrite: two corrupt files archived within the same
            // second leave only the later one.
            File.Move(RutaActual, Path.Combine(CarpetaHistorial, $"corrupto-{DateTime.UtcNow:yyyyMMddHHmmss}.json"), overwrite: true);
        }
        catch
        {
            /* ignorado: que otro intento se encargue */
        }
    }

    /// <summary>
    /// A missing file and a failed delete are both ignored, so cleanup never throws to its caller.
    /// </summary>
    private static void TryDelete(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch
        {
            /* ignorado */
        }
    }
}

/// <summary>
/// One file step of an operation, kept in UpdateJournal.Acciones and serialized with it; Tipo and
/// Estado are stored by enum name.
/// </summary>
public sealed class JournalFileAction
{
    public string RutaRelativa { get; set; }
    public FileActionKind Tipo { get; set; }
    public FileActionStatus Estado { get; set; }

    public string OrigenPayload { get; set; }
    public string OrigenLocalOperacion { get; set; }
    public long? TamanoNuevo { get; set; }
    public string Sha256Nuevo { get; set; }
    public long? TamanoPrevio { get; set; }
    public string Sha256Previo { get; set; }
    public string RespaldoRelativo { get; set; }
    public string Detalle { get; set; }
}
