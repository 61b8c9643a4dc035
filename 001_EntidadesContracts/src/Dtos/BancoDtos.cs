/*
 * Defines bank records; the lookup pair uses Banco and Nombre rather than the Codigo and Nombre
 * names other pairs use.
 */
namespace Entidades.Contracts.Dtos
{
    public class BancoCboDto
    {
        public string Banco { get; set; }
        public string Nombre { get; set; }
    }

    public class BancoDto
    {
        public string codbanco { get; set; }
        public string nombre { get; set; }
        public string tlf { get; set; }
    }
}
