using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using DorraVio;
using DorraVio.SRI.Recepcion;
using DorraVio.TiposComprobantes;
using DorraVio.TiposComprobantes.Bloques;
using DorraVio.Utiles;
using Xunit;

namespace DorraVio.Tests
{
    // Certificado .p12 (3DES/SHA1, el formato que Mono lee), logo y carpeta de autorizados de
    // prueba; el SRI es el servidor de stubs/Servidores ("sri") en 127.0.0.1:5081.
    public class EntornoSri : IDisposable
    {
        /// <summary>
        /// Unique per fixture instance because of the GUID; Dispose removes it with everything
        /// written inside.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "dorravio-" + Guid.NewGuid().ToString("N"));
        public readonly string Certificado;
        public readonly string Logo;
        /// <summary>
        /// A single generator shared by every Emisor call, so the vouchers built in one run get
        /// different sequentials.
        /// </summary>
        private readonly Random aleatorio = new Random();

        public EntornoSri()
        {
            Directory.CreateDirectory(Dir);
            // Set on the process, so it applies to everything the tests run after the fixture is
            // built.
            Environment.SetEnvironmentVariable("SriUrl", "http://127.0.0.1:5081");
            Certificado = Path.Combine(Dir, "firma.p12");
            // Creates an unencrypted RSA key and a self-signed certificate valid for 30 days in
            // Dir, with subject CN=Emisor.
            Openssl("req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN=Emisor -keyout clave.pem -out cert.pem");
            // Packs the key and certificate into firma.p12 using 3DES/SHA1 encryption and a SHA1
            // MAC, under the same password that Config uses by default.
            Openssl("pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -inkey clave.pem -in cert.pem -out firma.p12 -passout pass:clave123");
            Logo = Path.Combine(Dir, "logo.png");
            File.WriteAllBytes(Logo, Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
        }

        public void Dispose()
        {
            // Recursive, so certificates, logo and every authorized output go with it.
            Directory.Delete(Dir, true);
        }

        /// <summary>
        /// Runs in Dir so the relative file names land there. Standard error is read to the end
        /// before WaitForExit, so a full pipe cannot stall the child, and a nonzero exit fails the
        /// fixture with that text as the message.
        /// </summary>
        private void Openssl(string argumentos)
        {
            ProcessStartInfo info = new ProcessStartInfo("openssl", argumentos) { WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardError = true };
            using (Process p = Process.Start(info))
            {
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, error);
            }
        }

        /// <summary>
        /// The clave default matches the .p12 password; passing any other value makes signing fail,
        /// which ClaveDeFirmaErrada_DevuelveError relies on.
        /// </summary>
        public ConfigAplicacion Config(string clave = "clave123")
        {
            ConfigAplicacion config = new ConfigAplicacion();
            config.setDirAutorizados(Path.Combine(Dir, "Autorizados"));
            config.setDirFirma(Certificado);
            config.setPassFirma(clave);
            config.setDirLogo(Logo);
            return config;
        }

        // Secuencial y código numérico al azar: el SRI de prueba recuerda las claves entre corridas.
        public void Emisor(ComprobanteGeneral c, string codDoc, ConfigAplicacion config)
        {
            c.setAmbiente("1");
            c.setTipoEmision("1");
            c.setRazonSocial("EMPRESA DE PRUEBA S.A.");
            c.setRuc("1790011223001");
            c.setCodDoc(codDoc);
            c.setEstablecimiento("001");
            c.setPtoEmision("002");
            // Upper bound is exclusive, so values run 1 to 999999998, padded to nine digits: 42
            // becomes "000000042".
            c.setSecuencial(aleatorio.Next(1, 999999999).ToString("D9"));
            // Values 0 to 99999998, padded to eight digits.
            c.setAlterno(aleatorio.Next(0, 99999999).ToString("D8"));
            c.setFechaEmision(DateTime.Today.ToString("dd/MM/yyyy"));
            c.setDirMatriz("Av. Amazonas y Colón");
            c.setDirEstablecimiento("Av. Amazonas y Colón");
            c.setObligadoContabilidad("SI");
            // An empty ConfigCorreo is attached to the voucher.
            c.setConfigAplicacion(config);
            c.setConfigCorreo(new ConfigCorreo());
        }

