/*
 * Plain data carrier for one DetalleLiquidacionMP line, with per-line fecemis2, fechainc2, estado
 * and usuario. Its strings are marked nullable, while DetalleLiquidacionPrDto has the same fields
 * unmarked and adds kilos.
 */
using System;

namespace Entidades.Contracts.Dtos;

public partial class DetalleLiquidacionMPDto 
{
    public int codliquidacion { get; set; }
    public int registro { get; set; }
    public int codempresa { get; set; }
    public string? codarticulo { get; set; }
    public string? codalmacen { get; set; }
    public double cantidad { get; set; }
    public string? codmedida { get; set; }
    public string? talla { get; set; }
    public double precio { get; set; }
    public double total { get; set; }
    /// <summary>
    /// lb_entero and lb_cola are separate doubles; nothing here derives cantidad or total from
    /// them.
    /// </summary>
    public double lb_entero { get; set; }
    public double lb_cola { get; set; }
    public string? clase { get; set; }
    public DateTime fecemis2 { get; set; }
    public DateTime fechainc2 { get; set; }
    public string? estado { get; set; }
    public string? usuario { get; set; }
}
