/*
 * Comprobante line with codcuenta, descripcion, auxiliard and codcentrocostos strings, double debe
 * and haber, and int numerocomprobante, mes, anio, ejercicio and codempresa; these amounts are
 * double, not decimal as in DescuadrePropuestaAsientoDto.
 */
namespace Entidades.Contracts.Dtos;

public class DetalleComprobanteDto
{
    public string codcuenta { get; set; }
    public string descripcion { get; set; }
    public double debe { get; set; }
    public double haber { get; set; }
    public int registro { get; set; }
    public int numerocomprobante { get; set; }
    public int mes { get; set; }
    public int anio { get; set; }
    public int ejercicio { get; set; }
    public int codempresa { get; set; }
    public string auxiliard { get; set; }
    public string codcentrocostos { get; set; }
}