        public static ComprobantePendiente Pendiente(ComprobanteGeneral c)
        {
            ComprobantePendiente p = new ComprobantePendiente();
            p.setAmbiente(c.getAmbiente());
            p.setTipoEmision(c.getTipoEmision());
            p.setRuc(c.getRuc());
            p.setCodDoc(c.getCodDoc());
            p.setEstablecimiento(c.getEstablecimiento());
            p.setPtoEmision(c.getPtoEmision());
            p.setSecuencial(c.getSecuencial());
            p.setAlterno(c.getAlterno());
            p.setFechaEmision(c.getFechaEmision());
            p.setConfigAplicacion(c.getConfigAplicacion());
            p.setConfigCorreo(c.getConfigCorreo());
            return p;
        }
    }

    /// <summary>
    /// As an IClassFixture, one EntornoSri serves every test here, so they share the folder and
    /// certificate, and Dispose runs after the last test.
    /// </summary>
    public class EmisionComprobantesTests : IClassFixture<EntornoSri>
    {
        private readonly EntornoSri entorno;

        public EmisionComprobantesTests(EntornoSri entorno)
        {
            this.entorno = entorno;
        }

        /// <summary>
        /// One IVA detail line at tarifa 15; the caller passes values that agree, for example base
        /// 100.00 with 15.00, or 10.00 with 1.50.
        /// </summary>
        private static List<Impuesto> Iva(string baseImponible, string valor)
        {
            Impuesto iva = new Impuesto();
            iva.setCodigo("2");
            iva.setCodigoPorcentaje("4");
            iva.setTarifa("15");
            iva.setBaseImponible(baseImponible);
            iva.setValor(valor);
            return new List<Impuesto> { iva };
        }

        /// <summary>
        /// The header-total counterpart of Iva, given the same figures as the detail lines so
        /// header and details agree.
        /// </summary>
        private static List<TotalImpuesto> TotalIva(string baseImponible, string valor)
        {
            TotalImpuesto iva = new TotalImpuesto();
            iva.setCodigo("2");
            iva.setCodigoPorcentaje("4");
            iva.setTarifa("15");
            iva.setBaseImponible(baseImponible);
            iva.setValor(valor);
            return new List<TotalImpuesto> { iva };
        }

        /// <summary>
        /// Base 100.00 plus 15.00 IVA gives importeTotal 115.00, equal to the single payment;
        /// FirmaAlterada_NoSeAutoriza searches for that exact 115.00 text.
        /// </summary>
        private Factura Factura(ConfigAplicacion config)
        {
            Factura f = new Factura();
            entorno.Emisor(f, "01", config);
            f.setTipoIdentificacionComprador("05");
            f.setRazonSocialComprador("Juan Pérez");
            f.setIdentificacionComprador("1710034065");
            f.setDireccionComprador("Quito");
            f.setTotalSinImpuestos("100.00");
            f.setTotalDescuento("0.00");
            f.setTotalConImpuesto(TotalIva("100.00", "15.00"));
            f.setPropina("0.00");
            f.setImporteTotal("115.00");
            f.setMoneda("DOLAR");
            Pago pago = new Pago();
            pago.setFormaPago("01");
            pago.setTotal("115.00");
            f.setPagos(new List<Pago> { pago });
            DetalleFactura d = new DetalleFactura();
            d.setCodigoPrincipal("P001");
            d.setDescripcion("Servicio contable");
            d.setCantidad("1.00");
            d.setPrecioUnitario("100.00");
            d.setDescuento("0.00");
            d.setPrecioTotalSinImpuesto("100.00");
            d.setImpuestos(Iva("100.00", "15.00"));
            f.setDetalles(new List<DetalleFactura> { d });
            return f;
        }

