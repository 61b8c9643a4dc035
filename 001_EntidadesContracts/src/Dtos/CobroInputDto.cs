/*
 * Carries the cobro header used by CobroAtomicoInputDto.Cobro, with montototal as a decimal and
 * text fields that default to empty strings.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class CobroInputDto
    {
        public DateTime fecha { get; set; }
        public string codcliente { get; set; } = "";
        public string descripcion { get; set; } = "";
        public decimal montototal { get; set; }
        public string codvendedor { get; set; } = "";
        public string origen { get; set; } = "";
        public string numeracion { get; set; } = "";
        /// <summary>
        /// anulado, recaudacion, multiplesFacturas, vinculado and cuentaOtroIngreso are ints rather
        /// than bools, each zero unless set.
        /// </summary>
        public int anulado { get; set; }
        public int recaudacion { get; set; }
        public string sucursal { get; set; } = "";
        public int multiplesFacturas { get; set; }
        public int vinculado { get; set; }
        public int cuentaOtroIngreso { get; set; }
    }
}
