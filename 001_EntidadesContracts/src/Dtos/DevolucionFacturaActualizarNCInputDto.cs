/*
 * Carries the authorization number, with optional serie and docum values, for one sales-invoice
 * return of a company.
 */
namespace Entidades.Contracts.Dtos
{
    public class DevolucionFacturaActualizarNCInputDto
    {
        public int coddevolucionfactura { get; set; }
        public int codempresa { get; set; }
        public string nroautorizacion { get; set; }
        public string? serie { get; set; }
        public string? docum { get; set; }
    }
}
