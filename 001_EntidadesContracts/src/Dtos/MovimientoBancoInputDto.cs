/*
 * Describes one bank movement in the combined request. It covers account, type, date, description,
 * document, amount, origin and its number, an income or expense account, supplier, purchase,
 * reconciliation fields, branch and registration date.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class MovimientoBancoInputDto
    {
        public string codcuentabancaria { get; set; }
        public string codtipo { get; set; }
        public DateTime fecha { get; set; }
        public string descripcion { get; set; }
        public string documento { get; set; }
        /// <summary>
        /// monto and itf are nullable decimals, so an unset amount stays null rather than zero.
        /// </summary>
        public decimal? monto { get; set; }
        public string Dui { get; set; } = "";
        public string origen { get; set; }
        public int? nroorigen { get; set; }
        public string Gasto { get; set; } = "";
        public decimal? itf { get; set; }
        public string codcuentaingresoegreso { get; set; }
        public string codproveedor { get; set; } = "";
        public string codcompra { get; set; } = "";
        /// <summary>
        /// anulado and conciliado are nullable ints, while conciliado2 and cobrado are plain ints
        /// that default to zero.
        /// </summary>
        public int? anulado { get; set; }
        public string centro { get; set; } = "";
        public int? conciliado { get; set; }
        public int conciliado2 { get; set; }
        public DateTime? fechaconciliado { get; set; }
        public string codsucursal { get; set; } = "";
        public DateTime? fechaRegistro { get; set; }
        public int cobrado { get; set; }
        public string aux { get; set; } = "";
    }
}
