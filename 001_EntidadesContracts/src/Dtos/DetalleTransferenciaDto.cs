/*
 * Holds one stored transfer line tied to a transfer and company. It has two warehouse codes,
 * codalmacen and codalmacenD, the article, the unit, a double quantity, cost and total, and an aux
 * string.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class DetalleTransferenciaDto
    {
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double costo { get; set; }
        public double total { get; set; }
        public Int32 registro { get; set; }
        public Int32 codtransferencia { get; set; }
        public Int32 codempresa { get; set; }
        public string codmedida { get; set; }
        public string codalmacen { get; set; }
        public string codalmacenD { get; set; }
        public string aux { get; set; }
    }
}
