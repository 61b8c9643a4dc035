/*
 * Builds the five electronic documents from rows that FeFacturador returns for the current
 * company. Each async builder first calls Emisor, which fills the shared header, signing, folder
 * and mail settings and returns psConsec. It then reads the third-party row, the header row and
 * the detail table, and maps their columns through Texto, Numero and Fecha, formatting amounts
 * with Monto and Cantidad. Missing rows, missing columns, nulls and unparseable numbers become
 * empty text or zero rather than errors. Each synchronous wrapper runs its async builder through
 * Esperar and copies psConsec into its ref parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using AplicacionContable;
using DorraVio.TiposComprobantes;
using DorraVio.TiposComprobantes.Bloques;
using DorraVio.Utiles;
using FeFacturador = Entidades.Client.FeFacturador;

namespace Facturacion
{
    /// <summary>
    /// Arma el comprobante de DorraVio (factura, nota de crédito, retención, liquidación de compra
    /// y guía de remisión) con los datos del ERP que devuelve FeFacturador: emisor, cliente o
    /// proveedor, totales, detalle con sus impuestos, pagos, información adicional, configuración
    /// de firma, carpetas y correo. documento es "estab-ptoEmi-secuencial" (001-002-000000123);
    /// el código numérico de la clave de acceso (psConsec) sale del número interno del documento.
    /// </summary>
    public static class ClsFacturacion
    {
        /// <summary>
        /// Async methods cannot take ref parameters, so this class and the four like it carry
        /// psConsec back next to the built document.
        /// </summary>
        public class CrearFacturaByRefResult
        {
            public string Value_psConsec;
            public Factura ReturnValue;
        }

        public class CrearNotaCreditoByRefResult
        {
            public string Value_psConsec;
            public NotaCredito ReturnValue;
        }

        public class CrearComprobanteRetencionByRefResult
        {
            public string Value_psConsec;
            public ComprobanteRetencion ReturnValue;
        }

        public class CrearLiquidacionByRefResult
        {
            public string Value_psConsec;
            public LiquidacionCompra ReturnValue;
        }

        public class CrearGuiaByRefResult
        {
            public string Value_psConsec;
            public GuiaRemision ReturnValue;
        }

        /// <summary>
        /// Every number and date is formatted with the invariant culture, so amounts always use '.'
        /// as the decimal point and dates ignore the machine's regional settings.
        /// </summary>
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // ------------------------------------------------------------------ factura (01)

        public static async Task<CrearFacturaByRefResult> crearFacturaByRefUiAsync(string doc, int tipo, string ambiente, DateTime fecha, string documento, object estado = null)
        {
            // Each call creates its own FeFacturador and reads VariablesGlobales.CodEmpresa once,
            // so a change to the company during the awaits does not affect this document.
            FeFacturador fe = new FeFacturador();
            int emp = VariablesGlobales.CodEmpresa;
            Factura f = new Factura();
            // Emisor must run before the rest because it fills the common header and returns the
            // key code. Code "01" is the invoice type.
            string psConsec = await Emisor(f, "01", "factura", doc, ambiente, fecha, documento);
            // Fila yields null when the query returns no rows, and Texto then gives "" for every
            // buyer field, so an unknown client still produces an invoice with blank buyer data.
            DataRow cli = Fila(await fe.ObtenerDatosClienteAsync(doc, tipo, emp));
            DataRow cab = Fila(await fe.ObtenerDatosFacturaAsync(doc, tipo, emp));
            f.setTipoIdentificacionComprador(Texto(cli, "Tipoid"));
            f.setRazonSocialComprador(Texto(cli, "nombre"));
            f.setIdentificacionComprador(Texto(cli, "Ruc"));
            f.setDireccionComprador(Texto(cli, "direccion"));
            DataTable det = await fe.ObtenerDetalleFacturaAsync(tipo, doc, emp);
            // The total without taxes adds the taxed and untaxed subtotals before rounding. For
            // example, 100.00 plus 20.005 gives 120.005, which Monto rounds away from zero to
            // "120.01".
            f.setTotalSinImpuestos(Monto(Numero(cab, "SubTotal") + Numero(cab, "SubTotalSinIVA")));
            f.setTotalDescuento(Monto(Numero(cab, "descuento")));
            // The per-rate totals come from the detail rows themselves, not from the header, so
            // they agree with the line taxes built below.
            f.setTotalConImpuesto(TotalesImpuesto(det));
            // The tip is always "0.00" and the currency is fixed as "DOLAR".
            f.setPropina("0.00");
            f.setImporteTotal(Monto(Numero(cab, "Total")));
            f.setMoneda("DOLAR");
            f.setPagos(Pagos(await fe.ObtenerFormaPagoAsync(doc, emp)));
            // Builds one detail per row, in row order. Quantity and unit price keep up to six
            // decimals through Cantidad, while discounts and line totals are rounded to two
            // through Monto.
            f.setDetalles(det.Rows.Cast<DataRow>().Select(r =>
            {
                DetalleFactura d = new DetalleFactura();
                d.setCodigoPrincipal(Texto(r, "codarticulo"));
                d.setDescripcion(Texto(r, "nombre"));
                d.setCantidad(Cantidad(Numero(r, "cantidad")));
                d.setPrecioUnitario(Cantidad(Numero(r, "precio")));
                d.setDescuento(Monto(Numero(r, "MonDes")));
                d.setPrecioTotalSinImpuesto(Monto(Numero(r, "PrePro")));
                // Each line carries exactly one VAT entry, built from the same row by
                // ImpuestoLinea.
                d.setImpuestos(new List<Impuesto> { ImpuestoLinea(r) });
                return d;
            }).ToList());
            // Entero turns doc into the numeric key for the extra fields. A non-numeric doc
            // becomes 0.
            f.setInfoAdicional(InfoAdicional(cli, await fe.InfoAdicionalFacturaAsync(Entero(doc), emp)));
            return new CrearFacturaByRefResult { Value_psConsec = psConsec, ReturnValue = f };
        }

        /// <summary>
        /// Blocks the caller until the async builder finishes on a pool thread. Any exception it
        /// raised propagates from here unwrapped.
        /// </summary>
        public static Factura crearFactura(string doc, int tipo, string ambiente, DateTime fecha, string documento, ref string psConsec)
        {
            var r = Esperar(() => crearFacturaByRefUiAsync(doc, tipo, ambiente, fecha, documento));
            psConsec = r.Value_psConsec;
            return r.ReturnValue;
        }

        // ------------------------------------------------------------------ nota de crédito (04)

        public static async Task<CrearNotaCreditoByRefResult> crearNotaCreditoByRefUiAsync(string doc, int tipo, string ambiente, DateTime fecha, string documento, object estado = null)
        {
            FeFacturador fe = new FeFacturador();
            int emp = VariablesGlobales.CodEmpresa;
            NotaCredito n = new NotaCredito();
            // Code "04" marks the credit note. Client and header reuse the invoice queries, while
            // the detail comes from the credit-note query below.
            string psConsec = await Emisor(n, "04", "notaCredito", doc, ambiente, fecha, documento);
            DataRow cli = Fila(await fe.ObtenerDatosClienteAsync(doc, tipo, emp));
            DataRow cab = Fila(await fe.ObtenerDatosFacturaAsync(doc, tipo, emp));
            DataTable det = await fe.ObtenerDetalleFacturaNCreditoAsync(tipo, doc, emp);
            n.setTipoIdentificacionComprador(Texto(cli, "Tipoid"));
            n.setRazonSocialComprador(Texto(cli, "nombre"));
            n.setIdentificacionComprador(Texto(cli, "Ruc"));
            // The modified document is always typed as an invoice ("01"). Its number and date come
            // from header columns.
            n.setCodDocModificado("01");
            n.setNumDocModificado(Texto(cab, "numDocModificado"));
            n.setFechaEmisionDocSustento(Fecha(cab, "fechaEmisionDocSustento"));
            n.setTotalSinImpuestos(Monto(Numero(cab, "SubTotal") + Numero(cab, "SubTotalSinIVA")));
            // The modification value is the header Total, not a sum of the lines.
            n.setValorModificacion(Monto(Numero(cab, "Total")));
            n.setMoneda("DOLAR");
            n.setTotalConImpuesto(TotalesImpuesto(det));
            n.setMotivo(Texto(cab, "motivo"));
            n.setDetalles(det.Rows.Cast<DataRow>().Select(r =>
            {
                DetalleNotaCredito d = new DetalleNotaCredito();
                d.setCodigoInterno(Texto(r, "codarticulo"));
                d.setDescripcion(Texto(r, "nombre"));
                d.setCantidad(Cantidad(Numero(r, "cantidad")));
                d.setPrecioUnitario(Cantidad(Numero(r, "precio")));
                d.setDescuento(Monto(Numero(r, "MonDes")));
                d.setPrecioTotalSinImpuesto(Monto(Numero(r, "PrePro")));
                d.setImpuestos(new List<Impuesto> { ImpuestoLinea(r) });
                return d;
            }).ToList());
            // Passing null skips the extra-field table, so only the client's address, phone and
            // email are added.
            n.setInfoAdicional(InfoAdicional(cli, null));
            return new CrearNotaCreditoByRefResult { Value_psConsec = psConsec, ReturnValue = n };
        }

        public static NotaCredito crearNotaCredito(string doc, int tipo, string ambiente, DateTime fecha, string documento, ref string psConsec)
        {
            var r = Esperar(() => crearNotaCreditoByRefUiAsync(doc, tipo, ambiente, fecha, documento));
            psConsec = r.Value_psConsec;
            return r.ReturnValue;
        }

        // ------------------------------------------------------------------ retención (07)

        public static async Task<CrearComprobanteRetencionByRefResult> crearComprobanteRetencionByRefUiAsync(string doc, int tipo, string ambiente, DateTime fecha, string documento, object estado = null)
        {
            FeFacturador fe = new FeFacturador();
            int emp = VariablesGlobales.CodEmpresa;
            ComprobanteRetencion c = new ComprobanteRetencion();
            // Code "07" marks the withholding certificate. The withheld party is read with the
            // same client query as the invoice.
            string psConsec = await Emisor(c, "07", "comprobanteRetencion", doc, ambiente, fecha, documento);
            DataRow suj = Fila(await fe.ObtenerDatosClienteAsync(doc, tipo, emp));
            c.setTipoIdentificacionSujetoRetenido(Texto(suj, "Tipoid"));
            c.setRazonSocialSujetoRetenido(Texto(suj, "nombre"));
            c.setIdentificacionSujetoRetenido(Texto(suj, "Ruc"));
            // The fiscal period is the emission month and four-digit year, for example "03/"
            // followed by the year for a date in March.
            c.setPeriodoFiscal(fecha.ToString("MM/yyyy", Inv));
            DataTable det = await fe.ObtenerDetalleRetencionAsync(doc, emp);
            // Each detail row becomes its own tax entry. Unlike the other documents, nothing is
            // grouped.
            c.setImpuestos(det.Rows.Cast<DataRow>().Select(r =>
            {
                ImpuestoComprobanteRetencion i = new ImpuestoComprobanteRetencion();
                // iva = 1 marca la retención de IVA (código 2); el resto es de renta (código 1).
                i.setCodigo(Numero(r, "iva") == 1 ? "2" : "1");
                i.setCodigoRetencion(Texto(r, "concepto"));
                i.setBaseImponible(Monto(Numero(r, "m_sinimpuestos")));
                i.setPorcentajeRetener(Monto(Numero(r, "m_porcentaje")));
                // The withheld value is taken from the Total column as is; it is not recomputed
                // from base times percentage.
                i.setValorRetenido(Monto(Numero(r, "Total")));
                // The supporting document is always typed "01", whatever the row says.
                i.setCodDocSustento("01");
                i.setNumDocSustento(Texto(r, "d_doctoSustento"));
                i.setFechaEmisionDocSustento(Fecha(r, "f_emision"));
                return i;
            }).ToList());
            c.setInfoAdicional(InfoAdicional(suj, null));
            return new CrearComprobanteRetencionByRefResult { Value_psConsec = psConsec, ReturnValue = c };
        }

        public static ComprobanteRetencion crearComprobanteRetencion(string doc, int tipo, string ambiente, DateTime fecha, string documento, ref string psConsec)
        {
            var r = Esperar(() => crearComprobanteRetencionByRefUiAsync(doc, tipo, ambiente, fecha, documento));
            psConsec = r.Value_psConsec;
            return r.ReturnValue;
        }

        // ------------------------------------------------------------------ liquidación de compra (03)

        public static async Task<CrearLiquidacionByRefResult> crearLiquidacionByRefUiAsync(string doc, int tipo, string ambiente, DateTime fecha, string documento, object estado = null)
        {
            FeFacturador fe = new FeFacturador();
            int emp = VariablesGlobales.CodEmpresa;
            LiquidacionCompra l = new LiquidacionCompra();
            // Code "03" marks the purchase settlement.
            string psConsec = await Emisor(l, "03", "liquidacionCompra", doc, ambiente, fecha, documento);
            // LiquidacionCompra lleva sus propios campos de cabecera (ocultan los de ComprobanteGeneral).
            ComprobanteGeneral cg = l;
            // Emisor wrote these values through the base type, so reading them through cg and
            // copying them fills the settlement's own hiding fields. Removing these four copies
            // leaves those fields as the object was created.
            l.setFechaEmision(cg.getFechaEmision());
            l.setDirEstablecimiento(cg.getDirEstablecimiento());
            l.setContribuyenteEspecial(cg.getContribuyenteEspecial());
            l.setObligadoContabilidad(cg.getObligadoContabilidad());
            DataRow prov = Fila(await fe.ObtenerDatosClienteAsync(doc, tipo, emp));
            // The header and the payments are looked up by Entero(doc), while the detail query
            // takes doc as text.
            DataRow cab = Fila(await fe.ObtenerDatosLiquidacionAsync(Entero(doc), emp));
            DataTable det = await fe.ObtenerDetalleLiquidacionAsync(tipo, doc, emp);
            l.setTipoIdentificacionProveedor(Texto(prov, "Tipoid"));
            l.setRazonSocialProveedor(Texto(prov, "nombre"));
            l.setIdentificacionProveedor(Texto(prov, "Ruc"));
            l.setDireccionProveedor(Texto(prov, "direccion"));
            l.setTotalSinImpuestos(Monto(Numero(cab, "SubTotal") + Numero(cab, "SubTotalSinIVA")));
            l.setTotalDescuento(Monto(Numero(cab, "descuento")));
            l.setTotalConImpuesto(TotalesImpuesto(det));
            l.setImporteTotal(Monto(Numero(cab, "Total")));
            l.setMoneda("DOLAR");
            // Payments come from the settlement-specific query, not from the invoice one.
            l.setPagos(Pagos(await fe.ObtenerFormaPagoLiquidacionAsync(Entero(doc), emp)));
            l.setDetalles(det.Rows.Cast<DataRow>().Select(r =>
            {
                DetalleLiquidacion d = new DetalleLiquidacion();
                d.setCodigoPrincipal(Texto(r, "codarticulo"));
                d.setDescripcion(Texto(r, "nombre"));
                d.setCantidad(Cantidad(Numero(r, "cantidad")));
                d.setPrecioUnitario(Cantidad(Numero(r, "precio")));
                d.setDescuento(Monto(Numero(r, "MonDes")));
                d.setPrecioTotalSinImpuesto(Monto(Numero(r, "PrePro")));
                d.setImpuestos(new List<Impuesto> { ImpuestoLinea(r) });
                return d;
            }).ToList());
            // No extra-field table here either: only the provider's address, phone and email.
            l.setInfoAdicional(InfoAdicional(prov, null));
            return new CrearLiquidacionByRefResult { Value_psConsec = psConsec, ReturnValue = l };
        }

        public static LiquidacionCompra crearLiquidacion(string doc, int tipo, string ambiente, DateTime fecha, string documento, ref string psConsec)
        {
            var r = Esperar(() => crearLiquidacionByRefUiAsync(doc, tipo, ambiente, fecha, documento));
            psConsec = r.Value_psConsec;
            return r.ReturnValue;
        }

        // ------------------------------------------------------------------ guía de remisión (06)

        public static async Task<CrearGuiaByRefResult> crearGuiaByRefUiAsync(string doc, int tipo, string ambiente, DateTime fecha, string documento, object estado = null)
        {
            FeFacturador fe = new FeFacturador();
            int emp = VariablesGlobales.CodEmpresa;
            GuiaRemision g = new GuiaRemision();
            // Code "06" marks the shipping guide; tipo is only used by Emisor's caller signature,
            // not by the queries below.
            string psConsec = await Emisor(g, "06", "guiaRemision", doc, ambiente, fecha, documento);
            // The destination table feeds both the carrier data, taken from its first row, and the
            // recipient list, built from every row.
            DataTable dest = await fe.ObtenerDestinatarioAsync(doc, emp);
            DataTable det = await fe.ObtenerDetalleGuiaAsync(doc, emp);
            // If the destination table is empty, t is null and every carrier field becomes "",
            // while the recipient list below ends up empty.
            DataRow t = Fila(dest);
            g.setDirPartida(Texto(t, "puntopart"));
            g.setRazonSocialTransportista(Texto(t, "razonsocialTransport"));
            g.setTipoIdentificacionTransportista(Texto(t, "TipoidTransport"));
            g.setRucTransportista(Texto(t, "ructransport"));
            g.setFechaIniTransporte(Fecha(t, "fecini"));
            g.setFechaFinTransporte(Fecha(t, "fecfin"));
            g.setPlaca(Texto(t, "placa"));
            // The detail list is built once, before the recipients, because the same list is
            // attached to each of them.
            List<DetalleGuiaRemision> detalles = det.Rows.Cast<DataRow>().Select(r =>
            {
                DetalleGuiaRemision d = new DetalleGuiaRemision();
                d.setCodigoInterno(Texto(r, "codarticulo"));
                d.setCodigoAdicional(Texto(r, "codarticulo2"));
                d.setDescripcion(Texto(r, "nombre"));
                d.setCantidad(Cantidad(Numero(r, "cantidad")));
                return d;
            }).ToList();
            g.setDestinatarios(dest.Rows.Cast<DataRow>().Select(r =>
            {
                Destinatario d = new Destinatario();
                d.setIdentificacionDestinatario(Texto(r, "ruc"));
                d.setRazonSocialDestinatario(Texto(r, "nombredestinatario"));
                d.setDirDestinatario(Texto(r, "direccion"));
                d.setMotivoTraslado(Texto(r, "motivo"));
                d.setDocAduaneroUnico(Texto(r, "docAduaneroUnico"));
                d.setCodEstabDestino(Texto(r, "codEstabDestino"));
                d.setRuta(Texto(r, "ruta"));
                d.setCodDocSustento(Texto(r, "codDocSustento"));
                d.setNumDocSustento(Texto(r, "numDocSustento"));
                d.setNumAutDocSustento(Texto(r, "numAutDocSustento"));
                d.setFechaEmisionDocSustento(Fecha(r, "fechaEmisionDocSustento"));
                // Every recipient receives the same list instance, so changing the details of one
                // recipient changes them for all.
                d.setDetalles(detalles);
                return d;
            }).ToList());
            // The guide always gets an empty additional-info list, not the client fields used by
            // the other documents.
            g.setInfoAdicional(new List<CampoAdicional>());
            return new CrearGuiaByRefResult { Value_psConsec = psConsec, ReturnValue = g };
        }

        public static GuiaRemision crearGuia(string doc, int tipo, string ambiente, DateTime fecha, string documento, ref string psConsec)
        {
            var r = Esperar(() => crearGuiaByRefUiAsync(doc, tipo, ambiente, fecha, documento));
            psConsec = r.Value_psConsec;
            return r.ReturnValue;
        }

        // ------------------------------------------------------------------ configuración

        /// <summary>
        /// cfg: d_logo, d_RutaFirma, d_pwdFirma del emisor; rutas: d_rutacompAutorizados.
        /// </summary>
        public static ConfigAplicacion ObtenConfigComprobante(DataTable cfg, DataTable rutas)
        {
            // Only the first row of each table is used. A missing table or row leaves the logo,
            // signature and folder paths as "".
            DataRow c = Fila(cfg), r = Fila(rutas);
            ConfigAplicacion config = new ConfigAplicacion();
            config.setDirLogo(Texto(c, "d_logo"));
            config.setDirFirma(Texto(c, "d_RutaFirma"));
            config.setPassFirma(Texto(c, "d_pwdFirma"));
            config.setDirAutorizados(Texto(r, "d_rutacompAutorizados"));
            return config;
        }

        /// <summary>
        /// Reads the mail settings for the current company with a fresh FeFacturador. Emisor calls
        /// this for every document, so the settings are fetched again each time.
        /// </summary>
        public static async Task<ConfigCorreo> ObtenCofigCorreoAsync()
        {
            DataRow c = Fila(await new FeFacturador().ObtenerConfigCorreoAsync(VariablesGlobales.CodEmpresa));
            ConfigCorreo config = new ConfigCorreo();
            config.setCorreoHost(Texto(c, "d_servidor"));
            // The port is passed on as text, exactly as stored.
            config.setCorreoPort(Texto(c, "n_puerto"));
            config.setCorreoRemitente(Texto(c, "d_email"));
            config.setCorreoPass(Texto(c, "d_contraseña"));
            // SSL is on when the column parses to a nonzero number or reads "true" in any case.
            // For example, "1" and "True" turn it on; "0" and "" leave it off. A boolean true
            // converts to "True", which gives 0 in Numero but matches the text test.
            config.setSslHabilitado(Numero(c, "b_usaSSL") != 0 || string.Equals(Texto(c, "b_usaSSL"), "true", StringComparison.OrdinalIgnoreCase));
            // The mail subject is filled from the d_remitente column.
            config.setCorreoAsunto(Texto(c, "d_remitente"));
            return config;
        }

        public static ConfigCorreo ObtenCofigCorreo()
        {
            // Same blocking pattern as the document wrappers: the caller waits for the async read.
            return Esperar(ObtenCofigCorreoAsync);
        }

        // ------------------------------------------------------------------ partes comunes

        /// <summary>
        /// Llena infoTributaria y la cabecera común; devuelve el código numérico de la clave.
        /// </summary>
        private static async Task<string> Emisor(ComprobanteGeneral c, string codDoc, string tipoDoc, string doc, string ambiente, DateTime fecha, string documento)
        {
            FeFacturador fe = new FeFacturador();
            int emp = VariablesGlobales.CodEmpresa;
            // The series is the first seven characters of documento, such as "001-002" from
            // "001-002-000000123", and keys both the emitter data and the signing configuration. A
            // shorter documento is used whole.
            string serie = documento.Length >= 7 ? documento.Substring(0, 7) : documento;
            DataRow em = Fila(await fe.ObtenerDatosEmisorAsync(serie, emp));
            // Needs both the legacy signing configuration for the series and the company's
            // authorized-documents folder before the header is filled.
            c.setConfigAplicacion(ObtenConfigComprobante(await fe.ConfigComprobanteLegacyAsync(serie, emp), await fe.ObtenerRutaAutorizadosAsync(emp)));
            c.setConfigCorreo(await ObtenCofigCorreoAsync());
            // An explicit ambiente wins. Only null or empty falls back to the global environment,
            // formatted invariantly.
            c.setAmbiente(string.IsNullOrEmpty(ambiente) ? VariablesGlobales.Ambiente.ToString(Inv) : ambiente);
            // The emission type is always "1".
            c.setTipoEmision("1");
            c.setRazonSocial(Texto(em, "d_NombreRazonSoc"));
            c.setNombreComercial(Texto(em, "d_nombreComercial"));
            c.setRuc(Texto(em, "d_RUC"));
            c.setCodDoc(codDoc);
            c.setTipoDoc(tipoDoc);
            string[] partes = documento.Split('-');
            // Only a documento with exactly three dash-separated parts supplies the establishment
            // and emission point. Otherwise both come from the emitter row.
            c.setEstablecimiento(partes.Length == 3 ? partes[0] : Texto(em, "d_codestablecimiento"));
            c.setPtoEmision(partes.Length == 3 ? partes[1] : Texto(em, "d_codptoemision"));
            // The sequence keeps only the digits of the last dash part and pads them to nine. For
            // example, "001-002-123" gives "000000123". PadLeft never truncates, so more than nine
            // digits pass through unchanged.
            c.setSecuencial(new string(partes[partes.Length - 1].Where(char.IsDigit).ToArray()).PadLeft(9, '0'));
            c.setDirMatriz(Texto(em, "d_dirmatriz"));
            c.setDirEstablecimiento(Texto(em, "d_direstablecimiento"));
            // The special-taxpayer number is set only when its flag is nonzero; otherwise the
            // field is left untouched.
            if (Numero(em, "b_contribuyenteesp") != 0)
                c.setContribuyenteEspecial(Texto(em, "d_numeroespecial"));
            // An empty obligado column is sent as "NO".
            c.setObligadoContabilidad(Texto(em, "obligado") == "" ? "NO" : Texto(em, "obligado"));
            // The withholding-agent field is set only when the emitter row has a value for it.
            if (Texto(em, "AgenteRetencion") != "")
                c.setAgenteRetencion(Texto(em, "AgenteRetencion"));
            c.setFechaEmision(fecha.ToString("dd/MM/yyyy", Inv));
            // The key code keeps the digits of doc, pads them to eight and keeps the last eight.
            // For example, "123" gives "00000123" and "1234567890" gives "34567890". It is stored
            // through setAlterno and also returned to the caller.
            string psConsec = new string(doc.Where(char.IsDigit).ToArray()).PadLeft(8, '0');
            psConsec = psConsec.Substring(psConsec.Length - 8);
            c.setAlterno(psConsec);
            return psConsec;
        }

        // Impuesto de una línea: tar es el código del porcentaje de IVA, porcTarifa su tarifa.
        private static Impuesto ImpuestoLinea(DataRow r)
        {
            Impuesto i = new Impuesto();
            // The tax code is always "2".
            i.setCodigo("2");
            i.setCodigoPorcentaje(Texto(r, "tar"));
            i.setTarifa(Monto(Numero(r, "porcTarifa")));
            // The taxable base is the row's PrePro, the same value used as the line total without
            // tax. The VAT amount is read from m_iva, not computed from the rate.
            i.setBaseImponible(Monto(Numero(r, "PrePro")));
            i.setValor(Monto(Numero(r, "m_iva")));
            return i;
        }

        private static List<TotalImpuesto> TotalesImpuesto(DataTable det)
        {
            // Groups detail rows by their tar code, in order of first appearance, and takes the
            // rate from the first row of each group. Bases and values are summed before rounding.
            // For example, PrePro values 10 and 5.555 give "15.56". An empty table gives an empty
            // list.
            return det.Rows.Cast<DataRow>().GroupBy(r => Texto(r, "tar")).Select(g =>
            {
                TotalImpuesto t = new TotalImpuesto();
                t.setCodigo("2");
                t.setCodigoPorcentaje(g.Key);
                t.setTarifa(Monto(Numero(g.First(), "porcTarifa")));
                t.setBaseImponible(Monto(g.Sum(r => Numero(r, "PrePro"))));
                t.setValor(Monto(g.Sum(r => Numero(r, "m_iva"))));
                return t;
            }).ToList();
        }

        // IdFP: forma de pago del SRI; MonPag: valor; CanPer: plazo en días.
        private static List<Pago> Pagos(DataTable pagos)
        {
            return pagos.Rows.Cast<DataRow>().Select(r =>
            {
                Pago p = new Pago();
                p.setFormaPago(Texto(r, "IdFP"));
                p.setTotal(Monto(Numero(r, "MonPag")));
                // A term is added only for a positive CanPer, written without decimals, so 30.0
                // becomes "30". Otherwise only the payment method and amount are sent.
                if (Numero(r, "CanPer") > 0)
                {
                    p.setPlazo(Numero(r, "CanPer").ToString("0", Inv));
                    p.setUnidadTiempo("dias");
                }
                return p;
            }).ToList();
        }

        private static List<CampoAdicional> InfoAdicional(DataRow tercero, DataTable adicional)
        {
            // Fields are added in a fixed order: address, phone, email, then the extra rows. Any
            // blank or whitespace value, extra rows included, is skipped.
            List<CampoAdicional> campos = new List<CampoAdicional>();
            Action<string, string> agregar = (nombre, valor) =>
            {
                if (string.IsNullOrWhiteSpace(valor))
                    return;
                CampoAdicional campo = new CampoAdicional();
                campo.setNombre(nombre);
                campo.setValor(valor);
                campos.Add(campo);
            };
            agregar("Direccion", Texto(tercero, "direccion"));
            agregar("Telefono", Texto(tercero, "TelefonoCliente"));
            agregar("Email", Texto(tercero, "correo"));
            // A null table is allowed and means the document has no extra rows.
            if (adicional != null)
                foreach (DataRow r in adicional.Rows)
                    agregar(Texto(r, "nombre"), Texto(r, "valor"));
            return campos;
        }

        // La versión síncrona corre la asíncrona en el pool: no espera al hilo de la pantalla que la llama.
        private static T Esperar<T>(Func<Task<T>> tarea)
        {
            // Blocks the calling thread until the task finishes. GetResult rethrows the task's
            // exception directly instead of wrapping it in an AggregateException.
            return Task.Run(tarea).GetAwaiter().GetResult();
        }

        private static DataRow Fila(DataTable t)
        {
            // Returns the first row, or null for a null or empty table. Callers depend on Texto
            // and Fecha accepting that null.
            return t != null && t.Rows.Count > 0 ? t.Rows[0] : null;
        }

        private static string Texto(DataRow r, string columna)
        {
            // Gives "" for a null row, a missing column or a database null. Anything else is
            // converted invariantly and trimmed.
            if (r == null || !r.Table.Columns.Contains(columna) || r[columna] == DBNull.Value)
                return "";
            return Convert.ToString(r[columna], Inv).Trim();
        }

        private static decimal Numero(DataRow r, string columna)
        {
            decimal d;
            // Parses with invariant rules and no thousands separators, so "1.5" gives 1.5 while
            // "1,5", "True" or "" give 0.
            return decimal.TryParse(Texto(r, columna), NumberStyles.Float, Inv, out d) ? d : 0m;
        }

        private static string Fecha(DataRow r, string columna)
        {
            if (r == null || !r.Table.Columns.Contains(columna) || r[columna] == DBNull.Value)
                return "";
            // Real DateTime values are formatted directly. Text is parsed invariantly, and text
            // that does not parse is returned trimmed as it came.
            if (r[columna] is DateTime)
                return ((DateTime)r[columna]).ToString("dd/MM/yyyy", Inv);
            DateTime f;
            return DateTime.TryParse(Texto(r, columna), Inv, DateTimeStyles.None, out f) ? f.ToString("dd/MM/yyyy", Inv) : Texto(r, columna);
        }

        private static int Entero(string doc)
        {
            int n;
            // A failed parse leaves n at 0, which is then used as the lookup key.
            int.TryParse(doc, out n);
            return n;
        }

        private static string Monto(decimal d)
        {
            // Rounds half away from zero to two places. For example, 2.345 gives "2.35" and -2.345
            // gives "-2.35".
            return Math.Round(d, 2, MidpointRounding.AwayFromZero).ToString("0.00", Inv);
        }

        private static string Cantidad(decimal d)
        {
            // Keeps at most six decimals and drops trailing zeros, so 3.500 gives "3.5" and 2
            // gives "2".
            return d.ToString("0.######", Inv);
        }
    }
}
