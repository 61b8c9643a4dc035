/*
 * Flat record of one movement by codmovimiento, fecha, origen with nroorigen, monto and codcaja,
 * plus a separate existe flag; its strings start empty.
 */
namespace Entidades.Contracts.Dtos;

public class ConciliacionCajaMovimientoResumenDto
{
    public bool existe { get; set; }
    public int codmovimiento { get; set; }
    public DateTime fecha { get; set; }
    public string origen { get; set; } = "";
    public int nroorigen { get; set; }
    public decimal monto { get; set; }
    public string codcaja { get; set; } = "";
}
