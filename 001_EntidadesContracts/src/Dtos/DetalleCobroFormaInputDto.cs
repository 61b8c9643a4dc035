/*
 * Describes one row of DetallesCobroForma in the combined request. It carries type, document and
 * card numbers, bank, cheque date, cash box, account, amount, and deposit and auxiliary fields.
 * tipo, nrodocumento, nrotarjeta, codcaja, codcuenta and lote have no default and start null.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class DetalleCobroFormaInputDto
    {
        public int registro { get; set; }
        public string tipo { get; set; }
        public string nrodocumento { get; set; }
        public string nrotarjeta { get; set; }
        public string codbanco { get; set; } = "";
        public string sucursal { get; set; } = "";
        /// <summary>
        /// fechacheque is text while fechareal is a nullable DateTime, so the two dates arrive in
        /// different forms.
        /// </summary>
        public string fechacheque { get; set; }
        public DateTime? fechareal { get; set; }
        public string codcaja { get; set; }
        public string codcuenta { get; set; }
        /// <summary>
        /// monto, movimiento and nrodeposito are nullable, so an unset value stays null rather than
        /// zero.
        /// </summary>
        public decimal? monto { get; set; }
        public int? movimiento { get; set; }
        public string lote { get; set; }
        public int codfactura { get; set; }
        public int depositado { get; set; }
        public int? nrodeposito { get; set; }
        public int recaudacion { get; set; }
        public int aux { get; set; }
        public int anulado { get; set; }
        public decimal NC { get; set; }
    }
}