        /// <summary>
        /// 10.00 base plus 1.50 IVA gives valorModificacion 11.50; each call builds its own Config,
        /// which the test reads back through getConfigAplicacion.
        /// </summary>
        private ComprobanteGeneral NotaCredito()
        {
            NotaCredito nc = new NotaCredito();
            entorno.Emisor(nc, "04", entorno.Config());
            nc.setTipoIdentificacionComprador("05");
            nc.setRazonSocialComprador("Juan Pérez");
            nc.setIdentificacionComprador("1710034065");
            nc.setCodDocModificado("01");
            nc.setNumDocModificado("001-002-000000123");
            nc.setFechaEmisionDocSustento(DateTime.Today.ToString("dd/MM/yyyy"));
            nc.setTotalSinImpuestos("10.00");
            nc.setValorModificacion("11.50");
            nc.setMoneda("DOLAR");
            nc.setTotalConImpuesto(TotalIva("10.00", "1.50"));
            nc.setMotivo("Devolución");
            DetalleNotaCredito d = new DetalleNotaCredito();
            d.setCodigoInterno("P001");
            d.setDescripcion("Servicio contable");
            d.setCantidad("1.00");
            d.setPrecioUnitario("10.00");
            d.setDescuento("0.00");
            d.setPrecioTotalSinImpuesto("10.00");
            d.setImpuestos(Iva("10.00", "1.50"));
            nc.setDetalles(new List<DetalleNotaCredito> { d });
            return nc;
        }

        /// <summary>
        /// Base 100.00 at 1.75 percent gives a retained value of 1.75; the fiscal period is
        /// month/year.
        /// </summary>
        private ComprobanteGeneral Retencion()
        {
            ComprobanteRetencion r = new ComprobanteRetencion();
            entorno.Emisor(r, "07", entorno.Config());
            r.setTipoIdentificacionSujetoRetenido("04");
            r.setRazonSocialSujetoRetenido("Proveedor S.A.");
            r.setIdentificacionSujetoRetenido("1790099887001");
            r.setPeriodoFiscal(DateTime.Today.ToString("MM/yyyy"));
            ImpuestoComprobanteRetencion i = new ImpuestoComprobanteRetencion();
            i.setCodigo("1");
            i.setCodigoRetencion("312");
            i.setBaseImponible("100.00");
            i.setPorcentajeRetener("1.75");
            i.setValorRetenido("1.75");
            i.setCodDocSustento("01");
            i.setNumDocSustento("001001000000456");
            i.setFechaEmisionDocSustento(DateTime.Today.ToString("dd/MM/yyyy"));
            r.setImpuestos(new List<ImpuestoComprobanteRetencion> { i });
            return r;
        }

