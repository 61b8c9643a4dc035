/*
 * Sends a remission guide through electronic authorization and then handles everything that
 * follows: status follow-up queries, local result records, SRI XML retrieval, the PDF (RIDE), the
 * customer email and status codes. AutirizarGuia drives the whole flow and shares class-level
 * paths (rutaautorizado, rutapendientes, rutalogo, rutafirma) with VerificaRutas, which loads
 * those paths from configuration and creates the folder tree. For these paths to be set,
 * VerificaRutas has to run before the other methods. RegeneraPDF, GuardaResultadoDocto,
 * GuardaLogSRI and LogAuto rebuild PDFs, persist results and record failures, and
 * crearMensajeCorreo builds a plain-text email body. EsperarArchivoEstableAsync polls a file until
 * its size stops changing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using DorraVio;
using DorraVio.Respuesta;
using DorraVio.TiposComprobantes;
using DorraVio.Utiles;
using Facturacion;
using GeneraRIDE;
using Entidades.Client;
using AplicacionContable.Utilidades;

namespace AplicacionContable.FE.Fe
{
    public partial class AutorizacionUnicoDoc
    {
        /// <summary>
        /// Returns "DIFERIDO" in deferred mode, a date message when the guide was not issued today,
        /// an empty string when BuscarRespuesta is false or the SRI XML does not show
        /// authorization, "AUTORIZADO" when it does, and "Factura autorizada y enviada" when it
        /// does and the email also went out. The ambiente_ argument is always replaced by the
        /// catalog value before use, and numero_ is used only for the email text and the PDF
        /// regeneration.
        /// </summary>
        public async System.Threading.Tasks.Task<string> AutirizarGuia(string doc, int TipoDoc, int ambiente_, int numero_, string documento_, string fecha_)
        {
            // In deferred mode the method stops here, before anything is built, sent or written.
            if (await ModoFE_EsDiferidoAsync(VariablesGlobales.CodEmpresa))
            {
                return "DIFERIDO";
            }

            // The value passed in by the caller is discarded; every later step uses the
            // environment resolved from the catalog.
            ambiente_ = await ResolverAmbienteCatalogoEstrictoAsync();

            Facturacion.ClsConstantes.sDetallesFact sCuenta = new Facturacion.ClsConstantes.sDetallesFact();

            string RespuestaSRI = "";
            string psConsec = "";
            DorraVio.BraneLia objFE = new DorraVio.BraneLia();
            List<Facturacion.ClsConstantes.sDetallesFact> lstFacturas = new List<Facturacion.ClsConstantes.sDetallesFact>();
            ClsUtileriasFrm objUtilFrm = new ClsUtileriasFrm();
            Resultado oResult = new Resultado();
            string strMessage = "";
            DateTime fechaTxt = DateTime.Today;

            // doc must parse as an integer; otherwise Convert.ToInt32 throws before any processing
            // starts.
            Remision remision = await Entidades.Client.Remision.CreateAsync(Convert.ToInt32(doc), VariablesGlobales.CodEmpresa);
            DateTime fechaemisionFactura = DateTime.Now;

            // Only the calendar day is compared, so a guide issued yesterday at 23:59 is refused
            // today with the expired-date message, and nothing is sent.
            if (DateTime.Today != remision.fecemis.Date)
            {
                return "La fecha de emisión caducó";
            }
            else
            {
                // Builds the guide from the stored document and also returns the consecutive
                // number, which is passed on to SubirAlVpsAsync.
                var resultadoGuia = await ClsFacturacion.crearGuiaByRefUiAsync(doc, TipoDoc, ambiente_.ToString(), fechaTxt, documento_);
                psConsec = resultadoGuia.Value_psConsec;
                GuiaRemision Retencion = resultadoGuia.ReturnValue;
                DorraVio.Respuesta.Respuesta respuesta;
                // This first call signs and sends the guide. Its answer state decides which
                // follow-up queries below are made.
                respuesta = objFE.procesarComprobante(Retencion, true);
                SubirAlVpsAsync(Retencion.getClaveAcc(), doc, TipoDoc, psConsec);
                sCuenta.sStatus = respuesta.getEstadoComprobante();
               
                // When BuscarRespuesta is false, nothing after the send is done: no records, no
                // PDF, no email. The method returns an empty string.
                if (BuscarRespuesta)
                {
                    string strError;
                    // Only a DEVUELTA answer whose first message has identifier "43" triggers a
                    // pending-document query. Other DEVUELTA answers keep their original state. An
                    // empty message list would make ElementAt(0) throw here.
                    if (respuesta.getEstadoComprobante() == "DEVUELTA" && respuesta.getMensajes().ElementAt(0).getIdentificador() == "43")
                    {
                        var c1 = new DorraVio.TiposComprobantes.ComprobantePendiente();

                        // copiar campos esenciales (ruc, claveAcceso/alterno, estab, ptoEmision, sec, fechaEmision...)
                        c1.setConfigCorreo(Retencion.getConfigCorreo());
                        c1.setConfigAplicacion(Retencion.getConfigAplicacion());
                        c1.setAmbiente(Retencion.getAmbiente());
                        c1.setTipoEmision(Retencion.getTipoEmision());
                        c1.setRuc(Retencion.getRuc());
                        c1.setCodDoc(Retencion.getCodDoc());
                        // documento_ is expected in "EEE-PPP-…" form. For example,
                        // "001-002-000000123" yields establishment "001" and emission point "002".
                        // A string shorter than seven characters throws here.
                        c1.setEstablecimiento(documento_.Substring(0, 3));
                        c1.setPtoEmision(documento_.Substring(4, 3));
                        c1.setSecuencial(Retencion.getSecuencial());
                        c1.setAlterno(Retencion.getAlterno());
                        c1.setFechaEmision(Retencion.getFechaEmision());

                        respuesta = objFE.procesarComprobantePendiente(c1);
                    }
                    // Each of these checks reads the latest respuesta, so they chain. A
                    // DEVUELTA-43 answer whose query comes back PROCESANDOSE is queried again, and
                    // an answer that then reads ERROR is queried a third time. That makes at most
                    // three follow-up queries.
                    if (respuesta.getEstadoComprobante() == "PROCESANDOSE")
                    {
                        var c1 = new DorraVio.TiposComprobantes.ComprobantePendiente();
                        c1.setConfigCorreo(Retencion.getConfigCorreo());
                        c1.setConfigAplicacion(Retencion.getConfigAplicacion());
                        c1.setAmbiente(Retencion.getAmbiente());
                        c1.setTipoEmision(Retencion.getTipoEmision());
                        c1.setRuc(Retencion.getRuc());
                        c1.setCodDoc(Retencion.getCodDoc());
                        c1.setEstablecimiento(documento_.Substring(0, 3));
                        c1.setPtoEmision(documento_.Substring(4, 3));
                        c1.setSecuencial(Retencion.getSecuencial());
                        c1.setAlterno(Retencion.getAlterno());
                        c1.setFechaEmision(Retencion.getFechaEmision());
                        respuesta = objFE.procesarComprobantePendiente(c1);
                    }
                    if (respuesta.getEstadoComprobante() == "ERROR")
                    {
                        var c1 = new DorraVio.TiposComprobantes.ComprobantePendiente();
                        c1.setConfigCorreo(Retencion.getConfigCorreo());
                        c1.setConfigAplicacion(Retencion.getConfigAplicacion());
                        c1.setAmbiente(Retencion.getAmbiente());
                        c1.setTipoEmision(Retencion.getTipoEmision());
                        c1.setRuc(Retencion.getRuc());
                        c1.setCodDoc(Retencion.getCodDoc());
                        c1.setEstablecimiento(documento_.Substring(0, 3));
                        c1.setPtoEmision(documento_.Substring(4, 3));
                        c1.setSecuencial(Retencion.getSecuencial());
                        c1.setAlterno(Retencion.getAlterno());
                        c1.setFechaEmision(Retencion.getFechaEmision());
                        respuesta = objFE.procesarComprobantePendiente(c1);
                    }
                    // The stored status is refreshed so that it reflects the last follow-up query,
                    // not the first send.
                    sCuenta.sStatus = respuesta.getEstadoComprobante();
                    foreach (MensajeGenerado m in respuesta.getMensajes())
                    {
                        strError = m.getMensaje() + " " + m.getInformacionAdicional();
                        // Messages are appended with no separator between them. For example,
                        // messages "A" with extra "x" and "B" with extra "y" give "A xB y".
                        strMessage = strMessage + strError;
                    }
                    sCuenta.sError = strMessage;
                    // This flag comes from the library's own email step. A confirmed API email
                    // sent further down also sets it.
                    int bEnviado = respuesta.getCorreoEnviado() == true ? 1 : 0;
                    string psClaveAcceso = respuesta.getClaveAcceso();
                    string FechaAutorizacion = "";
                    // The authorized XML is expected as "<claveAcceso>_sri.xml" inside the "Guías
                    // de Remisión" subfolder of rutaautorizado.
                    string ruta_XML = Path.Combine((rutaautorizado + "\\Guías de Remisión"), psClaveAcceso + "_sri.xml");

                    // The SRI copy is downloaded only when it is not already on disk, so a stale
                    // local file is reused as is.
                    if (!File.Exists(ruta_XML))
                    {
                        Sri_xml sri_xml = new Sri_xml();

                        await sri_xml.LlamarSriAsync(psClaveAcceso, rutaautorizado + "\\Guías de Remisión\\", "", "");
                    }


                    // Waits one second before the file is opened.
                    await Task.Delay(1000).ConfigureAwait(true);

                    try
                    {
                        // This first save stores the email flag as 0. The save after the email
                        // step writes the same record again with the real flag.
                        await GuardaResultadoDoctoAsync(
                            doc,
                            TipoDoc,
                            psClaveAcceso,
                            respuesta.getComprobanteID(),
                            0,
                            respuesta.getEstadoComprobante(),
                            strMessage,
                            respuesta.getNumeroAutorizacion(),
                            documento_,
                            respuesta.getFechaAutorizacion()
                        );
                        GuardaLogSRI(doc, TipoDoc, respuesta);
                        XDocument objxmlFactura;
                        // FileShare.ReadWrite lets the file be opened while another process still
                        // has it open for writing. If the file does not exist, this throws, the
                        // outer catch swallows it, and RespuestaSRI stays empty.
                        using (FileStream fs = new FileStream(ruta_XML, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            objxmlFactura = await UiAsyncOperations.RunIoAsync(() => XDocument.Load(fs));
                        }
                         var q = from c in objxmlFactura.Descendants("autorizaciones") select c;
                        var q1 = from c in objxmlFactura.Descendants("mensajes") select c;

                        // Reads every fechaAutorizacion and estado element under
                        // autorizaciones/autorizacion in the downloaded SRI XML, not in the
                        // library's response object.
                        var fechaAutorizacion = from x in q.Descendants("autorizacion") select (String)x.Element("fechaAutorizacion");

                        var r = from x in q.Descendants("autorizacion") select (String)x.Element("estado");
                        // When there are several authorization nodes, the last non-empty date
                        // wins.
                        foreach (var f in fechaAutorizacion)
                        {
                            try
                            {
                                if (f.ToString() != "")
                                    FechaAutorizacion = f.ToString();


                            }
                            catch (Exception ee)
                            {
                                FechaAutorizacion = "";

                            }
                        }

                        foreach (var f in r)
                        {
                            try
                            {
                                // Any node whose state is AUTORIZADO marks the result as
                                // authorized. The database date and state are updated only when a
                                // date was found.
                                if (f.ToString() == "AUTORIZADO")
                                {
                                    Entidades.Client.Fe fee = new Entidades.Client.Fe();

                                    if (FechaAutorizacion != "")
                                    {
                                        await fee.ActualizarFechaAu_EstadoAsync(psClaveAcceso, "AUTORIZADO", FechaAutorizacion);
                                    }

                                    RespuestaSRI = "AUTORIZADO";
                                }

                            }
                            catch (Exception ee) { }
                        }


                    }
                    catch (Exception ex)
                    {

                    }

                    // For anything not authorized, the signed "_fir.xml" file is copied into the
                    // pending folder, overwriting an earlier copy, so it can be picked up again
                    // later. Copy errors are ignored.
                    if (RespuestaSRI != "AUTORIZADO")
                    {
                        try
                        {
                            string fileNameFirma = Retencion.getClaveAcc() + "_fir.xml";
                            string accessPathFirma = Path.Combine(rutaautorizado + "\\Guías de Remisión\\", fileNameFirma);

                            if (File.Exists(accessPathFirma))
                            {
                                Directory.CreateDirectory(rutapendientes);
                                File.Copy(accessPathFirma, Path.Combine(rutapendientes, fileNameFirma), overwrite: true);
                            }
                        }
                        catch (Exception) { }
                    }

                    // The RIDE PDF is generated only when it does not exist yet. The authorization
                    // date comes from the library response, or is empty when that is null.
                    if (!File.Exists(rutaautorizado + "\\Guías de Remisión\\" + Retencion.getClaveAcc() + ".pdf"))
                    {
                        GeneraRIDE.Ridex objRide = new Ridex();
                        XmlDocument obXmlDocFactura = Retencion.crearXMLComprobante();
                        objRide.CrearRide(obXmlDocFactura, Retencion.getClaveAcc(), rutaautorizado + "\\Guías de Remisión\\" + Retencion.getClaveAcc() + ".pdf", rutalogo, respuesta.getFechaAutorizacion() == null ? "" : respuesta.getFechaAutorizacion().ToString());
                    }
                    string numeroDocumento = "";
                    // The document number passed here is always an empty string.
                    await RegeneraPDFAsync(rutaautorizado + "\\Guías de Remisión\\", Retencion.getClaveAcc(), numero_.ToString(), TipoDoc, fechaTxt, numeroDocumento);
                    string destinatarios = "";
                    // Recipients are looked up by the same doc id through the invoice entity.
                    destinatarios = await new Entidades.Client.Factura().ObtenerCorreoClienteAsync(Convert.ToInt32(doc.ToString()), VariablesGlobales.CodEmpresa);

                    bool emailEnviado = false;

                    // Fewer than eight characters counts as no usable address, so the whole email
                    // block is skipped and bEnviado keeps the library's value.
                    if (destinatarios.Length > 7)
                    {
                        ConfigCorreo objConfigCorreo = await ClsFacturacion.ObtenCofigCorreoAsync();
                        string mensaje;
                        string Asunto = objConfigCorreo.getCorreoAsunto();


                        mensaje = await GeneraMensaje.crearMensajeCorreoAsync("06", numero_);

                        string clave = Retencion.getClaveAcc();
                        string rutaXml = Path.Combine(rutaautorizado, "Guías de Remisión", clave + ".xml");
                        string rutaPdf = Path.Combine(rutaautorizado, "Guías de Remisión", clave + ".pdf");
                        string rutaXmlSRI = Path.Combine(rutaautorizado, "Guías de Remisión", clave + "_sri.xml");

                        // When the SRI XML is missing, an empty path is passed so the mail helper
                        // sends only the other attachments.
                        if (!File.Exists(rutaXmlSRI))
                        {
                            rutaXmlSRI = "";
                        }

                        try
                        {
                            string urlApiMail = "https://mail.example/api/Mail/Enviar";
                            // The sender label and the empty template arguments are fixed values.
                            // The helper's boolean result alone decides emailEnviado.
                            bool enviado = await EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(
                            objConfigCorreo,
                            destinatarios,
                            Asunto,
                            mensaje,
                            rutaXml,
                            rutaXmlSRI,
                            rutaPdf,
                            urlApiMail,
                            rutalogo,
                            "",
                            "",
                            "Bradaren",
                            null
                            );


                            string json = Newtonsoft.Json.JsonConvert.SerializeObject(new
                            {

                                clave,
                                destinatarios,
                                enviado,
                                rutaXml,
                                rutaPdf,
                                rutaXmlSRI,
                            });

                            emailEnviado = enviado;

                        }
                        catch (Exception ex)
                        {
                            string json = Newtonsoft.Json.JsonConvert.SerializeObject(new
                            {

                                clave,
                                destinatarios,
                                rutaXml,
                                rutaPdf,
                                rutaXmlSRI,
                            });


                            emailEnviado = false;

                        }

                        if (emailEnviado)
                        {

                            // A successful send replaces "AUTORIZADO" with this message, so
                            // callers must accept both as success. A guide not authorized keeps
                            // its empty result although the mail went out.
                            if (RespuestaSRI == "AUTORIZADO")
                                RespuestaSRI = "Factura autorizada y enviada";


                            // The database send flag is set only after a confirmed API send.
                            await new Entidades.Client.Fe().ActualizarEstadoEnvioAsync(clave, 1);
                            bEnviado = 1;

                        }


                    }
                    // This second save replaces the first one with the email flag.
                    await GuardaResultadoDoctoAsync(doc.ToString(), TipoDoc, respuesta.getClaveAcceso(), respuesta.getComprobanteID(), bEnviado, respuesta.getEstadoComprobante(), strMessage, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());

                    // Maps the library's final state to a three-letter status code. Any other
                    // non-authorized state, such as PROCESANDOSE, leaves the status untouched.
                    if (respuesta.getEstadoComprobante() != "AUTORIZADO")
                    {
                        if (respuesta.getEstadoComprobante() == "DEVUELTA")
                        {
                            await new Entidades.Client.Compra().ActualizarStatusSRIAsync("DEV", respuesta.getClaveAcceso(), VariablesGlobales.CodEmpresa);
                        }
                        else if (respuesta.getEstadoComprobante() == "ERROR")
                        {
                            await new Entidades.Client.Compra().ActualizarStatusSRIAsync("ERR", respuesta.getClaveAcceso(), VariablesGlobales.CodEmpresa);
                        }
                        else if (respuesta.getEstadoComprobante() == "NO AUTORIZADO")
                        {
                            await new Entidades.Client.Compra().ActualizarStatusSRIAsync("NOA", respuesta.getClaveAcceso(), VariablesGlobales.CodEmpresa);
                        }
                        else if (respuesta.getEstadoComprobante() == "FIRMADO")
                        {
                            await new Entidades.Client.Compra().ActualizarStatusSRIAsync("FIR", respuesta.getClaveAcceso(), VariablesGlobales.CodEmpresa);
                        }

                    }

                    // The library's own email flag also marks the document as sent, even when the
                    // API email was skipped.
                    if (respuesta.getCorreoEnviado())
                    {
                        await new Entidades.Client.Fe().ActualizarEstadoEnvioAsync(respuesta.getClaveAcceso(), 1);
                    }

                }

                return RespuestaSRI;

            }

        }

        /// <summary>
        /// Rebuilds the RIDE PDF "&lt;ruta&gt;&lt;autorizacion&gt;.pdf" only when it is missing.
        /// ruta must end with a separator, because it is joined by plain concatenation. Any
        /// exception is logged under "REENVIAR_GENERAL" instead of being thrown.
        /// </summary>
        private void RegeneraPDF(string ruta, string autorizacion, string codDoc, int operacion, DateTime fecha, string documento)
        {
            try
            {
                DorraVio.BraneLia objFE = new DorraVio.BraneLia();

                string RutaComprobantesFacturacion = ruta + autorizacion + ".pdf";
                string mensaje = "";
                string fechaautorizacion = "";

                if (!File.Exists(ruta + autorizacion + ".pdf"))
                {
                    XmlDocument xmlDoc = null;

                    // operacion picks the document builder: 1 invoice, 2 liquidation, 3
                    // withholding, 4 credit note and 6 remission guide. For example, operacion 6
                    // rebuilds a guide XML through crearGuia.
                    if (operacion == 1) // FACTURA
                    {
                        ComprobanteGeneral oComprobante = ClsFacturacion.crearFactura(codDoc, operacion, vTipoemisionfe, fecha, documento, ref mensaje);
                        xmlDoc = oComprobante.crearXMLComprobante();
                    }
                    else if (operacion == 2) // LIQUIDACION
                    {
                        ComprobanteGeneral oComprobante = ClsFacturacion.crearLiquidacion(codDoc, operacion, vTipoemisionfe, fecha, documento, ref mensaje);
                        xmlDoc = oComprobante.crearXMLComprobante();
                    }
                    else if (operacion == 3) // RETENCION
                    {
                        ComprobanteGeneral oComprobante = ClsFacturacion.crearComprobanteRetencion(codDoc, operacion, vTipoemisionfe, fecha, documento, ref mensaje);
                        xmlDoc = oComprobante.crearXMLComprobante();
                    }
                    else if (operacion == 4) // NOTA DE CREDITO
                    {
                        ComprobanteGeneral oComprobante = ClsFacturacion.crearNotaCredito(codDoc, operacion, vTipoemisionfe, fecha, documento, ref mensaje);
                        xmlDoc = oComprobante.crearXMLComprobante();
                    }
                    else if (operacion == 6) // GUIA DE REMISION
                    {
                        ComprobanteGeneral oComprobante = ClsFacturacion.crearGuia(codDoc, operacion, vTipoemisionfe, fecha, documento, ref mensaje);
                        xmlDoc = oComprobante.crearXMLComprobante();
                    }

                    FeFacturador objEntFacturador = new FeFacturador();
                    // The authorization date printed on the PDF is read from the stored record for
                    // this access key, not taken from any live response.
                    fechaautorizacion = objEntFacturador.ObtenerFechaAut(autorizacion,VariablesGlobales.CodEmpresa);
                    new GeneraRIDE.Ridex().CrearRide(xmlDoc, autorizacion, RutaComprobantesFacturacion, rutalogo, fechaautorizacion);

                }
            }
            catch (Exception ex)
            {
                LogAuto("REENVIAR_GENERAL", ex);
            }

        }

        /// <summary>
        /// Records error messages for documents that were not authorized. A null response, an
        /// AUTORIZADO state or an empty message list writes nothing. Each message becomes
        /// "identifier-text", joined with " | ". For example, identifiers a and b with texts X and
        /// Y give "a-X | b-Y". idDoc must be numeric, and any failure here is swallowed so the main
        /// flow continues.
        /// </summary>
        private void GuardaLogSRI(string idDoc, int tipoOp, Respuesta respuesta)
        {
            try
            {
                if (respuesta == null || respuesta.getEstadoComprobante() == "AUTORIZADO")
                    return;

                var mensajes = respuesta.getMensajes();

                if (mensajes == null || !mensajes.Any())
                    return;

                // concatenamos mensajes: idError-mensaje
                string msg = string.Join(" | ",
                    mensajes.Select(m => $"{m.getIdentificador()}-{m.getMensaje()}"));

                if (string.IsNullOrEmpty(msg))
                    return;

                Entidades.Client.Fe objFe = new Entidades.Client.Fe();

                objFe.AgregarLog(
                    Convert.ToInt32(idDoc),
                    tipoOp,
                    VariablesGlobales.CodEmpresa,
                    msg);
            }
            catch (Exception ex)
            {
                // no romper el flujo por un log
            }
        }

        /// <summary>
        /// Returns an already completed task, so the call in AutirizarGuia finishes at once.
        /// </summary>
        private Task SubirAlVpsAsync(string claveAcceso, string idDoc, int tipoOp, string numeroComprobante)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Replaces the stored result for a document by deleting the existing row for document,
        /// operation type and company, then adding a new one. Single quotes in the message become
        /// backticks before saving. It returns 1 when both steps succeed and -1 on any exception.
        /// If the delete works but the add fails, the row stays removed.
        /// </summary>
        public short GuardaResultadoDocto(string piDocto, int piTipoOp, string psClaveAcceso, string psComprobanteId, int piEmailEnviado, string psEstadoCom, string psMsg, string psNoAutorizacion, string psNoComprobante, string FechaAutorizacion)
        {
            short intResutl = -1;
            Entidades.Client.Fe objFe = new Entidades.Client.Fe();

            try
            {
                psMsg = psMsg.Replace("'", "`");
                new Entidades.Client.Fe().Eliminar(piDocto, piTipoOp,VariablesGlobales.CodEmpresa);

                objFe.Agregar(piDocto, piTipoOp, psClaveAcceso, psComprobanteId, piEmailEnviado, psEstadoCom, psMsg, psNoAutorizacion, psNoComprobante, FechaAutorizacion == null ? "" : FechaAutorizacion,VariablesGlobales.CodEmpresa);

                intResutl = 1;
            }
            catch (Exception ex)
            {
                intResutl = -1;
            }

            return intResutl;
        }

        /// <summary>
        /// Downloads a file over FTP using credentials from the protected config. It returns 1 only
        /// when a download actually succeeded. It returns 0 when the local file already exists,
        /// when the credentials are missing (and logs this), or when the download fails.
        /// </summary>
        public int Descarga_P12(string rutafirma, string archivo)
        {
            TransmisionFtp objFtp = new TransmisionFtp();

            // carpeta donde está el .exe (bin\Debug\)
            string localDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);

            bool descargaOk = false;
            // The local check joins the directory and "<RUC>.p12" directly, whatever file name was
            // requested.
            bool yaEstaLocal = System.IO.File.Exists(localDir + VariablesGlobales.RUC + ".p12");

            if (!yaEstaLocal)
            {
                var p12Url = SecureConfigHelper.GetProtectedSetting("P12FtpUrl");
                var p12User = SecureConfigHelper.GetProtectedSetting("P12FtpUser");
                var p12Pass = SecureConfigHelper.GetProtectedSetting("P12FtpPass");

                if (string.IsNullOrWhiteSpace(p12Url) || string.IsNullOrWhiteSpace(p12User) || string.IsNullOrWhiteSpace(p12Pass))
                {
                    LogAuto("DESCARGA_P12", new InvalidOperationException("Faltan claves P12FtpUrl/P12FtpUser/P12FtpPass en secure.config."));
                    return 0;
                }

                descargaOk = objFtp.DownloadFile_fromFtp(p12Url, p12User, p12Pass, archivo, rutafirma);
            }

            return descargaOk ? 1 : 0;

        }
      

        /// <summary>
        /// Loads logo, signature, password and authorized-folder paths for the current company into
        /// class fields, then checks them in order. It returns 0 for ready and 1 for a problem, and
        /// any exception also returns 1. When the logo or signature is missing, the outcome of the
        /// download decides the result at once, so the remaining checks and folder creation are
        /// skipped on that call.
        /// </summary>
        private int VerificaRutas()
        {
            try
            {
                // On one specific machine name, the method reports success at once without loading
                // any paths.
                if (System.Environment.MachineName == "IBMTP_")
                {
                    return 0;
                }
                FeFacturador objFeFacturador = new FeFacturador();
                DataTable objTable;
                objTable = objFeFacturador.ConfigComprobante("",VariablesGlobales.CodEmpresa);
                if (objTable.Rows.Count > 0)
                {
                    // When there are several configuration rows, the values of the last row are
                    // kept.
                    foreach (DataRow objRow in objTable.Rows)
                    {
                        rutalogo = objRow["d_logo"].ToString();
                        rutafirma = objRow["d_RutaFirma"].ToString();
                        rutacontaseña = objRow["d_pwdFirma"].ToString();
                    }
                    objTable.Clear();
                }
                objTable.Dispose();
                objTable = objFeFacturador.ObtenerRutaAutorizados(VariablesGlobales.CodEmpresa);
                if (objTable.Rows.Count > 0)
                {
                    foreach (DataRow objRow in objTable.Rows)
                    {
                        rutaautorizado = objRow["d_rutacompAutorizados"].ToString();
                    }
                    objTable.Clear();
                }
                objTable.Dispose();

                if (!System.IO.File.Exists(rutalogo))
                {
                    FileInfo infoarchivologo = new FileInfo(rutalogo);
                    string nuevaruta = rutalogo.Replace(infoarchivologo.Name, "");
                    if (Descarga_P12(nuevaruta, "logo") == 1)
                    {
                        return 0;
                    }
                    return 1;
                }

                if (!System.IO.File.Exists(rutafirma))
                {
                    FileInfo infoarchivo = new FileInfo(rutafirma);
                    string nuevaruta = rutafirma.Replace(infoarchivo.Name, "");
                    if (Descarga_P12(nuevaruta, VariablesGlobales.RUC + ".p12") == 1)
                    {
                        return 0;
                    }
                    return 1;

                }

                // An empty authorized path fails here, before any folder is created.
                if (rutaautorizado == "")
                {
                    return 1;
                }

                // Creates the base folder and one subfolder per document type. These are the
                // folders the authorization, PDF and email steps build their paths on.
                if (!System.IO.Directory.Exists(rutaautorizado))
                {
                    System.IO.Directory.CreateDirectory(rutaautorizado);
                }
                if (!System.IO.Directory.Exists(rutaautorizado + "\\Facturas"))
                {
                    System.IO.Directory.CreateDirectory(rutaautorizado + "\\Facturas");
                }
                if (!System.IO.Directory.Exists(rutaautorizado + "\\Notas de Crédito"))
                {
                    System.IO.Directory.CreateDirectory(rutaautorizado + "\\Notas de Crédito");
                }

                if (!System.IO.Directory.Exists(rutaautorizado + "\\Notas de Débito"))
                {
                    System.IO.Directory.CreateDirectory(rutaautorizado + "\\Notas de Débito");
                }

                if (!System.IO.Directory.Exists(rutaautorizado + "\\Guías de Remisión"))
                {
                    System.IO.Directory.CreateDirectory(rutaautorizado + "\\Guías de Remisión");
                }

                if (!System.IO.Directory.Exists(rutaautorizado + "\\Retenciones"))
                {
                    System.IO.Directory.CreateDirectory(rutaautorizado + "\\Retenciones");
                }
                if (rutacontaseña == "")
                {
                    return 1;
                }

                CaducidadFirma ObjVerificaFirma = new CaducidadFirma();


                // The fifth entry of the certificate information is read as the expiry date. An
                // empty entry counts as failure.
                string[] Caducidad = ObjVerificaFirma.InformacionFirmaElectronica(rutafirma, rutacontaseña);

                if (Caducidad[4] == "")
                {
                    return 1;
                }
                DateTime HOY = DateTime.Today;
                // An expired certificate triggers a fresh download of "<RUC>.p12" into the
                // signature's folder, and the result depends only on whether that download
                // succeeds.
                if (Convert.ToDateTime(Caducidad[4].ToString()) < HOY)
                {
                    FileInfo infoarchivo = new FileInfo(rutafirma);
                    string nuevaruta = rutafirma.Replace(infoarchivo.Name, "");
                    if (Descarga_P12(nuevaruta, VariablesGlobales.RUC + ".p12") == 1)
                    {
                        return 0;
                    }
                    return 1;
                }
                HOY = HOY.AddDays(40);
                if (Convert.ToDateTime(Caducidad[4].ToString()) < HOY)
                {
                    int ndias;
                    ndias = (Convert.ToDateTime(Caducidad[4].ToString()) - DateTime.Today).Days;
                }

                return 0;
            }
            catch (Exception ex)
            {
                return 1;
            }
        }

        #region "MENSAJES"
        /// <summary>
        /// Builds the plain-text email body. codDoc selects the title ("01" invoice, "04" credit
        /// note, "05" debit note, "06" remission guide, "07" withholding), and coddoc is the record
        /// id to load. An unknown code gets an empty title but still follows the non-withholding
        /// path. Any exception returns an empty string.
        /// </summary>
        private string crearMensajeCorreo(string codDoc, int coddoc)
        {
            try
            {
                string mensajecontenido = "";
                string titulodocumento = "";
                string valorTotal = "";

                if (codDoc == "01")
                {
                    titulodocumento = "FACTURA";
                }
                else if (codDoc == "04")
                {
                    titulodocumento = "NOTA DE CRÉDITO";
                }
                else if (codDoc == "05")
                {
                    titulodocumento = "NOTA DE DÉBITO";
                }
                else if (codDoc == "06")
                {
                    titulodocumento = "GUÍA DE REMISIÓN";
                }
                else if (codDoc == "07")
                {
                    titulodocumento = "COMPROBANTE DE RETENCIÓN";
                }

                if (codDoc != "07")
                {
                    // Every code other than "07" reads total and customer from the invoice entity,
                    // including remission guides.
                    Entidades.Client.Factura objEntFactura = new Entidades.Client.Factura(coddoc,VariablesGlobales.CodEmpresa);
                    string total = objEntFactura.total.ToString();
                    valorTotal = "Valor Total: " + total;

                    string DestinatarioNomb = new Entidades.Client.Cliente(objEntFactura.codcliente,VariablesGlobales.CodEmpresa).nombre + " ";
                    string EmpresaNomb = VariablesGlobales.NombreEmpresa;


                    mensajecontenido = "Estimado(a), " + DestinatarioNomb;
                    mensajecontenido += "Esta es una notificación automatica de un documento tributario electrónico emitido por " + EmpresaNomb + " ";

                    // numeroplanillaexp is cut at fixed positions. For example,
                    // "001-002-000000123" gives 001, 002 and 000000123. Strings shorter than 17
                    // characters throw, and the method then returns an empty string.
                    string nroestablecimiento = objEntFactura.numeroplanillaexp.Substring(0, 3);
                    string numeroptoemision = objEntFactura.numeroplanillaexp.Substring(4, 3);
                    string nrosecuencial = objEntFactura.numeroplanillaexp.Substring(8, 9);

                    mensajecontenido += "\nTipo de Comprobante: " + titulodocumento;
                    mensajecontenido += "\nNro de Comprobante: " + nroestablecimiento + "-" + numeroptoemision + "-" + nrosecuencial + " ";
                    mensajecontenido += "\n" + valorTotal;
                    mensajecontenido += "\nLos detalles generales del comprobante pueden ser consultados en el archivo pdf adjunto en este correo.\n\nAtentamente " + EmpresaNomb;
                    return mensajecontenido;
                }

                else if (codDoc == "07")
                {

                    // Withholdings use the supplier's name and the stored withholding number as
                    // is, with no splitting.
                    Entidades.Client.Retencionp objEntRetencion = new Entidades.Client.Retencionp(coddoc,VariablesGlobales.CodEmpresa);
                    string total = objEntRetencion.total.ToString();
                    valorTotal = "Valor Total: " + total;

                    string DestinatarioNomb = new Entidades.Client.Proveedor(objEntRetencion.codproveedor,VariablesGlobales.CodEmpresa).nombre + " ";
                    string EmpresaNomb = VariablesGlobales.NombreEmpresa;


                    mensajecontenido = "Estimado(a), " + DestinatarioNomb;
                    mensajecontenido += "Esta es una notificación automatica de un documento tributario electrónico emitido por " + EmpresaNomb + " ";

                    string nrocomprobante = objEntRetencion.nroretencion;

                    mensajecontenido += "\nTipo de Comprobante: " + titulodocumento;
                    mensajecontenido += "\nNro de Comprobante: " + nrocomprobante + " ";
                    mensajecontenido += "\n" + valorTotal;
                    mensajecontenido += "\nLos detalles generales del comprobante pueden ser consultados en el archivo pdf adjunto en este correo.\n\nAtentamente " + EmpresaNomb;
                    return mensajecontenido;
                }
                return "";


            }
            catch (Exception ex)
            {
                return "";
            }
        }

        #endregion

        /// <summary>
        /// Appends a timestamped block with the module name and the full exception text to
        /// "logsUnicoDoc/FrmAutorizarDocumentos.log" under the application base directory, creating
        /// the folder when needed. If writing fails, the error goes to LogErrores instead of being
        /// thrown.
        /// </summary>
        private static void LogAuto(string modulo, Exception ex)
        {
            try
            {
                string dir = Path.Combine(
                    AppDomain.CurrentDomain.BaseDirectory,
                    "logsUnicoDoc"
                );

                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                string file = Path.Combine(dir, "FrmAutorizarDocumentos.log");

                string texto =
                    "======================================" + Environment.NewLine +
                    "Fecha: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine +
                    "Modulo: " + modulo + Environment.NewLine +
                    ex.ToString() + Environment.NewLine; ;

                File.AppendAllText(file, texto);
            }
            catch (Exception logEx) { LogErrores.Log("CATCH_SILENCIADO_SIN_VARIABLE", logEx, catchId: "CATCH_SILENCIADO_SIN_VARIABLE"); }
        }


        /// <summary>
        /// Polls a file until it looks complete. A file counts as stable when two consecutive
        /// checks see the same length above zero and it can then be opened with FileShare.None.
        /// With the defaults, that is 20 checks 250 ms apart, about five seconds, before it gives
        /// up and returns false.
        /// </summary>
        private async Task<bool> EsperarArchivoEstableAsync(string path, int intentos = 20, int delayMs = 250)
        {
            long lastLen = -1;

            for (int i = 0; i < intentos; i++)
            {
                // A file that does not exist yet uses up one attempt and does not reset the length
                // recorded before.
                if (!File.Exists(path))
                {
                    await Task.Delay(delayMs);
                    continue;
                }

                try
                {
                    var fi = new FileInfo(path);
                    long len = fi.Length;

                    if (len > 0 && len == lastLen)
                    {
                        // Opening with FileShare.None fails while another process still has the
                        // file open. The IOException is caught and the loop tries again.
                        using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None))
                        {
                            return true;
                        }
                    }

                    // The length is recorded after each readable check, so a file growing from 100
                    // to 200 bytes needs another 200-byte reading before it counts as stable.
                    lastLen = len;
                }
                catch (IOException)
                {
                }

                await Task.Delay(delayMs);
            }

            return false;
        }


    }
}
