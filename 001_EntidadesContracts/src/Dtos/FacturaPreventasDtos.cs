/*
 * Defines plain data carriers made of auto-properties with no methods; the one computed member is
 * FacturaPreparacionDto.PeriodoCerrado, which derives a small code from its Periodos list.
 * DataAnnotations Required attributes on the request types act only when a validator or model
 * binder checks them. Types differ in how they start: some set strings to "" and lists to empty
 * lists, while others leave them null, so readers of the latter must check for null. Several
 * result types repeat a Success, Error and Code shape. Read and response pairs show how a stored
 * string such as d_pwdfirma is swapped for a bool presence flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// All four keys are marked Required, but an int is never null. Required therefore accepts 0,
    /// and a request that omits one of these members binds it as 0 and still passes.
    /// </summary>
    public class EliminarRetencioncRequestDto
    {
        [Required]
        public int Codempresa { get; set; }
        [Required]
        public int CodRetencion { get; set; }
        [Required]
        public int CodCobro { get; set; }
        [Required]
        public int Codfactura { get; set; }
    }

    public class EliminarArticuloProv4RequestDto
    {
        [Required]
        public int Codempresa { get; set; }
        /// <summary>
        /// Here Required can reject a value. With AllowEmptyStrings left false, a null, empty or
        /// whitespace Documento fails validation, and the "" initializer means an omitted member
        /// fails the same way.
        /// </summary>
        [Required]
        public string Documento { get; set; } = "";
    }

    /// <summary>
    /// Codcliente follows the same Required rule as Documento. Correo and Direccion start as ""
    /// rather than null, and ActualizarDireccion defaults to false. Nothing in this type links the
    /// flag to the Direccion value.
    /// </summary>
    public class ActualizarContactoClienteRequestDto
    {
        [Required]
        public int Codempresa { get; set; }
        [Required]
        public string Codcliente { get; set; } = "";
        public string Correo { get; set; } = "";
        public string Direccion { get; set; } = "";
        public bool ActualizarDireccion { get; set; }
    }

    /// <summary>
    /// By default Success is false, FilasAfectadas is 0, and Error and Code are null. The same
    /// Success/Error/Code trio appears in FormaPagoCuentaResultDto, FormulaAtomicoResultDto and
    /// FeWhatsAppEnvioResultDto.
    /// </summary>
    public class OperacionDesacopladaResultDto
    {
        public bool Success { get; set; }
        public int FilasAfectadas { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
    }

    public class FacturaPaginadoFiltroDto
    {
        /// <summary>
        /// Both paging values default to 0 and carry no range check, so whatever reads them has to
        /// cope with 0 or negative input.
        /// </summary>
        public int Pagina { get; set; }
        public int TamanoPagina { get; set; }
        /// <summary>
        /// Every string filter and sort member is null until set; none has a default.
        /// </summary>
        public string OrdenCampo { get; set; }
        public string OrdenDireccion { get; set; }
        public string FiltroCodigo { get; set; }
        public string FiltroCliente { get; set; }
        public string FiltroDocumento { get; set; }
        public string FiltroEstado { get; set; }
        /// <summary>
        /// These dates are nullable, so an unset bound yields null rather than DateTime.MinValue,
        /// which is what the non-nullable dates in FePendientesSPDto hold when unset.
        /// </summary>
        public DateTime? FiltroFechaDesde { get; set; }
        public DateTime? FiltroFechaHasta { get; set; }
        public string FiltroPlazo { get; set; }
        public string FiltroReferencia { get; set; }
        public string FiltroAutorizacion { get; set; }
        public string FiltroUsuario { get; set; }
        public string FiltroDescripcion { get; set; }
        public string FiltroSucursalCol { get; set; }
        public string FiltroGuia { get; set; }
        public string FiltroGuiasDetalle { get; set; }
        public string FiltroGlobal { get; set; }
        public string Sucursal { get; set; }
    }

    /// <summary>
    /// Rows are lists of object, so a cell can hold any type and readers must cast it. Nothing here
    /// ties the length of a row to the Columnas count. Unlike FeFacturadorTablaDto, neither list is
    /// initialized, so both stay null until assigned.
    /// </summary>
    public class FacturaTablaDto
    {
        public List<string> Columnas { get; set; }
        public List<List<object>> Filas { get; set; }
        public GalvefenTablaDto Metadatos { get; set; }
    }

    /// <summary>
    /// Groups Cliente, Vendedor, FacturaTabla and Factura with three int counters. ClienteExiste
    /// and VendedorExiste are ints rather than bools, so the producer decides their range.
    /// </summary>
    public class FacturaPreparacionDto
    {
        public ClienteDto Cliente { get; set; }
        public VendedorDto Vendedor { get; set; }
        public FacturaTablaDto FacturaTabla { get; set; }
        public FacturaRowDto Factura { get; set; }
        public int Devoluciones { get; set; }
        public int ClienteExiste { get; set; }
        public int VendedorExiste { get; set; }
        /// <summary>
        /// Starts as an empty list, so PeriodoCerrado yields 0 without extra work. If null is
        /// assigned later, the null checks in PeriodoCerrado still cover it.
        /// </summary>
        public List<EjercicioValidezPeriodoDto> Periodos { get; set; } = new List<EjercicioValidezPeriodoDto>();
        /// <summary>
        /// Works as a two-bit sum: Periodos[0] with status exactly "C" adds 2, and Periodos[1] with
        /// "C" adds 1, so the result is always 0 to 3. For example, ["C","A"] gives 2, ["A","C"]
        /// gives 1, both "C" give 3, a single "C" gives 2, and null or empty gives 0. The string
        /// comparison is ordinal and case-sensitive, so "c" adds nothing. The value is recomputed
        /// on every read, so it follows the current list.
        /// </summary>
        public int PeriodoCerrado => (Periodos != null && Periodos.Count > 0 && Periodos[0].status == "C" ? 2 : 0) + (Periodos != null && Periodos.Count > 1 && Periodos[1].status == "C" ? 1 : 0);
    }

    /// <summary>
    /// Amounts here use decimal, unlike the double in FacturaEsperaDto, so values keep exact
    /// base-10 digits. Origen starts as "" and Renglones as an empty list, so neither is null
    /// unless null is assigned.
    /// </summary>
    public class FacturaRedondeoInputDto
    {
        public int Codempresa { get; set; }
        public int Codfactura { get; set; }
        public string Origen { get; set; } = "";
        /// <summary>
        /// Both totals default to 0m. This type does not tie them to each other or to the values in
        /// Renglones.
        /// </summary>
        public decimal TotalOriginal { get; set; }
        public decimal TotalRedondeado { get; set; }
        public List<FacturaRedondeoRenglonDto> Renglones { get; set; } = new List<FacturaRedondeoRenglonDto>();
    }

    /// <summary>
    /// Holds a Codarticulo string, an int Registro and five decimals. Nothing here computes
    /// PrecioAjustado or Centavos from the other values.
    /// </summary>
    public class FacturaRedondeoRenglonDto
    {
        public string Codarticulo { get; set; } = "";
        public int Registro { get; set; }
        public decimal Cantidad { get; set; }
        public decimal PrecioOriginal { get; set; }
        public decimal PrecioAjustado { get; set; }
        public decimal Centavos { get; set; }
    }

    /// <summary>
    /// An instance that is never filled reads as Registrado false, with Motivo "" and Filas 0.
    /// </summary>
    public class FacturaRedondeoResultDto
    {
        public bool Registrado { get; set; }
        public string Motivo { get; set; } = "";
        public int Filas { get; set; }
    }

    /// <summary>
    /// Every string defaults to "" and every amount is decimal. Compared with FacturaEsperaDto it
    /// adds members such as DescuentoAj, Montocredito, Ice, Irbp, Impuesto5, Tarifaiva5, Costo and
    /// Codarqueo, and it uses PascalCase names, so mapping between the two by name needs
    /// case-insensitive matching.
    /// </summary>
    public class FacturaRowDto
    {
        public int Codfactura { get; set; }
        public string Codcliente { get; set; } = "";
        public string Codvendedor { get; set; } = "";
        /// <summary>
        /// Fecemis and Fecvenc are non-nullable, so they hold DateTime.MinValue when never
        /// assigned.
        /// </summary>
        public DateTime Fecemis { get; set; }
        public DateTime Fecvenc { get; set; }
        public int Condpago { get; set; }
        public string Nrocontrol { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public decimal Porcdescuento { get; set; }
        public decimal Descuento { get; set; }
        public decimal DescuentoAj { get; set; }
        public decimal Subtotal { get; set; }
        public decimal Impuesto { get; set; }
        public decimal Otro { get; set; }
        public decimal Total { get; set; }
        public decimal Saldo { get; set; }
        public string Impuestostring { get; set; } = "";
        public string Ordencompra { get; set; } = "";
        public int Codempresa { get; set; }
        public string Status { get; set; } = "";
        public decimal Montocredito { get; set; }
        public decimal Exento { get; set; }
        public decimal Tarifaiva { get; set; }
        public decimal Ice { get; set; }
        public decimal Irbp { get; set; }
        public decimal Impuesto5 { get; set; }
        public decimal Tarifaiva5 { get; set; }
        public decimal Costo { get; set; }
        public string Numeroplanillaexp { get; set; } = "";
        public string Codlista { get; set; } = "";
        public int Codarqueo { get; set; }
        public string Nroautorizacion { get; set; } = "";
        public string Formadepago { get; set; } = "";
        public string Autorizado { get; set; } = "";
        public string Codcorrelativo { get; set; } = "";
        public string Ruccliente { get; set; } = "";
        public string Usuario { get; set; } = "";
    }

    /// <summary>
    /// Tabla is null until assigned, and TotalPaginas defaults to 0.
    /// </summary>
    public class FacturaTodosPaginadoResultDto
    {
        public FacturaTablaDto Tabla { get; set; }
        public int TotalPaginas { get; set; }
    }

    /// <summary>
    /// Carries three string members with no defaults, plus Codempresa and two paging ints.
    /// Paginasolicitada and Registrospagina default to 0 and are not range-checked here.
    /// </summary>
    public class FacturaTodosPaginadoBusquedaInputDto
    {
        public string Strsql { get; set; }
        public string Strsql2 { get; set; }
        public string Strsql3 { get; set; }
        public int Codempresa { get; set; }
        public int Paginasolicitada { get; set; }
        public int Registrospagina { get; set; }
    }

    /// <summary>
    /// Five path strings, each null until set. FeConfAgregarCarpetasInputDto carries the same five
    /// slots under different names, so mapping between the two cannot rely on matching names.
    /// </summary>
    public class FeConfCarpetasDto
    {
        public string d_rutacompgenerados { get; set; }
        public string d_rutacompfirmados { get; set; }
        public string d_rutacompAutorizados { get; set; }
        public string d_rutacompNoAutorizados { get; set; }
        public string d_rutacompEnviados { get; set; }
    }

    /// <summary>
    /// Every member is a string, including the port, the timeout and the SSL flag, so any numeric
    /// or boolean parsing falls to whoever reads them. FeConfEmailResponseDto keeps the same layout
    /// but replaces d_contrasena with a bool.
    /// </summary>
    public class FeConfEmailDto
    {
        public string d_servidor { get; set; }
        public string n_puerto { get; set; }
        public string n_tiempoespera { get; set; }
        public string d_remitente { get; set; }
        public string d_email { get; set; }
        public string d_contrasena { get; set; }
        public string b_usaSSL { get; set; }
    }

    public class FeConfDatosDto
    {
        public string d_NombreRazonSoc { get; set; }
        public string d_RUC { get; set; }
        public string c_ambiente { get; set; }
    }

    public class FeConfAgregarCarpetasInputDto
    {
        public string RutaComGen { get; set; }
        public string RutaComFirm { get; set; }
        public string RutaComAut { get; set; }
        public string RutaComNoAut { get; set; }
        public string RutaComEnv { get; set; }
    }

    /// <summary>
    /// Port and wait time stay strings, but the SSL flag is a short (iUsaSSL), whereas
    /// FeConfEmailDto holds b_usaSSL as a string. Moving the flag between the two types therefore
    /// needs a conversion. codempresa defaults to 0.
    /// </summary>
    public class FeConfAgregarCorreoInputDto
    {
        public string Servidor { get; set; }
        public string Puerto { get; set; }
        public string Espera { get; set; }
        public string Remitente { get; set; }
        public string EmailRemitente { get; set; }
        public string Pwd { get; set; }
        public short iUsaSSL { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Matches FeConfEmailDto, except that d_contrasena becomes TieneContrasena, which reports
    /// whether the value is present without carrying the stored string.
    /// </summary>
    public class FeConfEmailResponseDto
    {
        public string d_servidor { get; set; }
        public string n_puerto { get; set; }
        public string n_tiempoespera { get; set; }
        public string d_remitente { get; set; }
        public string d_email { get; set; }
        public bool TieneContrasena { get; set; }
        public string b_usaSSL { get; set; }
    }

    /// <summary>
    /// Documentos starts empty, so a result with no items serializes as an empty list rather than
    /// null. TraceId stays null unless set.
    /// </summary>
    public class FeDescargaLoteResultDto
    {
        public string TraceId { get; set; }
        public List<FeDescargaLoteItemDto> Documentos { get; set; } = new List<FeDescargaLoteItemDto>();
    }

    /// <summary>
    /// Pdf and Xml are byte arrays that are null by default. JSON serializers such as
    /// System.Text.Json write them as base64 strings.
    /// </summary>
    public class FeDescargaLoteItemDto
    {
        public int TipoOp { get; set; }
        public int IdDoc { get; set; }
        public string Clave { get; set; }
        public string Documento { get; set; }
        public string Estado { get; set; }
        public string Mensaje { get; set; }
        public byte[] Pdf { get; set; }
        public byte[] Xml { get; set; }
    }

    /// <summary>
    /// Pairs an int code with its string description; both take their type defaults.
    /// </summary>
    public class FeOperacionDto
    {
        public int c_tipooperacion { get; set; }
        public string d_tipooperacion { get; set; }
    }

    /// <summary>
    /// A single string member that is null until set.
    /// </summary>
    public class FeCboOperacionDto
    {
        public string TipoDoc { get; set; }
    }

    /// <summary>
    /// A wide read row with decimal IVA, aux and Total, and three nullable dates (fec,
    /// SriProximoIntento and WhatsAppUltimo) that stay null when no value exists. SriIntentosEnvio
    /// is an int that defaults to 0, and every other string member is null until set.
    /// </summary>
    public class FePendienteDto
    {
        public int TipoOp { get; set; }
        public int IdDoc { get; set; }
        public DateTime? fec { get; set; }
        public string Numdoc { get; set; }
        public string ruc { get; set; }
        public string nombre { get; set; }
        public decimal IVA { get; set; }
        public decimal aux { get; set; }
        public decimal Total { get; set; }
        public string d_tipoOp { get; set; }
        public string d_EstadoComprobante { get; set; }
        public string Mensaje { get; set; }
        public string envio { get; set; }
        public string Clave { get; set; }
        public string CorreoErrorCodigo { get; set; }
        public string CorreoErrorTexto { get; set; }
        /// <summary>
        /// Three independent bools that default to false. Nothing in this type enforces an order or
        /// a dependency among them.
        /// </summary>
        public bool SftpEntradaOk { get; set; }
        public bool SftpFirmadoOk { get; set; }
        public bool SftpAutorizadoOk { get; set; }
        public int SriIntentosEnvio { get; set; }
        public DateTime? SriProximoIntento { get; set; }
        public string OrigenProceso { get; set; }
        public DateTime? WhatsAppUltimo { get; set; }
        public string WhatsAppUsuario { get; set; }
        public string PortalXml { get; set; }
        public string PortalXmlError { get; set; }
    }

    /// <summary>
    /// fechaini and fechafin are non-nullable, so an omitted date binds as DateTime.MinValue.
    /// tipoOp is nullable, which keeps null apart from any code, 0 included. The two filters are
    /// bytes, so values above 255 cannot be represented.
    /// </summary>
    public class FePendientesSPDto
    {
        public DateTime fechaini { get; set; }
        public DateTime fechafin { get; set; }
        public int codempresa { get; set; }
        public int? tipoOp { get; set; }
        public byte filtroEnvio { get; set; }
        public byte filtroAutorizacion { get; set; }
        public bool incluirConsumidorFinal { get; set; }
    }

    /// <summary>
    /// Has the same date and codempresa members as FePendientesSPDto, plus a SqlString member that
    /// is null until set.
    /// </summary>
    public class FePendientesSqlStringDto
    {
        public DateTime fechaini { get; set; }
        public DateTime fechafin { get; set; }
        public string SqlString { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// EmailEnviado is an int rather than a bool. FechaEmision is nullable, so an unset value reads
    /// as null, while TipoOp and IdDoc default to 0.
    /// </summary>
    public class FePendienteWorkerDto
    {
        public int CodEmpresa { get; set; }
        public int TipoOp { get; set; }
        public int IdDoc { get; set; }
        public DateTime? FechaEmision { get; set; }
        public string Numdoc { get; set; }
        public string EstadoComprobante { get; set; }
        public int EmailEnviado { get; set; }
    }

    /// <summary>
    /// Wraps a single int TipoOp, which defaults to 0.
    /// </summary>
    public class FeTipoOpDto
    {
        public int TipoOp { get; set; }
    }

    /// <summary>
    /// Has the same three members, with the same names and types, as FeConfDatosDto, so the two map
    /// member by member.
    /// </summary>
    public class FeDatosDto
    {
        public string d_NombreRazonSoc { get; set; }
        public string d_RUC { get; set; }
        public string c_ambiente { get; set; }
    }

    /// <summary>
    /// Holds d_pwdfirma as a string. FeInfoResponseDto keeps d_logo and d_RutaFirma but exposes
    /// only a bool, TieneD_pwdfirma, in its place.
    /// </summary>
    public class FeInfoDto
    {
        public string d_logo { get; set; }
        public string d_RutaFirma { get; set; }
        public string d_pwdfirma { get; set; }
    }

    /// <summary>
    /// Three strings that are null until set, plus codempresa, which defaults to 0.
    /// </summary>
    public class FeUpFirmaClaveInputDto
    {
        public string rutafirma { get; set; }
        public string clave { get; set; }
        public string logo { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// piDocto is a string, while piTipoOp and piEmailEnviado are ints. psFechaAutorizacion is also
    /// a string, so formatting and parsing the date are left to the producer and the consumer.
    /// </summary>
    public class FeAgregarInputDto
    {
        public string piDocto { get; set; }
        public int piTipoOp { get; set; }
        public string psClaveAcceso { get; set; }
        public string psComprobanteId { get; set; }
        public int piEmailEnviado { get; set; }
        public string psEstadoCom { get; set; }
        public string psMsg { get; set; }
        public string psNoAutorizacion { get; set; }
        public string psNoComprobante { get; set; }
        public string psFechaAutorizacion { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Carries clave and resultado as strings; FeActualizarFechaEstadoInputDto below adds Estado
    /// alongside them.
    /// </summary>
    public class FeActualizarClaveInputDto
    {
        public string clave { get; set; }
        public string resultado { get; set; }
    }

    public class FeActualizarFechaEstadoInputDto
    {
        public string clave { get; set; }
        public string Estado { get; set; }
        public string resultado { get; set; }
    }

    /// <summary>
    /// Holds three int keys plus six strings, each null until set. Nothing here limits fase,
    /// severidad or origen to fixed values.
    /// </summary>
    public class FeAgregarLogInputDto
    {
        public int idDoc { get; set; }
        public int tipoOp { get; set; }
        public int codEmpresa { get; set; }
        public string logSRI { get; set; }
        public string fase { get; set; }
        public string severidad { get; set; }
        public string codigoSri { get; set; }
        public string origen { get; set; }
        public string claveAcceso { get; set; }
    }

    /// <summary>
    /// Carries the clave, logo and firma strings together with codempresa.
    /// </summary>
    public class FeInsertarInputDto
    {
        public string clave { get; set; }
        public string logo { get; set; }
        public string firma { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// String members start as "", so missing text reads as empty rather than null.
    /// b_contribuyenteesp, b_obligadoconta and c_ambiente are bytes, and n_tiempomaxespera is a
    /// short. f_emision is a string rather than a DateTime.
    /// </summary>
    public class FeEmisorDto
    {
        public string d_RUC { get; set; } = "";
        public string d_NombreRazonSoc { get; set; } = "";
        public string d_nombreComercial { get; set; } = "";
        public string d_dirmatriz { get; set; } = "";
        public string d_direstablecimiento { get; set; } = "";
        public string d_codestablecimiento { get; set; } = "";
        public string d_codptoemision { get; set; } = "";
        public string d_numeroespecial { get; set; } = "";
        public byte b_contribuyenteesp { get; set; }
        public byte b_obligadoconta { get; set; }
        public short n_tiempomaxespera { get; set; }
        public byte c_ambiente { get; set; }
        public string d_logo { get; set; } = "";
        public string f_emision { get; set; } = "";
        public string d_RutaFirma { get; set; } = "";
        public string d_pwdfirma { get; set; } = "";
    }

    /// <summary>
    /// Carries the same values as FeEmisorDto but under other names and types. iContEsp,
    /// iObigaConta and TiempoEspera are strings where FeEmisorDto has byte and short, and iAmbiente
    /// is a short where c_ambiente is a byte, so each of these needs a conversion when moving
    /// between the two types.
    /// </summary>
    public class FeEmisorAgregarInputDto
    {
        public int codempresa { get; set; }
        public string ruc { get; set; } = "";
        public string NomRazonSoc { get; set; } = "";
        public string NomComercial { get; set; } = "";
        public string DireccionMatriz { get; set; } = "";
        public string DirEstab { get; set; } = "";
        public string CdEstablecimiento { get; set; } = "";
        public string CodPuntEmision { get; set; } = "";
        public string iContEsp { get; set; } = "";
        public string NroEspecial { get; set; } = "";
        public string iObigaConta { get; set; } = "";
        public short iAmbiente { get; set; }
        public string sLogo { get; set; } = "";
        public string TiempoEspera { get; set; } = "";
        public string Femision { get; set; } = "";
        public string RutaFirma { get; set; } = "";
        public string pwdfirma { get; set; } = "";
    }

    /// <summary>
    /// Mirrors FeEmisorDto with the same names and types, except that d_pwdfirma is replaced by the
    /// bool Tiene_pwdfirma.
    /// </summary>
    public class FeEmisorResponseDto
    {
        public string d_RUC { get; set; } = "";
        public string d_NombreRazonSoc { get; set; } = "";
        public string d_nombreComercial { get; set; } = "";
        public string d_dirmatriz { get; set; } = "";
        public string d_direstablecimiento { get; set; } = "";
        public string d_codestablecimiento { get; set; } = "";
        public string d_codptoemision { get; set; } = "";
        public string d_numeroespecial { get; set; } = "";
        public byte b_contribuyenteesp { get; set; }
        public byte b_obligadoconta { get; set; }
        public short n_tiempomaxespera { get; set; }
        public byte c_ambiente { get; set; }
        public string d_logo { get; set; } = "";
        public string f_emision { get; set; } = "";
        public string d_RutaFirma { get; set; } = "";
        public bool Tiene_pwdfirma { get; set; }
    }

    /// <summary>
    /// Both lists start empty, unlike FacturaTablaDto, whose lists are null until set. Rows are
    /// again lists of object.
    /// </summary>
    public class FeFacturadorTablaDto
    {
        public System.Collections.Generic.List<string> Columnas { get; set; } = new System.Collections.Generic.List<string>();
        public System.Collections.Generic.List<System.Collections.Generic.List<object>> Filas { get; set; } = new System.Collections.Generic.List<System.Collections.Generic.List<object>>();
    }

    public class FeInfoResponseDto
    {
        public string d_logo { get; set; }
        public string d_RutaFirma { get; set; }
        public bool TieneD_pwdfirma { get; set; }
    }

    /// <summary>
    /// Celular, Destino and Pc are null until set, while Documentos starts as an empty list.
    /// </summary>
    public class FeWhatsAppEnvioInputDto
    {
        public string Celular { get; set; }
        public string Destino { get; set; }
        public string Pc { get; set; }
        public System.Collections.Generic.List<FeWhatsAppEnvioDocumentoDto> Documentos { get; set; } = new System.Collections.Generic.List<FeWhatsAppEnvioDocumentoDto>();
    }

    /// <summary>
    /// Total is a decimal. TipoOp and IdDoc appear with the same names and int types in
    /// FePendienteDto and FeDescargaLoteItemDto.
    /// </summary>
    public class FeWhatsAppEnvioDocumentoDto
    {
        public int TipoOp { get; set; }
        public int IdDoc { get; set; }
        public string Documento { get; set; }
        public decimal Total { get; set; }
    }

    /// <summary>
    /// Fecha is a non-nullable DateTime, so a result that is never filled carries
    /// DateTime.MinValue. Registrados defaults to 0.
    /// </summary>
    public class FeWhatsAppEnvioResultDto
    {
        public bool Success { get; set; }
        public string Code { get; set; }
        public string Error { get; set; }
        public int Registrados { get; set; }
        public string Usuario { get; set; }
        public System.DateTime Fecha { get; set; }
    }

    /// <summary>
    /// activo and esCredito default to false; the other members are strings that are null until
    /// set.
    /// </summary>
    public class FormaPagoCuentaDto
    {
        public string codtipo { get; set; }
        public string nombre { get; set; }
        public bool activo { get; set; }
        public bool esCredito { get; set; }
        public string codcuentaContable { get; set; }
        public string nombreCuenta { get; set; }
        public string origen { get; set; }
    }

    /// <summary>
    /// formas starts as an empty list, and editable defaults to false.
    /// </summary>
    public class FormaPagoCuentaListadoDto
    {
        public int codempresa { get; set; }
        public bool editable { get; set; }
        public System.Collections.Generic.List<FormaPagoCuentaDto> formas { get; set; } = new System.Collections.Generic.List<FormaPagoCuentaDto>();
    }

    public class FormaPagoCuentaItemDto
    {
        public string codtipo { get; set; }
        public string codcuentaContable { get; set; }
    }

    /// <summary>
    /// Formas starts empty, so a request that omits it carries an empty list unless null is
    /// assigned explicitly.
    /// </summary>
    public class FormaPagoCuentaGuardarInputDto
    {
        public int Codempresa { get; set; }
        public System.Collections.Generic.List<FormaPagoCuentaItemDto> Formas { get; set; } = new System.Collections.Generic.List<FormaPagoCuentaItemDto>();
    }

    /// <summary>
    /// Codtipo, Error, Code and Listado are null by default, and Actualizadas starts at 0.
    /// </summary>
    public class FormaPagoCuentaResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string Codtipo { get; set; }
        public int Actualizadas { get; set; }
        public FormaPagoCuentaListadoDto Listado { get; set; }
    }

    /// <summary>
    /// tipo is a plain int, whereas FormaPagoCboDto.Tipo is int?, so the Cbo form can carry null
    /// where this one would read 0.
    /// </summary>
    public class FormaPagoDto
    {
        public string codtipo { get; set; }
        public string nombre { get; set; }
        public int tipo { get; set; }
    }

    public class FormaPagoCboDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public int? Tipo { get; set; }
    }

    /// <summary>
    /// All seven Requiere, Afecta and Es flags default to false. Codigo, Nombre and Origen are null
    /// until set, and Orden starts at 0.
    /// </summary>
    public class FormaPagoCboCobroDto
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public int Orden { get; set; }
        public bool RequiereReferencia { get; set; }
        public bool RequiereAutorizacion { get; set; }
        public bool RequiereBanco { get; set; }
        public bool RequiereFechaCheque { get; set; }
        public bool RequiereAdjunto { get; set; }
        public bool AfectaArqueoEfectivo { get; set; }
        public bool EsCredito { get; set; }
        public string Origen { get; set; }
    }

    /// <summary>
    /// Cabecera is null by default while Detalles starts empty. EsModificacion and
    /// CodFormulaExistente are separate members, and this type does not tie them together.
    /// </summary>
    public class FormulaAtomicoInputDto
    {
        public bool EsModificacion { get; set; }
        public int Codempresa { get; set; }
        public int CodFormulaExistente { get; set; }
        public FormulaAgregarInputDto Cabecera { get; set; }
        public System.Collections.Generic.List<DetalleFormulaDto> Detalles { get; set; } = new System.Collections.Generic.List<DetalleFormulaDto>();
    }

    /// <summary>
    /// Adds Retryable, PasoQueFallo and TraceId to the Success/Error/Code trio. CodFormulaAsignado
    /// defaults to 0 and Retryable to false.
    /// </summary>
    public class FormulaAtomicoResultDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public string Code { get; set; }
        public string TraceId { get; set; }
        public bool Retryable { get; set; }
        public string PasoQueFallo { get; set; }
        public int CodFormulaAsignado { get; set; }
    }

    /// <summary>
    /// Quantities and costs are double. fecemis is a non-nullable DateTime, so it holds
    /// DateTime.MinValue when unset.
    /// </summary>
    public class FormulaDto
    {
        public int codFormula { get; set; }
        public string codcliente { get; set; }
        public DateTime fecemis { get; set; }
        public string descripcion { get; set; }
        public string codtipoajusteentrada { get; set; }
        public string codtipoajustesalida { get; set; }
        public int codajuste { get; set; }
        public string status { get; set; }
        public string codarticulo { get; set; }
        public double cantidadprod { get; set; }
        public double costouni { get; set; }
        public double costototal { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Has the same members as FormulaDto except status, in a different order. codFormula is an int
    /// that defaults to 0.
    /// </summary>
    public class FormulaAgregarInputDto
    {
        public int codFormula { get; set; }
        public DateTime fecemis { get; set; }
        public string descripcion { get; set; }
        public int codempresa { get; set; }
        public string codtipoajusteentrada { get; set; }
        public string codtipoajustesalida { get; set; }
        public int codajuste { get; set; }
        public string codarticulo { get; set; }
        public double cantidadprod { get; set; }
        public double costouni { get; set; }
        public double costototal { get; set; }
        public string codcliente { get; set; }
    }

    /// <summary>
    /// Has the same two int members as FacturaPosicionDto.
    /// </summary>
    public class FormulaPosicionDto
    {
        public int Pagina { get; set; }
        public int Fila { get; set; }
    }
}
