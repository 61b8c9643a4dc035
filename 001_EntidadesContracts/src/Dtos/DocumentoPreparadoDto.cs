/*
 * Reports a PDF preparation outcome with a success flag, strings for the error, code, identifiers,
 * file data and expiry, and Advertencias, which starts as an empty list so callers can append
 * without a null check.
 */
using System.Collections.Generic;
namespace Entidades.Contracts.Dtos
{
    public class DocumentoPreparadoDto
    {
        public bool Exito { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string DocumentoId { get; set; }
        public string NombreArchivo { get; set; }
        public string PdfBase64 { get; set; }
        public string ExpiraUtc { get; set; }
        public List<string> Advertencias { get; set; } = new List<string>();
    }
}
