/*
 * Pairs a Usuario string with a Nombre, both starting empty.
 */
namespace Entidades.Contracts.Dtos
{
    public sealed class CrmUsuarioDto
    {
        public string Usuario { get; set; } = "";

        public string Nombre { get; set; } = "";
    }
}
