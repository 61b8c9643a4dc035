/*
 * Fields for inserting one accounting mismatch log entry. Beyond company and the text fields,
 * every origin reference, document date and amount is nullable, so an entry can be logged without
 * them.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class DescuadreContableLogInsertarInputDto
    {
        public int codempresa { get; set; }
        public string familia { get; set; }
        public string subtipo { get; set; }
        public string origen { get; set; }
        public long? nroorigen { get; set; }
        public int? numerocomprobante { get; set; }
        public DateTime? fechadoc { get; set; }
        public decimal? totalesperado { get; set; }
        public decimal? totalreal { get; set; }
        /// <summary>
        /// Set independently of totalesperado and totalreal; this class does not compute it from
        /// them.
        /// </summary>
        public decimal? diff { get; set; }
        public string severidad { get; set; }
        public string usuariodeteccion { get; set; }
        public string observaciones { get; set; }
        public string sugerencia { get; set; }
        public string sparametros { get; set; }
        public string auxiliard { get; set; }
    }
}
