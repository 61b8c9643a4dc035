/*
 * Input for adding an agency: id, name, city and status, plus the company and client codes.
 */
namespace Entidades.Contracts.Dtos
{
   public class GuiaAgenciasAgregarInputDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
        public string Status { get; set; }
        public int codempresa { get; set; }
        public string codcliente { get; set; }
    }
}
