/*
 * Holds one per-user setting keyed by usuario, form, control and codempresa, with sino as an int.
 */
namespace Entidades.Contracts.Dtos;

public class Auxiliar_CaracteristicasPorUsuarioAgregarDto
{
    public string usuario { get; set; }
    public string form { get; set; }
    public string control { get; set; }
    public int sino { get; set; }
    public int codempresa { get; set; }
}
