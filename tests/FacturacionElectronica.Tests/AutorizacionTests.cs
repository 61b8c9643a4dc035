/*
 * Runs electronic-document authorisation from start to end through AutorizacionUnicoDoc, against
 * local HTTP services for the ERP, the SRI and mail. The Entorno fixture points the SriUrl and
 * CorreoApiUrl settings at those services, puts a signing certificate and a logo on disk, and logs
 * in once so that later HttpFactory calls carry the session. Each authorisation test first
 * re-saves a seeded ERP record with today's date and calls one authorisation method with a random
 * document number. It then checks the files written under Autorizados, the status the ERP stored
 * and, where the document is mailed, the message the mail service received. One test builds a RIDE
 * PDF in memory and calls no service.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using AplicacionContable;
using AplicacionContable.FE.Fe;
using Entidades.Client;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FacturacionElectronica.Tests
{
    /// <summary>
    /// Sesión del ERP (stand-in en 127.0.0.1:5080) como al iniciar Bradaren.exe, el SRI (5081) y la API
    /// de correo (5082) por sus ajustes SriUrl y CorreoApiUrl, y la firma .p12, el logo y la carpeta de
    /// autorizados que nombra la configuración del emisor en datos/erp.json.
    /// </summary>
    public class Entorno
    {
        /// <summary>
        /// The folder is fixed and kept between runs, so the certificate is only created when it is
        /// missing.
        /// </summary>
        public const string Carpeta = "/tmp/bradaren-fe";
        public static readonly string Autorizados = Path.Combine(Carpeta, "Autorizados");
        private static readonly Random aleatorio = new Random();

        public Entorno()
        {
            // These must be set before anything reads the SriUrl and CorreoApiUrl settings, so
            // that authorisation and mail go to the local ports.
            Environment.SetEnvironmentVariable("SriUrl", "http://127.0.0.1:5081");
            Environment.SetEnvironmentVariable("CorreoApiUrl", "http://127.0.0.1:5082/api/Mail/Enviar");
            Directory.CreateDirectory(Carpeta);
            // When firma.p12 is absent, a self-signed key and certificate are made and then packed
            // into a password-protected PKCS#12 file using SHA1 and 3DES algorithms.
            if (!File.Exists(Path.Combine(Carpeta, "firma.p12")))
            {
                Openssl("req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN=Emisor -keyout clave.pem -out cert.pem");
                Openssl("pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -inkey clave.pem -in cert.pem -out firma.p12 -passout pass:clave123");
            }
            // The embedded base64 bytes are rewritten on every run so the RIDE always has a logo
            // file to load.
            File.WriteAllBytes(Path.Combine(Carpeta, "logo.png"), Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
            // The ERP base address is set before the login client is created.
            ServiceLocator.Configurar("http://127.0.0.1:5080/");
            // A constructor cannot await, so the login blocks here; a failed login fails every
            // test in the class with its error text.
            var r = new AuthApiClient().LoginAsync("admin", "clave123", 1).GetAwaiter().GetResult();
            Assert.True(r.Success, r.Error);
            // The access token, refresh token and session go into HttpFactory, so every later
            // HttpFactory.Instance call is authenticated for the returned company.
            HttpFactory.SetJwt(r.AccessToken, r.AccessTokenExpiresAt);
            HttpFactory.SetRefreshToken(r.RefreshToken, r.RefreshTokenExpiresAt);
            HttpFactory.SetSession(r.Usuario, r.Codempresa);
            VariablesGlobales.CodEmpresa = r.Codempresa;
            VariablesGlobales.NombreEmpresa = r.EmpresaNombre;
            VariablesGlobales.RUC = r.EmpresaRuc;
            VariablesGlobales.Usuario = r.Usuario;
        }

        private static void Openssl(string argumentos)
        {
            // The process runs inside Carpeta so the relative file names in the arguments land
            // there; only standard error is redirected.
            var info = new ProcessStartInfo("openssl", argumentos) { WorkingDirectory = Carpeta, UseShellExecute = false, RedirectStandardError = true };
            using (var p = Process.Start(info))
            {
                // Standard error is read to the end before WaitForExit so a full pipe cannot block
                // the child process; a non-zero exit code fails the test with that text.
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, error);
            }
        }

        /// <summary>
        /// Each call builds a fresh authoriser pointing at the fixture's output folder, logo and
        /// certificate.
        /// </summary>
        public AutorizacionUnicoDoc Autorizador() => new AutorizacionUnicoDoc
        {
            rutaautorizado = Autorizados,
            rutalogo = Path.Combine(Carpeta, "logo.png"),
            rutafirma = Path.Combine(Carpeta, "firma.p12"),
            rutacontaseña = "clave123"
        };

        // Número de documento al azar: el SRI de prueba recuerda las claves de acceso entre corridas.
        public static string Documento() => "001-002-" + aleatorio.Next(1, 999999999).ToString("D9");

        /// <summary>
        /// Pone hoy como fecha de emisión del documento guardado en el ERP: lo lee, lo borra y lo vuelve
        /// a guardar con la fecha nueva.
        /// </summary>
        public static async Task EmitidoHoy(string recurso, string lectura, string campoClave, int id, string campoFecha)
        {
            // The record is fetched by its key and company 1, and only its date field is changed
            // before it is sent back.
            JObject doc = await Registro("api/" + recurso + "/" + lectura + "?" + campoClave + "=" + id + "&codempresa=1");
            // 'T' is not a format specifier, so it is copied literally and the value is midnight
            // today.
            doc[campoFecha] = DateTime.Today.ToString("yyyy-MM-ddT00:00:00");
            // The record is removed and then re-added from the same JSON, which still holds the
            // original key, so later tests find it under the same id.
            await Enviar("api/" + recurso + "/eliminar", new JObject { [campoClave] = id, ["codempresa"] = 1 });
            await Enviar("api/" + recurso + "/agregar", doc);
        }

        private static async Task Enviar(string ruta, JObject cuerpo)
        {
            // A non-success status throws, which fails the calling test.
            using (var resp = await HttpFactory.Instance.PostAsync(ruta, new StringContent(cuerpo.ToString(), Encoding.UTF8, "application/json")))
                resp.EnsureSuccessStatusCode();
        }

        /// <summary>¿Guarda el ERP el documento con ese estado del SRI?</summary>
        public static async Task<bool> ConEstado(string recurso, string campoClave, int id, string estado)
        {
            // A success status is taken to mean the record has that status; any other status
            // returns false instead of throwing.
            using (var resp = await HttpFactory.Instance.GetAsync("api/" + recurso + "/obtener?" + campoClave + "=" + id + "&status=" + estado + "&codempresa=1"))
                return resp.IsSuccessStatusCode;
        }

        /// <summary>Último estado del SRI que la autorización guardó en el ERP (api/fe/agregar) para el documento.</summary>
        public static async Task<string> EstadoFe(string documento)
        {
            using (var resp = await HttpFactory.Instance.GetAsync("api/fe/listar?psNoComprobante=" + documento + "&codempresa=1"))
            {
                resp.EnsureSuccessStatusCode();
                // This takes the last listed entry that has a document number; Last throws when
                // there is none, which fails the test.
                return (string)JArray.Parse(await resp.Content.ReadAsStringAsync()).Last(r => r["psNoComprobante"] != null)["psEstadoCom"];
            }
        }

        public static async Task<JObject> Registro(string ruta)
        {
            using (var resp = await HttpFactory.Instance.GetAsync(ruta))
            {
                // The status is checked before parsing, so an error page never reaches
                // JObject.Parse.
                resp.EnsureSuccessStatusCode();
                return JObject.Parse(await resp.Content.ReadAsStringAsync());
            }
        }

        public static async Task<JArray> Correos(string destinatario)
        {
            // A plain HttpClient without the ERP session reads the mail service's sent list for
            // one recipient, with the recipient escaped for the query string.
            using (var http = new HttpClient())
                return JArray.Parse(await http.GetStringAsync("http://127.0.0.1:5082/api/Mail/Enviados?destinatario=" + Uri.EscapeDataString(destinatario)));
        }
    }

    /// <summary>
    /// xUnit creates one Entorno for this class and passes it to every test, so the setup and login
    /// run once for all of them.
    /// </summary>
    public class AutorizacionTests : IClassFixture<Entorno>
    {
        private readonly Entorno entorno;

        public AutorizacionTests(Entorno entorno)
        {
            this.entorno = entorno;
        }

        // Comprueba lo que deja una autorización: XML autorizado y RIDE en su carpeta, el estado guardado
        // en el ERP y, si se envía, el correo al cliente o proveedor en la API de correo.
        private static async Task Autorizado(string carpeta, string documento, string correo, int correosAntes)
        {
            // Characters 24 to 38 of a 49-digit key hold the six-digit series and the nine-digit
            // sequence, so 001-002-000000123 matches 001002000000123. Single fails when none or
            // several files match.
            string clave = Directory.GetFiles(Path.Combine(Entorno.Autorizados, carpeta), "*.xml")
                .Select(Path.GetFileNameWithoutExtension).Single(n => n.Length == 49 && n.Substring(24, 15) == documento.Replace("-", ""));
            Assert.Equal("AUTORIZADO", XDocument.Load(Path.Combine(Entorno.Autorizados, carpeta, clave + ".xml")).Descendants("estado").First().Value);
            // A PDF of 1000 bytes or less is treated as a RIDE that was not generated.
            Assert.True(new FileInfo(Path.Combine(Entorno.Autorizados, carpeta, clave + ".pdf")).Length > 1000);
            Assert.Equal("AUTORIZADO", await Entorno.EstadoFe(documento));
            if (correo == null)
                return;
            JArray correos = await Entorno.Correos(correo);
            // Exactly one new message must have arrived since the count taken before the call, and
            // the newest one must carry the PDF named after the key.
            Assert.Equal(correosAntes + 1, correos.Count);
            Assert.Contains(correos.Last()["adjuntosPdf"], a => (string)a["nombre"] == clave + ".pdf");
        }

        [Fact]
        public async Task AutorizaFactura_autoriza_y_envia_al_cliente()
        {
            await Entorno.EmitidoHoy("factura", "cargar-por-id", "codfactura", 101, "fecemis");
            // The recipient's message count is read before authorising so that Autorizado can
            // expect exactly one more.
            int antes = (await Entorno.Correos("cliente@demo.ec")).Count;
            string documento = Entorno.Documento();
            // The invoice method returns AUTORIZADO, while the other document types return a
            // success sentence instead.
            string estado = await entorno.Autorizador().AutorizaFactura("101", 1, 1, 101, documento, "");
            Assert.Equal("AUTORIZADO", estado);
            await Autorizado("Facturas", documento, "cliente@demo.ec", antes);
            // El cuerpo del correo lleva el número de la factura guardada en el ERP.
            Assert.Contains("Nro de Comprobante: 001-002-000000101", (string)(await Entorno.Correos("cliente@demo.ec")).Last()["mensajeHtml"]);
            // The invoice record in the ERP must now carry status AUT.
            Assert.True(await Entorno.ConEstado("factura", "codfactura", 101, "AUT"));
        }

        [Fact]
        public async Task AutorizaFacturaPOS_autoriza_sin_correo()
        {
            await Entorno.EmitidoHoy("factura", "cargar-por-id", "codfactura", 102, "fecemis");
            string documento = Entorno.Documento();
            // Invoice 102 goes through the POS entry point, and passing null to Autorizado below
            // skips the mail check.
            string estado = await entorno.Autorizador().AutorizaFacturaPOS("102", 1, 1, 102, documento, "");
            Assert.Equal("AUTORIZADO", estado);
            // La venta POS no se envía por correo.
            await Autorizado("Facturas", documento, null, 0);
        }

        [Fact]
        public async Task AutorizaNC_autoriza_y_envia_al_cliente()
        {
            await Entorno.EmitidoHoy("devolucion-factura", "top1-ctor", "coddevolucionfactura", 401, "fecemis");
            int antes = (await Entorno.Correos("cliente@demo.ec")).Count;
            string documento = Entorno.Documento();
            // Credit notes, retentions, purchase settlements and guides all expect this same
            // success text, even though it says factura.
            string estado = await entorno.Autorizador().AutorizaNC("401", 4, 1, 401, documento, "");
            Assert.Equal("Factura autorizada y enviada", estado);
            await Autorizado("Notas de Crédito", documento, "cliente@demo.ec", antes);
        }

        [Fact]
        public async Task AutorizarRetencion_autoriza_y_envia_al_proveedor()
        {
            // Retentions are keyed by codRetencion, and their date field is named fecha instead of
            // fecemis.
            await Entorno.EmitidoHoy("retencionp", "top1-by-cod-retencion", "codRetencion", 301, "fecha");
            int antes = (await Entorno.Correos("proveedor@demo.ec")).Count;
            string documento = Entorno.Documento();
            string estado = await entorno.Autorizador().AutorizarRetencion("301", 3, 1, 301, documento, "");
            Assert.Equal("Factura autorizada y enviada", estado);
            await Autorizado("Retenciones", documento, "proveedor@demo.ec", antes);
        }

        [Fact]
        public async Task AutirizarLiquid_autoriza_y_envia_al_proveedor()
        {
            await Entorno.EmitidoHoy("compra", "top1-ctor", "codcompra", 201, "fecemis");
            int antes = (await Entorno.Correos("proveedor@demo.ec")).Count;
            string documento = Entorno.Documento();
            string estado = await entorno.Autorizador().AutirizarLiquid("201", 2, 1, 201, documento, "");
            Assert.Equal("Factura autorizada y enviada", estado);
            // Purchase settlements are written to the Liquidacion folder under Autorizados.
            await Autorizado("Liquidacion", documento, "proveedor@demo.ec", antes);
        }

        [Fact]
        public async Task AutirizarGuia_autoriza_y_envia_al_destinatario()
        {
            await Entorno.EmitidoHoy("remision", "top1", "codremision", 601, "fecemis");
            int antes = (await Entorno.Correos("cliente@demo.ec")).Count;
            string documento = Entorno.Documento();
            string estado = await entorno.Autorizador().AutirizarGuia("601", 6, 1, 601, documento, "");
            Assert.Equal("Factura autorizada y enviada", estado);
            await Autorizado("Guías de Remisión", documento, "cliente@demo.ec", antes);
        }

        // AutorizaGuia y AutorizaGuiaAsync, como AutirizarGuia, envían la guía autorizada al destinatario.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task AutorizaGuia_autoriza_y_envia_al_destinatario(bool asincrona)
        {
            // Both the synchronous and the async entry point must leave the same files, status and
            // mail as AutirizarGuia.
            await Entorno.EmitidoHoy("remision", "top1", "codremision", 601, "fecemis");
            int antes = (await Entorno.Correos("cliente@demo.ec")).Count;
            string documento = Entorno.Documento();
            AutorizacionUnicoDoc autorizador = entorno.Autorizador();
            string estado = asincrona
                ? await autorizador.AutorizaGuiaAsync("601", 6, 1, 601, documento, "")
                : await autorizador.AutorizaGuia("601", 6, 1, 601, documento, "");
            Assert.Equal("Factura autorizada y enviada", estado);
            await Autorizado("Guías de Remisión", documento, "cliente@demo.ec", antes);
        }

        // Un secuencial de 10 cifras da una clave de acceso de 50: el SRI la devuelve (DEVUELTA) y la
        // consulta de pendiente que sigue no la encuentra. No se autoriza y el ERP guarda el estado
        // final.
        [Fact]
        public async Task AutorizaFactura_devuelta_por_el_SRI_no_se_autoriza()
        {
            await Entorno.EmitidoHoy("factura", "cargar-por-id", "codfactura", 102, "fecemis");
            // Next with these bounds always gives ten digits, one more than the nine-digit
            // sequence field.
            string documento = "001-002-" + new Random().Next(1000000000, int.MaxValue);
            string estado = await entorno.Autorizador().AutorizaFactura("102", 1, 1, 102, documento, "");
            // The method returns PROCESANDOSE, and the ERP's last stored status for the document
            // is the same.
            Assert.Equal("PROCESANDOSE", estado);
            Assert.Equal("PROCESANDOSE", await Entorno.EstadoFe(documento));
        }

        // El último registro que la autorización guarda en el ERP conserva el correo enviado al destinatario.
        [Fact]
        public async Task AutirizarGuia_guarda_el_correo_como_enviado()
        {
            await Entorno.EmitidoHoy("remision", "top1", "codremision", 601, "fecemis");
            string documento = Entorno.Documento();
            Assert.Equal("Factura autorizada y enviada", await entorno.Autorizador().AutirizarGuia("601", 6, 1, 601, documento, ""));
            // This reads the same listing that EstadoFe uses; piEmailEnviado equal to 1 on the
            // last record means the sent-mail flag was not overwritten.
            using (var resp = await HttpFactory.Instance.GetAsync("api/fe/listar?psNoComprobante=" + documento + "&codempresa=1"))
                Assert.Equal(1, (int)JArray.Parse(await resp.Content.ReadAsStringAsync()).Last(r => r["psNoComprobante"] != null)["piEmailEnviado"]);
        }

        // RIDE de una guía de dos destinatarios de diez detalles: la tabla extra solo cuenta los del primero.
        [Fact]
        public void Ridex_guia_de_dos_destinatarios_crea_el_pdf()
        {
            // The guide is built in memory with two destinatarios of ten detalles each, and
            // neither the ERP nor the SRI is called.
            var guia = new DorraVio.TiposComprobantes.GuiaRemision();
            guia.setAmbiente("1");
            guia.setTipoEmision("1");
            guia.setRazonSocial("EMPRESA DE PRUEBA S.A.");
            guia.setRuc("1790011223001");
            guia.setCodDoc("06");
            guia.setEstablecimiento("001");
            guia.setPtoEmision("002");
            guia.setSecuencial("000000001");
            guia.setAlterno("12345678");
            guia.setDirMatriz("Quito");
            guia.setObligadoContabilidad("SI");
            guia.setFechaIniTransporte(DateTime.Today.ToString("dd/MM/yyyy"));
            guia.setFechaFinTransporte(DateTime.Today.ToString("dd/MM/yyyy"));
            guia.setDirPartida("Quito");
            guia.setRazonSocialTransportista("Transportes S.A.");
            guia.setTipoIdentificacionTransportista("04");
            guia.setRucTransportista("1790099887001");
            guia.setPlaca("PBA1234");
            for (int d = 1; d <= 2; d++)
            {
                var destinatario = new DorraVio.TiposComprobantes.Bloques.Destinatario();
                // The identifications differ only in their last digit, 1 or 2.
                destinatario.setIdentificacionDestinatario("171003406" + d);
                destinatario.setRazonSocialDestinatario("Cliente " + d);
                destinatario.setDirDestinatario("Quito");
                destinatario.setMotivoTraslado("Venta");
                destinatario.setDetalles(Enumerable.Range(1, 10).Select(i =>
                {
                    var detalle = new DorraVio.TiposComprobantes.Bloques.DetalleGuiaRemision();
                    detalle.setCodigoInterno("P" + i);
                    detalle.setDescripcion("Artículo " + i);
                    detalle.setCantidad("1.00");
                    return detalle;
                }).ToList());
                guia.getDestinatarios().Add(destinatario);
            }
            // A new unique name on every run means the assertion can never read an old PDF.
            string pdf = Path.Combine(Entorno.Carpeta, "guia-" + Guid.NewGuid().ToString("N") + ".pdf");

            // The XML and the access key both come from the guide object itself, and the last
            // argument is passed empty.
            new GeneraRIDE.Ridex().CrearRide(guia.crearXMLComprobante(), guia.getClaveAcc(), pdf, Path.Combine(Entorno.Carpeta, "logo.png"), "");

            // Un PDF a medias no lleva su cierre %%EOF.
            Assert.EndsWith("%%EOF", File.ReadAllText(pdf).TrimEnd());
            File.Delete(pdf);
        }

        // La guía solo vuelve a consultar una devuelta con el mensaje 43: la de clave de 50 cifras, que el SRI
        // devuelve con el 35, queda DEVUELTA en el ERP. Se envía igual al cliente, pero no se informa como
        // autorizada y enviada.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task AutirizarGuia_devuelta_por_el_SRI_queda_DEVUELTA(bool asincrona)
        {
            await Entorno.EmitidoHoy("remision", "top1", "codremision", 601, "fecemis");
            // A ten-digit sequence gives a 50-digit key, as in the invoice case above.
            string documento = "001-002-" + new Random().Next(1000000000, int.MaxValue);
            AutorizacionUnicoDoc autorizador = entorno.Autorizador();
            string estado = asincrona
                ? await autorizador.AutirizarGuiaAsync("601", 6, 1, 601, documento, "")
                : await autorizador.AutirizarGuia("601", 6, 1, 601, documento, "");
            // An empty string comes back instead of the success text, while the ERP's last stored
            // status is DEVUELTA.
            Assert.Equal("", estado);
            Assert.Equal("DEVUELTA", await Entorno.EstadoFe(documento));
        }
    }
}
