/*
 * Repair request carrying two long movement codes, codmovimientoI and codmovimientoE, plus company
 * and usuario.
 */
namespace Entidades.Contracts.Dtos
{
    public class RepararCancelPairInputDto
    {
        public int codempresa { get; set; }
        public long codmovimientoI { get; set; }
        public long codmovimientoE { get; set; }
        public string usuario { get; set; }
    }
}
