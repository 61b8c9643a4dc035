/*
 * Declares five RolUsa-prefixed contract types in the shared DTO namespace.
 */
namespace Entidades.Contracts.Dtos
{
    public class RolUsaAsientoLineaDto
    {
    }

    public class RolUsaLineaInputDto
    {
    }

    public class RolUsaPaginaDto
    {
    }

    public class RolUsaRelojResultDto
    {
    }

    public class RolUsaResultDto
    {
    }
}
