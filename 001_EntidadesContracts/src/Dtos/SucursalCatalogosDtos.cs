using System.Collections.Generic;

namespace Entidades.Contracts.Dtos;

public class SucursalDto
{
    public string codsucursal { get; set; }
    public string sucursal { get; set; }
    public int codempresa { get; set; }
    public string serie { get; set; }
    public string codalmacen { get; set; }
    public string codalmacen2 { get; set; }
    public int multiturnos { get; set; }
    public string codcajafija { get; set; }
    public string prefijoGuiaHouse { get; set; }
    /// <summary>Bodega principal (joined almacen.almacen).</summary>
    public string Almacen { get; set; }
    /// <summary>Solo en consulta 'getPermisos' (permiso no nulo en consultas FIL): 'Aceptado'/'Denegado', o null.</summary>
    public string permiso { get; set; }
}

/// <summary>Combos genéricos codigo/nombre (DataTable legacy).</summary>
public class SucursalCboDto
{
    public string Codigo { get; set; }
    public string Nombre { get; set; }
}

public class SucursalPermisoPlataformaDto
{
    public string Codigo { get; set; }
    public string Nombre { get; set; }
    public int permiso { get; set; }
}

public class SucursalPresupuestoDto
{
    public string codsucursal { get; set; }
    public int codempresa { get; set; }
    public double presupuestoVentaDiario { get; set; }
    public double presupuestoVentaMes { get; set; }
    public double provisioniva { get; set; }
    public double provisionarriendo { get; set; }
    public double provisionprestamo { get; set; }
}

public class SucursalGuardarAtomicoInputDto
{
    public bool EsNuevo { get; set; }
    public string codsucursal { get; set; }
    public string sucursal { get; set; }
    public string serie { get; set; }
    public string codalmacen { get; set; }
    public int multiturnos { get; set; }
    public int codempresa { get; set; }
    public string codcajafija { get; set; }
    public string prefijoGuiaHouse { get; set; }
}

/// <summary>Resultado estructurado del guardado atómico de una sucursal (crear o modificar).</summary>
public class SucursalGuardarAtomicoResultDto
{
    /// <summary>true si se creó/modificó correctamente.</summary>
    public bool Success { get; set; }
    /// <summary>Mensaje legible para el usuario.</summary>
    public string Error { get; set; }
    /// <summary>Código estable del resultado.</summary>
    public string Code { get; set; }
    /// <summary>Identificador de correlación para cruzar con los logs.</summary>
    public string TraceId { get; set; }
    /// <summary>true para fallos transitorios que justifican reintentar.</summary>
    public bool Retryable { get; set; }
    /// <summary>Paso que falló; solo si Success=false.</summary>
    public string PasoQueFallo { get; set; }
}

/// <summary>Alta v2 de sucursal: el backend decide el codsucursal.</summary>
public class SucursalCrearV2InputDto
{
    public string prefijoGuiaHouse { get; set; }
    public string sucursal { get; set; }
    public string serie { get; set; }
    public string codalmacen { get; set; }
    public int multiturnos { get; set; }
    public int codempresa { get; set; }
    public string IdempotencyKey { get; set; } = "";
}

/// <summary>
/// Resultado del alta v2 de sucursal.
/// </summary>
public class SucursalCrearV2ResultDto
{
    public bool Success { get; set; }
    public string CodsucursalAsignado { get; set; }
    public int Codempresa { get; set; }
    public string IdempotencyKey { get; set; }
    public string OperationId { get; set; }
    public string Error { get; set; }
    public string Code { get; set; }
    public string TraceId { get; set; }
    public bool Retryable { get; set; }
    public int? SqlNumber { get; set; }
    /// <summary>Paso de la BD que fallo y provoco el rollback — solo si Success=false.</summary>
    public string PasoQueFallo { get; set; }
}

public class SucursalPermisoPlataformaGuardarAtomicoInputDto
{
    public string codsucursal { get; set; }
    public string tipo1 { get; set; }
    public string tipo2 { get; set; }
    public int codempresa { get; set; }
    /// <summary>
    /// Códigos de cajaasignadapermiso a guardar para la sucursal.
    /// </summary>
    public List<string> codigos { get; set; }
}

public class SucursalModificarSerieDto
{
    public string codsucursal { get; set; }
    public string serie { get; set; }
    public int codempresa { get; set; }
}

/// <summary>
/// Auxiliar de cajaasignadapermiso.aux.
/// </summary>
public class SucursalPermisoAuxiliarDto
{
    public string codigo { get; set; }
    public string tipo1 { get; set; }
    public string tipo2 { get; set; }
    public string aux { get; set; }
    public int codempresa { get; set; }
}

/// <summary> Entrada para eliminar un permiso auxiliar (por empresa). </summary>
public class SucursalEliminarPermisoAuxiliarDto
{
    public string codsucursal { get; set; }
    public int codempresa { get; set; }
}

/// <summary> Entrada para escritura de una sucursal. </summary>
public class SucursalWriteInputDto
{
    public string codsucursal { get; set; }
    public string sucursal { get; set; }
    public string serie { get; set; }
    public string codalmacen { get; set; }
    public int multiturnos { get; set; }
    public int codempresa { get; set; }
}
