/*
 * Shapes for a user's assignment of codcaja, codalmacen, spool, serie and codsucursal within a
 * company. They also cover a request that replaces a set of such rows, and its result, which
 * reports success, error code, failing step, counts of inserted rows and granted permissions, and
 * whether a retry is allowed.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos;

public class AsignacionUsuarioDto
{
    public string usuario { get; set; }
    public string codcaja { get; set; }
    public string codalmacen { get; set; }
    public int codempresa { get; set; }
    public int spool { get; set; }
    public string serie { get; set; }
    public string codsucursal { get; set; }
}

/// <summary>
/// Has the same fields as AsignacionUsuarioDto, with codempresa placed second; the two are separate
/// types, so one cannot be passed where the other is expected.
/// </summary>
public class AsignacionUsuarioAgregar2Dto
{
    public string usuario { get; set; }
    public int codempresa { get; set; }
    public string codcaja { get; set; }
    public string codalmacen { get; set; }
    public int spool { get; set; }
    public string serie { get; set; }
    public string codsucursal { get; set; }
}

public class AsignacionUsuarioReemplazarAtomicoInputDto
{
    public int codempresa { get; set; }
    /// <summary>
    /// Starts empty rather than null; otorgarPermisosFaltantes is a plain flag that the caller
    /// sets.
    /// </summary>
    public List<AsignacionUsuarioAgregar2Dto> filas { get; set; } = new();
    public bool otorgarPermisosFaltantes { get; set; }
}

public class AsignacionUsuarioReemplazarAtomicoResultDto
{
    public bool Success { get; set; }
    public string Error { get; set; }

    public string PasoQueFallo { get; set; }
    public int FilasInsertadas { get; set; }
    public List<AsignacionUsuarioPermisoFaltanteDto> PermisosFaltantes { get; set; } = new();
    public string Code { get; set; }
    public string TraceId { get; set; }
    public bool Retryable { get; set; }
    public int PermisosOtorgados { get; set; }
}

public class AsignacionUsuarioPermisoFaltanteDto
{
}
