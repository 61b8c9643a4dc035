/*
 * Small payment-screen shapes: an advance row with number, document, amount and balance, a paged
 * row, a page-and-row position and an integer activation result.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class Pago2AdelantoDto
    {
        public int pago2 { get; set; }
        public int Numero { get; set; }
        /// <summary>
        /// A string here, while Pago2PaginadoDto uses DateTime?, so the date's format is whatever
        /// the producer writes.
        /// </summary>
        public string Fecha { get; set; }
        public string Documento { get; set; }
        public double Monto { get; set; }
        public double Saldo { get; set; }
    }
    
    public class Pago2PaginadoDto
    {
        public int pago2 { get; set; }
        public DateTime? Fecha { get; set; }
        public string Estado { get; set; }
        public string Proveedor { get; set; }
    }
    
    public class Pago2PosicionDto
    {
        public int Pagina { get; set; }
        public int Fila { get; set; }
    }
    
    public class Pago2ActivarResultDto
    {
        public int Resultado { get; set; }
    }

}
