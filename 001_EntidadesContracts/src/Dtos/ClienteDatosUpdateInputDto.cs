/*
 * Carries address and email values for the client named by codcliente within codempresa. Unset
 * strings stay null, and codempresa defaults to zero.
 */
namespace Entidades.Contracts.Dtos
{
    public class ClienteDatosUpdateInputDto
    {
        public string direccion { get; set; }
        public string correoelectronico { get; set; }
        public string codcliente { get; set; }
        public int codempresa { get; set; }
    }
}
