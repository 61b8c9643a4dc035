/*
 * Runs SRI authorization of one shipping guide through the BraneLia client and keeps the database,
 * local folders and customer email in step with the answer. AutirizarGuiaAsync drives the flow: it
 * builds and submits the guide, re-queries pending states, reads the authorized XML that Sri_xml
 * downloads, and saves the outcome through GuardaResultadoDoctoAsync. It then builds the PDF and
 * mails the documents. VerificaRutasAsync fills the shared path fields rutalogo, rutafirma,
 * rutacontaseña and rutaautorizado from configuration, and authorization builds every file path
 * from rutaautorizado and rutalogo. The other helpers read the deferred-mode setting, compose
 * email bodies, regenerate RIDE PDFs for several document types and resend an invoice XML from a
 * folder.
 */
using DorraVio;
using DorraVio.Respuesta;
using DorraVio.TiposComprobantes;
using DorraVio.Utiles;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace AplicacionContable.FE.Fe
{
    public partial class AutorizacionUnicoDoc
    {
        /// <summary>
        /// Authorizes one shipping guide: builds it, submits it, retries pending states, saves the
        /// result, stores files, builds the PDF and emails the customer. Returns "DIFERIDO" in
        /// deferred mode, an expiry message when the issue date is not today, otherwise the status
        /// text collected along the way, which stays empty unless authorization succeeded.
        /// </summary>
        public async Task<string> AutirizarGuiaAsync(string doc, int TipoDoc, int ambiente_, int numero_, string documento_, string fecha_)
        {
            //Inicio de estructura
            Facturacion.ClsConstantes.sDetallesFact facturaPorProcesar;

            // The deferred check comes first, so in deferred mode nothing is loaded, built or
            // submitted. A failure to read the setting counts as not deferred.
            if (await ModoFE_EsDiferidoAsync(VariablesGlobales.CodEmpresa))
                return "DIFERIDO";

            // The ambiente_ argument is overwritten here, so the value the caller passes is never
            // used.
            ambiente_ = await ResolverAmbienteCatalogoEstrictoAsync();

            string RespuestaSRI = "";
            string psConsec = "";

            BraneLia branelia = new BraneLia();

            List<Facturacion.ClsConstantes.sDetallesFact> facturasPorProcesar = new List<Facturacion.ClsConstantes.sDetallesFact>();

            Facturacion.ClsUtileriasFrm clsUtileriasFrm = new Facturacion.ClsUtileriasFrm();

            Facturacion.Resultado oResultado = new Facturacion.Resultado();
            string sMsg = "";

            DateTime fechaTxt = DateTime.Today;
            // The delivery note is loaded by the numeric document id. Convert.ToInt32 throws if
            // doc is not a number.
            Entidades.Client.Remision cNV = await Entidades.Client.Remision.CreateAsync(Convert.ToInt32(doc), VariablesGlobales.CodEmpresa);


            DateTime Fecha = DateTime.Now;
            // Only the date parts are compared. A guide issued yesterday returns the expiry
            // message before any XML is built or sent, even if the time of day was late.
            if (DateTime.Today != cNV.fecemis.Date)
            {
                return "La fecha de emisión caducó";
            }

            // The guide is built from the stored document, and the builder also returns the
            // consecutive number used later for the upload.
            var resultadoGuia = await Facturacion.ClsFacturacion.crearGuiaByRefUiAsync(doc, TipoDoc, ambiente_.ToString(), fechaTxt, documento_, null);
            psConsec = resultadoGuia.Value_psConsec;
            GuiaRemision Retencion = resultadoGuia.ReturnValue;

            
             // The first submission. Its state decides which of the pending queries below run.
             Respuesta respuesta = branelia.procesarComprobante(Retencion, true);

            

            // The upload task is discarded, so this method goes on without waiting for it and
            // never sees its outcome.
            _ = SubirAlVpsAsync(Retencion.getClaveAcc(), doc, TipoDoc, psConsec);


            // The status is first set from the initial answer, and it is set again after any
            // pending queries.
            facturaPorProcesar.sStatus = respuesta.getEstadoComprobante();

            // When BuscarRespuesta is false, nothing is saved, filed or mailed, and the method
            // returns its initial empty string.
            if (BuscarRespuesta == true)
            {
                // ElementAt(0) requires the answer to carry at least one message. The guide is
                // re-queried as pending only for this message identifier.
                if (respuesta.getEstadoComprobante() == "DEVUELTA" && respuesta.getMensajes().ElementAt(0).getIdentificador() == "43")
                {
                    ComprobantePendiente comprobantePendiente = new ComprobantePendiente();

                    comprobantePendiente.setConfigCorreo(Retencion.getConfigCorreo());
                    comprobantePendiente.setConfigAplicacion(Retencion.getConfigAplicacion());
                    comprobantePendiente.setAmbiente(Retencion.getAmbiente());
                    comprobantePendiente.setTipoEmision(Retencion.getTipoEmision());
                    comprobantePendiente.setRuc(Retencion.getRuc());
                    comprobantePendiente.setCodDoc(Retencion.getCodDoc());
                    // documento_ is read by fixed positions: for "001-002-000000123", characters
                    // 0–2 give "001" as establishment and characters 4–6 give "002" as emission
                    // point. The string must have at least 7 characters.
                    comprobantePendiente.setEstablecimiento(documento_.Substring(0, 3));
                    comprobantePendiente.setPtoEmision(documento_.Substring(4, 3));
                    comprobantePendiente.setSecuencial(Retencion.getSecuencial());
                    comprobantePendiente.setAlterno(Retencion.getAlterno());
                    comprobantePendiente.setFechaEmision(Retencion.getFechaEmision());

                    respuesta = branelia.procesarComprobantePendiente(comprobantePendiente);
                }

                // The checks run one after another on the latest answer, so a DEVUELTA that comes
                // back PROCESANDOSE is queried again here. Up to three pending queries can happen
                // in one call.
                if (respuesta.getEstadoComprobante() == "PROCESANDOSE")
                {
                    ComprobantePendiente comprobantePendiente = new ComprobantePendiente();

                    comprobantePendiente.setConfigCorreo(Retencion.getConfigCorreo());
                    comprobantePendiente.setConfigAplicacion(Retencion.getConfigAplicacion());
                    comprobantePendiente.setAmbiente(Retencion.getAmbiente());
                    comprobantePendiente.setTipoEmision(Retencion.getTipoEmision());
                    comprobantePendiente.setRuc(Retencion.getRuc());
                    comprobantePendiente.setCodDoc(Retencion.getCodDoc());
                    comprobantePendiente.setEstablecimiento(documento_.Substring(0, 3));
                    comprobantePendiente.setPtoEmision(documento_.Substring(4, 3));
                    comprobantePendiente.setSecuencial(Retencion.getSecuencial());
                    comprobantePendiente.setAlterno(Retencion.getAlterno());
                    comprobantePendiente.setFechaEmision(Retencion.getFechaEmision());

                    respuesta = branelia.procesarComprobantePendiente(comprobantePendiente);
                }

                // An ERROR state gets one more pending query with the same fields, and its answer
                // becomes final.
                if (respuesta.getEstadoComprobante() == "ERROR")
                {
                    ComprobantePendiente comprobantePendiente = new ComprobantePendiente();

                    comprobantePendiente.setConfigCorreo(Retencion.getConfigCorreo());
                    comprobantePendiente.setConfigAplicacion(Retencion.getConfigAplicacion());
                    comprobantePendiente.setAmbiente(Retencion.getAmbiente());
                    comprobantePendiente.setTipoEmision(Retencion.getTipoEmision());
                    comprobantePendiente.setRuc(Retencion.getRuc());
                    comprobantePendiente.setCodDoc(Retencion.getCodDoc());
                    comprobantePendiente.setEstablecimiento(documento_.Substring(0, 3));
                    comprobantePendiente.setPtoEmision(documento_.Substring(4, 3));
                    comprobantePendiente.setSecuencial(Retencion.getSecuencial());
                    comprobantePendiente.setAlterno(Retencion.getAlterno());
                    comprobantePendiente.setFechaEmision(Retencion.getFechaEmision());

                    respuesta = branelia.procesarComprobantePendiente(comprobantePendiente);
                }
                facturaPorProcesar.sStatus = respuesta.getEstadoComprobante();

                // Each message is appended as its text, a space and its additional information,
                // with nothing between messages.
                foreach (MensajeGenerado me in respuesta.getMensajes())
                {
                    sMsg = sMsg + me.getMensaje() + " " + me.getInformacionAdicional();
                }
                facturaPorProcesar.sError = sMsg;

                // The email flag reported by the library is kept here, and the mail sent below may
                // raise it to 1.
                int bEnviado = (respuesta.getCorreoEnviado() == true) ? 1 : 0;
                string claveAcceso = respuesta.getClaveAcceso();
                string fechaAutorizacion = "";

                string ruta_XML;

                ruta_XML = rutaautorizado + @"\Guías de Remisión\" + claveAcceso + "_sri.xml";
               
                // The SRI copy of the authorized XML is downloaded only when it is not already in
                // the guides folder.
                if (!File.Exists(ruta_XML))
                {
                    await new Sri_xml().LlamarSriAsync(claveAcceso, rutaautorizado + @"\Guías de Remisión\", "", "");

                }
                // The one-second pause runs before the downloaded file is opened below.
                await Task.Delay(1000);
                try
                {
                    // The first save always stores 0 as the email flag. The second save after
                    // mailing replaces it.
                    await GuardaResultadoDoctoAsync(doc, TipoDoc, claveAcceso, respuesta.getComprobanteID(), 0, respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());
                    GuardaLogSRI(doc, TipoDoc, respuesta);

                    XDocument doc2;
                    // The file is opened with ReadWrite sharing so another open handle does not
                    // block the read. If the file is missing, the outer catch skips all parsing
                    // and RespuestaSRI stays empty.
                    using (var fs = new FileStream(ruta_XML, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        doc2 = await UiAsyncOperations.RunIoAsync(() => XDocument.Load(fs));
                    }

                    // Every autorizacion element under autorizaciones is read. Each one supplies a
                    // date and a state.
                    var inventarioQuery = 
                  from x in doc2.Descendants("autorizaciones")
                  from i in x.Descendants("autorizacion")
                  select i;

                    var qFecha = inventarioQuery.Select(x => (string)x.Element("fechaAutorizacion"));
                    var qEstado = inventarioQuery.Select(x => (string)x.Element("estado"));

                    // The last non-empty date wins. A missing fechaAutorizacion element gives
                    // null, and a.ToString() throws, which resets the date to empty.
                    foreach (string a in qFecha)
                    {
                        try
                        {
                            if ((a.ToString()) != "")
                            { fechaAutorizacion = a.ToString(); }
                        }
                        catch (Exception)
                        { fechaAutorizacion = ""; }
                    }

                    foreach (string b in qEstado)
                    {
                        try
                        {

                            // Any autorizacion whose state is AUTORIZADO marks the result as
                            // authorized, whatever the BraneLia answer said. The database date is
                            // updated only when a date was found.
                            if ((b.ToString()) == "AUTORIZADO")
                            {
                                string sRespuestaSRI = "AUTORIZADO";
                                Entidades.Client.Fe cFE = new Entidades.Client.Fe();
                                if (fechaAutorizacion != "")
                                    await cFE.ActualizarFechaAu_EstadoAsync(claveAcceso, "AUTORIZADO", fechaAutorizacion);
                                RespuestaSRI = sRespuestaSRI;
                            }
                        }
                        catch (Exception)
                        { }
                    }


                }
                catch (Exception)
                { }
                // A guide not confirmed as authorized has its signed XML (clave + "_fir.xml")
                // copied into rutapendientes, overwriting any earlier copy. The folder is created
                // if needed, and errors are ignored.
                if (RespuestaSRI != "AUTORIZADO")
                {
                    try
                    {

                         string ns = Retencion.getClaveAcc() + "_fir.xml";
                         string rutaadestino = Path.Combine(rutaautorizado + @"\Guías de Remisión\", ns);
                        if (File.Exists(rutaadestino))
                        {
                            if (!Directory.Exists(rutapendientes))
                                Directory.CreateDirectory(rutapendientes);

                            File.Copy(rutaadestino, Path.Combine(rutapendientes, ns), true);
                        }
                    }
                    catch (Exception)
                    { }

                }


                // The PDF is built from a freshly generated XML of the guide only when it does not
                // exist yet. A null authorization date is passed as empty text.
                if (!File.Exists(rutaautorizado + @"\Guías de Remisión\" + Retencion.getClaveAcc()+".pdf"))  
                {
                    GeneraRIDE.Ridex rx = new GeneraRIDE.Ridex();
                    System.Xml.XmlDocument xx = Retencion.crearXMLComprobante();
                    rx.CrearRide(xx, Retencion.getClaveAcc(), rutaautorizado + @"\Guías de Remisión\" + Retencion.getClaveAcc()+".pdf", rutalogo, 
                        (respuesta.getFechaAutorizacion() == null) ? "" : respuesta.getFechaAutorizacion().ToString());
                }
                var m = "";
                // The folder path ends with a separator because RegeneraPDFAsync joins it directly
                // to the key. numero_ goes in as the document code and TipoDoc as the operation,
                // and the PDF is rebuilt only if it is still missing.
                await RegeneraPDFAsync(rutaautorizado + @"\Guías de Remisión\", Retencion.getClaveAcc(), numero_.ToString(), TipoDoc, fechaTxt, m);

                // The address is looked up by the same document id. Whatever string comes back is
                // used as the recipient list.
                string destinatarios = await new Entidades.Client.Factura().ObtenerCorreoClienteAsync(Convert.ToInt32(doc.ToString()), VariablesGlobales.CodEmpresa);


                if (destinatarios.Length > 7)
                {
                    ConfigCorreo configCorreo = await Facturacion.ClsFacturacion.ObtenCofigCorreoAsync();


                    bool d = false;
                    string asunto = configCorreo.getCorreoAsunto();
                    string cuerpo = await GeneraMensaje.crearMensajeCorreoAsync("06", numero_);

                    string clave = Retencion.getClaveAcc();
                    string rutaXml = System.IO.Path.Combine(rutaautorizado, "Guías de Remisión", clave + ".xml");
                    string rutaPdf = System.IO.Path.Combine(rutaautorizado, "Guías de Remisión", clave + ".pdf");
                    // When the SRI XML is absent, its path is cleared so the mail goes out with
                    // only the generated XML and the PDF.
                    string rutaXmlSRI = System.IO.Path.Combine(rutaautorizado, "Guías de Remisión", clave + "_sri.xml");

                    // Verificar archivo SRI
                    if (!File.Exists(rutaXmlSRI))
                        rutaXmlSRI = "";

                    // The mail carries the XML, the SRI XML and the PDF, with the logo. Any
                    // exception from the send is caught and counts as not sent.
                    try
                    {
                        // ENVÍO POR API
                        d = await EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(
                            configCorreo: configCorreo,
                            destinatario: destinatarios,
                            asunto: asunto,
                            cuerpo: cuerpo,
                            rutaXml: rutaXml,
                            rutaXmlSri: rutaXmlSRI,
                            rutaPdf: rutaPdf,
                            apiUrl: "https://correo-api.example/api/Mail/Enviar",
                            img_np: rutalogo
                        );

                        var cadena = new
                        {
                            clave,
                            destinatarios,
                            enviado = d,
                            archivo_xml = rutaXml,
                            archivo_pdf = rutaPdf,
                            archivo_xml_sri = rutaXmlSRI
                        };

                        string resultadoAux;
                        resultadoAux = Newtonsoft.Json.JsonConvert.SerializeObject(cadena);


                    }
                    catch (Exception e)
                    {

                        string resultadoAux = Newtonsoft.Json.JsonConvert.SerializeObject(new
                        {
                            clave,
                            destinatarios,
                            archivo_xml = rutaXml,
                            archivo_pdf = rutaPdf,
                            archivo_xml_sri = rutaXmlSRI
                        });

                        // An exception while sending leaves d false, so the database is not marked
                        // as sent.
                        d = false;
                    }

                    if (d == true)
                    {
                        // On successful sending of an authorized guide, the return text becomes
                        // "Factura autorizada y enviada", even though this is a shipping guide. A
                        // guide not authorized keeps its empty result although the mail went out.
                        if (RespuestaSRI == "AUTORIZADO")
                            RespuestaSRI = "Factura autorizada y enviada";

                        // A successful send marks the access key as sent and raises the flag that
                        // the second save stores.
                        await new Entidades.Client.Fe().ActualizarEstadoEnvioAsync(clave, 1);
                        bEnviado = 1;
                    }

                }

                // Second save: it deletes and re-adds the record, replacing the first save with
                // the real email flag.
                await GuardaResultadoDoctoAsync(doc.ToString(), TipoDoc, respuesta.getClaveAcceso(), respuesta.getComprobanteID(), bEnviado, respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());

                // Non-authorized states are written as short codes: DEVUELTA as "DEV", ERROR as
                // "ERR", NO AUTORIZADO as "NOA", FIRMADO as "FIR". Any other state, such as
                // PROCESANDOSE, writes nothing.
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
                    else if (respuesta.getEstadoComprobante() != "AUTORIZADO")
                    {
                        if (respuesta.getEstadoComprobante() == "FIRMADO")
                        {
                           await new Entidades.Client.Compra().ActualizarStatusSRIAsync("FIR", respuesta.getClaveAcceso(), VariablesGlobales.CodEmpresa);
                        }

                    }
                }
                // The email flag reported by the library also marks the key as sent, whether or
                // not the mail above went out.
                if (respuesta.getCorreoEnviado() == true)
                {
                    Entidades.Client.Fe cFE = new Entidades.Client.Fe();

                   await cFE.ActualizarEstadoEnvioAsync(respuesta.getClaveAcceso(), 1);
                }

            }
            return RespuestaSRI;
        }

        /// <summary>
        /// Rebuilds the comprobante XML for the operation code and renders its RIDE PDF, but only
        /// when ruta + autorizacion + ".pdf" is missing. ruta must therefore end with a separator.
        /// Errors are logged under "REENVIAR_GENERAL" and never thrown.
        /// </summary>
        private async Task RegeneraPDFAsync(string ruta, string autorizacion, string codDoc, int operacion, DateTime fecha, string documento)
        {
            try
            {
                BraneLia branelia = new BraneLia();
                string rutaPDF = ruta + autorizacion + ".pdf";
                string fecAut = "";

                if (!File.Exists(ruta + autorizacion + ".pdf"))
                {
                    XmlDocument xmlComprobante = null;

                    // Operations 1, 2, 3, 4 and 6 pick the invoice, purchase settlement,
                    // withholding, credit note and guide builders. Each receives vTipoemisionfe in
                    // the position where AutirizarGuiaAsync passes the environment.
                    if (operacion == 1)
                    {
                        var resultadoFactura = await Facturacion.ClsFacturacion.crearFacturaByRefUiAsync(codDoc, operacion, vTipoemisionfe, fecha, documento, null);
                        Factura ft = resultadoFactura.ReturnValue;
                        xmlComprobante = ft.crearXMLComprobante();
                    }

                    if (operacion == 2)
                    {
                        var resultadoLiquidacion = await Facturacion.ClsFacturacion.crearLiquidacionByRefUiAsync(codDoc, operacion, vTipoemisionfe, fecha, documento, null);
                        LiquidacionCompra ft = resultadoLiquidacion.ReturnValue;
                        xmlComprobante = ft.crearXMLComprobante();
                    }

                    if (operacion == 3)
                    {
                        var resultadoRetencion = await Facturacion.ClsFacturacion.crearComprobanteRetencionByRefUiAsync(codDoc, operacion, vTipoemisionfe, fecha, documento, null);
                        ComprobanteRetencion ft = resultadoRetencion.ReturnValue;
                        xmlComprobante = ft.crearXMLComprobante();
                    }

                    if (operacion == 4)
                    {
                        var resultadoNotaCredito = await Facturacion.ClsFacturacion.crearNotaCreditoByRefUiAsync(codDoc, operacion, vTipoemisionfe, fecha, documento, null);
                        NotaCredito ft = resultadoNotaCredito.ReturnValue;
                        xmlComprobante = ft.crearXMLComprobante();
                    }

                    if (operacion == 6)
                    {
                        var resultadoGuia = await Facturacion.ClsFacturacion.crearGuiaByRefUiAsync(codDoc, operacion, vTipoemisionfe, fecha, documento, null);
                        GuiaRemision ft = resultadoGuia.ReturnValue;
                        xmlComprobante = ft.crearXMLComprobante();
                    }

                    // The authorization date comes from the database by the key, not from the XML.
                    fecAut = await new Entidades.Client.FeFacturador().ObtenerFechaAutAsync(autorizacion, VariablesGlobales.CodEmpresa);

                    // For an operation code without a builder, such as 5, xmlComprobante is still
                    // null when it is passed here.
                    new GeneraRIDE.Ridex().CrearRide(xmlComprobante, autorizacion, rutaPDF, rutalogo, fecAut);
                }
            }
            catch (Exception ex)
            {
                LogAuto("REENVIAR_GENERAL", ex);
            }
        }


        /// <summary>
        /// Replaces the stored result of one document: it deletes the record for the document and
        /// operation, then adds it again with the new values. It returns 1 on success and -1 on any
        /// exception. If the add fails after the delete, no record is left.
        /// </summary>
        public async Task<short> GuardaResultadoDoctoAsync(string piDocto, int piTipoOp, string psClaveAcceso, string psComprobanteId,
                            int piEmailEnviado, string psEstadoCom, string psMsg, string psNoAutorizacion, string psNoComprobante, string FechaAutorizacion)
        {
            short iRetVal = -1;
            Entidades.Client.Fe cFE = new Entidades.Client.Fe();

            try
            {
                // Single quotes in the message become backticks before the message is stored.
                psMsg = psMsg.Replace("'", "`");
                new Entidades.Client.Fe().Eliminar(piDocto, piTipoOp, VariablesGlobales.CodEmpresa);
              await cFE.AgregarAsync(piDocto, piTipoOp, psClaveAcceso, psComprobanteId, piEmailEnviado, psEstadoCom, psMsg,
                    psNoAutorizacion, psNoComprobante, FechaAutorizacion == null ? "" : FechaAutorizacion, VariablesGlobales.CodEmpresa);
                iRetVal = 1;

            }
            catch (Exception ex)
            {

                iRetVal = -1;
            }

            return iRetVal;
        }





        /// <summary>
        /// Loads the logo, signature, password and authorized-folder paths into the shared fields
        /// and prepares the folder tree. It returns 0 when every check passes and 1 when a required
        /// setting is empty, the signature data has no expiry, or any exception occurs. On a
        /// machine named "DEVPC_" it returns 0 without reading anything.
        /// </summary>
        private async Task<int> VerificaRutasAsync()
        {
            try
            {
                if (System.Environment.MachineName == "DEVPC_")
                {

                    return 0;
                }
                var fecom = new Entidades.Client.FeFacturador();

                DataTable tabla = await fecom.ConfigComprobanteAsync("", VariablesGlobales.CodEmpresa);

                if (tabla.Rows.Count > 0)
                {
                    // If several configuration rows come back, the values of the last row are the
                    // ones kept.
                    foreach (DataRow row in tabla.Rows)
                    {
                        rutalogo = row["d_logo"].ToString();
                        rutafirma = row["d_RutaFirma"].ToString();
                        rutacontaseña = row["d_pwdFirma"].ToString();
                    }

                    tabla.Clear();
                }
                tabla.Dispose();

                tabla = await fecom.ObtenerRutaAutorizadosAsync(VariablesGlobales.CodEmpresa);

                if (tabla.Rows.Count > 0)
                {
                    foreach (DataRow row in tabla.Rows)
                    {
                        rutaautorizado = row["d_rutacompAutorizados"].ToString();
                    }

                    tabla.Clear();
                }
                tabla.Dispose();


                // The folder is found by removing the file name from the path: "C:\cfg\logo.png"
                // gives "C:\cfg\". When a download runs, the method returns with its result, and
                // the later checks do not run in that call.
                if (!File.Exists(rutalogo))
                {
                    FileInfo fi = new FileInfo(rutalogo);
                    string s = rutalogo.Replace(fi.Name, "");
                    if (Descarga_P12(s, "logo") == 1)
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                }

                // A missing signature file is downloaded under the company RUC plus ".p12" into
                // the signature's folder.
                if (!File.Exists(rutafirma))
                {
                    FileInfo fi = new FileInfo(rutafirma);
                    string s = rutafirma.Replace(fi.Name, "");
                    if (Descarga_P12(s, VariablesGlobales.RUC + ".p12") == 1)
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
                // An empty authorized-files path makes the method return 1 before any folder is
                // created.
                if (rutaautorizado == "")
                {
                    return 1;
                }
                // The root folder and one subfolder per document type are created if missing.
                // AutirizarGuiaAsync builds its file paths from the guides subfolder.
                if (!Directory.Exists(rutaautorizado))
                {
                    Directory.CreateDirectory(rutaautorizado);
                }
                if (!Directory.Exists(rutaautorizado + @"\Facturas"))
                {
                    Directory.CreateDirectory(rutaautorizado + @"\Facturas");
                }
                if (!Directory.Exists(rutaautorizado + @"\Notas de Crédito"))
                {
                    Directory.CreateDirectory(rutaautorizado + @"\Notas de Crédito");
                }
                if (!Directory.Exists(rutaautorizado + @"\Notas de Débito"))
                {
                    Directory.CreateDirectory(rutaautorizado + @"\Notas de Débito");
                }
                if (!Directory.Exists(rutaautorizado + @"\Guías de Remisión"))
                {
                    Directory.CreateDirectory(rutaautorizado + @"\Guías de Remisión");
                }
                if (!Directory.Exists(rutaautorizado + @"\Retenciones"))
                {
                    Directory.CreateDirectory(rutaautorizado + @"\Retenciones");
                }

                if (rutacontaseña == "")
                {
                    return 1;
                }

                CaducidadFirma cF = new CaducidadFirma();

                // Element 4 of the returned array is read as the certificate's expiry date.
                string[] str = cF.InformacionFirmaElectronica(rutafirma, rutacontaseña);
                DateTime fecha = DateTime.Today;


                if (str[4] == "")
                {
                    return 1;
                }
                else
                {
                    // A certificate that expired before today triggers a new download of the .p12
                    // file, and the download result decides the return value.
                    if (Convert.ToDateTime(str[4].ToString()) < fecha)
                    {
                        FileInfo fi = new FileInfo(rutafirma);
                        string s = rutafirma.Replace(fi.Name, "");
                        if (Descarga_P12(s, VariablesGlobales.RUC + ".p12") == 1)
                        {
                            return 0;
                        }
                        else
                        {
                            return 1;
                        }
                    }

                    fecha = fecha.AddDays(40);

                    if (Convert.ToDateTime(str[4].ToString()) < fecha)
                    {
                        return 0;
                    }

                    return 0;
                }
            }
            catch (Exception ex)
            {
                return 1;
            }
        }





        /// <summary>
        /// Reads the company's authorization mode and returns true when it is "B" after trimming
        /// and upper-casing, so " b " also counts. It returns null when the parameters cannot be
        /// loaded, which keeps a failure apart from a plain false.
        /// </summary>
        private async Task<bool?> ModoFE_ResolverDiferidoFactura01Async(int codempresa)
        {
            try
            {
                var emp = await Entidades.Client.EmpresaFEparametros.CreateAsync(codempresa);
                bool diferido = (emp.modoAutorizacion != null && emp.modoAutorizacion.Trim().ToUpper() == "B");
                return diferido;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same test as the method above, but a failed load gives false, so the caller goes on with
        /// normal authorization.
        /// </summary>
        private async Task<bool> ModoFE_EsDiferidoAsync(int codempresa)
        {
            try
            {
                var emp = await Entidades.Client.EmpresaFEparametros.CreateAsync(codempresa);
                return (emp.modoAutorizacion != null && emp.modoAutorizacion.Trim().ToUpper() == "B");
            }
            catch (Exception)
            {
                return false;
            }
        }




        /// <summary>
        /// Builds the notification text for a document code. Codes "01", "04", "05" and "06" read
        /// the Factura with id coddoc and its customer, and "07" reads a withholding and its
        /// supplier. Any exception gives an empty body.
        /// </summary>
        private async Task<string> crearMensajeCorreoAsync(string codDoc, int coddoc)
        {
            try
            {
                string cuerpo = "";
                string tipoComprobante = "";
                string datos = "";

                // An unlisted code leaves tipoComprobante empty, but it still takes the Factura
                // path below.
                if (codDoc == "01")
                { tipoComprobante = "FACTURA"; }
                else if (codDoc == "04"){ tipoComprobante = "NOTA DE CRÉDITO"; }
                    else if (codDoc == "05"){ tipoComprobante = "NOTA DE DÉBITO";}
                        else if (codDoc == "06"){ tipoComprobante = "GUÍA DE REMISIÓN";}
                            else if (codDoc == "07"){ tipoComprobante = "COMPROBANTE DE RETENCIÓN";}

                if (codDoc != "07")
                {
                    Entidades.Client.Factura fas = await Entidades.Client.Factura.CreateAsync(coddoc, VariablesGlobales.CodEmpresa);
                    string subTotal = fas.total.ToString();

                    datos = "Valor Total: " + subTotal;
                    string cliente = (await Entidades.Client.Cliente.CreateAsync(fas.codcliente, VariablesGlobales.CodEmpresa)).nombre + " ";
                    string razon_social = VariablesGlobales.NombreEmpresa;
                    cuerpo = "Estimado(a), " + cliente;
                    cuerpo = cuerpo + "Esta es una notificación automatica de un documento tributario electrónico emitido por " + razon_social + " ";
                    // numeroplanillaexp is split by position: "001-002-000000123" gives "001",
                    // "002" and "000000123". The value needs at least 17 characters, or the
                    // exception makes the result empty.
                    string establecimiento = fas.numeroplanillaexp.Substring(0, 3);
                    string emision = fas.numeroplanillaexp.Substring(4, 3);
                    string secuencial = fas.numeroplanillaexp.Substring(8, 9);
                    cuerpo = cuerpo + "\nTipo de Comprobante: " + tipoComprobante;
                    cuerpo = cuerpo + "\nNro de Comprobante: " + establecimiento + "-" + emision + "-" + secuencial + " ";
                    cuerpo = cuerpo + "\n" + datos;
                    cuerpo = cuerpo + "\nLos detalles generales del comprobante pueden ser consultados en el archivo pdf adjunto en este correo.\n\nAtentamente " + razon_social;

                    return cuerpo;
                }
                else if (codDoc == "07")
                {
                    Entidades.Client.Retencionp fas = await Entidades.Client.Retencionp.CreateAsync(coddoc, VariablesGlobales.CodEmpresa);
                    string subTotal = fas.total.ToString();

                    datos = "Valor Total: " + subTotal;
                    string cliente = (await Entidades.Client.Proveedor.CreateAsync(fas.codproveedor, VariablesGlobales.CodEmpresa)).nombre + " ";
                    string razon_social = VariablesGlobales.NombreEmpresa;
                    cuerpo = "Estimado(a), " + cliente;
                    cuerpo = cuerpo + "Esta es una notificación automatica de un documento tributario electrónico emitido por " + razon_social + " ";
                    // Withholdings use the stored number as is, with no splitting.
                    string retCompleta = fas.nroretencion;
                    cuerpo = cuerpo + "\nTipo de Comprobante: " + tipoComprobante;
                    cuerpo = cuerpo + "\nNro de Comprobante: " + retCompleta + " ";
                    cuerpo = cuerpo + "\n" + datos;
                    cuerpo = cuerpo + "\nLos detalles generales del comprobante pueden ser consultados en el archivo pdf adjunto en este correo.\n\nAtentamente " + razon_social;

                    return cuerpo;
                }
                else
                { return ""; }
            }
            catch (Exception)
            { return ""; }
        }

        /// <summary>
        /// Reloads an invoice XML saved as claveAcceso + ".xml" under the fixed folder for tipo and
        /// submits it again. Only tipo "Facturas" is handled; any other value returns null without
        /// sending.
        /// </summary>
        public async Task<Respuesta> ReenviarPendientesDeCarpetaAsync(string tipo, string claveAcceso)
        {
            await ResolverAmbienteCatalogoEstrictoAsync();

            var xmlPath = System.IO.Path.Combine(@"C:\Bradaren\Autorizados\", tipo, claveAcceso + ".xml");
            Respuesta respuesta = null;

            if (tipo == "Facturas")
            {
                var factura = await FacturaFromXml.CargarFacturaDesdeRutaAsync(xmlPath);
                respuesta = new BraneLia().procesarComprobante(factura, true);
            }
            return respuesta;
        }


    }
}
