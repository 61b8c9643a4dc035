/*
 * Card deposit record that matches the cheque deposit record field for field, apart from its key
 * name coddepositotarj.
 */
using System;
using Entidades.Contracts.Attributes;

namespace Entidades.Contracts.Dtos
{
    public class DepositoTarjDto
    {
        public int coddepositotarj { get; set; }
        public string tipodoc { get; set; }
        public string tipo { get; set; }
        public DateTime fecha { get; set; }
        public string descripcion { get; set; }
        public double montototal { get; set; }
        public int codempresa { get; set; }
        /// <summary>
        /// Of all the fields, only anulado carries the NoBind attribute from
        /// Entidades.Contracts.Attributes.
        /// </summary>
        [NoBind]
        public int anulado { get; set; }
    }
}
