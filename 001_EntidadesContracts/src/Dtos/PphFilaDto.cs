using System;

namespace Entidades.Contracts.Dtos;

/// <summary>
/// Fila liviana de plan (sin detalle) — proyección mínima para listados
/// y historial.
/// </summary>
public class PphFilaDto
{
    public int       codempresa  { get; set; }
    public int       planid      { get; set; }
    public int       anio         { get; set; }
    public int       mes         { get; set; }
    public DateTime? fecha        { get; set; }
    public string    estado       { get; set; } = "";
    public string    descripcion  { get; set; } = "";
    public string    codalmacenpt { get; set; } = "";
    public string    usuario      { get; set; } = "";
}
