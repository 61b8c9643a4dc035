using ZalvaDex.Core;

namespace ZalvaDex;

public class UpdaterOptions
{
    public string BaseUrl { get; set; } = "https://updates.example";
    public bool IgnorarCertificado { get; set; } = false;
    /// <summary>
    /// Canal del programa que este updater mantiene; debe pertenecer a
    /// <see cref="UpdateChannel.Conocidos"/>.
    /// </summary>
    public string Canal { get; set; } = "comercial";
    /// <summary>Carpeta de binarios del programa a mantener; una instalación por updater.</summary>
    public string CarpetaApp { get; set; } = @"C:\Bradaren";
    public int IntervaloMinutos { get; set; } = 15;
    public int IntervaloAplicarSegundos { get; set; } = 30;
    public string NombrePipe { get; set; } = "BradarenUpdater";

    /// <summary>
    /// Producto gestionado según <see cref="Canal"/>; derivado, no configurable.
    /// </summary>
    public string Producto => UpdateChannel.Producto(Canal);

    /// <summary>Perfil de impacto resuelto del producto gestionado.</summary>
    public ProductProfile Perfil => ProductProfile.ParaCanal(Canal);

    /// <summary>
    /// Procesos que el updater cierra y relanza: los declarados en configuración o,
    /// si no hay ninguno, los del perfil del canal.
    /// </summary>
    public string[] ExesEfectivos =>
        ExesGestionados is { Length: > 0 }
            ? ExesGestionados
            : UpdateChannel.EsConocido(Canal)
                ? Perfil.ProcesosGestionados
                : ExesPorDefecto;

    /// <summary>Principal declarado en configuración, o el del perfil.</summary>
    public string ExePrincipalEfectivo =>
        !string.IsNullOrWhiteSpace(ExePrincipal)
            ? ExePrincipal
            : Perfil.ExePrincipal;

    /// <summary>
    /// Procesos declarados en configuración; si se omiten se usan los del perfil del canal.
    /// </summary>
    public string[] ExesGestionados { get; set; }
    /// <summary>Ejecutable a relanzar tras completar la actualización.</summary>
    public string ExePrincipal { get; set; }
    /// <summary>Ventana máxima de verificación post-aplicación.</summary>
    public int SegundosVerificacion { get; set; } = 20;
    /// <summary>Tiempo máximo de la comprobación de salud; debe ser al menos 5 segundos.</summary>
    public int SegundosHealthCheck { get; set; } = 90;
    /// <summary>Ejecutable de la sonda de salud.</summary>
    public string SondaSalud { get; set; } = "Bradaren.Updater.HealthProbe.exe";
    /// <summary>Pre-cierre escalonado antes del Kill de última instancia.</summary>
    public int SegundosEsperaCierre { get; set; } = 15;
    /// <summary>Límite del ZIP comprimido descargado.</summary>
    public long MaxTamanoPaqueteBytes { get; set; } = 2L * 1024 * 1024 * 1024;
    /// <summary>Límite del contenido descomprimido antes de extraer.</summary>
    public long MaxTamanoDescomprimidoBytes { get; set; } = 4L * 1024 * 1024 * 1024;
    /// <summary>Evita millones de entradas que agoten disco, handles o inodos.</summary>
    public int MaxArchivosPaquete { get; set; } = 20000;

    /// <summary>Número de respaldos de fiabilidad a conservar en <c>.updates\respaldos</c>.
    /// Es independiente del historial de operaciones.</summary>
    public int RespaldosAConservar { get; set; } = 2;

    /// <summary>Cantidad máxima de registros que conserva el historial de actividad del updater.</summary>
    public int HistorialOperacionesAConservar { get; set; } = 30;

    /// <summary>Horas que se conserva la staging de descarga.</summary>
    public int StagingRetencionHoras { get; set; } = 24;

    /// <summary>Spool diagnóstico del updater.</summary>
    public string CarpetaDiagnosticos { get; set; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        "Bradaren",
        "Diagnosticos",
        "Updater");

    /// <summary>Bitácora técnica legible del servicio.</summary>
    public string CarpetaLogs { get; set; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        "Bradaren",
        "Logs",
        "Updater");

    /// <summary>
    /// Read by the diagnostic cleanup, which raises values below 1 day and below 100 files to those
    /// floors.
    /// </summary>
    public int DiagnosticosRetencionDias { get; set; } = 90;
    public int DiagnosticosMaxPendientes { get; set; } = 10000;

    private static readonly string[] ExesPorDefecto = ["Bradaren", "Bradaren2", "Bradaren3"];

    /// <summary>
    /// Rechaza configuraciones que harían inseguro o incoherente el servicio.
    /// </summary>
    public void Validar()
    {
        // The channel is checked before it is normalized, so a value outside the catalogue fails
        // at startup instead of reaching the derived properties.
        if (!UpdateChannel.EsConocido(Canal))
            throw new InvalidOperationException(
                $"Updater:Canal='{Canal}' no pertenece al catalogo. Validos: {string.Join(", ", UpdateChannel.Conocidos)}.");
        Canal = UpdateChannel.Normalizar(Canal);

        if (!Uri.TryCreate(BaseUrl, UriKind.Absolute, out var baseUrl) ||
            (baseUrl.Scheme != Uri.UriSchemeHttps && !IgnorarCertificado))
            throw new InvalidOperationException("Updater:BaseUrl debe ser una URL HTTPS absoluta.");

        if (string.IsNullOrWhiteSpace(CarpetaApp) || !Path.IsPathFullyQualified(CarpetaApp))
            throw new InvalidOperationException("Updater:CarpetaApp debe ser una ruta absoluta.");

        if (MaxTamanoPaqueteBytes <= 0 || MaxTamanoDescomprimidoBytes <= 0 || MaxArchivosPaquete <= 0)
            throw new InvalidOperationException("Los limites defensivos del updater deben ser mayores que cero.");

        // At least one backup must be kept, so a value of 0 is rejected rather than deleting every
        // backup.
        if (RespaldosAConservar < 1)
            throw new InvalidOperationException("Updater:RespaldosAConservar no puede ser menor que 1.");

        // A health-check limit below 5 seconds is rejected at startup.
        if (SegundosHealthCheck < 5)
            throw new InvalidOperationException("Updater:SegundosHealthCheck debe ser al menos 5.");
    }

    /// <summary>
    /// Staging, journal, backups and state all live under CarpetaApp, so changing CarpetaApp moves
    /// every one of them.
    /// </summary>
    public string CarpetaStaging => Path.Combine(CarpetaApp, ".updates");
    public string CarpetaJournal => Path.Combine(CarpetaStaging, "journal");
    public string CarpetaRespaldos => Path.Combine(CarpetaStaging, "respaldos");
    public string CarpetaEstado => Path.Combine(CarpetaStaging, "estado");
    public string RutaVersionCfg => Path.Combine(CarpetaApp, "version.cfg");
}
