/*
 * Declares the PagoRolUsaAsientoLineaDto contract type in the shared DTO namespace.
 */
namespace Entidades.Contracts.Dtos
{
    public class PagoRolUsaAsientoLineaDto
    {
    }
}
