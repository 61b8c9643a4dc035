/*
 * Data shapes for building and previewing a provision entry. An input holds company, supplier, tax
 * amounts, discount and total, along with lists of base lines and withholdings. A separate object
 * holds the account codes, and a result reports SumDebe, SumHaber, Cuadrado, Motivo, the rows and
 * the withheld and payable totals.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos;

public class AsientoProvisionInputDto
{
    public int Codempresa { get; set; }
    public string Codproveedor { get; set; }
    public bool Exterior { get; set; }
    public bool EsNotaCredito { get; set; }
    public string Descripcion { get; set; }
    public decimal Iva { get; set; }
    public decimal Iva5 { get; set; }
    public decimal Iva8 { get; set; }
    public decimal Ice { get; set; }
    public decimal Descuento { get; set; }
    public decimal Total { get; set; }
    /// <summary>
    /// Lines and withholdings start as empty lists rather than null, so code that reads an input
    /// built without them can iterate straight away.
    /// </summary>
    public List<AsientoProvisionLineaDto> Lineas { get; set; } = new();
    public List<AsientoProvisionRetencionDto> Retenciones { get; set; } = new();
}

public class AsientoProvisionRetencionDto
{
    public string Codcuenta { get; set; }
    public decimal Monto { get; set; }
}

public class AsientoProvisionLineaDto
{
    public string Codcuenta { get; set; }
    public string Codcentro { get; set; }
    public decimal Base { get; set; }
}

/// <summary>
/// Holds only account codes, one for each amount kind in the input (Iva, Iva5, Iva8, Ice,
/// Descuento) plus CtaCxP; no amounts travel here.
/// </summary>
public class AsientoProvisionCuentasDto
{
    public string CtaIva { get; set; }
    public string CtaIva5 { get; set; }
    public string CtaIva8 { get; set; }
    public string CtaIce { get; set; }
    public string CtaCxP { get; set; }
    public string CtaDescuento { get; set; }
}

/// <summary>
/// Differs from the main input: Tipodoc replaces the Exterior and EsNotaCredito flags, there is no
/// Iva8, and withholdings are identified by Codconcepto instead of by an account code.
/// </summary>
public class AsientoProvisionPreviewInputDto
{
    public int Codempresa { get; set; }
    public string Codproveedor { get; set; }
    public string Tipodoc { get; set; }
    public string Descripcion { get; set; }
    public decimal Iva { get; set; }
    public decimal Iva5 { get; set; }
    public decimal Ice { get; set; }
    public decimal Descuento { get; set; }
    public decimal Total { get; set; }
    public List<AsientoProvisionLineaDto> Lineas { get; set; } = new();
    public List<AsientoProvisionPreviewRetencionDto> Retenciones { get; set; } = new();
}

public class AsientoProvisionPreviewRetencionDto
{
    public string Codconcepto { get; set; }
    public decimal Monto { get; set; }
}

public class AsientoProvisionResultDto
{
    public bool Valido { get; set; }
    public decimal SumDebe { get; set; }
    public decimal SumHaber { get; set; }
    public bool Cuadrado { get; set; }
    /// <summary>
    /// Starts as an empty string, so a result that never sets Motivo reads as "" rather than null.
    /// </summary>
    public string Motivo { get; set; } = "";
    public List<AsientoProvisionFilaDto> Filas { get; set; } = new();
    public decimal TotalRetenido { get; set; }
    public decimal TotalPagar { get; set; }
}

public class AsientoProvisionFilaDto
{
}
