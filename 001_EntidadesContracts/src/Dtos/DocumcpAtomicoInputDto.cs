/*
 * Groups one documcp header with its detail lines and two flags into a single input. `Detalles`
 * starts empty and both flags start false.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class DocumcpAtomicoInputDto
    {
        public bool EsModificacion { get; set; }
        public int Codempresa { get; set; }
        /// <summary>
        /// This has no initializer, so `Cabecera` is null unless set.
        /// </summary>
        public DocumcpAgregarInputDto Cabecera { get; set; }
        public List<DetalleDocumcpDto> Detalles { get; set; } = new List<DetalleDocumcpDto>();
        public bool ReemplazarDetalles { get; set; }
    }
}
