/*
 * Returns two tables, Devoluciones and Metadatos, each starting as an empty table rather than
 * null.
 */
namespace Entidades.Contracts.Dtos;

public class DevolucionFacturaPaginadoResultDto
{
    public DevolucionFacturaTablaDto Devoluciones { get; set; } = new();
    public DevolucionFacturaTablaDto Metadatos { get; set; } = new();
}
