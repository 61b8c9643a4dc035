/*
 * Denominacion record carrying its code, nombre, tipo, double valor and owning company.
 */
namespace Entidades.Contracts.Dtos
{
    public class DenominacionDto
    {
        public string coddenominacion { get; set; }
        public string nombre { get; set; }
        public string tipo { get; set; }
        public double valor { get; set; }
        public int codempresa { get; set; }
    }
}
