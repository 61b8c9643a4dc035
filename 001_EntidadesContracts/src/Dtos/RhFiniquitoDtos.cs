/*
 * Inputs and results for handling an employee's finiquito: booking it without payment, registering
 * a payment, voiding a payment, and listing finiquitos still owed. Each of the three write inputs
 * carries an IdempotencyKey and a Usuario. Every input is scoped by Codempresa. The pago and
 * por-pagar shapes are read-side rows that report balances, linked document numbers and overdue
 * status.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class ContabilizarSinPagoFiniquitoInputDto
    {
        public string IdempotencyKey { get; set; }
        public int Codempresa { get; set; }
        public int Idfiniquito { get; set; }
        /// <summary>
        /// Fecha is nullable here, unlike the payment input's Fecha, so the caller may leave the
        /// booking date unset.
        /// </summary>
        public DateTime? Fecha { get; set; }
        public int Ejercicio { get; set; }
        public string Codtipocomprobante { get; set; }
        public string Codcentrocostos { get; set; }
        public decimal RetencionIR { get; set; }
        /// <summary>
        /// Being a nullable bool, this can state yes, no or not given; DescuentoAutorizacionRef
        /// holds the matching reference text.
        /// </summary>
        public bool? DescuentoAutorizado { get; set; }
        public string DescuentoAutorizacionRef { get; set; }
        public string Usuario { get; set; }
    }

    public class RegistrarPagoFiniquitoInputDto
    {
        public string IdempotencyKey { get; set; }
        public int Codempresa { get; set; }
        public int Idfiniquito { get; set; }
        public DateTime Fecha { get; set; }
        public int Ejercicio { get; set; }
        public string Forma { get; set; }
        public string Codcuentabancaria { get; set; }
        public string Codcaja { get; set; }
        public string TipoDocumento { get; set; }
        public string Documento { get; set; }
        public decimal Monto { get; set; }
        /// <summary>
        /// ConRespaldo marks a payment that has a backing reference, which is given in RespaldoRef.
        /// </summary>
        public bool ConRespaldo { get; set; }
        public string RespaldoRef { get; set; }
        public string Codtipocomprobante { get; set; }
        public string Codcentrocostos { get; set; }
        public string Usuario { get; set; }
    }

    public class AnularPagoFiniquitoInputDto
    {
        public string IdempotencyKey { get; set; }
        public int Codempresa { get; set; }
        public int Idpago { get; set; }
        public string Motivo { get; set; }
        public string Usuario { get; set; }
    }

    public class FiniquitoIdInputDto
    {
        public int Codempresa { get; set; }
        public int Idfiniquito { get; set; }
    }

    public class FiniquitosPorPagarInputDto
    {
        public int Codempresa { get; set; }
    }

    public class RhFiniquitoPagoDto
    {
        public int Idpago { get; set; }
        public DateTime Fecha { get; set; }
        public string Forma { get; set; }
        public string TipoDocumento { get; set; }
        public string Documento { get; set; }
        public string Codcuentabancaria { get; set; }
        public string Codcaja { get; set; }
        public string CuentaNombre { get; set; }
        public decimal Monto { get; set; }
        /// <summary>
        /// SaldoAntes and SaldoDespues record the outstanding balance around this payment.
        /// </summary>
        public decimal SaldoAntes { get; set; }
        public decimal SaldoDespues { get; set; }
        public bool EsParcial { get; set; }
        public bool ConRespaldo { get; set; }
        public string RespaldoRef { get; set; }
        /// <summary>
        /// These are the numbers of the voucher and of the bank movement, cash movement and payment
        /// order tied to this payment. They are plain ints with no null state.
        /// </summary>
        public int NumeroComprobante { get; set; }
        public int CodmovimientoBanco { get; set; }
        public int CodmovimientoCaja { get; set; }
        public int CodordenPago { get; set; }
        public bool Anulado { get; set; }
        public string MotivoAnula { get; set; }
        public string UsuarioRegistro { get; set; }
        public DateTime FechaRegistro { get; set; }
    }

    public class RhFiniquitoPorPagarDto
    {
        public int Idfiniquito { get; set; }
        public string Codempleado { get; set; }
        public string NombreEmpleado { get; set; }
        public DateTime FechaSalida { get; set; }
        public DateTime? FechaContabilizacion { get; set; }
        public decimal TotalFiniquito { get; set; }
        public decimal RetencionIR { get; set; }
        /// <summary>
        /// PagadoTotal and SaldoPorPagar report what has been paid and what remains.
        /// FechaLimitePago is nullable, so a row may have no due date, while DiasVencido is a plain
        /// int.
        /// </summary>
        public decimal PagadoTotal { get; set; }
        public decimal SaldoPorPagar { get; set; }
        public DateTime? FechaLimitePago { get; set; }
        public int DiasVencido { get; set; }
        public string EstadoRelacion { get; set; }
    }
}
