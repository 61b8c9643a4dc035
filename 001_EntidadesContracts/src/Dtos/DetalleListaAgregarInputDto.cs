/*
 * Input carrying codlista, codvalor and valor to add one lista entry, using the same three fields
 * as DetalleListaDto.
 */
namespace Entidades.Contracts.Dtos
{
    public partial class DetalleListaAgregarInputDto
    {
        public string codlista { get; set; }
        public string codvalor { get; set; }
        public string valor { get; set; }
    }
}
