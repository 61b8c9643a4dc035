/*
 * Carries a client code, email and address, each defaulting to an empty string, plus an
 * actualizarDireccion flag that starts false.
 */
namespace Entidades.Contracts.Dtos
{
    public class ClienteCorreoInputDto
    {
        public string codcliente { get; set; } = "";
        public string correo { get; set; } = "";
        public string direccion { get; set; } = "";
        public bool actualizarDireccion { get; set; }
    }
}
