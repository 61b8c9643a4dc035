/*
 * Groups two int keys, an EsModificacion flag and a FacturaInputDto payload into one request
 * object.
 */
namespace Entidades.Contracts.Dtos
{
    public class FacturaGuardarInputDto
    {
        public int Codfactura { get; set; }
        public int Codempresa { get; set; }
        public bool EsModificacion { get; set; }
        public FacturaInputDto Factura { get; set; }
    }
}
