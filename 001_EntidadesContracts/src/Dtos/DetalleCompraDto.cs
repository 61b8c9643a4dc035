/*
 * Compra line with cantidad, costo and total, a sec-suffixed set tied to codmedidasec, costoiva
 * and totaliva, and the tipoorigen, nroorigen and renglonorigen triple with pendiente. Its
 * properties match DetalleCompra2Dto by name and type except that caducidad is a string and aux1,
 * aux2 and aux3 are added.
 */
namespace Entidades.Contracts.Dtos;


public class DetalleCompraDto
{
    public string codarticulo { get; set; }
    public string codigoprov { get; set; }
    public double cantidad { get; set; }
    public double costo { get; set; }
    public double total { get; set; }
    public int registro { get; set; }
    public int codcompra { get; set; }
    public int codempresa { get; set; }
    public string codalmacen { get; set; }
    public string codmedida { get; set; }
    public string codimp { get; set; }
    public double porcdescuento { get; set; }
    public string tipoorigen { get; set; }
    public int nroorigen { get; set; }
    public int renglonorigen { get; set; }
    public double pendiente { get; set; }
    public double contenidosec { get; set; }
    public string codmedidasec { get; set; }
    public double cantidadsec { get; set; }
    public double costosec { get; set; }
    public double totalsec { get; set; }
    public double valorsec { get; set; }
    public double costoiva { get; set; }
    public double totaliva { get; set; }
    /// <summary>
    /// A string caducidad can hold empty or any text, unlike the DateTime caducidad of
    /// DetalleCompra2Dto.
    /// </summary>
    public string caducidad { get; set; }
    public string lote { get; set; }
    public int bonificacion { get; set; }
    public string centro { get; set; }
    /// <summary>
    /// aux1 to aux3 are untyped free-text slots.
    /// </summary>
    public string aux1 { get; set; }
    public string aux2 { get; set; }
    public string aux3 { get; set; }
}
