/*
 * Declares the ConflictoCobroDto contract type in the shared DTO namespace.
 */
namespace Entidades.Contracts.Dtos
{
    public class ConflictoCobroDto
    {
    }
}
