namespace Entidades.Contracts.Dtos;

/// <summary>
/// Cabecera de un plan de producción (año, mes, almacén de salida, descripción, usuario).
/// </summary>
public class PphCabeceraDto
{
    public int    anio        { get; set; }
    public int    mes         { get; set; }
    public string codalmacenpt { get; set; } = "";
    public string descripcion { get; set; } = "";
    public string usuario     { get; set; } = "";
}
