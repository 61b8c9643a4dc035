/*
 * Carries one transfer line for listing: the stored line's fields, including both warehouse codes
 * and aux, plus the article name, without codtransferencia or codempresa.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class DetalleTransferenciaListaDto
    {
        public string codarticulo { get; set; }
        public string nombrearticulo { get; set; }
        public string codalmacen { get; set; }
        public string codalmacenD { get; set; }
        public string codmedida { get; set; }
        public double cantidad { get; set; }
        public double costo { get; set; }
        public double total { get; set; }
        public Int32 registro { get; set; }
        public string aux { get; set; }
    }
}
