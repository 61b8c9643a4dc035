using System.Text.Json.Serialization;

namespace ZalvaDex.Core;

/// <summary>
/// El journal protege transacciones concretas de archivos. El estado durable del producto nace despues.
/// </summary>
public sealed class UpdateJournal
{
    /// <summary>
    /// Value stored in TipoOperacion; compared ignoring case, and any other value, including empty,
    /// means a plain update.
    /// </summary>
    public const string TipoMigracionProducto = "MigracionProducto";

    /// <summary>
    /// Serialized to operacion-actual.json by JournalStore; renaming properties breaks reading
    /// journals already on disk.
    /// </summary>
    public string IdOperacion { get; set; }
    public string Producto { get; set; }
    public string Canal { get; set; }
    public string VersionOrigen { get; set; }
    public string VersionDestino { get; set; }
    public UpdateState Estado { get; set; }
    public DateTime CreadaUtc { get; set; }
    public DateTime ActualizadaUtc { get; set; }
    public string Equipo { get; set; }
    /// <summary>
    /// Attempt counter for this operation.
    /// </summary>
    public int Intento { get; set; }

    public string CarpetaStaging { get; set; }
    public string CarpetaPayload { get; set; }
    public string CarpetaRespaldo { get; set; }

    public string RutaPaquete { get; set; }
    public string Sha256Paquete { get; set; }
    public string ModoSalud { get; set; }
    public string EntryExecutable { get; set; }
    public string ResultadoSalud { get; set; }
    public string DependenciaDegradada { get; set; }
    public string PoliticaFeed { get; set; }
    public bool AutenticidadVerificada { get; set; }
    public string MecanismoAutenticidad { get; set; }
    public string CodigoError { get; set; }
    public string Error { get; set; }
    public bool RequiereIntervencion { get; set; }
    public string ClaveIdempotencia { get; set; }

    /// <summary>Vacio (operaciones previas) equivale a actualizacion.</summary>
    public string TipoOperacion { get; set; }

    /// <summary>
    /// Computed from TipoOperacion and not serialized, so it cannot disagree with the stored type.
    /// </summary>
    [JsonIgnore]
    public bool EsMigracion => string.Equals(TipoOperacion, TipoMigracionProducto, StringComparison.OrdinalIgnoreCase);

    /// <summary>Canal desde el que migra el equipo; vacio cuando <see cref="EsMigracion"/> es falso.</summary>
    public string CanalOrigen { get; set; }

    /// <summary>Orden administrativa que origino la migracion; vacio en las solicitadas por el equipo.</summary>
    public string IdOrdenMigracion { get; set; }

    /// <summary>Config de la version nueva en disco al decidir, para restaurarlo si la migracion revierte.</summary>
    public PackageFileEntry? PlantillaConfig { get; set; }

    /// <summary>Orden administrativa de regreso y su marca de tiempo. El release establece cual fue la version anterior.</summary>
    public string OrigenRegresion { get; set; }
    public string IdOrdenRegresion { get; set; }
    public DateTime? RegresionUtc { get; set; }

    public List<PackageFileEntry> InventarioValidado { get; set; } = [];
    public List<string> EliminacionesValidadas { get; set; } = [];
    public List<string> PatronesObsoletosValidados { get; set; } = [];
    public List<JournalFileAction> Acciones { get; set; } = [];

    /// <summary>Eventos del equipo pendientes de confirmar; se entregan una sola vez y se confirman despues de escribir su archivo.</summary>
    public List<string> Avisos { get; set; }

    /// <summary>
    /// Any state outside this list (Aplicada, Revertida, Fallida, AplicadaPendienteValidacion,
    /// RequiereIntervencion) counts as finished.
    /// </summary>
    [JsonIgnore]
    public bool EstaAbierta => Estado is UpdateState.Descubierta or UpdateState.Descargando or UpdateState.Descargada
        or UpdateState.Validada or UpdateState.Preparada or UpdateState.Aplicando or UpdateState.Verificando
        or UpdateState.Revirtiendo;

    /// <summary>
    /// True only in the states where installed files may already have been changed, so an
    /// interrupted operation in them must be resolved against the installation.
    /// </summary>
    [JsonIgnore]
    public bool TocoInstalacion => Estado is UpdateState.Aplicando or UpdateState.Verificando or UpdateState.Revirtiendo;
}
