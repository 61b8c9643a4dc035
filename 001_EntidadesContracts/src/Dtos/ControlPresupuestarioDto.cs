/*
 * Contracts for budget control. They cover a query for an Anio, Mes and Version, and a result that
 * holds the configuration, a summary and one row per partida. They also include a save request
 * made of lines with insert and update counts, per-company thresholds, and catalogs of Cuentas,
 * CentrosCostos and Proyectos. The query and the save both identify the period by Codempresa,
 * Anio, Mes and Version.
 */
namespace Entidades.Contracts.Dtos;

public class ControlPresupuestarioConsultaDto
{
    public int Codempresa { get; set; }
    public int Anio { get; set; }
    public int Mes { get; set; }
    /// <summary>
    /// Version defaults to 1 in both the query and the save request, so unset callers on either
    /// side use the same version.
    /// </summary>
    public int Version { get; set; } = 1;
    public string? Criterio { get; set; }
    public bool SoloAlertas { get; set; }
    public bool IncluirInactivos { get; set; }
    /// <summary>
    /// Limite defaults to 1000; the result has a separate ResultadoLimitado bool beside its
    /// Partidas list.
    /// </summary>
    public int Limite { get; set; } = 1000;
}

public class ControlPresupuestarioResultadoDto
{
    public int Anio { get; set; }
    public int Mes { get; set; }
    public int Version { get; set; }
    public bool ResultadoLimitado { get; set; }
    /// <summary>
    /// Configuracion and Resumen are nullable and start null, while Partidas starts as an empty
    /// list.
    /// </summary>
    public ControlPresupuestarioConfiguracionDto? Configuracion { get; set; }
    public ControlPresupuestarioResumenDto? Resumen { get; set; }
    public List<ControlPresupuestarioPartidaDto> Partidas { get; set; } = new();
}

public class ControlPresupuestarioPartidaDto
{
    public string? Codcuenta { get; set; }
    public string? Cuenta { get; set; }
    public string? Naturaleza { get; set; }
    public string? Codcentrocostos { get; set; }
    public string? CentroCostos { get; set; }
    public string? Codproyecto { get; set; }
    public string? Proyecto { get; set; }
    public decimal Presupuestado { get; set; }
    public decimal Ejecutado { get; set; }
    public decimal Disponible { get; set; }
    /// <summary>
    /// Presupuestado, Ejecutado, Disponible and PorcentajeEjecucion are plain settable decimals;
    /// the class stores them as given and computes none of them.
    /// </summary>
    public decimal PorcentajeEjecucion { get; set; }
    public string? Moneda { get; set; }
    public string? EstadoRegistro { get; set; }
    public string? Semaforo { get; set; }
    public string? Observacion { get; set; }
    public string? Explicacion { get; set; }
    public DateTime? FechaModificacion { get; set; }
}

public class ControlPresupuestarioGuardarDto
{
    public int Codempresa { get; set; }
    public int Anio { get; set; }
    public int Mes { get; set; }
    public int Version { get; set; } = 1;
    public List<ControlPresupuestarioLineaInputDto> Lineas { get; set; } = new();
}

public class ControlPresupuestarioGuardarResultadoDto
{
    public bool Success { get; set; }
    public int Insertadas { get; set; }
    public int Actualizadas { get; set; }
    /// <summary>
    /// Error and PasoQueFallo are nullable strings beside Success and the Insertadas and
    /// Actualizadas counts.
    /// </summary>
    public string? Error { get; set; }
    public string? PasoQueFallo { get; set; }
}

public class ControlPresupuestarioConfiguracionDto
{
    public int Codempresa { get; set; }
    /// <summary>
    /// UmbralAlerta defaults to 80 and UmbralCritico to 100, as decimals; PermitirSobregiro
    /// defaults to true and Moneda to USD.
    /// </summary>
    public decimal UmbralAlerta { get; set; } = 80m;
    public decimal UmbralCritico { get; set; } = 100m;
    public bool PermitirSobregiro { get; set; } = true;
    public string Moneda { get; set; } = "USD";
}

public class ControlPresupuestarioCatalogosDto
{
    public List<ControlPresupuestarioCuentaDto> Cuentas { get; set; } = new();
    public List<ControlPresupuestarioCatalogoItemDto> CentrosCostos { get; set; } = new();
    public List<ControlPresupuestarioCatalogoItemDto> Proyectos { get; set; } = new();
}

public class ControlPresupuestarioCuentaDto
{
    public string? Codigo { get; set; }
    public string? Nombre { get; set; }
    public string? Naturaleza { get; set; }
    /// <summary>
    /// A bool on each account entry that defaults to false.
    /// </summary>
    public bool RequiereCentroCosto { get; set; }
}

public class ControlPresupuestarioCatalogoItemDto
{
    public string? Codigo { get; set; }
    public string? Nombre { get; set; }
}

/// <summary>
/// Declared with no members, so a line serializes as an empty object.
/// </summary>
public class ControlPresupuestarioLineaInputDto
{
}

/// <summary>
/// Also has no members, so a Resumen instance carries no data.
/// </summary>
public class ControlPresupuestarioResumenDto
{
}
