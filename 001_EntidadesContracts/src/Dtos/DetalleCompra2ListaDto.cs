/*
 * List row for DetalleCompra2Dto data: adds nombrearticulo and the gramo, talla, certificacion and
 * piscina strings, drops codcompra, codempresa and bonificacion, and holds caducidad as a string
 * instead of a DateTime.
 */
namespace Entidades.Contracts.Dtos;

public class DetalleCompra2ListaDto
{
    public string codarticulo { get; set; }
    public string nombrearticulo { get; set; }
    public string codalmacen { get; set; }
    public string codimp { get; set; }
    public double porcdescuento { get; set; }
    public string codmedida { get; set; }
    public double cantidad { get; set; }
    public double costo { get; set; }
    public double total { get; set; }
    public string tipoorigen { get; set; }
    public int nroorigen { get; set; }
    public int renglonorigen { get; set; }
    public double pendiente { get; set; }
    public int registro { get; set; }
    public double costoiva { get; set; }
    public double totaliva { get; set; }
    public double valorsec { get; set; }
    public double contenidosec { get; set; }
    public string codmedidasec { get; set; }
    public double cantidadsec { get; set; }
    public double costosec { get; set; }
    public double totalsec { get; set; }
    public string codigoprov { get; set; }
    public string centro { get; set; }
    public string lote { get; set; }
    /// <summary>
    /// Because caducidad is a string here, moving it from DetalleCompra2Dto needs a date format
    /// that this type does not fix.
    /// </summary>
    public string caducidad { get; set; }
    public string gramo { get; set; }
    public string talla { get; set; }
    public string certificacion { get; set; }
    public string piscina { get; set; }
}
