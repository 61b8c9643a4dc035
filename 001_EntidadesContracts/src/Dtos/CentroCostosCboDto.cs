/*
 * Holds a centro de costos as a plain Codigo and Nombre string pair.
 */
namespace Entidades.Contracts.Dtos
{
    public class CentroCostosCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }
}
