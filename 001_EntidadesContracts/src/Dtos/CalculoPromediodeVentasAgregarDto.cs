/*
 * Carries a month count nmeses, a date range from fechain to fechafn, the int limits mesminimo and
 * mesmaximo, an int activo and the company; nothing here checks that fechain precedes fechafn.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class CalculoPromediodeVentasAgregarDto
    {
        public int nmeses { get; set; }
        public DateTime fechain { get; set; }
        public DateTime fechafn { get; set; }
        public int activo { get; set; }
        public int mesminimo { get; set; }
        public int mesmaximo { get; set; }
        public int codempresa { get; set; }
    }
}
