/*
 * List-row view of a payment request with display fields in PascalCase, alongside raw lowercase
 * fields such as codproveedor, observacion, ctaRemitente and formaPago.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class PagoSolicitudListaDto
    {
        public int Codigo { get; set; }
        public DateTime Fecha { get; set; }
        public string Proveedor { get; set; }
        public string Concepto { get; set; }
        public string Cuenta { get; set; }
        public double Valor { get; set; }
        public string codproveedor { get; set; }
        public string observacion { get; set; }
        public string ctaRemitente { get; set; }
        public string formaPago { get; set; }
    }
}
