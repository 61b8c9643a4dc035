/*
 * Holds a centro de costos Codigo and Nombre plus an integer Conteo and a double Valor.
 */
namespace Entidades.Contracts.Dtos
{
    public class CentroCostosGridDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public int Conteo { get; set; }
        public double Valor { get; set; }
    }
}
