/*
 * Context and input shapes for the company wizard in two variants. A normal context only flags
 * BaseCompartida and proposes a code. A shared context adds the database, an optional template
 * company, default client and cash accounts, and a list of selectable accounts. Both contexts
 * carry an IVA example.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos;

public sealed class AsistenteBaseCompartidaDto
{
    public int BaseDatosId { get; set; }
    public string Alias { get; set; }
    public string BaseDatos { get; set; }
}

public sealed class AsistenteClienteCompartidoDto
{
    public string Dtnm1 { get; set; }
    public List<string> Empresas { get; set; } = new();
}

public sealed class AsistenteCuentaDto
{
    public string Codigo { get; set; }
    public string Nombre { get; set; }
}

public sealed class AsistenteEjemploIvaLineaDto
{
    public decimal Subtotal { get; set; }
    public decimal Iva { get; set; }
    public decimal Total { get; set; }
}

/// <summary>
/// Holds one Tarifa and Precio with two result lines, SinSumar and Sumando, each giving Subtotal,
/// Iva and Total.
/// </summary>
public sealed class AsistenteEjemploIvaDto
{
    public decimal Tarifa { get; set; }
    public decimal Precio { get; set; }
    public AsistenteEjemploIvaLineaDto SinSumar { get; set; }
    public AsistenteEjemploIvaLineaDto Sumando { get; set; }
}

public sealed class AsistenteContextoNormalDto
{
    public bool BaseCompartida { get; set; }
    public int CodempresaPropuesto { get; set; }
    public AsistenteEjemploIvaDto EjemploIva { get; set; }
}

public sealed class AsistenteContextoCompartidoDto
{
    public int BaseDatosId { get; set; }
    public string BaseDatos { get; set; }
    public bool TienePlantilla { get; set; }
    public int PlantillaCodempresa { get; set; }
    public string PlantillaNombre { get; set; }
    public int CodempresaPropuesto { get; set; }
    public string CuentaClientes { get; set; }
    public string CuentaCaja { get; set; }
    public AsistenteEjemploIvaDto EjemploIva { get; set; }
    /// <summary>
    /// Starts empty rather than null, so a context without accounts still enumerates.
    /// </summary>
    public List<AsistenteCuentaDto> Cuentas { get; set; } = new();
}

/// <summary>
/// Wraps the ordinary AsistenteCrearEmpresaInputDto as Empresa and adds shared-database fields.
/// Ambiente defaults to 1 when it is not supplied. The object has its own IdempotencyKey besides
/// the one inside Empresa.
/// </summary>
public sealed class AsistenteCrearEmpresaCompartidaInputDto
{
    public AsistenteCrearEmpresaInputDto Empresa { get; set; }
    public int Ambiente { get; set; } = 1;
    public bool ClienteNuevo { get; set; }
    public string Dtnm1 { get; set; }
    public string Alias { get; set; }
    public string RazonSocial { get; set; }
    public string IdempotencyKey { get; set; }
}
