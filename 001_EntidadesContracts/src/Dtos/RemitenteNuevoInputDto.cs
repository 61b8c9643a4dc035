/*
 * Declares the RemitenteNuevoInputDto contract type in the shared DTO namespace.
 */
namespace Entidades.Contracts.Dtos
{
    public class RemitenteNuevoInputDto
    {
    }
}
