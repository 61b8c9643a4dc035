/*
 * Holds three document-origin strings; none has a default, so each is null until assigned.
 */
namespace Entidades.Contracts.Dtos
{
    public class DocumentoOrigenDto
    {
        public string coddoc { get; set; }
        public string descripcion { get; set; }
        public string descripciondocumentoorigen { get; set; }
    }
}
