/*
 * Branch cash register shapes: a generic table made of column names and rows of untyped values,
 * lookups by company and branch (or also by register type), and a write record that adds the
 * register code.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos;

/// <summary>Tabla codigo/nombre (equivalente DataTable de APIs legacy app_tblsucursalescajas) para combos Angular.</summary>
public class SucursalCajasTablaDto
{
    public System.Collections.Generic.List<string> Columnas { get; set; }
    /// <summary>
    /// Each inner list is one row of untyped values; nothing here ties its length to Columnas, and
    /// both lists default to null.
    /// </summary>
    public System.Collections.Generic.List<System.Collections.Generic.List<object>> Filas { get; set; }
}

public class SucursalCajasInputDto
{
    public int Codempresa { get; set; }
    public string Codsucursal { get; set; }
}

public class CajaPorTipoInputDto
{
    public int Codempresa { get; set; }
    public string Codsucursal { get; set; }
    public int TipoCaja { get; set; }
}

public class SucursalCajaWriteDto
{
    public int Codempresa { get; set; }
    public string Codsucursal { get; set; }
    public string Codcaja { get; set; }
    public int TipoCaja { get; set; }
}
