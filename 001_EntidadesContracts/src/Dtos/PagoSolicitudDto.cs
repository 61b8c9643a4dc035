/*
 * Full payment request record for a company: supplier, concept, account, sender account, payment
 * method, observation and amount, identified by codigo.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class PagoSolicitudDto
    {
        public int codigo { get; set; }
        public DateTime fecha { get; set; }
        public string codproveedor { get; set; }
        public string concepto { get; set; }
        public string cuenta { get; set; }
        public string observacion { get; set; }
        public string ctaRemitente { get; set; }
        public string formaPago { get; set; }
        public double valor { get; set; }
        public int codempresa { get; set; }
    }
}
