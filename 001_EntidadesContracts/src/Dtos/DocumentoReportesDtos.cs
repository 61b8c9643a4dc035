/*
 * Holds two PDF preparation requests, each with a company code and a document number; only
 * RidePdfPrepararDto.TipoOp has a default, which is 1 when the caller leaves it unset.
 */
namespace Entidades.Contracts.Dtos
{
    public class CotizacionPdfPrepararDto
    {
        public int Codfactura { get; set; }
        public int Codempresa { get; set; }
        public string ReportKey { get; set; }
        public bool MarcaAgua { get; set; }
        public string MarcaAguaArchivo { get; set; }
    }
    public class RidePdfPrepararDto
    {
        public int IdDoc { get; set; }
        public int Codempresa { get; set; }
        public int TipoOp { get; set; } = 1;
    }
}
