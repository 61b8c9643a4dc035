/*
 * Group record with a string code, a description and an integer company code.
 */
namespace Entidades.Contracts.Dtos
{
   public class GrupoDto
    {
        public string codgrupo { get; set; }
        public string descripcion { get; set; }
        public int codempresa { get; set; }
    }
}
