/*
 * Answer to a group-name availability check; apart from Disponible every field is a nullable
 * string that can describe an existing entry.
 */
namespace Entidades.Contracts.Dtos
{
    public class GrupoValidarNombreDto
    {
        public bool Disponible { get; set; }
        public string? CodgrupoExistente { get; set; }
        public string? NombreExistente { get; set; }
        public string? TipoEnvase { get; set; }
        public string? Mensaje { get; set; }
    }
}
