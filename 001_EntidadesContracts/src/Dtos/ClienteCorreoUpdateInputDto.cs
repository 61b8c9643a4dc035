/*
 * Carries email, address and client code for one company, plus an integer accion. The strings
 * start null and the integers start at zero.
 */
namespace Entidades.Contracts.Dtos
{
    public class ClienteCorreoUpdateInputDto
    {
        public string correo { get; set; }
        public string direccion { get; set; }
        public string codcliente { get; set; }
        public int codempresa { get; set; }
        public int accion { get; set; }
    }
}
