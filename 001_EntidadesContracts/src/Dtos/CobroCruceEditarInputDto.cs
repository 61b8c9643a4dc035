/*
 * Carries the date, value and description for the cruce identified by codcruce within codempresa.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class CobroCruceEditarInputDto
    {
        public int codcruce { get; set; }
        public DateTime fecha { get; set; }
        public double valor { get; set; }
        public string descripcion { get; set; } = "";
        public int codempresa { get; set; }
    }
}
