/*
 * Carries ejercicio, mes and anio as three plain ints, with no range checks.
 */
namespace Entidades.Contracts.Dtos;

public partial class DetalleEjercicioActivoDto
{
    public int ejercicio { get; set; }
    public int mes { get; set; }
    public int anio { get; set; }
}
