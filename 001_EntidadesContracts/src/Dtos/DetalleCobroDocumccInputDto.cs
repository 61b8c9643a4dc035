/*
 * Describes one row of DetallesCobroDocumcc in the combined request: row number, document type and
 * numbers, montoabono as a decimal, an anulado int and the branch.
 */
namespace Entidades.Contracts.Dtos
{
    public class DetalleCobroDocumccInputDto
    {
        public int registro { get; set; }
        public string tipodoc { get; set; } = "";
        public string numerodoc { get; set; } = "";
        public int numero { get; set; }
        public decimal montoabono { get; set; }
        public int anulado { get; set; }
        public string sucursal { get; set; } = "";
    }
}
