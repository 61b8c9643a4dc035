/*
 * Holds the update status that the GUI reads, a plain set of properties with no logic.
 * UpdateStateStore serializes it whole to status.json and reads it back case-insensitively; a
 * property absent from the file keeps its default, so a new snapshot starts with null strings and
 * dates, false flags and zero counters. Renaming a property silently drops its stored value on the
 * next read, since unknown JSON names are ignored.
 */
namespace ZalvaDex.Core;

/// <summary>Estado que lee la GUI. Se reescribe completo en cada cambio.</summary>
public sealed class UpdateStatusSnapshot
{
    public string Canal { get; set; }
    public string Producto { get; set; }
    public string VersionLocal { get; set; }
    public string VersionUpdater { get; set; }
    public DateTime? UltimaRevisionUtc { get; set; }
    public string ResultadoUltimaRevision { get; set; }

    public string VersionDisponible { get; set; }
    public string EstadoDescarga { get; set; }
    public string VersionListaParaAplicar { get; set; }

    public string EstadoOperacion { get; set; }
    public string IdOperacion { get; set; }
    public string EstadoValidacion { get; set; }
    public string EstadoRollback { get; set; }

    public string UltimoError { get; set; }
    public string UltimoCodigoError { get; set; }
    public DateTime? UltimoErrorUtc { get; set; }
    public bool RequiereIntervencion { get; set; }

    /// <summary>
    /// Kept as text, not as UpdatePolicy, so the file holds whatever string the writer assigns.
    /// </summary>
    public string Politica { get; set; }
    public bool Obligatoria { get; set; }
    public DateTime? FechaLimiteUtc { get; set; }
    public string Decision { get; set; }

    public string MecanismoAutenticidad { get; set; }
    public bool AutenticidadVerificada { get; set; }
    public string AdvertenciaAutenticidad { get; set; }
    public string ClaveIdempotencia { get; set; }

    public string IdEquipo { get; set; }
    public string VersionAnterior { get; set; }
    public bool RegresionDisponible { get; set; }
    public string UltimaRegresion { get; set; }
    public DateTime? UltimaRegresionUtc { get; set; }

    public bool Aplicando { get; set; }
    public string VersionAplicando { get; set; }
    public bool Atrasado { get; set; }
    public string VersionFeed { get; set; }
    public DateTime? AtrasadoDesdeUtc { get; set; }
    public string MotivoAtraso { get; set; }
    public string MotivoAtrasoTexto { get; set; }
    public DateTime? VersionFeedVistaDesdeUtc { get; set; }
    /// <summary>
    /// Starts at 0 in a new snapshot; Estado returns a new snapshot when the file is missing or
    /// unreadable.
    /// </summary>
    public int FallosSeguidosVersionFeed { get; set; }
    public DateTime? PrimerFalloVersionFeedUtc { get; set; }
    public DateTime? FeedNoAutenticoDesdeUtc { get; set; }
    public bool HuboCierreConVersionPendiente { get; set; }
    public DateTime? UltimoEventoAtrasoUtc { get; set; }
}
