/*
 * List row for card deposits. montototal is decimal rather than double and anulado is a string. It
 * adds nombrecliente and drops codempresa.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class DepositoTarjListaDto
    {
        public int coddepositotarj { get; set; }
        public string tipodoc { get; set; }
        public string tipo { get; set; }
        public DateTime fecha { get; set; }
        public string descripcion { get; set; }
        public decimal montototal { get; set; }
        public string anulado { get; set; }
        public string nombrecliente { get; set; }
    }
}
