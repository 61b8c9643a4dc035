/*
 * Input for changing the monto of one depositocheq detail line, named by codempresa,
 * coddepositocheq and registro.
 */
namespace Entidades.Contracts.Dtos;

public partial class DetalleDepositocheqModificarValorInputDto
{
    public int codempresa { get; set; }
    public int coddepositocheq { get; set; }
    public int registro { get; set; }
    /// <summary>
    /// This is a decimal, while DetalleDepositocheqDto.monto is a double, so copying between them
    /// needs an explicit cast in either direction.
    /// </summary>
    public decimal monto { get; set; }
    public decimal montoAnterior { get; set; }
    /// <summary>
    /// An int rather than a bool; nothing here limits its values.
    /// </summary>
    public int corregirMov { get; set; }
}
