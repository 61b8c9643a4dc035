/*
 * Defines the shapes for a cash close (cierre de caja). CierreCajaCabeceraDto is the header with
 * totals, state, approval dates and deposit data. CierreCajaFormaDto holds per-payment-type lines,
 * CierreCajaDenominacionDto holds counted denominations, and CierreCajaDenominacionCatalogoDto is
 * the denomination catalog. Money is held as decimal, except for two expected-amount fields kept
 * as strings.
 */
using System;

namespace Entidades.Contracts.Dtos
{
    #region CierreCaja
    public class CierreCajaCabeceraDto
    {
        /// <summary>
        /// existe is a flag of its own, kept apart from idCierre.
        /// </summary>
        public bool existe { get; set; }
        public int idCierre { get; set; }
        public int codempresa { get; set; }
        public string codsucursal { get; set; }
        public DateTime fecha { get; set; }
        public int turno { get; set; }
        public string cajero { get; set; }
        public string vendedor { get; set; }
        public string primeraGuia { get; set; }
        public string ultimaGuia { get; set; }
        /// <summary>
        /// totalEsperado, totalContado, diferencia, faltante and sobrante are stored as separate
        /// values; nothing here computes diferencia from the other two.
        /// </summary>
        public decimal totalEsperado { get; set; }
        public decimal totalContado { get; set; }
        public decimal diferencia { get; set; }
        public string estado { get; set; }
        public string supervisor { get; set; }
        /// <summary>
        /// The dates for sending, approval, closing, reception and deposit are nullable and stay
        /// null until each is assigned.
        /// </summary>
        public DateTime? fechaEnvio { get; set; }
        public string gerencia { get; set; }
        public DateTime? fechaAprobacion { get; set; }
        public DateTime? fechaCerrado { get; set; }
        public string observacion { get; set; }
        public string firmaCajero { get; set; }
        public string receptor { get; set; }
        public DateTime? fechaRecepcion { get; set; }
        /// <summary>
        /// Nullable, so a header can exist with no comprobante number.
        /// </summary>
        public int? numerocomprobante { get; set; }
        public string codcuentaBanco { get; set; }
        public string nombreCuentaBanco { get; set; }
        public decimal montoDepositado { get; set; }
        public DateTime? fechaDeposito { get; set; }
        public string numeroDeposito { get; set; }
        public string codempleado { get; set; }
        public string nombreEmpleado { get; set; }
        public string nombreVendedor { get; set; }
        public decimal faltante { get; set; }
        public decimal sobrante { get; set; }
        public string codcaja { get; set; }
        public string cajaEtiqueta { get; set; }
        public string codcuentaCaja { get; set; }
    }

    public class CierreCajaFormaDto
    {
        public string codtipo { get; set; }
        public string nombre { get; set; }
        public decimal montoEsperado { get; set; }
        public decimal montoDeclarado { get; set; }
        public decimal diferencia { get; set; }
        public string respaldo { get; set; }
        public string codcuentaContable { get; set; }
        public string nombreCuenta { get; set; }
        /// <summary>
        /// These two expected amounts are strings that default to "0.00", unlike the decimal
        /// montoEsperado, so the consuming code must parse them.
        /// </summary>
        public string montoEsperadoVentas { get; set; } = "0.00";
        public string montoEsperadoRemesas { get; set; } = "0.00";
        public bool requiereReferencia { get; set; }
        public bool afectaArqueoEfectivo { get; set; }
        public string advertencia { get; set; }
    }

    /// <summary>
    /// cantidad is a decimal, and importe is stored beside valor instead of being computed from
    /// cantidad times valor.
    /// </summary>
    public class CierreCajaDenominacionDto
    {
        public string coddenominacion { get; set; }
        public decimal cantidad { get; set; }
        public string nombre { get; set; }
        public decimal valor { get; set; }
        public string tipo { get; set; }
        public decimal importe { get; set; }
    }

    /// <summary>
    /// Catalog row with the denomination's code, name, valor and tipo, without the cantidad and
    /// importe of a counted row.
    /// </summary>
    public class CierreCajaDenominacionCatalogoDto
    {
        public string coddenominacion { get; set; }
        public string nombre { get; set; }
        public decimal valor { get; set; }
        public string tipo { get; set; }
    }
    #endregion
}
