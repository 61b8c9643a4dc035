/*
 * Contracts for atomic bank operations. A standalone create-or-modify request bundles the bank
 * movement, its auxiliary record, second bank and cash movements (BancoSG, CajaSG), a journal
 * header with its lines, import adjustments, an activity and a cost-centre distribution. A cycle
 * request takes only a movement code and a motive. Each request carries an idempotency key that
 * its result echoes back, and each result reports success, an error code, a trace id, the codes
 * produced, the step that failed and whether a retry is allowed.
 * MovimientoBancoOperacionRecuperadaDto holds the union of both results' codes plus an operation
 * type, so one shape can report either kind of operation.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class MovimientoBancoStandaloneAtomicoInputDto
    {
        public string IdempotencyKey { get; set; } = "";
        /// <summary>
        /// An unset CodmovimientoExistente is 0, and the contract itself does not link it to
        /// EsModificacion.
        /// </summary>
        public bool EsModificacion { get; set; }
        public int Codempresa { get; set; }
        public bool PeriodoFuturoConfirmado { get; set; }
        public int CodmovimientoExistente { get; set; }
        public string codruta { get; set; }
        public string NaturalezaCajaChica { get; set; } = "";
        /// <summary>
        /// Banco, Aux, BancoSG, CajaSG, Diario and Actividad have no initializer and are null
        /// unless supplied, while the list members start empty.
        /// </summary>
        public MovimientoBancoInputDto Banco { get; set; }
        public MovBancoAuxInputDto Aux { get; set; }
        public MovimientoBancoInputDto BancoSG { get; set; }
        public MovCajaSgInputDto CajaSG { get; set; }
        public ComprobanteCabeceraInputDto Diario { get; set; }
        /// <summary>
        /// Journal lines start as an empty list, so a request without lines serialises an empty
        /// array rather than null.
        /// </summary>
        public List<DetalleComprobanteLineaInputDto> DiarioDetalles { get; set; } = new List<DetalleComprobanteLineaInputDto>();
        public List<AjusteImportacionInputDto> AjustesImportacion { get; set; } = new List<AjusteImportacionInputDto>();
        public ActividadInputDto Actividad { get; set; }
        public string ProveedorCodproveedor { get; set; }
        public string ProveedorCodcompra { get; set; }
        public bool LimpiarProveedor { get; set; }
        public int DistribucionNroOrigenTemporal { get; set; }
        public List<CentroCostoDistribuidoDto> DistribucionCentros { get; set; } = new List<CentroCostoDistribuidoDto>();
    }

    public class AjusteImportacionInputDto
    {
        public int codcompra { get; set; }
        public double monto { get; set; }
        /// <summary>
        /// op is free text that defaults to "-", so a caller that needs any other value must set it
        /// explicitly.
        /// </summary>
        public string op { get; set; } = "-";
    }

    /// <summary>
    /// Every code field is an int that reads 0 when not set, so 0 cannot be told apart from an
    /// unassigned code.
    /// </summary>
    public class MovimientoBancoStandaloneAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string TraceId { get; set; }
        public int CodmovimientoBanco { get; set; }
        public int CodmovimientoBancoSG { get; set; }
        public int CodmovimientoCaja { get; set; }
        public int NumeroComprobante { get; set; }
        /// <summary>
        /// ContabilizacionPendiente and its reason travel separately from Success. The reason
        /// starts as an empty string rather than null.
        /// </summary>
        public bool ContabilizacionPendiente { get; set; }
        public string MotivoContabilizacionPendiente { get; set; } = "";
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        /// <summary>
        /// ErrorUsuario and AvisoPeriodoConciliado are optional nested objects that stay null
        /// unless the sender fills them.
        /// </summary>
        public ErrorUsuarioDto ErrorUsuario { get; set; }
        public AvisoPeriodoConciliadoDto AvisoPeriodoConciliado { get; set; }
    }

    /// <summary>
    /// A cycle request needs only the company, the movement code, a motive and an overdraft flag.
    /// The motive starts empty.
    /// </summary>
    public class MovimientoBancoCicloAtomicoInputDto
    {
        public string IdempotencyKey { get; set; } = "";
        public int Codempresa { get; set; }
        public int codmovimiento { get; set; }
        public string motivo { get; set; } = "";
        public bool AceptaSaldoNegativo { get; set; }
    }

    public class MovimientoBancoCicloAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string IdempotencyKey { get; set; } = "";
        public string TraceId { get; set; }
        public int Codmovimiento { get; set; }
        public int NumeroComprobante { get; set; }
        /// <summary>
        /// NumeroReverso sits next to NumeroComprobante, so a cycle result can report two journal
        /// numbers.
        /// </summary>
        public int NumeroReverso { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
    }

    public class MovimientoBancoOperacionRecuperadaDto
    {
        public bool Success { get; set; }
        public string TipoOperacion { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
        public int Codmovimiento { get; set; }
        public int CodmovimientoBancoSG { get; set; }
        public int CodmovimientoCaja { get; set; }
        public int NumeroComprobante { get; set; }
        public int NumeroReverso { get; set; }
        /// <summary>
        /// Error starts as an empty string here, unlike the other results in this file, where it
        /// stays null until set.
        /// </summary>
        public string Error { get; set; } = "";
    }

    /// <summary>
    /// Has the same fields as MovimientoBancoAuxDto minus codmovimiento and codempresa, but its
    /// strings default to empty, so a freshly built instance has no null text fields.
    /// </summary>
    public class MovBancoAuxInputDto
    {
        public double valor { get; set; }
        public string tipo { get; set; } = "";
        public string cuentaComision { get; set; } = "";
        public string cuentaBcoCaja { get; set; } = "";
        public double comision { get; set; }
        public string cuentaDirecta { get; set; } = "";
        public string cuentaDirecta2 { get; set; } = "";
        public string cuentaDirecta3 { get; set; } = "";
        public string cuentaDirecta4 { get; set; } = "";
        public string cuentaDirecta5 { get; set; } = "";
        public string cajabco { get; set; } = "";
        public string beneficiario { get; set; } = "";
        public double valorD1 { get; set; }
        public double valorD2 { get; set; }
        public double valorD3 { get; set; }
        public double valorD4 { get; set; }
        public double valorD5 { get; set; }
        public int registro { get; set; }
        public int movC { get; set; }
        public int movSG { get; set; }
        public int invertido { get; set; }
        public int directa { get; set; }
    }

    /// <summary>
    /// Cash movement input whose money fields are decimal, while MovimientoCajaDto uses double.
    /// origen defaults to "BAN1" and every other string defaults to empty.
    /// </summary>
    public class MovCajaSgInputDto
    {
        public DateTime fecha { get; set; }
        public string codcaja { get; set; } = "";
        public string codtipo { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string documento { get; set; } = "";
        public decimal monto { get; set; }
        public string origen { get; set; } = "BAN1";
        public int nroorigen { get; set; }
        public string codcuentaingresoegreso { get; set; } = "";
        public string Dui { get; set; } = "";
        public string Gasto { get; set; } = "";
        public string centro { get; set; } = "";
        public decimal billete { get; set; }
        public decimal cambio { get; set; }
        public string codsucursal { get; set; } = "";
        public string aux { get; set; } = "";
    }

    /// <summary>
    /// Journal header in which codtipocomprobante defaults to "BB". mes, anio and ejercicio are
    /// plain ints that read 0 if not set.
    /// </summary>
    public class ComprobanteCabeceraInputDto
    {
        public DateTime fecha { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public int ejercicio { get; set; }
        public int provision { get; set; }
        public string codtipocomprobante { get; set; } = "BB";
        public string codcentrocostos { get; set; } = "";
        public string descripciongeneral { get; set; } = "";
        public string auxiliarc { get; set; } = "";
    }

    /// <summary>
    /// One journal line with decimal debe and haber, which repeats the period fields mes, anio and
    /// ejercicio on each line. idcci is nullable, so a line can leave it out.
    /// </summary>
    public class DetalleComprobanteLineaInputDto
    {
        public string codcuenta { get; set; } = "";
        public string descripcion { get; set; } = "";
        public decimal debe { get; set; }
        public decimal haber { get; set; }
        public string auxiliard { get; set; } = "";
        public string codcentrocostos { get; set; } = "";
        public string codproyecto { get; set; } = "";
        public int registro { get; set; }
        public string guiaaerea { get; set; } = "";
        public int mes { get; set; }
        public int anio { get; set; }
        public int ejercicio { get; set; }
        public int? idcci { get; set; }
    }
}
