/*
 * Cotizacion line shaped like DetalleCotizacion2Dto minus descuento, totalsindesc, costo,
 * preciouni and ice, so porcdescuento is its only descuento field.
 */
namespace Entidades.Contracts.Dtos;

public class DetalleCotizacionDto
{
    public string codarticulo { get; set; }
    public double cantidad { get; set; }
    public double precio { get; set; }
    public double total { get; set; }
    public int registro { get; set; }
    public int codcotizacion { get; set; }
    public int codempresa { get; set; }
    public string codalmacen { get; set; }
    public string codmedida { get; set; }
    public string codimp { get; set; }
    public double porcdescuento { get; set; }
    public string tipoorigen { get; set; }
    public int nroorigen { get; set; }
    public int renglonorigen { get; set; }
    public double pendiente { get; set; }
    /// <summary>
    /// valorsec, contenidosec and the other sec-suffixed values are plain doubles with no link to
    /// cantidad enforced here.
    /// </summary>
    public double valorsec { get; set; }
    public double contenidosec { get; set; }
    public string codmedidasec { get; set; }
    public double cantidadsec { get; set; }
    public double preciosec { get; set; }
    public double totalsec { get; set; }
    public string descripciondetalle { get; set; }
    public string codvendedordetalle { get; set; }
    public double porcrentabilidad { get; set; }
    public string codlista { get; set; }
    /// <summary>
    /// precioreal is present without preciouni, while DetalleCotizacion2Dto and
    /// DetalleCotizacionAgregarMInputDto carry both.
    /// </summary>
    public double precioreal { get; set; }
}
