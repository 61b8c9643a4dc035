/*
 * Holds one cobro header with the same fields as CobroAgregarInputDto, plus multiplesFacturas and
 * a Top1Found boolean that starts false.
 */
using Entidades.Contracts.Attributes;
using System;

namespace Entidades.Contracts.Dtos
{
    public class CobroDto
    {
        public int codcobro { get; set; }
        public string codcliente { get; set; } = "";
        public DateTime fecha { get; set; }
        public string descripcion { get; set; } = "";
        public double montototal { get; set; }
        public string codvendedor { get; set; } = "";
        public int codempresa { get; set; }
        public string sucursal { get; set; } = "";

        /// <summary>
        /// As in CobroAgregarInputDto, anulado is the only property here that carries NoBind.
        /// </summary>
        [NoBind]
        public int anulado { get; set; }

        public int recaudacion { get; set; }
        public int multiplesFacturas { get; set; }
        public bool Top1Found { get; set; }
    }
}
