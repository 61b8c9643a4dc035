/*
 * Data shapes for a remittance back office: catalogs for the send form, sender lookup pages,
 * register and cancel inputs, list and detail views of sent remittances, bank settlement of
 * pending remittances, and bank statement import with templates, batches and match proposals. None
 * of the types hold logic; they only carry values between caller and receiver. Remittance amounts
 * and dates travel as strings, while the statement types use decimal and DateTime. Most list
 * properties start as empty lists, so a freshly built object serializes them as [] rather than
 * null. Most write inputs carry an IdempotencyKey beside their payload.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Generic code and name pair reused by every option list in the catalog DTOs (branches,
    /// payment forms, delivery modes, identification types, remittance companies, bank accounts);
    /// RequiereReferencia is a per-option flag the client receives with each choice.
    /// </summary>
    public class EnvioRemesaOpcionDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public bool RequiereReferencia { get; set; }
    }

    /// <summary>
    /// Cash box entry that carries both Codsucursal and Codcaja next to a display Etiqueta;
    /// CuentaValida is a separate flag from Codcuenta, so an account code can be present and still
    /// be flagged as not valid.
    /// </summary>
    public class EnvioRemesaCajaDto
    {
        public string Codsucursal { get; set; }
        public string Codcaja { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// Nullable, so a box may be listed with no linked account.
        /// </summary>
        public string? Codcuenta { get; set; }
        public string Etiqueta { get; set; }
        public bool EsCajaFija { get; set; }
        public bool CuentaValida { get; set; }
    }

    /// <summary>
    /// Everything the send form needs in one response: operative date and time zone as strings,
    /// permission flags, and the option lists. Every list and the dictionary start empty, so an
    /// absent catalog reaches the client as an empty collection rather than null.
    /// </summary>
    public class EnvioRemesaCatalogosDto
    {
        public string FechaOperativa { get; set; }
        public string ZonaHoraria { get; set; }
        public string SucursalPredeterminada { get; set; }
        public bool PuedeAnular { get; set; }
        public bool PermiteSinIdentificacion { get; set; }
        public bool ExigeCaja { get; set; }
        public List<EnvioRemesaOpcionDto> Sucursales { get; set; } = new();
        public List<EnvioRemesaOpcionDto> FormasPago { get; set; } = new();
        public List<EnvioRemesaOpcionDto> Modalidades { get; set; } = new();
        public List<EnvioRemesaOpcionDto> TiposIdentificacion { get; set; } = new();
        public List<EnvioRemesaCajaDto> Cajas { get; set; } = new();
        /// <summary>
        /// Held as a string-to-string map, empty by default, rather than as a single
        /// EnvioRemesaCajaDto.
        /// </summary>
        public Dictionary<string, string> CajaPreseleccionada { get; set; } = new();
    }

    /// <summary>
    /// Sender row for lists and for conflict replies; it carries only the masked identification,
    /// and RemitenteDetalleDto adds the full value. EsRemitente and Seleccionable default to true
    /// and Motivo to an empty string, so a row built without setting them reads as a selectable
    /// sender with no reason text.
    /// </summary>
    public class RemitenteResumenDto
    {
        public string? Codcliente { get; set; }
        public string Nombre { get; set; }
        public string? Telefono { get; set; }
        public string? IdentificacionMascarada { get; set; }
        public string? TipoIdentificacion { get; set; }
        public bool IdentificacionAlterna { get; set; }
        public bool EsRemitente { get; set; } = true;
        public bool Seleccionable { get; set; } = true;
        public string Motivo { get; set; } = "";
    }

    /// <summary>
    /// Inherits every summary field, including the masked value, and adds the unmasked
    /// Identificacion; EnvioRemesaDetalleDto exposes it as RemitenteDetalle.
    /// </summary>
    public class RemitenteDetalleDto : RemitenteResumenDto
    {
        public string? Identificacion { get; set; }
    }

    /// <summary>
    /// Paging envelope: TotalRegistros and TotalPaginas describe the whole result, Pagina names the
    /// page returned and Items holds only that page's rows. The same shape repeats in the
    /// remittance, pending-settlement and settlement pages.
    /// </summary>
    public class RemitentePaginaDto
    {
        public int TotalRegistros { get; set; }
        public int TotalPaginas { get; set; }
        public int Pagina { get; set; }
        public List<RemitenteResumenDto> Items { get; set; } = new();
    }

    public class BeneficiarioPrevioDto
    {
        public string Nombre { get; set; }
        public string? Telefono { get; set; }
        public string? CodpaisDestino { get; set; }
        public string? Ciudad { get; set; }
        /// <summary>
        /// Kept as a string, like the other dates in the remittance types.
        /// </summary>
        public string UltimaFecha { get; set; }
    }

    /// <summary>
    /// Refers to an existing sender through Codcliente or describes a new one through Nuevo; both
    /// are nullable and nothing here enforces that exactly one of them is set.
    /// </summary>
    public class RemitenteInputDto
    {
        public string? Codcliente { get; set; }
        public RemitenteNuevoInputDto? Nuevo { get; set; }
    }

    /// <summary>
    /// Only name, phone and city; the destination country travels on the enclosing request as
    /// CodpaisDestino.
    /// </summary>
    public class BeneficiarioInputDto
    {
        public string Nombre { get; set; }
        public string? Telefono { get; set; }
        public string? Ciudad { get; set; }
    }

    /// <summary>
    /// Full payload to register one remittance. Every amount (Principal, Impuesto, Comision,
    /// TipoCambio, MontoBeneficiario, EfectivoRecibido, Cambio) is a string, so parsing and decimal
    /// format are left to the receiver. IdempotencyKey goes along with the payload for idempotent
    /// handling.
    /// </summary>
    public class EnvioRemesaRegistrarInputDto
    {
        public string IdempotencyKey { get; set; }
        public string Codsucursal { get; set; }
        public int IdRemesadora { get; set; }
        public string CodpaisDestino { get; set; }
        public string ModalidadEntrega { get; set; }
        public string NumeroTransaccionPlataforma { get; set; }
        public RemitenteInputDto Remitente { get; set; }
        public BeneficiarioInputDto Beneficiario { get; set; }
        public string CodtipoFormaPago { get; set; }
        public string Codcaja { get; set; }
        public string? ReferenciaPago { get; set; }
        public string Principal { get; set; }
        public string Impuesto { get; set; }
        public string Comision { get; set; }
        /// <summary>
        /// Nullable reasons paired with Impuesto and Comision; a request may omit them.
        /// </summary>
        public string? MotivoAjusteImpuesto { get; set; }
        public string? MotivoAjusteComision { get; set; }
        public string? MonedaDestino { get; set; }
        public string? TipoCambio { get; set; }
        public string? MontoBeneficiario { get; set; }
        public string EfectivoRecibido { get; set; }
        public string Cambio { get; set; }
        /// <summary>
        /// Unlike most lists in this file it has no initializer, so it stays null unless the sender
        /// supplies it; each entry gives a Tipo, an account, an optional reference and a string
        /// amount.
        /// </summary>
        public List<EnvioRemesaFormaBancoInputDto> FormasBanco { get; set; }
    }

    public class EnvioRemesaFormaBancoInputDto
    {
        public string Tipo { get; set; }
        public string Codcuenta { get; set; }
        public string? Referencia { get; set; }
        public string Monto { get; set; }
    }

    /// <summary>
    /// One charge line of a remittance. Besides the final Importe it keeps PorcentajeUsado and
    /// ImporteCalculado, so a manual change marked by EsAjusteManual can be shown next to the
    /// computed value, with who made it, when (as a UTC string) and why. The three nullable tax
    /// fields identify the tax setup used for the line.
    /// </summary>
    public class EnvioRemesaConceptoDto
    {
        public string Concepto { get; set; }
        public string Importe { get; set; }
        public string? Codcuenta { get; set; }
        public string? PorcentajeUsado { get; set; }
        public string? ImporteCalculado { get; set; }
        public bool EsAjusteManual { get; set; }
        public string? MotivoAjuste { get; set; }
        public string? UsuarioAjuste { get; set; }
        public string? FechaAjusteUtc { get; set; }
        public int? IdImpuestoVigencia { get; set; }
        public int? VersionImpuesto { get; set; }
        public string? ModoImpuesto { get; set; }
    }

    /// <summary>
    /// Entry in EnvioRemesaDetalleDto.Eventos; FechaUtc is a string, not a DateTime.
    /// </summary>
    public class EnvioRemesaEventoDto
    {
        public string Evento { get; set; }
        public string Actor { get; set; }
        public string FechaUtc { get; set; }
        public string? Detalle { get; set; }
    }

    /// <summary>
    /// List row for one remittance. Display names (Remesadora, PaisDestino, FormaPago) travel next
    /// to their codes, so a list needs no extra lookups. IdCierre and IdLiquidacion are nullable;
    /// LiquidacionRemesaDetalleDto.Remesas reuses this same row type.
    /// </summary>
    public class EnvioRemesaResumenDto
    {
        public int IdEnvio { get; set; }
        public int Numero { get; set; }
        public string FechaOperativa { get; set; }
        public string Codsucursal { get; set; }
        public int IdRemesadora { get; set; }
        public string Remesadora { get; set; }
        public string? NumeroTransaccionPlataforma { get; set; }
        public string Remitente { get; set; }
        public string? RemitenteIdentificacionMascarada { get; set; }
        public string Beneficiario { get; set; }
        public string CodpaisDestino { get; set; }
        public string PaisDestino { get; set; }
        public string ModalidadEntrega { get; set; }
        public string Principal { get; set; }
        public string Impuesto { get; set; }
        public string Comision { get; set; }
        public string Total { get; set; }
        public string CodtipoFormaPago { get; set; }
        public string? FormaPago { get; set; }
        public string Codcaja { get; set; }
        public string Estado { get; set; }
        public int? IdCierre { get; set; }
        public int? IdLiquidacion { get; set; }
    }

    /// <summary>
    /// Detail view: inherits every summary column and adds sender detail, charge lines, voucher
    /// numbers and the event trail. Anulable together with MotivoNoAnulable tells the client
    /// whether cancellation is offered and, if not, gives the reason text.
    /// </summary>
    public class EnvioRemesaDetalleDto : EnvioRemesaResumenDto
    {
        public string FechaRegistroUtc { get; set; }
        public RemitenteDetalleDto RemitenteDetalle { get; set; }
        public List<EnvioRemesaConceptoDto> Conceptos { get; set; } = new();
        public string? BeneficiarioTelefono { get; set; }
        public string? BeneficiarioCiudad { get; set; }
        public string? ReferenciaPago { get; set; }
        public string? CajaEtiqueta { get; set; }
        public string? MonedaDestino { get; set; }
        public string? TipoCambio { get; set; }
        public string? MontoBeneficiario { get; set; }
        /// <summary>
        /// Both voucher numbers are nullable ints, so either may be absent.
        /// </summary>
        public int? Numerocomprobante { get; set; }
        public int? NumerocomprobanteReverso { get; set; }
        public string? MotivoAnulacion { get; set; }
        public string UsuarioAlta { get; set; }
        public bool Anulable { get; set; }
        public string? MotivoNoAnulable { get; set; }
        public List<EnvioRemesaEventoDto> Eventos { get; set; } = new();
        /// <summary>
        /// Defaults to a fixed notice that the document is an internal voucher and not proof of
        /// payment to the beneficiary.
        /// </summary>
        public string Leyenda { get; set; } = "Comprobante interno; no es prueba de pago al beneficiario.";
    }

    public class EnvioRemesaPaginaDto
    {
        public int TotalRegistros { get; set; }
        public int TotalPaginas { get; set; }
        public int Pagina { get; set; }
        public List<EnvioRemesaResumenDto> Items { get; set; } = new();
    }

    /// <summary>
    /// Cancels one remittance by IdEnvio with a reason and its own idempotency key.
    /// </summary>
    public class EnvioRemesaAnularInputDto
    {
        public string IdempotencyKey { get; set; }
        public int IdEnvio { get; set; }
        public string Motivo { get; set; }
    }

    /// <summary>
    /// Reply shape for remittance operations: on failure Code, Error and Campo are nullable
    /// strings, and the Envio detail is nullable too. RemitenteExistente and Bloqueos carry extra
    /// context; Bloqueos starts as an empty list.
    /// </summary>
    public class EnvioRemesaResultDto
    {
        public bool Success { get; set; }
        public string? Code { get; set; }
        public string? Error { get; set; }
        public string? Campo { get; set; }
        public EnvioRemesaDetalleDto? Envio { get; set; }
        public RemitenteResumenDto? RemitenteExistente { get; set; }
        public List<string> Bloqueos { get; set; } = new();
    }

    public class LiquidacionRemesaCatalogosDto
    {
        public string FechaOperativa { get; set; }
        public List<EnvioRemesaOpcionDto> Remesadoras { get; set; } = new();
        public List<EnvioRemesaOpcionDto> CuentasBancarias { get; set; } = new();
    }

    /// <summary>
    /// Pending-settlement page; TotalPendiente is a string amount carried beside the paging counts.
    /// </summary>
    public class LiquidacionPendientesPaginaDto
    {
        public int TotalRegistros { get; set; }
        public int TotalPaginas { get; set; }
        public int Pagina { get; set; }
        public string TotalPendiente { get; set; }
        public List<EnvioRemesaResumenDto> Items { get; set; } = new();
    }

    /// <summary>
    /// Settles the chosen remittances (IdsEnvio) into one bank account; TotalEsperado travels as a
    /// string next to the ids, and Fecha is a string as well.
    /// </summary>
    public class LiquidacionRemesaConfirmarInputDto
    {
        public string IdempotencyKey { get; set; }
        public int IdRemesadora { get; set; }
        public string Codcuentabancaria { get; set; }
        public string Fecha { get; set; }
        public string? Referencia { get; set; }
        public string TotalEsperado { get; set; }
        public List<int> IdsEnvio { get; set; } = new();
    }

    public class LiquidacionRemesaAnularInputDto
    {
        public string IdempotencyKey { get; set; }
        public int IdLiquidacion { get; set; }
        public string Motivo { get; set; }
    }

    /// <summary>
    /// CantidadRemesas and the Remesas list are separate fields, and Remesas starts empty;
    /// CodmovimientoBanco and Numerocomprobante are nullable.
    /// </summary>
    public class LiquidacionRemesaDetalleDto
    {
        public int IdLiquidacion { get; set; }
        public int IdRemesadora { get; set; }
        public string Remesadora { get; set; }
        public string Fecha { get; set; }
        public string Codcuentabancaria { get; set; }
        public string Total { get; set; }
        public int CantidadRemesas { get; set; }
        public string? Referencia { get; set; }
        public int? CodmovimientoBanco { get; set; }
        public int? Numerocomprobante { get; set; }
        public string Estado { get; set; }
        public string? MotivoAnulacion { get; set; }
        public string UsuarioAlta { get; set; }
        public string? FechaAltaUtc { get; set; }
        public List<EnvioRemesaResumenDto> Remesas { get; set; } = new();
    }

    public class LiquidacionRemesaPaginaDto
    {
        public int TotalRegistros { get; set; }
        public int TotalPaginas { get; set; }
        public int Pagina { get; set; }
        public List<LiquidacionRemesaDetalleDto> Items { get; set; } = new();
    }

    public class LiquidacionRemesaResultDto
    {
        public bool Success { get; set; }
        public string? Code { get; set; }
        public string? Error { get; set; }
        public string? Campo { get; set; }
        public LiquidacionRemesaDetalleDto? Liquidacion { get; set; }
        /// <summary>
        /// Ids of the remittances the operation changed; empty by default.
        /// </summary>
        public List<int> RemesasCambiadas { get; set; } = new();
    }

    /// <summary>
    /// User-facing error: message, optional row and article code, the field, the entered and
    /// allowed values as nullable decimals, and QueHacer text; EsDelSistema is a flag kept apart
    /// from those input details.
    /// </summary>
    public class ErrorUsuarioDto
    {
        public string? Mensaje { get; set; }
        public int? Fila { get; set; }
        public string? CodArticulo { get; set; }
        public string? Campo { get; set; }
        public decimal? ValorIngresado { get; set; }
        public decimal? ValorPermitido { get; set; }
        public string? QueHacer { get; set; }
        public bool EsDelSistema { get; set; }
    }

    /// <summary>
    /// Column layout and parsing settings for a bank statement file. The col* fields are ints,
    /// omitirinicio and omitirfinal are row counts and filaencab defaults to 1. The remaining
    /// defaults describe comma-delimited UTF8 CSV with a dd/MM/yyyy date pattern; Found is a flag
    /// the producer sets on the returned template.
    /// </summary>
    public class ExtractoBancoPlantillaDto
    {
        public int codplantilla { get; set; }
        public int codempresa { get; set; }
        public int omitirinicio { get; set; }
        public int omitirfinal { get; set; }
        public int colfecha { get; set; }
        public int coldocumento { get; set; }
        public int coldescripcion { get; set; }
        public int colmonto { get; set; }
        public int coldebito { get; set; }
        public int colcredito { get; set; }
        public int coltipo { get; set; }
        public int colsaldo { get; set; }
        public string codctabco { get; set; } = "";
        public string tipobanco { get; set; } = "O";
        public string nombre { get; set; } = "";
        public string formatoarch { get; set; } = "CSV";
        public string delimitador { get; set; } = ",";
        public string encoding { get; set; } = "UTF8";
        public int filaencab { get; set; } = 1;
        public string formatofecha { get; set; } = "dd/MM/yyyy";
        public string modomonto { get; set; } = "S";
        public string valordebito { get; set; } = "D";
        /// <summary>
        /// With the defaults, decimals use '.' and thousands ',', matching text such as 1,234.50;
        /// the two values are stored apart so a file written as 1.234,50 can swap them.
        /// </summary>
        public string decimalsep { get; set; } = ".";
        public string milessep { get; set; } = ",";
        public string estado { get; set; } = "A";
        public bool Found { get; set; }
    }

    public class ExtractoBancoPlantillaGuardarInputDto
    {
        public ExtractoBancoPlantillaDto Plantilla { get; set; }
        public string usuariocrea { get; set; } = "";
    }

    public class ExtractoBancoPlantillaGuardarResultDto
    {
        public int codplantilla { get; set; }
    }

    /// <summary>
    /// One parsed statement row. nrofila ties it back to the file row, and every string defaults to
    /// empty rather than null, with operacion defaulting to "+". tipocrudo and codigocrudo sit
    /// beside codtipo, and errorparseo holds any parse error text.
    /// </summary>
    public class ExtractoDetalleItemDto
    {
        public int nrofila { get; set; }
        public DateTime fechamov { get; set; }
        public decimal monto { get; set; }
        public decimal saldo { get; set; }
        public string documento { get; set; } = "";
        public string documentoprimario { get; set; } = "";
        public string documentoalterno { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string operacion { get; set; } = "+";
        public string codtipo { get; set; } = "";
        public string tipocrudo { get; set; } = "";
        public string codigocrudo { get; set; } = "";
        public string hashfila { get; set; } = "";
        public string errorparseo { get; set; } = "";
    }

    /// <summary>
    /// Lot header; totalfilas, filasok and filaserror are independent ints and nothing here forces
    /// them to add up.
    /// </summary>
    public class CrearLoteInputDto
    {
        public int codempresa { get; set; }
        public string codctabco { get; set; } = "";
        public string tipobanco { get; set; } = "O";
        public string nombrearchivo { get; set; } = "";
        public string hasharchivo { get; set; } = "";
        public int codplantilla { get; set; }
        public int totalfilas { get; set; }
        public int filasok { get; set; }
        public int filaserror { get; set; }
        public string usuario { get; set; } = "";
    }

    public class CrearLoteResultDto
    {
        public int codlote { get; set; }
    }

    /// <summary>
    /// Rows appended to a lot named by codlote, the same field CrearLoteResultDto returns.
    /// </summary>
    public class AgregarDetalleBatchInputDto
    {
        public int codlote { get; set; }
        public List<ExtractoDetalleItemDto> filas { get; set; } = new();
    }

    /// <summary>
    /// File metadata saved with a lot: bank, month and year, format and parser labels, MIME type,
    /// size in bytes as a long, and the opening and closing balances as decimals with a flag for
    /// balance continuity.
    /// </summary>
    public class ExtractoArchivoContextoDto
    {
        public string codbanco { get; set; } = "";
        public int mes { get; set; }
        public int anio { get; set; }
        public string formato { get; set; } = "";
        public string variante { get; set; } = "";
        public string versionparser { get; set; } = "";
        public string mimetype { get; set; } = "";
        public long tamanobytes { get; set; }
        public string firmaformato { get; set; } = "";
        public decimal saldoinicial { get; set; }
        public decimal saldofinal { get; set; }
        public string ordensaldo { get; set; } = "";
        public bool continuidadverificada { get; set; }
    }

    /// <summary>
    /// Pairs a file row (nrofila) with an existing bank movement (codmovbanco).
    /// </summary>
    public class ExtractoMovimientoMatchDto
    {
        public int nrofila { get; set; }
        public int codmovbanco { get; set; }
    }

    /// <summary>
    /// Single payload for saving a whole statement: lot header, rows, file context, proposed
    /// matches and the original file bytes, which default to an empty array rather than null.
    /// codlotereemplazar is an int that reads 0 when the sender does not set it.
    /// </summary>
    public class GuardarLoteExtractoInputDto
    {
        public string IdempotencyKey { get; set; } = "";
        public CrearLoteInputDto lote { get; set; } = new();
        public List<ExtractoDetalleItemDto> filas { get; set; } = new();
        public ExtractoArchivoContextoDto contexto { get; set; } = new();
        public int codlotereemplazar { get; set; }
        public List<ExtractoMovimientoMatchDto> matches { get; set; } = new();
        public byte[] archivoOriginal { get; set; } = Array.Empty<byte>();
    }

    /// <summary>
    /// Reports either success with the lot number and match counts, or failure through
    /// PasoQueFallo, Error, Code, TraceId and Retryable; it also echoes the idempotency key and the
    /// file context fields back.
    /// </summary>
    public class GuardarLoteExtractoResultDto
    {
        public int codlote { get; set; }
        public bool Success { get; set; }
        public int codlotereemplazado { get; set; }
        public int matchesconfirmados { get; set; }
        public int matchespropuestos { get; set; }
        public string? PasoQueFallo { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public string? IdempotencyKey { get; set; }
        public string? codbanco { get; set; }
        public int mes { get; set; }
        public int anio { get; set; }
        public string? formato { get; set; }
        public string? variante { get; set; }
        public string? versionparser { get; set; }
        public string? ordensaldo { get; set; }
        public decimal saldoinicial { get; set; }
        public decimal saldofinal { get; set; }
        public bool cuentaverificada { get; set; }
    }

    public class AnularLoteExtractoInputDto
    {
        public int codlote { get; set; }
        public int codempresa { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    /// <summary>
    /// Same failure fields as the save result, without the match counts or file context.
    /// </summary>
    public class AnularLoteExtractoResultDto
    {
        public bool Success { get; set; }
        public string? PasoQueFallo { get; set; }
        public string? Error { get; set; }
        public string? Code { get; set; }
        public string? TraceId { get; set; }
        public bool Retryable { get; set; }
        public string? IdempotencyKey { get; set; }
        public int codlote { get; set; }
    }
}
