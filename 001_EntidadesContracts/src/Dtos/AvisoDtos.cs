/*
 * Defines aviso inputs; the descarte input names one aviso by idaviso and codempresa.
 */
namespace Entidades.Contracts.Dtos
{
    public class AvisoSistemaDescarteInputDto
    {
        public int idaviso { get; set; }
        public int codempresa { get; set; }
    }

    public class AvisoSistemaDto
    {
    }
}