        // El XML autorizado (la respuesta <autorizacion>) y su RIDE quedan en la carpeta del tipo.
        private static void AssertArchivosAutorizados(ConfigAplicacion config, string carpeta, string clave)
        {
            // Expected path is <authorized folder>/<type folder>/<access key>.xml; Load throws if
            // the file was not written, which fails the test.
            string xml = Path.Combine(config.getDirAutorizados(), carpeta, clave + ".xml");
            XmlDocument autorizado = new XmlDocument();
            autorizado.Load(xml);
            Assert.Equal("AUTORIZADO", autorizado.SelectSingleNode("/autorizacion/estado").InnerText);
            Assert.Contains(clave, autorizado.SelectSingleNode("/autorizacion/comprobante").InnerText);
            // The RIDE sits beside the XML with a .pdf extension, and its first four bytes must be
            // the PDF signature.
            byte[] pdf = File.ReadAllBytes(Path.ChangeExtension(xml, ".pdf"));
            Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf, 0, 4));
        }

        [Fact]
        public void Factura_SeAutoriza_SeReenviaDevuelta43_YPendienteQuedaAutorizada()
        {
            ConfigAplicacion config = entorno.Config();
            Factura factura = Factura(config);
            BraneLia braneLia = new BraneLia();

            var respuesta = braneLia.procesarComprobante(factura, firmar: true);

            // On failure, the message lists every returned message as identifier, text and extra
            // information.
            Assert.True(respuesta.getEstadoComprobante() == "AUTORIZADO",
                string.Join(" | ", respuesta.getMensajes().Select(m => m.getIdentificador() + " " + m.getMensaje() + " " + m.getInformacionAdicional())));
            string clave = respuesta.getClaveAcceso();
            // The access key must have 49 characters and equal the authorization number.
            Assert.Equal(49, clave.Length);
            Assert.Equal(clave, respuesta.getNumeroAutorizacion());
            // The authorization date is parsed in the invariant culture and must fall within five
            // minutes of the local clock.
            DateTime fecha = DateTime.ParseExact(respuesta.getFechaAutorizacion(), "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.True(Math.Abs((fecha - DateTime.Now).TotalMinutes) < 5, respuesta.getFechaAutorizacion());
            Assert.DoesNotContain(respuesta.getMensajes(), m => m.getTipo() == "WARNING");
            AssertArchivosAutorizados(config, "Facturas", clave);

            // Sending the same voucher again reuses its key, so the stub returns DEVUELTA with 43
            // as the first message identifier.
            var reenvio = braneLia.procesarComprobante(factura, firmar: true);
            Assert.Equal("DEVUELTA", reenvio.getEstadoComprobante());
            Assert.Equal("43", reenvio.getMensajes()[0].getIdentificador());

            // Deleting the PDF lets the second AssertArchivosAutorizados show that the pending
            // path writes the RIDE again.
            File.Delete(Path.Combine(config.getDirAutorizados(), "Facturas", clave + ".pdf"));
            var pendiente = braneLia.procesarComprobantePendiente(EntornoSri.Pendiente(factura));
            Assert.Equal("AUTORIZADO", pendiente.getEstadoComprobante());
            Assert.Equal(clave, pendiente.getClaveAcceso());
            AssertArchivosAutorizados(config, "Facturas", clave);
        }

        [Theory]
        [InlineData("04", "Notas de Crédito")]
        [InlineData("07", "Retenciones")]
        public void NotaCreditoYRetencion_SeAutorizan(string codDoc, string carpeta)
        {
            // Any code other than "04" builds a retention; the folder name in InlineData has to
            // match the folder the emission writes to.
            ComprobanteGeneral comprobante = codDoc == "04" ? NotaCredito() : Retencion();

            var respuesta = new BraneLia().procesarComprobante(comprobante, firmar: true);

            Assert.Equal("AUTORIZADO", respuesta.getEstadoComprobante());
            Assert.DoesNotContain(respuesta.getMensajes(), m => m.getTipo() == "WARNING");
            AssertArchivosAutorizados(comprobante.getConfigAplicacion(), carpeta, respuesta.getClaveAcceso());
        }

        [Fact]
        public void FirmaAlterada_NoSeAutoriza()
        {
            ConfigAplicacion config = entorno.Config();
            Factura factura = Factura(config);
            BraneLia braneLia = new BraneLia();

            // Sin envío solo se firma; el respaldo firmado se altera y se envía tal cual.
            var firmada = braneLia.procesarComprobante(factura, firmar: false);
            Assert.Equal("FIRMADO", firmada.getEstadoComprobante());
            // The signed copy is stored next to the authorized files with the _fir.xml suffix.
            string respaldo = Path.Combine(config.getDirAutorizados(), "Facturas", firmada.getClaveAcceso() + "_fir.xml");
            // Changes the total after signing, so the signature no longer matches the content; the
            // match is on literal text, including the opening of the closing tag.
            string alterado = File.ReadAllText(respaldo).Replace("<importeTotal>115.00<", "<importeTotal>1.00<");
            // Sends the altered bytes directly to reception without going through BraneLia, so the
            // pending lookup below gets NO AUTORIZADO with 39 as the first message identifier.
            new RecepcionComprobantesOfflineService("1").validarComprobante(Encoding.UTF8.GetBytes(alterado));

            var respuesta = braneLia.procesarComprobantePendiente(EntornoSri.Pendiente(factura));

            Assert.Equal("NO AUTORIZADO", respuesta.getEstadoComprobante());
            Assert.Equal("39", respuesta.getMensajes()[0].getIdentificador());
        }

        // Dos destinatarios de diez detalles: la tabla extra de la guía solo cuenta los del primero.
        [Fact]
        public void GuiaDeDosDestinatarios_SeAutorizaConSuRide()
        {
            GuiaRemision guia = new GuiaRemision();
            entorno.Emisor(guia, "06", entorno.Config());
            guia.setFechaIniTransporte(DateTime.Today.ToString("dd/MM/yyyy"));
            guia.setFechaFinTransporte(DateTime.Today.ToString("dd/MM/yyyy"));
            guia.setDirPartida("Quito");
            guia.setRazonSocialTransportista("Transportes S.A.");
            guia.setTipoIdentificacionTransportista("04");
            guia.setRucTransportista("1790099887001");
            guia.setPlaca("PBA1234");
            // Two recipients, each with ten detail lines.
            for (int d = 1; d <= 2; d++)
            {
                Destinatario destinatario = new Destinatario();
                // Identifiers differ only in their last digit: 1710034061 and 1710034062.
                destinatario.setIdentificacionDestinatario("171003406" + d);
                destinatario.setRazonSocialDestinatario("Cliente " + d);
                destinatario.setDirDestinatario("Quito");
                destinatario.setMotivoTraslado("Venta");
                List<DetalleGuiaRemision> detalles = new List<DetalleGuiaRemision>();
                for (int i = 1; i <= 10; i++)
                {
                    DetalleGuiaRemision detalle = new DetalleGuiaRemision();
                    detalle.setCodigoInterno("P" + i);
                    detalle.setDescripcion("Artículo " + i);
                    detalle.setCantidad("1.00");
                    detalles.Add(detalle);
                }
                destinatario.setDetalles(detalles);
                // Added to the list that getDestinatarios returns; the test relies on it being the
                // guide's own list.
                guia.getDestinatarios().Add(destinatario);
            }

            var respuesta = new BraneLia().procesarComprobante(guia, firmar: true);

            Assert.Equal("AUTORIZADO", respuesta.getEstadoComprobante());
            Assert.DoesNotContain(respuesta.getMensajes(), m => m.getTipo() == "WARNING");
            AssertArchivosAutorizados(guia.getConfigAplicacion(), "Guías de Remisión", respuesta.getClaveAcceso());
        }

        // Sin documentos sustento (la lista vacía del constructor) el XML se construye sin docsSustento.
        [Fact]
        public void Retencion2SinDocumentosSustento_ConstruyeElXml()
        {
            ComprobanteRetencion2 r = new ComprobanteRetencion2();
            entorno.Emisor(r, "07", entorno.Config());
            r.setTipoIdentificacionSujetoRetenido("04");
            r.setRazonSocialSujetoRetenido("Proveedor S.A.");
            r.setIdentificacionSujetoRetenido("1790099887001");
            r.setPeriodoFiscal(DateTime.Today.ToString("MM/yyyy"));

            // Builds the XML only, without signing or sending.
            XmlDocument xml = r.crearXMLComprobante();

            Assert.Null(xml.SelectSingleNode("/comprobanteRetencion/docsSustento"));
            Assert.NotNull(xml.SelectSingleNode("/comprobanteRetencion/infoCompRetencion/periodoFiscal"));
            // The pagos element must appear even though no payment was set.
            Assert.NotNull(xml.SelectSingleNode("/comprobanteRetencion/pagos"));
        }

        [Fact]
        public void ClaveDeFirmaErrada_DevuelveError()
        {
            // The password "otra" does not open the .p12, so the result is ERROR and that text is
            // the first message.
            var respuesta = new BraneLia().procesarComprobante(Factura(entorno.Config("otra")), firmar: true);

            Assert.Equal("ERROR", respuesta.getEstadoComprobante());
            Assert.Equal("ERROR AL FIRMAR EL COMPROBANTE", respuesta.getMensajes()[0].getMensaje());
        }
    }
}
