/*
 * Holds one line of a toma: the article, unit and warehouse, a decimal quantity, cost and total,
 * the line number registro, and the codtoma and codempresa values that tie it to its toma and
 * company.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class DetalleTomaDto
    {
        public string codarticulo { get; set; }
        public decimal cantidad { get; set; }
        public decimal costo { get; set; }
        public decimal total { get; set; }
        public Int32 registro { get; set; }
        public Int32 codtoma { get; set; }
        public string codmedida { get; set; }
        public string codalmacen { get; set; }
        public Int32 codempresa { get; set; }
    }
}
