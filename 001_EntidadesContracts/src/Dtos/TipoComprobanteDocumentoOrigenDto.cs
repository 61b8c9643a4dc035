/*
 * Links a comprobante type and cost center to a source document. The list row adds display
 * descriptions.
 */
namespace Entidades.Contracts.Dtos
{
    public class TipoComprobanteDocumentoOrigenDto
    {
        public string codtipocomprobante { get; set; }
        public string codcentrocostos { get; set; }
        public string coddoc { get; set; }
        public int codempresa { get; set; }
    }
    /// <summary>Fila de lista/detail_one del mantenimiento TipoComprobanteDocumentoOrigen
    /// (coddoc, codtipocomprobante, descripciontipocomprobante, codcentrocostos, descripcioncentrocostos).</summary>
    public class TipoComprobanteDocumentoOrigenListaDto
    {
        /// <summary>
        /// coddoc leads the row because it identifies the source document the other codes are
        /// attached to.
        /// </summary>
        public string coddoc { get; set; }
        public string codtipocomprobante { get; set; }
        public string descripciontipocomprobante { get; set; }
        public string codcentrocostos { get; set; }
        public string descripcioncentrocostos { get; set; }
    }
}
