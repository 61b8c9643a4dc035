/*
 * Pairs two ConciliacionCajaTablaDto tables, MovCaja and Mayor, each created on construction so
 * neither starts null.
 */
namespace Entidades.Contracts.Dtos;

public class ConciliacionCajaDetalleDiaDto
{
    public ConciliacionCajaTablaDto MovCaja { get; set; } = new();
    public ConciliacionCajaTablaDto Mayor { get; set; } = new();
}
