/*
 * Describes a dated day entry. The list form drops codempresa, and nothing keeps anio equal to the
 * year of fecha.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class RhDiasDto
    {
        public string dia { get; set; }
        public DateTime fecha { get; set; }
        public int codempresa { get; set; }
        public int anio { get; set; }
    }

    public class RhDiasListaDto
    {
        public string Dia { get; set; }
        public DateTime Fecha { get; set; }
        public int Anio { get; set; }
    }
}
