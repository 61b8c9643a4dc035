/*
 * Search result row for a denominacion. It adds descripciondenominacion but carries no codempresa,
 * and valor is a double.
 */
namespace Entidades.Contracts.Dtos
{
    public class DenominacionBuscarDto
    {
        public string coddenominacion { get; set; }
        public string nombre { get; set; }
        public string tipo { get; set; }
        public double valor { get; set; }
        public string descripciondenominacion { get; set; }
    }
}
