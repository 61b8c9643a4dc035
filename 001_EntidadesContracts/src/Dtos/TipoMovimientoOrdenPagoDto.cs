/*
 * Payment order movement type: code, name and display description.
 */
namespace Entidades.Contracts.Dtos
{
    public class TipoMovimientoOrdenPagoDto
    {
        public string codtipo { get; set; }
        public string nombre { get; set; }
        public string descripciontipo { get; set; }
    }
}
