/*
 * Document type row with an operation and an optional display description.
 */
namespace Entidades.Contracts.Dtos
{
    public class TipodocccDto
    {
        public string coddoc { get; set; }
        public string descripcion { get; set; }
        public string operacion { get; set; }
        public string? descripciontipodoccc { get; set; }
    }   
}
