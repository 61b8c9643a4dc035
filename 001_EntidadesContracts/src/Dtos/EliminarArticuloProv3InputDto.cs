/*
 * Carries a single vDocumento string that starts empty; it is the type of EliminarArticuloProv3 in
 * the combined request.
 */
namespace Entidades.Contracts.Dtos
{
    public class EliminarArticuloProv3InputDto
    {
        public string vDocumento { get; set; } = "";
    }
}
