/*
 * Carries a date and description for the cobro identified by codcobro, plus branch and company.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class CobroModificarComentarioInputDto
    {
        public DateTime fecha { get; set; }
        public string descripcion { get; set; } = "";
        public int codcobro { get; set; }
        public string sucursal { get; set; } = "";
        public int codempresa { get; set; }
    }
}
