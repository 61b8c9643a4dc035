using System;
using System.ComponentModel.DataAnnotations;

namespace Entidades.Contracts.Dtos
{
    /// <summary>
    /// Una serie/lote/caducidad por unidad de stock de una línea de compra
    /// (SC_COMPRA_SERIE).
    /// </summary>
    public class CompraSerieDto
    {
        public int codcompra { get; set; }
        public string codarticulo { get; set; } = "";
        public string serie { get; set; } = "";
        /// <summary>YYYY-MM-DD — "" si no trae caducidad.</summary>
        public string caducidad { get; set; } = "";
        public double stock { get; set; }
        public int registro { get; set; }
        public int codfactura { get; set; }
        public int codempresa { get; set; }
        /// <summary>Modelo mapeado a SC_COMPRA_SERIE.MODELO; "" si no aplica.</summary>
        public string modelo { get; set; } = "";
    }

    /// <summary>
    /// Alta manual de una fila de SC_COMPRA_SERIE.
    /// </summary>
    public class CompraSerieAgregarInputDto
    {
        public int codcompra { get; set; }
        public string codarticulo { get; set; } = "";
        /// <summary>maxLength 1000 = ancho del campo SERIE.</summary>
        [MaxLength(1000)]
        public string serie { get; set; } = "";
        /// <summary>YYYY-MM-DD; "" cuando el artículo no maneja caducidad.</summary>
        public string caducidad { get; set; } = "";
        public double stock { get; set; }
        public int registro { get; set; }
        public int codfactura { get; set; }
        /// <summary>Modelo; "" en el caso normal.</summary>
        public string modelo { get; set; } = "";
        /// <summary>Empresa de la compra.</summary>
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Modificación de la factura de una fila de SC_COMPRA_SERIE por su registro;
    /// codempresa acota la empresa de la fila.
    /// </summary>
    public class CompraSerieModificarFacturaInputDto
    {
        public int registro { get; set; }
        public int codempresa { get; set; }
        public int codcompra { get; set; }
        public int codfactura { get; set; }
        [MaxLength(13)]
        public string codarticulo { get; set; } = "";
    }

    /// <summary>
    /// Actualiza SC_COMPRA_SERIE.CODFACTURA identificando las filas por el random del cliente.
    /// </summary>
    public class CompraSerieModificarFacturaRandomInputDto
    {
        public int codfactura { get; set; }
        /// <summary>random generado por el cliente.</summary>
        public int random { get; set; }
        public int codempresa { get; set; }
    }

    /// <summary>
    /// Borrador de provisión de una factura XML (prov_compra_xml).
    /// numerocomprobante/codprovision valen 0 antes del procesamiento.
    /// </summary>
    public class ProvisionBorradorDto
    {
        public int idborrador { get; set; }
        public int codempresa { get; set; }
        public string claveacceso { get; set; }
        public string codproveedor { get; set; }
        /// <summary>Nombre del proveedor; vacío si el XML apunta a un RUC no catalogado.</summary>
        public string nomProveedor { get; set; }
        public string documento { get; set; }
        public DateTime fecemis { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double impuesto5 { get; set; }
        public double impuesto8 { get; set; }
        public double ice { get; set; }
        public double total { get; set; }
        public string estado { get; set; }
        public string motivo { get; set; }
        public int codprovision { get; set; }
        public int numerocomprobante { get; set; }
        public string modoProcesamiento { get; set; }
        public string snapshotHash { get; set; }
        public bool cuadreValido { get; set; }
        public bool periodoValido { get; set; }
        public string revisionEstado { get; set; }
        public bool esNotaCredito { get; set; }
        public string destinoOriginal { get; set; }
        public int idOriginal { get; set; }
        public string facturaOriginal { get; set; }
        public int codcompraRegistrada { get; set; }
        public int historicoCompras { get; set; }
        public int historicoProvisiones { get; set; }
        public string destinoSugerido { get; set; }
    }

    /// <summary>
    /// Una línea del asiento que se va a contabilizar al confirmar (display-only).
    /// </summary>
    public class BorradorAsientoLineaDto
    {
        public int registro { get; set; }
        public string codcuenta { get; set; }
        public string descripcion { get; set; }
        public double debe { get; set; }
        public double haber { get; set; }
        public string codcentro { get; set; }
        /// <summary>Nombre de la cuenta; vacío si la cuenta no está en el
        /// PUC de la empresa.</summary>
        public string nombrecuenta { get; set; }
    }

