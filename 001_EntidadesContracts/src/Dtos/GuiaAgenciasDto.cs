/*
 * Agency record with the same fields as the add input, with codcliente and codempresa in reverse
 * order.
 */
namespace Entidades.Contracts.Dtos
{
   public class GuiaAgenciasDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
        public string Status { get; set; }
        public string codcliente { get; set; }
        public int codempresa { get; set; }
    }
}
