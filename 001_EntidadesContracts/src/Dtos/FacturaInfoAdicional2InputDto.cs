/*
 * Holds four numbered pairs of a titulo and an infoadicional value for an invoice, all empty
 * strings by default.
 */
namespace Entidades.Contracts.Dtos
{
    public class FacturaInfoAdicional2InputDto
    {
        public string infoadicional1 { get; set; } = "";
        public string titulo1 { get; set; } = "";
        public string infoadicional2 { get; set; } = "";
        public string titulo2 { get; set; } = "";
        public string infoadicional3 { get; set; } = "";
        public string titulo3 { get; set; } = "";
        public string infoadicional4 { get; set; } = "";
        public string titulo4 { get; set; } = "";
    }
}
