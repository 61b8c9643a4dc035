/*
 * Input for modifying a withholding header. It has the same fields as RetencioncAgregarInputDto,
 * where codRetencion picks the record.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class RetencioncModificarInputDto
    {
        public int codRetencion { get; set; }
        public DateTime fecha { get; set; }
        public int numerodocaso { get; set; }
        public string codcliente { get; set; } = "";
        public int codcobro { get; set; }
        public string descripcion { get; set; } = "";
        public string nroautorizacion { get; set; } = "";
        public string tipodocaso { get; set; } = "";
        public int codempresa { get; set; }
        public DateTime fechadoccliente { get; set; }
        public string nrodoccliente { get; set; } = "";
        public double total { get; set; }
        public string codtipo { get; set; } = "";
    }
}
