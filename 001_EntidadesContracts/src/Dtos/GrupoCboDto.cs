/*
 * Minimal code-and-name pair for a group; both strings start as null.
 */
namespace Entidades.Contracts.Dtos
{
    public class GrupoCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }
}
