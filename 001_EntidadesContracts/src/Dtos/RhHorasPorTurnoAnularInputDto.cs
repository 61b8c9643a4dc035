/*
 * Input for annulling one header (CodCabeceraAut) of a company, with the requesting user.
 */
namespace Entidades.Contracts.Dtos
{
    public class RhHorasPorTurnoAnularInputDto
    {
        public int Codempresa { get; set; }
        public int CodCabeceraAut { get; set; }
        public string Usuario { get; set; }
    }
}
