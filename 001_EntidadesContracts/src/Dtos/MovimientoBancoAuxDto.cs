/*
 * Flat auxiliary record for a bank movement. It holds a main value and commission with their
 * accounts, and five direct accounts, each numbered to match an amount in valorD1 to valorD5.
 */
using System.ComponentModel.DataAnnotations;

namespace Entidades.Contracts.Dtos
{
    public class MovimientoBancoAuxDto
    {
        public int codmovimiento { get; set; }
        public int codempresa { get; set; }
        public double valor { get; set; }
        public string tipo { get; set; }
        public string cuentaComision { get; set; }
        public string cuentaBcoCaja { get; set; }
        public double comision { get; set; }
        public string cuentaDirecta { get; set; }
        public string cuentaDirecta2 { get; set; }
        public string cuentaDirecta3 { get; set; }
        public string cuentaDirecta4 { get; set; }
        public string cuentaDirecta5 { get; set; }
        public string cajabco { get; set; }
        public string beneficiario { get; set; }
        public double valorD1 { get; set; }
        public double valorD2 { get; set; }
        public double valorD3 { get; set; }
        public double valorD4 { get; set; }
        public double valorD5 { get; set; }
        /// <summary>
        /// The trailing int fields have no initializer, so any of them that is not set reads as
        /// zero.
        /// </summary>
        public int registro { get; set; }
        public int movC { get; set; }
        public int movSG { get; set; }
        public int invertido { get; set; }
        public int directa { get; set; }
    }
}
