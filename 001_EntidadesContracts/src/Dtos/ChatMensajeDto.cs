/*
 * Carries emisor, mensaje and tipo, with fecha kept as a string rather than a DateTime.
 */
namespace Entidades.Contracts.Dtos
{
    public class ChatMensajeDto
    {
        public string emisor { get; set; }
        public string mensaje { get; set; }
        public string fecha { get; set; }
        public string tipo { get; set; }
    }
}
