/*
 * Describes one cash-box movement in the combined request. It covers the cash box, date,
 * description, document, amount, origin and its number, billete and cambio amounts, and client and
 * invoice references.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class MovimientoCajaInputDto
    {
        public string codcaja { get; set; }
        public DateTime fecha { get; set; }
        public string descripcion { get; set; }
        public string documento { get; set; }
        /// <summary>
        /// monto is nullable, while billete and cambio are plain decimals that default to zero.
        /// </summary>
        public decimal? monto { get; set; }
        public string Dui { get; set; } = "";
        public string origen { get; set; }
        public int? nroorigen { get; set; }
        public int? anulado { get; set; }
        public string Gasto { get; set; } = "";
        public decimal billete { get; set; }
        public decimal cambio { get; set; }
        public int NCI { get; set; }
        public string centro { get; set; } = "";
        public string codsucursal { get; set; } = "";
        public string aux { get; set; } = "";
        public string cliente { get; set; } = "";
        /// <summary>
        /// factura is text while codfactura is an int, and nothing here keeps the two consistent.
        /// </summary>
        public string factura { get; set; } = "";
        public int codfactura { get; set; }
    }
}
