/*
 * Carries one cruce between codpago and codcobro: value as a double, date, description and
 * company. descripcion defaults to an empty string.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class CobroCruceAgregarInputDto
    {
        public int codpago { get; set; }
        public int codcobro { get; set; }
        public double valor { get; set; }
        public DateTime fecha { get; set; }
        public string descripcion { get; set; } = "";
        public int codempresa { get; set; }
    }
}
