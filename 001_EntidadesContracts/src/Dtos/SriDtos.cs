/*
 * Declares four SRI-prefixed contract types in the shared DTO namespace.
 */
namespace Entidades.Contracts.Dtos
{
    public class SriAuthorizationArtifactDto
    {
    }

    public class SriAuthorizationMessageDto
    {
    }

    public class SriEstadoEmpresaDto
    {
    }

    public class SriResumenRecibidoItemDto
    {
    }
}
