/*
 * Listing form of a detail row. Same amounts as RetencioncDetalleDto without the company and
 * withholding codes.
 */
namespace Entidades.Contracts.Dtos
{
    public class RetencioncDetalleListaDto
    {
        public string tipodoc { get; set; }
        public int numero { get; set; }
        public string codconcepto { get; set; }
        public double montoobjeto { get; set; }
        public double montoretenido { get; set; }
        public double porcretenido { get; set; }
        public double montosustraendo { get; set; }
        public double montototal { get; set; }
        public int registro { get; set; }
        public double porcimponible { get; set; }
    }
}
