namespace ZalvaDex.Core;

/// <summary>
/// Filled from the command line by TryLeerSolicitud. IdOperacion, Token and NombrePipe are never
/// blank after a successful parse.
/// </summary>
public sealed class HealthCheckRequest
{
    public string IdOperacion      { get; set; }
    public string Token            { get; set; }
    public string NombrePipe       { get; set; }

    /// <summary>Version del paquete instalado — la que la app debe declarar ser.</summary>
    public string VersionEsperada  { get; set; }

    /// <summary>
    /// Producto que se esta instalando: <c>comercial</c> o <c>legacy</c>.
    /// </summary>
    public string Producto         { get; set; }
}

/// <summary>
/// Informe de la app sobre su propio arranque. <see cref="Version"/> debe coincidir
/// con la esperada.
/// </summary>
public sealed class HealthCheckReport
{
    public string IdOperacion { get; set; }
    public string Token       { get; set; }
    public string Version     { get; set; }
    public string Estado      { get; set; }
    public string Etapa       { get; set; }
    public string Dependencia { get; set; }
    public string Detalle     { get; set; }

    /// <summary>
    /// Producto que el ejecutable que informa tiene por suyo.
    /// </summary>
    public string Producto    { get; set; }

    /// <summary>
    /// <c>SHA256</c> y version de archivo del ejecutable que reporta.
    /// </summary>
    public string ExecutableSha256      { get; set; }
    /// <summary>
    /// Both values are null when the app could not measure its own executable.
    /// </summary>
    public string ExecutableFileVersion { get; set; }
}

public sealed class HealthCheckResult
{
    public HealthCheckOutcome Resultado        { get; init; }
    public string             Detalle          { get; init; }

    /// <summary>Etapa que alcanzo la app.</summary>
    public string             Etapa            { get; init; }

    /// <summary>La version que la app reporta de si misma.</summary>
    public string             VersionReportada { get; init; }

    /// <summary>
    /// Dependencia reportada por la app.
    /// </summary>
    public string             Dependencia      { get; init; }

    /// <summary>
    /// This is the number of reports received for the operation. Ranges from 0 to
    /// HealthCheckProtocol.MaximoReportes when the limit applies.
    /// </summary>
    public int                ReportesRecibidos { get; init; }

    public static HealthCheckResult De(HealthCheckOutcome r, string detalle, string etapa = null,
        string version = null, string dependencia = null, int recibidos = 0) => new()
    {
        Resultado = r, Detalle = detalle, Etapa = etapa, VersionReportada = version,
        Dependencia = dependencia, ReportesRecibidos = recibidos,
    };
}

/// <summary>
/// Lo que el updater espera del paquete extraido y comprobado.
/// </summary>
public sealed class HealthCheckExpectativa
{
    public string IdOperacion    { get; init; }
    public string Token          { get; init; }
    public string VersionEsperada { get; init; }

    /// <summary>Producto que se espera que responda.</summary>
    public string ProductoEsperado { get; init; }

    /// <summary>Huella esperada del ejecutable extraido.</summary>
    public string ShaEjecutableEsperado { get; init; }

    /// <summary>Si es falso la comprobacion no exige que el programa sea funcional.</summary>
    public bool ExigeFuncional   { get; init; }
}