    /// <summary>
    /// Una línea del detalle fiscal de un borrador (prov_compra_xml_detalle).
    /// </summary>
    public class BorradorDetalleLineaDto
    {
        public int registro { get; set; }
        public string codcuenta { get; set; }
        public string codcentro { get; set; }
        public string tarifaIva { get; set; }
        public double valor { get; set; }
        public double valorIva { get; set; }
        public int siIva { get; set; }
    }

    /// <summary>
    /// Una línea de artículo de un borrador (prov_compra_xml_articulo).
    /// </summary>
    public class BorradorArticuloLineaDto
    {
        public int registro { get; set; }
        public string codigoPrincipal { get; set; }
        public string codigoAuxiliar { get; set; }
        public string descripcion { get; set; }
        public double baseImponible { get; set; }
        public string tarifaIva { get; set; }
        /// <summary>Cuenta de egreso resuelta al ingestar; "" si quedó sin resolver.</summary>
        public string codcuenta { get; set; }
        public string codcentro { get; set; }
        public string criterioMatch { get; set; }
    }

    /// <summary>
    /// Shape unificado de la revisión del borrador (borrador + detalle + artículos +
    /// asiento).
    /// </summary>
    public class CompraXmlRevisionDto
    {
        public ProvisionBorradorDto borrador { get; set; }
        public BorradorDetalleLineaDto[] detalle { get; set; }
        public BorradorArticuloLineaDto[] articulos { get; set; }
        public BorradorAsientoLineaDto[] asiento { get; set; }
        public string snapshotHash { get; set; }
        public bool cuadreValido { get; set; }
        public bool periodoValido { get; set; }
        public bool requiereRevisionVisual { get; set; }
    }

    /// <summary>
    /// Input de la confirmación de borrador — bit explícito <c>revisionVisualAprobada</c>
    /// + snapshotHash para que el server verifique que el XML no cambió.
    /// </summary>
    public class ConfirmarBorradorInputDto
    {
        public string snapshotHash { get; set; }
        public bool revisionVisualAprobada { get; set; }
    }

    /// <summary>
    /// Una fila de prov_compra_xml_articulo_cuenta (mapeo código proveedor → artículo →
    /// cuenta contable).
    /// </summary>
    public class ArticuloProvCuentaDto
    {
        public int codempresa { get; set; }
        public string codproveedor { get; set; }
        public string codigoprov { get; set; }
        public string codigoPrincipal { get; set; }
        public string codigoAuxiliar { get; set; }
        public string descripcion { get; set; }
        public string codcuenta { get; set; }
        public string codcentro { get; set; }
        public int siIVA { get; set; }
        /// <summary>Nombre de la cuenta; vacío si la cuenta no existe en el PUC de la empresa.</summary>
        public string nombrecuenta { get; set; }
        public string codconceptoRenta { get; set; }
        public string codconceptoIva { get; set; }
    }

    /// <summary>
    /// Ítem de proveedor sin artículo mapeado detectado en una factura XML
    /// (prov_compra_xml_faltante).
    /// </summary>
    public class ArticuloProvFaltanteDto
    {
        public int codempresa { get; set; }
        public string codproveedor { get; set; }
        public string nomProveedor { get; set; }
        public string codigoprov { get; set; }
        public string codigoPrincipal { get; set; }
        public string codigoAuxiliar { get; set; }
        public string descripcion { get; set; }
        public double tarifa { get; set; }
        public string claveacceso { get; set; }
        public DateTime fechadeteccion { get; set; }
    }

    /// <summary>
    /// Configuración de la ingesta de facturas XML por empresa (prov_compra_xml_config).
    /// </summary>
    public class CompraXmlConfigDto
    {
        public int codempresa { get; set; }
        public bool procesarAutomatico { get; set; }
        public bool registroDirecto { get; set; }
        public bool ingestaCarpeta { get; set; }
        public string rutaCarpeta { get; set; }
        public bool activo { get; set; }
        public string modoProcesamiento { get; set; }
        /// <summary>prov_compra_xml_config.nc_provision_automatica; null en filas sin configurar.</summary>
        public Nullable<bool> ncProvisionAutomatica { get; set; }
        /// <summary>"EXISTENTE" | "INVENTARIO" (prov_compra_xml_config.nc_compra_modo).</summary>
        public string ncCompraModo { get; set; }
    }

