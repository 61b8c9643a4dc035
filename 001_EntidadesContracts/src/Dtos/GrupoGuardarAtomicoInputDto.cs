/*
 * Request to save a group atomically: the group record, a nullable Rentabilidad record and a
 * GrabarRentabilidad flag; Grupo starts as null.
 */
namespace Entidades.Contracts.Dtos
{
    public class GrupoGuardarAtomicoInputDto
    {
        public bool EsModificacion { get; set; }
        public GrupoDto Grupo { get; set; }
        public bool GrabarRentabilidad { get; set; }
        public ArticuloRent_GrupoDto? Rentabilidad { get; set; }
    }
}
