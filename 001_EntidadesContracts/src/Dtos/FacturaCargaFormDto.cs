/*
 * Groups up to four invoice tables, header, detail and two extra-info tables, each of which may be
 * null.
 */
namespace Entidades.Contracts.Dtos
{
    public class FacturaCargaFormDto
    {
        public FacturaTablaDto? Cabecera { get; set; }
        public FacturaTablaDto? Detalle { get; set; }
        public FacturaTablaDto? InfoAdicional { get; set; }
        public FacturaTablaDto? InfoAdicional2 { get; set; }
    }
}
