using System.Collections.Generic;

namespace Entidades.Contracts.Dtos;

/// <summary>
/// Input del alta atómica de un plan.
/// IdempotencyKey evita reintentos duplicados.
/// </summary>
public class PphAtomicoInputDto
{
    public int    Codempresa { get; set; }
    public int    Planid     { get; set; }
    public string Modo       { get; set; } = "";
    public PphCabeceraDto? Cabecera { get; set; }
    public List<PphDetalleDto> Detalles { get; set; }
    public string IdempotencyKey { get; set; } = "";
}

/// <summary>
/// Resultado estructurado de una operación atómica de plan.
/// </summary>
public class PphAtomicoResultDto
{
    public bool   Success          { get; set; }
    public string Estado           { get; set; } = "";
    public string? Error           { get; set; }

    public string? Code            { get; set; }

    /// <summary>Id correlacionado devuelto por el API.</summary>
    public string? TraceId         { get; set; }

    /// <summary>Indica si conviene reintentar.</summary>
    public bool   Retryable        { get; set; }

    /// <summary>Nombre del paso que falló.</summary>
    public string? PasoQueFallo    { get; set; }

    /// <summary>Número SQL original.</summary>
    public int    SqlNumber        { get; set; }

    public int    Planid           { get; set; }

    public int    OrdenesGeneradas { get; set; }
}
