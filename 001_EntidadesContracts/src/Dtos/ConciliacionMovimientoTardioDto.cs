/*
 * Flat row for one movement with its code, date, codtipo, documento, descripcion, operacion and
 * monto.
 */
namespace Entidades.Contracts.Dtos;

public class ConciliacionMovimientoTardioDto
{
    public int codmovimiento { get; set; }
    public DateTime fecha { get; set; }
    public string codtipo { get; set; } = "";
    public string documento { get; set; } = "";
    public string descripcion { get; set; } = "";
    public string operacion { get; set; } = "";
    public decimal monto { get; set; }
    /// <summary>
    /// conciliado is an int, not a bool, so it can hold values other than 0 and 1.
    /// </summary>
    public int conciliado { get; set; }
}
