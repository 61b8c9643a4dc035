/*
 * Carries a pairing of a sustento code with a comprobante type.
 */
namespace Entidades.Contracts.Dtos
{
    public class SustentoTipoComprobanteDto
    {
        public string codsustento { get; set; }
        public string tipoComprobante { get; set; }
    }
}
