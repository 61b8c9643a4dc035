/*
 * Carries one chat message to add: emisor, destinatario, mensaje, equipo, tipo and the integer
 * codempresa it belongs to.
 */
namespace Entidades.Contracts.Dtos
{
    public class ChatAgregarDto
    {
        public string emisor { get; set; }
        public string destinatario { get; set; }
        public string mensaje { get; set; }
        public string equipo { get; set; }
        public string tipo { get; set; }
        public int codempresa { get; set; }
    }
}
