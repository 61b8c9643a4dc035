namespace Entidades.Contracts.Dtos;

/// <summary>
/// Insumo requerido agregado por receta y la
/// comparación contra el stock físico menos comprometido.
/// </summary>
public class PphMrpDto
{
    public string  codarticulo      { get; set; } = "";
    public string  nombre            { get; set; } = "";
    public decimal requerido         { get; set; }
    public decimal costorequerido    { get; set; }

    public decimal stockactual       { get; set; }
    public decimal stockcomprometido { get; set; }
    public decimal disponible        { get; set; }
    public decimal faltante          { get; set; }
    public decimal costofaltante     { get; set; }
}
