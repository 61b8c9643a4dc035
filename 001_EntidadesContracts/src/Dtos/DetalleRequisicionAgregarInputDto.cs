/*
 * Input for adding one requisition line. It carries the article, warehouse, unit, tax code and
 * discount percentage, and the double quantity, cost and total with their costoiva and totaliva
 * counterparts. It also holds the pending quantity and the origin type, number and line the entry
 * refers to. Its properties are the same, one for one, as those of DetalleRequisicionDto.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class DetalleRequisicionAgregarInputDto
    {
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double costo { get; set; }
        public double total { get; set; }
        public Int32 registro { get; set; }
        public Int32 codrequisicion { get; set; }
        public Int32 codempresa { get; set; }
        public string codalmacen { get; set; }
        public string codmedida { get; set; }
        public string codimp { get; set; }
        public double porcdescuento { get; set; }
        public string tipoorigen { get; set; }
        public Int32 nroorigen { get; set; }
        public Int32 renglonorigen { get; set; }
        public double pendiente { get; set; }
        public double costoiva { get; set; }
        public double totaliva { get; set; }
    }
}
