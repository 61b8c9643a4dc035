/*
 * Input for adding a payment. Strings default to empty, and anulado carries NoBind, imported from
 * Entidades.Contracts.Attributes.
 */
using Entidades.Contracts.Attributes;

namespace Entidades.Contracts.Dtos
{
    public class PagoAgregarInputDto
    {
        public int codpago { get; set; }
        public System.DateTime fecha { get; set; }
        public string codproveedor { get; set; } = "";
        public string descripcion { get; set; } = "";
        public double montototal { get; set; }
        public int codempresa { get; set; }
        [NoBind]
        public int anulado { get; set; }
        /// <summary>
        /// An int with no attribute, unlike anulado.
        /// </summary>
        public int esAdelanto { get; set; }
    }
}
