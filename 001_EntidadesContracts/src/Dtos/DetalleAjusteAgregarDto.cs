/*
 * Single line for an ajuste that uses decimal for cantidad, costo and total, unlike the compra and
 * cotizacion detail DTOs here, which use double.
 */
using System;

namespace Entidades.Contracts.Dtos;

public class DetalleAjusteAgregarDto
{
    public string codtipoajuste { get; set; }
    public string codarticulo { get; set; }
    public decimal cantidad { get; set; }
    public decimal costo { get; set; }
    /// <summary>
    /// total is a stored value; nothing in this type derives it from cantidad and costo.
    /// </summary>
    public decimal total { get; set; }
    public int registro { get; set; }
    public int codajuste { get; set; }
    public int codempresa { get; set; }
    public string codalmacen { get; set; }
    public string codmedida { get; set; }
    public DateTime fecemis2 { get; set; }
    public string estado { get; set; }
    public string usuario { get; set; }
}
