/*
 * Contracts for writing a new configuration version of a petty-cash fund under version checking,
 * and read views of active users and fund summaries. VersionEsperada carries the version the
 * caller expects to replace. The result reports VersionAnterior, VersionNueva, whether a version
 * was created, whether the responsible user changed, how many authorizations were invalidated, and
 * the names of the changed fields.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.CajaChicaCircuitos.D;

/// <summary>Entrada operativa para crear la versión vigente de caja chica.</summary>
public class CajaChicaConfiguracionInputDto
{
    public int Codempresa { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string Codcaja { get; set; } = "";
    public int Nivel { get; set; }
    public string Responsable { get; set; } = "";
    /// <summary>
    /// Authorizers are a list of user names that starts empty.
    /// </summary>
    public List<string> Autorizadores { get; set; } = new();
    /// <summary>
    /// The three amounts are nullable, so an omitted amount stays distinct from zero.
    /// </summary>
    public decimal? MontoFondo { get; set; }
    public decimal? LimitePorGasto { get; set; }
    public decimal? UmbralAutorizacion { get; set; }
    /// <summary>
    /// An int, so an omitted value reads as 0.
    /// </summary>
    public int VersionEsperada { get; set; }
    public string Motivo { get; set; } = "";
}

/// <summary>Resultado del fondo, responsable y autorizadores como una versión atómica.</summary>
public class CajaChicaConfiguracionResultDto
{
    public bool Success { get; set; }
    public bool Retryable { get; set; }
    public string IdempotencyKey { get; set; } = "";
    public string Error { get; set; } = "";
    public string Code { get; set; } = "";
    public string TraceId { get; set; } = "";
    public string PasoQueFallo { get; set; } = "";
    public int Codempresa { get; set; }
    public string Codcaja { get; set; } = "";
    public int Nivel { get; set; }
    public int VersionAnterior { get; set; }
    public int VersionNueva { get; set; }
    /// <summary>
    /// CreoVersion stays false when no new version was written.
    /// </summary>
    public bool CreoVersion { get; set; }
    public bool CambioResponsable { get; set; }
    public int AutorizacionesInvalidadas { get; set; }
    /// <summary>
    /// Starts empty and lists changed fields by name.
    /// </summary>
    public List<string> CamposCambiados { get; set; } = new();
}

/// <summary>Nombre visible publicado por el subsistema de usuarios.</summary>
public class CajaChicaUsuarioActivoDto
{
    public string Usuario { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string Perfil { get; set; } = "";
}

/// <summary>Datos visibles de un fondo.</summary>
public class CajaChicaResumenMaestroDto
{
    public string Codcaja { get; set; } = "";
    public int Nivel { get; set; }
    public string Responsable { get; set; } = "";
    public string ResponsableNombre { get; set; } = "";
    public bool EsCajaChica { get; set; }
    /// <summary>
    /// Nullable, so a fund without an amount shows no value rather than zero.
    /// </summary>
    public decimal? MontoFondo { get; set; }
}
