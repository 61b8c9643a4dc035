/*
 * Filter for invoice queries: the soloFactura and soloNotas switches, codvendedor, ruccliente,
 * codcliente, a fecemis-to-fecven date pair and codempresa.
 */
namespace Entidades.Contracts.Dtos;

public class ConsultasFactInputDto
{
    public bool soloFactura { get; set; }
    public bool soloNotas { get; set; }
    /// <summary>
    /// The null! initializers only silence nullable warnings; these strings still start null at
    /// runtime until they are set.
    /// </summary>
    public string codvendedor { get; set; } = null!;
    public string ruccliente { get; set; } = null!;
    public string codcliente { get; set; } = null!;
    public DateTime fecemis { get; set; }
    public DateTime fecven { get; set; }
    public int codempresa { get; set; }
}
