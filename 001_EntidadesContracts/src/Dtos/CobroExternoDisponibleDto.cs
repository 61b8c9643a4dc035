/*
 * Reports a Disponible flag together with the code and name of the origin company.
 */
namespace Entidades.Contracts.Dtos
{
    public class CobroExternoDisponibleDto
    {
        public bool Disponible { get; set; }
        public int CodempresaOrigen { get; set; }
        public string EmpresaOrigen { get; set; }
    }
}
