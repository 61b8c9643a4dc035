/*
 * Groups one documcc header, its detail lines and two flags into a single input.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class DocumccAtomicoInputDto
    {
        public bool EsModificacion { get; set; }
        public int Codempresa { get; set; }
        /// <summary>
        /// This has no initializer, so `Cabecera` stays null unless the caller sets it.
        /// </summary>
        public DocumccAgregarInputDto Cabecera { get; set; }
        public List<DetalleDocumccDto> Detalles { get; set; } = new List<DetalleDocumccDto>();
        public bool ReemplazarDetalles { get; set; }
    }
}
