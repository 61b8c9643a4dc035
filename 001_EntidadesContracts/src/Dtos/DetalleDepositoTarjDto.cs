/*
 * Plain data carrier for one depositotarj detail line, holding coddepositotarj and registro. Apart
 * from that one property name, its fields match DetalleDepositocheqDto exactly.
 */
namespace Entidades.Contracts.Dtos;

public partial class DetalleDepositoTarjDto {
    public int registro { get; set; }
    public int coddepositotarj { get; set; }
    public string tipodoc { get; set; }
    public string nrodocumento { get; set; }
    public string nrotarjeta { get; set; }
    public int movimiento { get; set; }
    public string codcaja { get; set; }
    public string codcuenta { get; set; }
    public double monto { get; set; }
    public int codempresa { get; set; }
    public string lote { get; set; }
}
