/*
 * Contracts for bank loans and their payments. Catalogs feed the registration and payment screens.
 * Loan registration, update and annulment answer with a PrestamoUsaResultDto, while payment
 * registration and annulment answer with a PagoPrestamoUsaResultDto. PrestamoUsaDetalleDto extends
 * PrestamoUsaResumenDto with contract terms, disbursement data, refinancing links and lists of
 * payments, events and accounting lines. Amounts, rates and dates are strings throughout, while
 * identifiers and voucher numbers are ints. Every mutating input carries an IdempotencyKey, and
 * every list property starts empty.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// The code and name pair used by every catalog list in this file.
    /// </summary>
    public class PrestamoUsaOpcionDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }

    public class PrestamoUsaCatalogosDto
    {
        public bool PuedeRegistrar { get; set; }
        public string FechaHoy { get; set; }
        public List<PrestamoUsaOpcionDto> Bancos { get; set; } = new List<PrestamoUsaOpcionDto>();
        public List<PrestamoUsaOpcionDto> CuentasBancarias { get; set; } = new List<PrestamoUsaOpcionDto>();
        public List<PrestamoUsaOpcionDto> CuentaContableBanco { get; set; } = new List<PrestamoUsaOpcionDto>();
        public List<PrestamoUsaOpcionDto> Cuentas { get; set; } = new List<PrestamoUsaOpcionDto>();
    }

    /// <summary>
    /// Used directly in the payment catalog's Prestamos list and in PagoPrestamoUsaResultDto, and
    /// inherited by PrestamoUsaDetalleDto. Adding a property here adds it to all three.
    /// </summary>
    public class PrestamoUsaResumenDto
    {
        public int IdPrestamo { get; set; }
        public string TipoPrestamo { get; set; }
        public string TipoRegistro { get; set; }
        public string CodbancoAcreedor { get; set; }
        public string Acreedor { get; set; }
        public string ReferenciaContrato { get; set; }
        public string Descripcion { get; set; }
        public string FechaInicioControl { get; set; }
        /// <summary>
        /// Capital balance appears twice, initial and current, next to the accumulated interest
        /// paid. All three are strings.
        /// </summary>
        public string SaldoCapitalInicial { get; set; }
        public string SaldoCapital { get; set; }
        public string InteresPagado { get; set; }
        public string CodcuentaDeuda { get; set; }
        public string CodcuentaGastoInteres { get; set; }
        public string CodcuentabancariaPago { get; set; }
        public string Estado { get; set; }
    }

    /// <summary>
    /// One accounting line, with debit and credit as strings. It is reused for a payment's entry
    /// and for the loan-level entry.
    /// </summary>
    public class PrestamoUsaAsientoLineaDto
    {
        public int Numerocomprobante { get; set; }
        public string Origen { get; set; }
        public string Cuenta { get; set; }
        public string NombreCuenta { get; set; }
        public string Debe { get; set; }
        public string Haber { get; set; }
    }

    /// <summary>
    /// IdPago is nullable, so an event can record a balance change that is not tied to a payment.
    /// </summary>
    public class PrestamoUsaEventoDto
    {
        public string Evento { get; set; }
        public int? IdPago { get; set; }
        public string SaldoAntes { get; set; }
        public string SaldoDespues { get; set; }
        public string Actor { get; set; }
        public string FechaUtc { get; set; }
        public string Detalle { get; set; }
    }

    /// <summary>
    /// Capital, Interes and Total are separate strings. Nothing in this class ties Total to their
    /// sum.
    /// </summary>
    public class PagoPrestamoUsaDto
    {
        public int IdPago { get; set; }
        public int IdPrestamo { get; set; }
        public string Prestamo { get; set; }
        public string Fecha { get; set; }
        public string Codcuentabancaria { get; set; }
        public string Referencia { get; set; }
        public string Capital { get; set; }
        public string Interes { get; set; }
        public string Total { get; set; }
        public string SaldoAntes { get; set; }
        public string SaldoDespues { get; set; }
        /// <summary>
        /// The debt and interest accounts also appear on the loan summary. Here they are stored per
        /// payment.
        /// </summary>
        public string CodcuentaDeuda { get; set; }
        public string CodcuentaGastoInteres { get; set; }
        /// <summary>
        /// The bank movement and voucher are non-nullable ints, while the reversal voucher is
        /// nullable and stays empty until a reversal exists.
        /// </summary>
        public int CodmovimientoBanco { get; set; }
        public int Numerocomprobante { get; set; }
        public int? NumerocomprobanteReverso { get; set; }
        public string Estado { get; set; }
        public string MotivoAnulacion { get; set; }
        public string UsuarioAlta { get; set; }
        public string FechaAltaUtc { get; set; }
        /// <summary>
        /// The payment's own entry lines, separate from the Asiento list on the loan detail.
        /// </summary>
        public List<PrestamoUsaAsientoLineaDto> Asiento { get; set; } = new List<PrestamoUsaAsientoLineaDto>();
    }

    /// <summary>
    /// Inherits every summary field, so a detail can be used wherever a PrestamoUsaResumenDto is
    /// expected.
    /// </summary>
    public class PrestamoUsaDetalleDto : PrestamoUsaResumenDto
    {
        public string CodbancoAdministrador { get; set; }
        public string ReferenciaGarantia { get; set; }
        public string FechaContrato { get; set; }
        public string FechaVencimiento { get; set; }
        public string MontoOriginal { get; set; }
        public string TasaInformativa { get; set; }
        public int? PlazoMeses { get; set; }
        public string CuotaInformativa { get; set; }
        public int? DiaPago { get; set; }
        public string TipoContrapartida { get; set; }
        public string CodcuentaContrapartida { get; set; }
        public string CodcuentabancariaDesembolso { get; set; }
        /// <summary>
        /// The disbursement movement and voucher are nullable, unlike the non-nullable equivalents
        /// on a payment.
        /// </summary>
        public int? CodmovimientoBancoDesembolso { get; set; }
        public int? NumerocomprobanteDesembolso { get; set; }
        public string MontoRecibido { get; set; }
        public string MontoCargos { get; set; }
        public string CodcuentaCargos { get; set; }
        /// <summary>
        /// The refinancing link is kept in both directions: IdPrestamoAnterior points back to the
        /// previous loan and IdPrestamoRefinanciador points forward to the new one.
        /// </summary>
        public int? IdPrestamoAnterior { get; set; }
        public string SaldoAnteriorRefinanciado { get; set; }
        public int? IdPrestamoRefinanciador { get; set; }
        public int? Numerocomprobante { get; set; }
        public int? NumerocomprobanteReverso { get; set; }
        public string MotivoAnulacion { get; set; }
        public string UsuarioAlta { get; set; }
        public string FechaAltaUtc { get; set; }
        public string Rv { get; set; }
        public List<PagoPrestamoUsaDto> Pagos { get; set; } = new List<PagoPrestamoUsaDto>();
        public List<PrestamoUsaEventoDto> Eventos { get; set; } = new List<PrestamoUsaEventoDto>();
        /// <summary>
        /// Loan-level entry lines, distinct from the Asiento list on each payment in Pagos.
        /// </summary>
        public List<PrestamoUsaAsientoLineaDto> Asiento { get; set; } = new List<PrestamoUsaAsientoLineaDto>();
    }

    /// <summary>
    /// Of the two refinancing links, only IdPrestamoAnterior can be sent. It comes with
    /// SaldoAnteriorEsperado, and SaldoCapitalEsperado is a separate expected value.
    /// </summary>
    public class PrestamoUsaRegistrarInputDto
    {
        public string IdempotencyKey { get; set; }
        public string TipoPrestamo { get; set; }
        public string TipoRegistro { get; set; }
        public string CodbancoAcreedor { get; set; }
        public string CodbancoAdministrador { get; set; }
        public string ReferenciaContrato { get; set; }
        public string Descripcion { get; set; }
        public string ReferenciaGarantia { get; set; }
        public string CodcuentaDeuda { get; set; }
        public string CodcuentaGastoInteres { get; set; }
        public string CodcuentabancariaPago { get; set; }
        public string FechaContrato { get; set; }
        public string FechaInicioControl { get; set; }
        public string FechaVencimiento { get; set; }
        public string MontoOriginal { get; set; }
        public string TasaInformativa { get; set; }
        public int? PlazoMeses { get; set; }
        public string CuotaInformativa { get; set; }
        public int? DiaPago { get; set; }
        public string TipoContrapartida { get; set; }
        public string CodcuentaContrapartida { get; set; }
        public string CodcuentabancariaDesembolso { get; set; }
        public string MontoRecibido { get; set; }
        public string MontoCargos { get; set; }
        public string CodcuentaCargos { get; set; }
        /// <summary>
        /// Nullable, so a registration without a previous loan leaves it unset.
        /// </summary>
        public int? IdPrestamoAnterior { get; set; }
        public string SaldoAnteriorEsperado { get; set; }
        public string SaldoCapitalEsperado { get; set; }
    }

    /// <summary>
    /// Only descriptive and informative fields can be changed through this input. Amounts, debt
    /// account, creditor and contract dates are not part of it.
    /// </summary>
    public class PrestamoUsaActualizarInputDto
    {
        public string IdempotencyKey { get; set; }
        public int IdPrestamo { get; set; }
        /// <summary>
        /// The update input carries Rv, but the loan and payment annul inputs do not.
        /// </summary>
        public string Rv { get; set; }
        public string TipoPrestamo { get; set; }
        public string Descripcion { get; set; }
        public string ReferenciaGarantia { get; set; }
        public string CodbancoAdministrador { get; set; }
        public string CodcuentabancariaPago { get; set; }
        public string CodcuentaGastoInteres { get; set; }
        public string FechaVencimiento { get; set; }
        public string TasaInformativa { get; set; }
        public int? PlazoMeses { get; set; }
        public string CuotaInformativa { get; set; }
        public int? DiaPago { get; set; }
    }

    public class PrestamoUsaAnularInputDto
    {
        public string IdempotencyKey { get; set; }
        public int IdPrestamo { get; set; }
        public string Motivo { get; set; }
    }

    public class PrestamoUsaResultDto
    {
        public bool Success { get; set; }
        public string Code { get; set; }
        public string Error { get; set; }
        public string Campo { get; set; }
        public PrestamoUsaDetalleDto Prestamo { get; set; }
    }

    /// <summary>
    /// PuedeAnular here contrasts with PuedeRegistrar on the loan catalog.
    /// </summary>
    public class PagoPrestamoUsaCatalogosDto
    {
        public bool PuedeAnular { get; set; }
        public string FechaHoy { get; set; }
        public List<PrestamoUsaOpcionDto> CuentasBancarias { get; set; }
            = new List<PrestamoUsaOpcionDto>();
        /// <summary>
        /// Each loan is offered in summary form, so payment screens see only PrestamoUsaResumenDto
        /// fields.
        /// </summary>
        public List<PrestamoUsaResumenDto> Prestamos { get; set; } = new List<PrestamoUsaResumenDto>();
        public List<PrestamoUsaOpcionDto> CuentaContableBanco { get; set; }
            = new List<PrestamoUsaOpcionDto>();
    }

    public class PagoPrestamoUsaRegistrarInputDto
    {
        public string IdempotencyKey { get; set; }
        public int IdPrestamo { get; set; }
        public string Codcuentabancaria { get; set; }
        public string Fecha { get; set; }
        public string Referencia { get; set; }
        public string Capital { get; set; }
        public string Interes { get; set; }
        /// <summary>
        /// TotalEsperado travels alongside Capital and Interes, so the request carries all three
        /// amounts.
        /// </summary>
        public string TotalEsperado { get; set; }
    }

    public class PagoPrestamoUsaAnularInputDto
    {
        public string IdempotencyKey { get; set; }
        public int IdPago { get; set; }
        public string Motivo { get; set; }
    }

    /// <summary>
    /// On success both the payment and the affected loan's summary can be returned. Each stays null
    /// unless set.
    /// </summary>
    public class PagoPrestamoUsaResultDto
    {
        public bool Success { get; set; }
        public string Code { get; set; }
        public string Error { get; set; }
        public string Campo { get; set; }
        public PagoPrestamoUsaDto Pago { get; set; }
        public PrestamoUsaResumenDto Prestamo { get; set; }
    }
}
