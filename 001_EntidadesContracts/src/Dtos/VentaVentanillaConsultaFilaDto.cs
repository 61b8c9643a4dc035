/*
 * Declares a class with no members, so an instance carries no data.
 */
namespace Entidades.Contracts.Dtos
{
    public class VentaVentanillaConsultaFilaDto
    {
    }
}
