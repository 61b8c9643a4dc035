/*
 * Input for a calculation over one month and year of a company; SoloPreview is passed as an int,
 * not a bool.
 */
namespace Entidades.Contracts.Dtos
{
    public class RhHorasPorTurnoCalcularInputDto
    {
        public int Codempresa { get; set; }
        public int Mes { get; set; }
        public int Anio { get; set; }
        public string Usuario { get; set; }
        public string Pc { get; set; }
        public int SoloPreview { get; set; }
    }
}
