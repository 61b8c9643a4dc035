/*
 * Has the fields of DetalleCobroFormaDto except codfactura, depositado and sucursal; the shared
 * properties have matching types, so values copy across without conversion.
 */
namespace Entidades.Contracts.Dtos;

public class DetalleCobroFormaListaDto
{
    public int registro { get; set; }
    public int codcobro { get; set; }
    public string tipo { get; set; }
    public string nrodocumento { get; set; }
    public string nrotarjeta { get; set; }
    public string fechacheque { get; set; }
    public string codcaja { get; set; }
    public string codcuenta { get; set; }
    public double monto { get; set; }
    public int codempresa { get; set; }
    public int movimiento { get; set; }
    public string lote { get; set; }
    public string codbanco { get; set; }
    public int aux { get; set; }
    public double nc { get; set; }
}