    /// <summary>
    /// Resultado de la confirmación de un borrador.
    /// </summary>
    public class ConfirmarBorradorResultDto
    {
        public int codprovision { get; set; }
        public int numerocomprobante { get; set; }
        public string motivo { get; set; }
        /// <summary>Código de la retención emitida; 0 = sin emisión.</summary>
        public int codretencion { get; set; }
        /// <summary>Número de la retención emitida; "" sin emisión (codretencion = 0).</summary>
        public string nroretencion { get; set; }
        /// <summary>Total retenido; 0 = sin emisión (codretencion = 0).</summary>
        public double totalretenido { get; set; }
    }

    /// <summary>
    /// Contador de artículos ya mapeados a la cuenta y de proveedores distintos
    /// que ya usan ese mapeo.
    /// </summary>
    public class ResumenCuentaDto
    {
        public int articulos { get; set; }
        public int proveedores { get; set; }
    }

    /// <summary>
    /// Resultado del escaneo de carpeta, desglosado por estado.
    /// </summary>
    public class ProcesarResultDto
    {
        public int procesadas { get; set; }
        public int borradores { get; set; }
        public int faltantes { get; set; }
        public int errores { get; set; }
        public string motivo { get; set; }
    }

    /// <summary>
    /// Input de la decisión de usuario "no revisar este XML".
    /// </summary>
    public class CompraXmlNoCorrespondeInputDto
    {
        public string Motivo { get; set; } = "";
    }

    /// <summary>
    /// Resultado de la decisión "no revisar"; YaEstaba true si el borrador ya estaba
    /// clasificado como NO_CORRESP (idempotente).
    /// </summary>
    public class CompraXmlNoCorrespondeResultDto
    {
        /// <summary>Código de estado literal de un borrador clasificado como "no corresponde".</summary>
        public const string EstadoNoCorresponde = "NO_CORRESP";

        public int Idborrador { get; set; }
        /// <summary>El estado final de la fila. EstadoPrevio lleva el valor anterior cuando
        /// YaEstaba es true.</summary>
        public string Estado { get; set; } = "";
        public string EstadoPrevio { get; set; } = "";
        public string Usuario { get; set; } = "";
        public DateTime? Fecha { get; set; }
        public string Motivo { get; set; } = "";
        public bool YaEstaba { get; set; }
    }

    /// <summary>
    /// Input del cierre de decisión de una nota de crédito XML. Modo = qué hace el
    /// inventario ("DESCUENTO" | "INVENTARIO"); Lineas = la cantidad recibida
    /// declarada por ítem.
    /// </summary>
    public class CompraXmlDecidirInputDto
    {
        public const string ModoDescuento = "DESCUENTO";
        public const string ModoInventario = "INVENTARIO";

        /// <summary>"DESCUENTO" | "INVENTARIO".</summary>
        public string Modo { get; set; } = "";
        /// <summary>Un elemento por ítem que declara la cantidad recibida:
        /// Renglonorigen = renglón de la línea en el documento;
        /// Cantidad = la recibida por el operador.</summary>
        public System.Collections.Generic.List<CompraXmlDecidirLineaDto> Lineas { get; set; } = new System.Collections.Generic.List<CompraXmlDecidirLineaDto>();
    }

    public class CompraXmlDecidirLineaDto
    {
        public int Renglonorigen { get; set; }
        public decimal Cantidad { get; set; }
    }

    /// <summary>
    /// Resultado del cierre de decisión. Registrado false = el documento no pudo
    /// registrarse (Motivo detalla cuál). Coddevolucioncompra/Codnotacredito valen 0 si no se
    /// llegó a generar. ContabilizacionPendiente true = la contabilización quedó pendiente.
    /// </summary>
    public class CompraXmlDecidirResultDto
    {
        public bool Registrado { get; set; }
        public string Motivo { get; set; } = "";
        public int Coddevolucioncompra { get; set; }
        public int Codnotacredito { get; set; }
        public bool ContabilizacionPendiente { get; set; }
        public string Modo { get; set; } = "";
    }

    /// <summary>
    /// Input del vínculo de un comprobante XML con una provisión.
    /// </summary>
    public class CompraXmlVincularProvisionInputDto
    {
        /// <summary>prov_compra_xml.codprovision a vincular.
        /// &gt;0 obligatorio.</summary>
        public int Codprovision { get; set; }
    }

