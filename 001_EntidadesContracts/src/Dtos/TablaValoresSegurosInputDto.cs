/*
 * Declares the TablaValoresSegurosInputDto contract type in the shared DTO namespace.
 */
namespace Entidades.Contracts.Dtos
{
    public class TablaValoresSegurosInputDto
    {
    }
}
