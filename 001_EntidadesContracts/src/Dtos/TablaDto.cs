/*
 * Describes a lookup table: its id field, name field, a filter clause and whether it spans
 * companies.
 */
namespace Entidades.Contracts.Dtos
{
    public class TablaDto
    {
        public string codtabla { get; set; }
        public string nombre { get; set; }
        public string campoid { get; set; }
        public string camponombre { get; set; }
        public string where { get; set; }
        public bool multiempresa { get; set; }
        
    }
}
