/*
 * Carries header fields for the cobro identified by codcobro and codempresa: seller, client,
 * description, total, date and branch.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class CobroModificarInputDto
    {
        public int codcobro { get; set; }
        public string codvendedor { get; set; } = "";
        public string codcliente { get; set; } = "";
        public string descripcion { get; set; } = "";
        /// <summary>
        /// montototal is a double, as in CobroAgregarInputDto, rather than the decimal used in
        /// CobroInputDto.
        /// </summary>
        public double montototal { get; set; }
        public DateTime fecha { get; set; }
        public string sucursal { get; set; } = "";
        public int codempresa { get; set; }
    }
}
