/*
 * Plain data carrier for one factura detail line and the widest detail DTO among these. Besides
 * codarticulo, cantidad, precio, total and the descuento fields, it holds the sec group, costo,
 * ultimocosto, ice, codlista, the fraccion group, three aux strings, and per-line fecemis2,
 * fechainc2, estado, usuario, codcliente2 and centro. It has no logic, so every value is stored
 * exactly as assigned.
 */
using System;

namespace Entidades.Contracts.Dtos;

public partial class DetalleFacturaDto {
    public string codarticulo { get; set; }
    public double cantidad { get; set; }
    public double precio { get; set; }
    public double total { get; set; }
    public int registro { get; set; }
    public int codfactura { get; set; }
    public string codmedida { get; set; }
    public string codalmacen { get; set; }
    public string codimp { get; set; }
    public double porcdescuento { get; set; }
    public double descuento { get; set; }
    public double totalsindesc { get; set; }
    public int codempresa { get; set; }
    public string tipoorigen { get; set; }
    public int nroorigen { get; set; }
    public int renglonorigen { get; set; }
    public double pendiente { get; set; }
    public double costo { get; set; }
    /// <summary>
    /// valorsec, contenidosec, codmedidasec, cantidadsec, preciosec and totalsec are independent
    /// stored values; nothing here relates them to cantidad, precio or total.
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
    public double precioreal { get; set; }
    public double preciouni { get; set; }
    public string codlista { get; set; }
    public double ice { get; set; }
    public string aux { get; set; }
    public string aux2 { get; set; }
    public string aux3 { get; set; }
    public double ultimocosto { get; set; }
    /// <summary>
    /// cantfraccion is an int, while precfraccion and descfraccion are doubles.
    /// </summary>
    public int cantfraccion { get; set; }
    public double precfraccion { get; set; }
    public double descfraccion { get; set; }
    /// <summary>
    /// A DateTime that is never assigned holds DateTime.MinValue rather than null, so an unset date
    /// cannot be told apart from that value.
    /// </summary>
    public DateTime fecemis2 { get; set; }
    public DateTime fechainc2 { get; set; }
    /// <summary>
    /// estado, usuario and codcliente2 repeat same-named properties of
    /// DetalleFacturaAgregarMInputDto, which wraps this class.
    /// </summary>
    public string estado { get; set; }
    public string usuario { get; set; }
    public string codcliente2 { get; set; }
    public string centro { get; set; }
}
