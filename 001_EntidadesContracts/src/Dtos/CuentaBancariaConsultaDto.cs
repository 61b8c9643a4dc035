/*
 * Shapes for bank account lookups and for an atomic bank-account master operation. The lookup side
 * covers combo and movement lists, payment accounts, cancelled and reissued cheque counts, search
 * input and rows, account-to-ledger links, and reconciliation balance changes and detail rows. An
 * input/result pair sends a bank account with an operation name, an optional chequebook add or
 * modify step and an optional new ledger account. Balances and amounts here are double, unlike the
 * decimal amounts of the cross-account contracts, so moving values between them needs an explicit
 * conversion.
 */
using System.ComponentModel.DataAnnotations;

namespace Entidades.Contracts.Dtos
{
    public class CuentaBancariaCboDto
    {
        public string Cuenta { get; set; }
        public string Nombre { get; set; }
    }

    public class CuentaBancariaMovDto
    {
        public string Cod { get; set; }
        public string Cuenta { get; set; }
        public double Saldo { get; set; }
    }

    public class CuentaBancariaPagoDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string CodBanco { get; set; }
        public string Tipocuenta { get; set; }
    }

    public class CuentaBancariaChequeAnuladoDto
    {
        public int Anulado { get; set; }
        public int Reemitido { get; set; }
    }

    public class CuentaBancariaBuscarInputDto
    {
        public int codempresa { get; set; }
        /// <summary>
        /// Non-nullable string with no initializer, so termino is null until set.
        /// </summary>
        public string termino { get; set; }
    }

    public class CuentaBancariaBuscarDto
    {
        public string codcuenta { get; set; }
        public string codbanco { get; set; }
        public string tipocuenta { get; set; }
        public double saldoconciliado { get; set; }
        public double saldobanco { get; set; }
        public string sucursal { get; set; }
        public int inactiva { get; set; }
        public string cuenta { get; set; }
        public string descripcioncuenta { get; set; }
    }

    public class CuentaBancariaCuentaDto
    {
        public string codcuentabancaria { get; set; }
        public string codcuentaactivo1 { get; set; }
        public int codempresa { get; set; }
    }

    public class CuentaBancariaSaldoConciliacionDto
    {
        public string accion { get; set; }
        public string operacion { get; set; }
        public double monto { get; set; }
        public string codcuenta { get; set; }
        public int codempresa { get; set; }
    }

    public class CuentaBancariaConciliacionDetalleDto
    {
        public int codconciliacion { get; set; }
        public string cuentabco { get; set; }
        public int registro { get; set; }
        public System.DateTime fecha { get; set; }
        public string tipo { get; set; }
        public string documento { get; set; }
        public string descripcion { get; set; }
        public string operacion { get; set; }
        public double monto { get; set; }
        /// <summary>
        /// conciliado and guardado are ints, not bools; nothing here restricts their values.
        /// </summary>
        public int conciliado { get; set; }
        public int guardado { get; set; }
        public int codempresa { get; set; }
    }

    public class CuentaBancariaMaestroAtomicoInputDto
    {
        public int Codempresa { get; set; }
        /// <summary>
        /// Operacion is a free string; this type does not list the accepted names.
        /// </summary>
        public string Operacion { get; set; }
        /// <summary>
        /// Cuenta has no initializer and is null on a new object, while Chequera is declared
        /// nullable.
        /// </summary>
        public CuentaBancariaDto Cuenta { get; set; }
        public string? CuentaContable { get; set; }
        public bool EmitirCheques { get; set; }
        /// <summary>
        /// Left unset, this reads as Ninguna, the enum member with value 0.
        /// </summary>
        public ChequeraOperacionAtomica ChequeraOperacion { get; set; }
        public ChequeraDto? Chequera { get; set; }
        /// <summary>
        /// Nothing here requires CuentaContablePadre or CuentaContableDescripcion to be filled when
        /// CrearCuentaContable is true.
        /// </summary>
        public bool CrearCuentaContable { get; set; }
        public string? CuentaContablePadre { get; set; }
        public string? CuentaContableDescripcion { get; set; }
    }

    public class CuentaBancariaMaestroAtomicoResultDto
    {
        public bool Success { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public string? PasoQueFallo { get; set; }
        /// <summary>
        /// The assigned account, the assigned chequebook and the created ledger account come back
        /// as separate nullable strings, so a result can carry any subset of them.
        /// </summary>
        public string? CodcuentaAsignado { get; set; }
        public string? CodchequeraAsignado { get; set; }
        public string? CuentaContableCreada { get; set; }
        public string? CuentaContableCreadaDescripcion { get; set; }
    }

    public enum ChequeraOperacionAtomica
    {
        /// <summary>
        /// Members take the values 0, 1 and 2 in order; reordering them changes which member a
        /// stored or serialized integer maps to.
        /// </summary>
        Ninguna,
        Chequera_Agregar,
        Chequera_Modificar
    }
}