    /// <summary>
    /// Presentación read-only de la NC recibida con documento modificado y
    /// del documento que el cierre de decisión registraría.
    /// </summary>
    public class CompraXmlNcRecibidaDto
    {
        public int Idborrador { get; set; }
        public int Codempresa { get; set; }
        /// <summary>Número del documento registrado, o 0 si no se registró.</summary>
        public int DocumentoRegistrado { get; set; }
        /// <summary>
        /// Nota de crédito del documento registrado (0 si no se registró).
        /// </summary>
        public int Codnotacredito { get; set; }
        public string Estado { get; set; } = "";
        public string Motivo { get; set; } = "";
        public string Destino { get; set; } = "";
        /// <summary>Cuentas-origen de la devolución a crear.</summary>
        public string CuentasOrigen { get; set; } = "";
        /// <summary>Cabecera del XML (presentación read-only).</summary>
        public System.DateTime Fecemis { get; set; }
        public string ClaveAcceso { get; set; } = "";
        public string Documento { get; set; } = "";
        public string Serie { get; set; } = "";
        public string Nrodoc { get; set; } = "";
        public string MotivoNc { get; set; } = "";
        public string Codproveedor { get; set; } = "";
        public string Nomproveedor { get; set; } = "";
        public decimal Subtotal { get; set; }
        public decimal Exento { get; set; }
        public decimal Tarifaiva { get; set; }
        public decimal Impuesto { get; set; }
        public decimal Impuesto5 { get; set; }
        public decimal Ice { get; set; }
        public decimal Total { get; set; }
        public string CodDocModificado { get; set; } = "";
        public string NumDocModificado { get; set; } = "";
        /// <summary>Datos de la factura que modifica; la fecha es null si no se
        /// encontró la compra original.</summary>
        public decimal OrigenTotal { get; set; }
        public decimal OrigenSaldo { get; set; }
        public System.Nullable<System.DateTime> OrigenFecemis { get; set; }
        public string OrigenDocumento { get; set; } = "";
        public string OrigenClaveAcceso { get; set; } = "";
        public string OrigenCodalmacen { get; set; } = "";
        public int IdOriginal { get; set; }
        public string ModoRegistro { get; set; } = "";
        /// <summary>Líneas de la factura original.</summary>
        public System.Collections.Generic.List<CompraXmlNcLineaOrigenDto> LineasOrigen { get; set; } = new System.Collections.Generic.List<CompraXmlNcLineaOrigenDto>();
        /// <summary>Líneas del XML de la NC con su equivalente del origen.</summary>
        public System.Collections.Generic.List<DevolucionNcHomologacionDto> LineasXml { get; set; } = new System.Collections.Generic.List<DevolucionNcHomologacionDto>();
        /// <summary>Cuentas del borrador del XML de la NC.</summary>
        public System.Collections.Generic.List<CompraXmlNcCuentaDto> Cuentas { get; set; } = new System.Collections.Generic.List<CompraXmlNcCuentaDto>();
        public System.Collections.Generic.List<BorradorAsientoLineaDto> Asiento { get; set; } = new System.Collections.Generic.List<BorradorAsientoLineaDto>();
        public string SnapshotHash { get; set; } = "";
        public DevolucionNcPropuestaDto Propuesta { get; set; }
    }

    /// <summary>
    /// Una línea de la factura original de la NC recibida.
    /// </summary>
    public class CompraXmlNcLineaOrigenDto
    {
        public int Registro { get; set; }
        public string Codarticulo { get; set; } = "";
        public string Codigoprov { get; set; } = "";
        public string Nombre { get; set; } = "";
        public decimal Cantidad { get; set; }
        public string Codalmacen { get; set; } = "";
        public decimal Costo { get; set; }
        public decimal Total { get; set; }
        public decimal Pendiente { get; set; }
        public int SiIva { get; set; }
        public decimal ValorIva { get; set; }
        public string Codcuenta { get; set; } = "";
        public string Centro { get; set; } = "";
        public string Aux { get; set; } = "";
        public string Bl { get; set; } = "";
        public string TarIva { get; set; } = "";
    }

    /// <summary>
    /// Línea-cuenta del asiento del documento derivado.
    /// </summary>
    public class CompraXmlNcCuentaDto
    {
        public int Registro { get; set; }
        public string Codcuenta { get; set; } = "";
        public string Centro { get; set; } = "";
        public string Aux { get; set; } = "";
        public string Bl { get; set; } = "";
        public decimal Valor { get; set; }
        public decimal ValorIva { get; set; }
        public int SiIva { get; set; }
        public string TarIva { get; set; } = "";
    }
}
