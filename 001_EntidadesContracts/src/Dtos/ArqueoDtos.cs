/*
 * Defines plain input objects for arqueo operations, each identified by codarqueo (or arqueo)
 * together with codempresa, with no logic of their own. Amounts such as monto, valor, total and
 * saldo are decimal, which keeps base-10 values exact: 0.10 plus 0.20 is exactly 0.30, not the
 * nearby binary value a double would give. Fields left unset keep their defaults: 0 for numbers,
 * null for strings and DateTime.MinValue for the non-nullable dates.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    public class ArqueoActualizarObservacionInputDto
    {
        public string observacion { get; set; }
        public int codarqueo { get; set; }
        public decimal efectivo { get; set; }
        public int codempresa { get; set; }
        public string vendedor { get; set; }
        public int turno { get; set; }
        public string sucursal { get; set; }
    }

    /// <summary>
    /// Carries montotarjeta, montocheque, montoTransferencia, montoDeposito, montocaja and the
    /// other amounts next to total, but nothing in the type ties total to their sum. corregido is
    /// an int rather than a bool, so any integer passes through.
    /// </summary>
    public class ArqueoActualizarObservacionMontosCorreccionInputDto
    {
        public string estado { get; set; }
        public decimal montotarjeta { get; set; }
        public decimal montocheque { get; set; }
        public decimal montoTransferencia { get; set; }
        public decimal montoDeposito { get; set; }
        public decimal montocaja { get; set; }
        public decimal RetirosEfectivo { get; set; }
        public decimal otrosingresos { get; set; }
        public decimal total { get; set; }
        public DateTime fechafin { get; set; }
        public int codarqueo { get; set; }
        public int corregido { get; set; }
        public int codempresa { get; set; }
        public decimal casino { get; set; }
        public decimal ventaNegativa { get; set; }
        public decimal BaseFinal { get; set; }
    }

    public class ArqueoAgregarDeducibleInputDto
    {
        public int codarqueo { get; set; }
        public int codempresa { get; set; }
        public string codigo { get; set; }
        public string tipo { get; set; }
        public string sucursal { get; set; }
        public decimal valor { get; set; }
        public decimal recarga { get; set; }
        public decimal saldoAnterior { get; set; }
        public decimal total { get; set; }
        public string tipo2 { get; set; }
    }

    public class ArqueoAgregarPrestamoInputDto
    {
        public int codtransaccion { get; set; }
        public string codsucursalOrigen { get; set; }
        public string codsucursalDestino { get; set; }
        public int codempresa { get; set; }
        public int codarqueo { get; set; }
        /// <summary>
        /// efectivo is an int here, unlike the decimal valor and saldo beside it, so it holds whole
        /// numbers only.
        /// </summary>
        public int efectivo { get; set; }
        public decimal valor { get; set; }
        public decimal saldo { get; set; }
        public string supervisor { get; set; }
        public DateTime fecha { get; set; }
    }

    public class ArqueoAgregarReferenciaDepositoInputDto
    {
        public int arqueo { get; set; }
        public int codempresa { get; set; }
        public string cuenta { get; set; }
        public string referencia { get; set; }
        public decimal valor { get; set; }
        public string tipo { get; set; }
        public int codmov { get; set; }
    }

    public class ArqueoAgregarReportadoInputDto
    {
        public int codrevision { get; set; }
        public int codarqueo { get; set; }
        public int codempresa { get; set; }
        public DateTime fecha { get; set; }
        public string codsucursal { get; set; }
        public decimal monto { get; set; }
        /// <summary>
        /// Callers set this member by its exact spelling, supervidor, so renaming it breaks every
        /// use of it.
        /// </summary>
        public string supervidor { get; set; }
        public int corregido { get; set; }
        public decimal provisionIVA { get; set; }
        public decimal provisionArriendo { get; set; }
        public decimal provisionPrestamo { get; set; }
        public decimal depositoBase { get; set; }
    }
}
