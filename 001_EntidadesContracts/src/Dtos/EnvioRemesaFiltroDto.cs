/*
 * Declares the EnvioRemesaFiltroDto contract type in the shared DTO namespace.
 */
namespace Entidades.Contracts.Dtos
{
    public class EnvioRemesaFiltroDto
    {
    }
}
