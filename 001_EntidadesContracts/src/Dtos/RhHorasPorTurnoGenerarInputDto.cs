/*
 * Input for generating from an existing header (CodCabeceraAut), with the same int SoloPreview as
 * the calculation input.
 */
namespace Entidades.Contracts.Dtos
{
    public class RhHorasPorTurnoGenerarInputDto
    {
        public int Codempresa { get; set; }
        public int CodCabeceraAut { get; set; }
        public int SoloPreview { get; set; }
        public string Usuario { get; set; }
        public string Pc { get; set; }
    }
}
