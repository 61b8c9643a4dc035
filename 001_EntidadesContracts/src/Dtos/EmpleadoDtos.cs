/*
 * Declares four employee-related contract types in the shared DTO namespace.
 */
namespace Entidades.Contracts.Dtos
{
    public class EmpleadoUsaFichaDto
    {
    }

    public class EmpleadoUsaPaginaDto
    {
    }

    public class EmpleadoUsaResultDto
    {
    }

    public class EmpleadoUsaRevelarResultDto
    {
    }
}
