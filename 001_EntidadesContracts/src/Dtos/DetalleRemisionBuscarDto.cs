/*
 * Carries one row of a remission-detail search result: the article with its name, the unit, the
 * quantity and the pending amount, with a decimal seleccion value beside the row number registro.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class DetalleRemisionBuscarDto
    {
        public Int32 registro { get; set; }
        public decimal seleccion { get; set; }
        public string codarticulo { get; set; }
        public string nombrearticulo { get; set; }
        public string codmedida { get; set; }
        public decimal cantidad { get; set; }
        public decimal pendiente { get; set; }
    }
}
