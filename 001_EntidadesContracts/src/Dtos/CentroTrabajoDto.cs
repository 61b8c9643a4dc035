/*
 * Declares CentroTrabajoDto in the shared Entidades.Contracts.Dtos namespace.
 */
namespace Entidades.Contracts.Dtos
{
    public class CentroTrabajoDto
    {
    }
}
