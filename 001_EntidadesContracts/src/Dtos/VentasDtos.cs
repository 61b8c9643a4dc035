/*
 * Data contracts for sales work: reading registered and emitted sales, registering a sale,
 * creating missing articles, reconciling a pasted SRI report, loading XML from a ZIP, reading
 * PDFs, ingesting access keys and analysing withholdings. The classes hold only properties; the
 * one computed member is success on the sale registration result, derived from codfactura. Most
 * flows pair an input DTO with a result DTO of counters plus a motivo string. Many strings and
 * lists default to empty values, but some, such as motivo on IngestaVentaResultDto, have no
 * initializer and stay null until set.
 */
using System;
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// fechaCierre is nullable, so it can be absent, while idCierre and numerocomprobante default
    /// to 0 and the string fields to null.
    /// </summary>
    public class VentaVentanillaConsultaDetalleDto
    {
        public VentaVentanillaConsultaFilaDto Cabecera { get; set; }
        public int idCierre { get; set; }
        public DateTime? fechaCierre { get; set; }
        public string estadoCierre { get; set; }
        public string cajero { get; set; }
        public int numerocomprobante { get; set; }
    }

    /// <summary>Una venta de Ventas_rapidas_core con su fila SRI (sri_venta) fusionada.</summary>
    public class VentaEmitidaDto
    {
        /// <summary>
        /// Lowercase names with the source column in trailing comments; numbers default to 0 and
        /// strings to null, except origenEmision, which starts empty.
        /// </summary>
        public int id { get; set; }                  // IdVenta
        public int codempresa { get; set; }
        public string claveacceso { get; set; }
        public string tipoComprobante { get; set; }  // TipoComprobante
        public string documento { get; set; }        // NroFactura
        public string rucCliente { get; set; }
        public string nombreCliente { get; set; }
        public DateTime fecemis { get; set; }
        /// <summary>
        /// Amounts here are double, unlike the decimal amounts of the reconciliation DTOs below, so
        /// moving a value between them needs an explicit conversion.
        /// </summary>
        public double subtotal { get; set; }
        public double iva { get; set; }              // IVA
        public double total { get; set; }
        public string formaPago { get; set; }
        public string docModificado { get; set; }
        public string estado { get; set; }           // AUTORIZADO | NO AUTORIZADO | ERROR
        public string motivo { get; set; }           // MotivoSRI
        public int codfactura { get; set; }          // AdFacturaId (0 si no)
        public string origenEmision { get; set; } = ""; // ampliacion5/sri_venta
    }

    /// <summary>
    /// Counters from ingesting XML; motivo has no initializer, so it is null unless set, unlike
    /// motivo on the download result.
    /// </summary>
    public class IngestaVentaResultDto
    {
        public int archivos { get; set; }            // XMLs recibidos
        public int insertados { get; set; }          // nuevos
        public int duplicados { get; set; }          // ya estaban
        public int errores { get; set; }             // fallaron el parseo
        public string motivo { get; set; }
    }

    /// <summary>
    /// conjunto defaults to "EMITIDOS", and anio, mes and dia default to 0 when a caller leaves
    /// them out.
    /// </summary>
    public class DescargaEmitidosInputDto
    {
        public int codempresa { get; set; }
        public string ruc { get; set; } = "";        // RUC del emisor (para nombrar el lote)
        public string sriPassword { get; set; } = ""; // clave SRI
        public string conjunto { get; set; } = "EMITIDOS";
        public int anio { get; set; }
        public int mes { get; set; }
        public int dia { get; set; }
        public bool incluirPdf { get; set; }
    }

    public class DescargaEmitidosResultDto
    {
        /// <summary>
        /// Availability is kept apart from the counts: all counters at 0 with disponible true and
        /// all at 0 with disponible false are two distinct results.
        /// </summary>
        public bool disponible { get; set; }
        public int archivos { get; set; }
        public int insertados { get; set; }
        public int duplicados { get; set; }
        public int errores { get; set; }
        public string motivo { get; set; } = "";
    }

    // ============================ ESCRITURA DE VENTA ============================
    // Registra una venta en Ventas_rapidas_core + AD_Factura + detalle + inventario.
    public class RegistrarVentaInputDto
    {
        /// <summary>
        /// The three flags are independent booleans, so inventory, receivable and entry generation
        /// can be requested in any combination; modoLineas and IdempotencyKey default to empty
        /// strings.
        /// </summary>
        public int id { get; set; }                            // Ventas_rapidas_core.IdVenta
        public int codempresa { get; set; }
        public bool afectarInventario { get; set; }
        public bool generarCxC { get; set; }
        public bool generarAsiento { get; set; }               // espejo de Ventas AD_Factura.tipo (0/1)
        public string modoLineas { get; set; } = "";           // REAL | AGRUPADO (opcional)
        public string IdempotencyKey { get; set; } = "";
    }

    public class RegistrarVentaResultDto
    {
        public int codfactura { get; set; }                    // AD_Factura.Codfactura (0 = fallo)
        /// <summary>
        /// estado is a string, not an enum, so the type does not reject values outside the three
        /// named in its comment.
        /// </summary>
        public string estado { get; set; } = "";               // NUEVA | DUPLICADA | ERROR
        public string motivo { get; set; }
        /// <summary>
        /// motivo and advertencia have no initializer, so both are null until set.
        /// </summary>
        public string advertencia { get; set; }                // p. ej. generó pero no afectó inventario
        // Estado del asiento en core_local (espejo 1:1 de Ventas tipo 0|1|2). OPCIONAL/aditivo:
        // relevante sólo cuando codfactura>0 y se pidió generarAsiento. V=servido inline;
        // P=pendiente (cola del VPS); F=error terminal. Default = "sin asiento pedido/servido"
        // → contrato retrocompatible (consumidores viejos ignoran estos campos).
        public bool asientoOk { get; set; } = false;           // se generó el asiento en este intento
        public string asientoMotivo { get; set; }              // motivo corto cuando NO asientoOk y SÍ pendiente
        public bool asientoPendiente { get; set; } = false;    // se encoló (tipo=2) para reintento async
        public long contabilizacionPendienteId { get; set; } = 0; // id de la fila en contabilizacion_evento_pendiente (tipo=2)
        /// <summary>
        /// Read-only and derived only from codfactura. codfactura 0 gives false and 1523 gives
        /// true, whatever estado or the asiento fields hold, so a sale whose entry was queued as
        /// pending still reports success.
        /// </summary>
        public bool success { get { return this.codfactura > 0; } }
    }
    // =========================== FIN ESCRITURA DE VENTA =========================

    // ==================== CATÁLOGO DE ARTÍCULOS DE VENTA ====================
    public class ArticuloFaltanteVentaDto
    {
        /// <summary>
        /// documentos is an int count, not a collection of documents.
        /// </summary>
        public string codigoorigen { get; set; }     // DetalleProductoStock.CodigoOrigen
        public string descripcion { get; set; }
        public int documentos { get; set; }
    }

    public class ArticuloHomologVentaDto
    {
        public int codempresa { get; set; }
        public string codigoorigen { get; set; }
        public string codarticulo { get; set; }
        public string descripcion { get; set; }
        public int creado { get; set; }
    }

    public class CatalogoItemVentaDto
    {
        public string codigo { get; set; }
        public string nombre { get; set; }
    }

    public class CatalogosCreacionVentaDto
    {
        /// <summary>
        /// All three lists start empty, so a result with no catalog rows exposes three empty lists
        /// instead of null.
        /// </summary>
        public List<CatalogoItemVentaDto> grupos { get; set; } = new List<CatalogoItemVentaDto>();
        public List<CatalogoItemVentaDto> medidas { get; set; } = new List<CatalogoItemVentaDto>();
        public List<CatalogoItemVentaDto> impuestos { get; set; } = new List<CatalogoItemVentaDto>();
    }

    public class CrearArticuloVentaInputDto
    {
        /// <summary>
        /// None of the string fields, codigoorigen included, has an initializer, so each is null
        /// until set.
        /// </summary>
        public int codempresa { get; set; }
        public string codigoorigen { get; set; }
        public string nombre { get; set; }
        public string codgrupo { get; set; }
        public string codmedida { get; set; }
        public string codimp { get; set; }
        public string tipoarticulo { get; set; }
    }

    public class CrearArticuloVentaResultDto
    {
        /// <summary>
        /// Neither field has a default, so both are null until set.
        /// </summary>
        public string codarticulo { get; set; }
        public string motivo { get; set; }
    }

    // ============================ CUADRE DE EMITIDOS ============================
    // Cruza el reporte SRI (texto pegado) contra lo registrado.
    public class CuadreEmitidosInputDto
    {
        public int codempresa { get; set; }
        /// <summary>
        /// reporteTxt holds the whole pasted report as a single string and defaults to empty, not
        /// null.
        /// </summary>
        public string reporteTxt { get; set; } = "";
    }

    public class CuadreItemDto
    {
        public string tipo { get; set; } = "";
        public string comprobante { get; set; } = "";
        public string serie { get; set; } = "";
        public string clave { get; set; } = "";
        public string fechaEmision { get; set; } = "";
        public string estado { get; set; } = "";
        public decimal importeSri { get; set; }
        /// <summary>
        /// tieneImporte tells a row with no amount apart from one whose amount is zero, since
        /// importeSri reads 0 in both cases.
        /// </summary>
        public bool tieneImporte { get; set; }
        public decimal totalRegistrado { get; set; }
    }

    public class CuadreTipoResumenDto
    {
        public string tipo { get; set; } = "";
        public string tabla { get; set; } = "";
        public int conteoSri { get; set; }
        public int conteoRegistrado { get; set; }
        public decimal totalSri { get; set; }        // suma del reporte en el corte
        public decimal totalRegistrado { get; set; }
        /// <summary>
        /// Example: totalSri 1500.00 and totalRegistrado 1480.50 give diferencia 19.50; a negative
        /// value means more was registered than reported.
        /// </summary>
        public decimal diferencia { get; set; }      // total_sri - total_registrado
        public int faltan { get; set; }
        public int difMonto { get; set; }            // sólo para tipos comparables por monto
        public bool importeComparable { get; set; }  // true para FACTURA; false para RETENCION
    }

    public class CuadreEmitidosResultDto
    {
        /// <summary>
        /// Both lists start empty, so a result with only filas and motivo set still exposes empty
        /// lists.
        /// </summary>
        public int filas { get; set; }
        public string motivo { get; set; } = "";
        public List<CuadreTipoResumenDto> resumen { get; set; } = new List<CuadreTipoResumenDto>();
        public List<CuadreItemDto> detalle { get; set; } = new List<CuadreItemDto>();
    }

    // =============================== ZIP DE XML ===============================
    public class LoteZipDocumentoDto
    {
        public int id { get; set; }                  // staging
        public string tipoComprobante { get; set; } = "";
        public string documento { get; set; } = "";
        public DateTime fechaEmision { get; set; }
        public string estado { get; set; } = "";     // AUTORIZADO | regla no cumplida
    }

    public class LoteZipIngresarInputDto
    {
        public int codempresa { get; set; }
        public string nombre { get; set; } = "";
        // El ZIP completo, en base64 del lado del cliente.
        public string zipBase64 { get; set; } = "";
    }

    public class LoteZipIngresarResultDto
    {
        /// <summary>
        /// Each counter is an independent int; the type does not force them to add up to
        /// entradasZip or xmlLeidos.
        /// </summary>
        public int entradasZip { get; set; }         // entradas .xml en el ZIP
        public int xmlLeidos { get; set; }           // RootElement comprobante
        public int omitidos { get; set; }            // anulados/no autorizados
        public int insertados { get; set; }
        public int duplicados { get; set; }          // repetidos dentro del ZIP
        public int errores { get; set; }             // no se pudieron parsear
        public int yaRegistrados { get; set; }       // factura ya en AD_Factura, sin guardar
        public int retenciones { get; set; }         // autorizadas, no vinculadas por esta vía
        public int otrosTipos { get; set; }          // NC, GR, LC... se omiten por regla
        public string motivo { get; set; } = "";
        /// <summary>
        /// documentos starts empty; each entry carries the staging id, type, number, issue date and
        /// status of one XML.
        /// </summary>
        public List<LoteZipDocumentoDto> documentos { get; set; } = new List<LoteZipDocumentoDto>();
    }

    public class LoteZipRegistrarInputDto
    {
        public int codempresa { get; set; }
        /// <summary>
        /// Carries the same three flags and modoLineas as RegistrarVentaInputDto, but with a list
        /// of ids instead of one id and no IdempotencyKey.
        /// </summary>
        public List<int> ids { get; set; } = new List<int>();
        public bool afectarInventario { get; set; }
        public bool generarCxC { get; set; }
        public bool generarAsiento { get; set; }
        public string modoLineas { get; set; } = "";
    }

    public class LoteZipItemResultDto
    {
        public int id { get; set; }
        public string tipoComprobante { get; set; } = "";
        public string documento { get; set; } = "";
        public string estadoSri { get; set; } = "";
        public bool registrado { get; set; }
        public int codigo { get; set; }              // AdFacturaId si se registró
        /// <summary>
        /// motivo and advertencia both default to empty strings, so an item can carry a warning
        /// even when registrado is true.
        /// </summary>
        public string motivo { get; set; } = "";
        public string advertencia { get; set; } = "";
        /// <summary>
        /// autorizadoSri and the asiento fields are reported per item, so one batch can mix
        /// authorized and unauthorized documents with different entry results.
        /// </summary>
        public bool autorizadoSri { get; set; }      // → cuenta 1310 SRI en el asiento
        public bool asientoOk { get; set; }
        public string asientoMotivo { get; set; } = "";
    }

    public class LoteZipRegistrarResultDto
    {
        public int registrados { get; set; }
        public int sinAutorizacion { get; set; }     // a 1440/1430, sin 1310 SRI
        public int fallidos { get; set; }
        public List<LoteZipItemResultDto> items { get; set; } = new List<LoteZipItemResultDto>();
    }

    // ============================== LECTOR PDF ==============================
    // Valida PDFs del SRI contra lo registrado en SQL.
    // Los PDFs viajan en base64 dentro del JSON.
    public class PdfArchivoDto
    {
        public string nombre { get; set; } = "";
        /// <summary>
        /// The whole file travels as base64 text inside the request; it defaults to an empty
        /// string.
        /// </summary>
        public string contenidoBase64 { get; set; } = "";
    }

    public class LeerPdfInputDto
    {
        public int codempresa { get; set; }
        public List<PdfArchivoDto> archivos { get; set; } = new List<PdfArchivoDto>();
    }

    public class LeerPdfItemDto
    {
        public string nombre { get; set; } = "";
        public bool validacionOk { get; set; }
        /// <summary>
        /// nivel starts as "FALLO", so an item whose level is never set reads as a failure rather
        /// than as empty.
        /// </summary>
        public string nivel { get; set; } = "FALLO";     // N1 = idéntico | N2 = atento | FALLO
        public string clave { get; set; } = "";          // clave de acceso 49d
        public string dudosos { get; set; } = "";        // dígitos ambiguos rellenados por estructura EC
        public string mensaje { get; set; } = "";
    }

    // Totales de una pasada.
    public class LeerPdfResultDto
    {
        public int archivos { get; set; }
        public int n1 { get; set; }
        public int n2 { get; set; }
        public int revisar { get; set; }
        public int fallos { get; set; }
        public int insertados { get; set; }              // solo con empresa (guarda en staging)
        public int duplicados { get; set; }
        public int errores { get; set; }
        public string motivo { get; set; } = "";
        public List<LeerPdfItemDto> detalle { get; set; } = new List<LeerPdfItemDto>();
    }

    // =============================== INGESTA SRI ===============================
    // Recibe claves de acceso y descarga/parsea/guarda los comprobantes en staging.
    public class IngerirClavesInputDto
    {
        public int codempresa { get; set; }
        /// <summary>
        /// claves starts empty; each access key is a plain string, and the type applies no length
        /// or digit check.
        /// </summary>
        public List<string> claves { get; set; } = new List<string>();
    }

    public class IngerirClavesResultDto
    {
        public int solicitadas { get; set; }
        public int n1Obtenidos { get; set; }             // el SRI entregó el XML firmado
        public int insertados { get; set; }
        public int duplicados { get; set; }
        public int errores { get; set; }
        public string motivo { get; set; } = "";
        /// <summary>
        /// clavesSinXml names individual keys, while the other fields are only counts.
        /// </summary>
        public List<string> clavesSinXml { get; set; } = new List<string>();
    }
    // =========================== FIN INGESTA SRI ===========================

    // ============================ RETENCIONES SRI ============================
    public class RetencionSriAnalisisDto
    {
        /// <summary>
        /// Analysis of one withholding document: the boolean flags report what was found and which
        /// actions are allowed, while documentos and lineas hold the per-document links and the
        /// per-line amounts.
        /// </summary>
        public int id { get; set; }
        public int codempresa { get; set; }
        public DateTime fechaEmision { get; set; }
        public bool clienteEncontrado { get; set; }
        public bool facturaEncontrada { get; set; }
        public bool conceptosCompletos { get; set; }
        /// <summary>
        /// esMultiFactura, together with documentosSustento and documentos, lets one withholding
        /// refer to several supporting documents.
        /// </summary>
        public bool esMultiFactura { get; set; }
        public List<string> documentosSustento { get; set; } = new List<string>();
        public List<RetencionSriDocumentoDto> documentos { get; set; } = new List<RetencionSriDocumentoDto>();
        public bool periodoCerrado { get; set; }
        public bool periodoConfigurado { get; set; }
        /// <summary>
        /// modoEmpresa defaults to "TEMPORAL", the same default as modo in
        /// RetencionSriConfiguracionDto.
        /// </summary>
        public string modoEmpresa { get; set; } = "TEMPORAL";
        public int anioPeriodo { get; set; }
        public int mesPeriodo { get; set; }
        public bool puedeRegistrar { get; set; }
        public bool puedeReabrirPeriodo { get; set; }
        public bool puedeCrearConcepto { get; set; }
        public bool puedeVincularFactura { get; set; }
        public bool requiereRevision { get; set; }
        public List<string> conceptosFaltantes { get; set; } = new List<string>();
        public List<RetencionSriLineaDto> lineas { get; set; } = new List<RetencionSriLineaDto>();
        public bool contabilizacionPendiente { get; set; }
        public int codRetencionRegistrada { get; set; }
        public string estado { get; set; } = "";
        public string motivo { get; set; } = "";
        public string claveacceso { get; set; } = "";
        public string documentoRetencion { get; set; } = "";
        public string rucCliente { get; set; } = "";
        public string nombreCliente { get; set; } = "";
        public string codcliente { get; set; } = "";
    }

    public class RetencionSriDocumentoDto
    {
        public string numDocSustento { get; set; } = "";
        public int codfactura { get; set; }
        public bool vinculoManual { get; set; }
        public string estado { get; set; } = "";
        public string motivo { get; set; } = "";
        /// <summary>
        /// candidatas lists possible invoices for one supporting document and starts empty.
        /// </summary>
        public List<RetencionSriFacturaCandidataDto> candidatas { get; set; } = new List<RetencionSriFacturaCandidataDto>();
    }

    public class RetencionSriFacturaCandidataDto
    {
        public int codfactura { get; set; }
        public string documento { get; set; } = "";
        public DateTime fecha { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
    }

    public class RetencionSriLineaDto
    {
        public int codfactura { get; set; }
        public string codigoSri { get; set; } = "";
        public string tipoRetencion { get; set; } = "";
        public string codconcepto { get; set; } = "";
        /// <summary>
        /// No relation among baseImponible, porcentaje and valorRetenido is computed or enforced
        /// here; all three are stored as given.
        /// </summary>
        public double baseImponible { get; set; }
        public double porcentaje { get; set; }
        public double valorRetenido { get; set; }
        public string numDocSustento { get; set; } = "";
    }

    public class RetencionSriLoteResultDto
    {
        public int revisadas { get; set; }
        public int registradas { get; set; }
        public int pendientes { get; set; }
        public int errores { get; set; }
        public string motivo { get; set; } = "";
    }

    public class RetencionSriConfiguracionDto
    {
        public int codempresa { get; set; }
        public string modo { get; set; } = "TEMPORAL";
        /// <summary>
        /// generarAsiento and activo start true, so a new instance requests entries and is active
        /// unless set otherwise.
        /// </summary>
        public bool generarAsiento { get; set; } = true;
        public bool activo { get; set; } = true;
        public DateTime fechaActualizacion { get; set; }
        public string usuarioActualizacion { get; set; } = "";
        public string IdempotencyKey { get; set; } = "";
    }

    public class RetencionSriVinculoFacturaInputDto
    {
        public int codempresa { get; set; }
        public int stagingId { get; set; }
        public string numDocSustento { get; set; } = "";
        public int codfactura { get; set; }
        public string IdempotencyKey { get; set; } = "";
    }

    public class RetencionSriReintentarContabilizacionInputDto
    {
        public int codempresa { get; set; }
        public int stagingId { get; set; }
        /// <summary>
        /// Like the configuration and link inputs, this carries an IdempotencyKey that defaults to
        /// an empty string.
        /// </summary>
        public string IdempotencyKey { get; set; } = "";
    }

    public class RetencionReabrirPeriodoInputDto
    {
        public int codempresa { get; set; }
        public int anio { get; set; }
        /// <summary>
        /// Only anio selects the period here; there is no month field.
        /// </summary>
        public string motivo { get; set; } = "";
    }

    // ========================= FIN RETENCIONES SRI =========================
}
