/*
 * Carries one toma line for listing: the stored line's article, warehouse, unit, decimal quantity,
 * cost, total and registro, plus the article name, without codtoma or codempresa.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class DetalleTomaListaDto
    {
        public string codarticulo { get; set; }
        public string nombrearticulo { get; set; }
        public string codalmacen { get; set; }
        public string codmedida { get; set; }
        public decimal cantidad { get; set; }
        public decimal costo { get; set; }
        public decimal total { get; set; }
        public Int32 registro { get; set; }

    }
}
