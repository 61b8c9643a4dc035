/*
 * Carries a client code, email, destinatario, motivo and company code. None of the strings has a
 * default, so any one left unset is null.
 */
namespace Entidades.Contracts.Dtos
{
    public class ClienteCorreoNuevoInputDto
    {
        public string codcliente { get; set; }
        public string correo { get; set; }
        public string destinatario { get; set; }
        public string motivo { get; set; }
        public int codempresa { get; set; }
    }
}
