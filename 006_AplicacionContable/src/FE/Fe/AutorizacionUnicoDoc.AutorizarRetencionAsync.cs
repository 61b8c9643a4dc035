/*
 * Authorizes one withholding voucher with the tax service and then produces and distributes its
 * files. The method stops early when the company works in deferred mode or when the voucher is not
 * dated today. Otherwise it builds and submits the voucher. When BuscarRespuesta is set, it
 * follows up on unfinished answers and resends once. It then reads the authorization from the
 * saved _sri.xml file, copies or regenerates the XML and PDF, emails the supplier and records the
 * outcome twice through GuardaResultadoDoctoAsync. Many file, mail and parsing steps sit in try
 * blocks with empty catches, so failures there do not stop the later steps.
 */
using AplicacionContable.Utilidades;
using Entidades.Client;
using Facturacion;
using DorraVio.Respuesta;
using GeneraRIDE;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace AplicacionContable.FE.Fe
{
    public partial class AutorizacionUnicoDoc
    {
        /// <summary>
        /// Returns DIFERIDO, a date-expired message, or validaAutorizacion. That value ends empty
        /// unless the saved SRI XML lists an authorized state or the supplier mail goes out. doc
        /// must parse as an integer, because Convert.ToInt32 turns it into the key for both the
        /// voucher lookup and the supplier address lookup.
        /// </summary>
        public async Task<string> AutorizarRetencionAsync(string doc, int TipoDoc, 
             int ambiente_, int numero_, string documento_, string fecha_)
        {

            if (await ModoFE_EsDiferidoAsync(VariablesGlobales.CodEmpresa))
            {
                // In deferred mode nothing is built or sent, and the caller receives the literal
                // DIFERIDO.
                return "DIFERIDO";
            }
            // The ambiente_ argument is overwritten before any use, so the value passed by the
            // caller never reaches the submission.
            ambiente_ = await ResolverAmbienteCatalogoEstrictoAsync();

            string validaAutorizacion = "";
            string Id_FE = "";
            DorraVio.BraneLia dorraVio = new DorraVio.BraneLia();
            List<ClsConstantes.sDetallesFact> listaDetallesConsec = new List<ClsConstantes.sDetallesFact>();
            ClsUtileriasFrm utileriasFrm = new ClsUtileriasFrm();
            Resultado resultadoAutorizarComprobante = new Resultado();
            string sMsg = "";
            DateTime fechaTxt = DateTime.Today;
            // rem supplies the voucher date, the retention number and the access key that later
            // steps use.
            Retencionp  rem = await Retencionp.CreateAsync(Convert.ToInt32( doc),VariablesGlobales.CodEmpresa);
            DateTime  fechaDoc = DateTime.Now;
            // Only vouchers dated today go on. A voucher dated yesterday returns this message
            // before anything is built or sent, and .Date drops the time part of rem.fecha.
            if (DateTime.Today != rem.fecha.Date) return "La fecha de emisión caducó";
            // Builds the voucher from the stored document. Value_psConsec becomes Id_FE, and
            // ReturnValue is the voucher object submitted below.
            Facturacion.ClsFacturacion.CrearComprobanteRetencionByRefResult pl = await ClsFacturacion.crearComprobanteRetencionByRefUiAsync(doc, TipoDoc, ambiente_.ToString(), fechaTxt, documento_, null);
            Id_FE = pl.Value_psConsec;
            DorraVio.TiposComprobantes.ComprobanteRetencion Retencion = pl.ReturnValue;
            DorraVio.Respuesta.Respuesta resultado_comprobante;

            var respuesta = dorraVio.procesarComprobante(Retencion, true);
            // SubirAlVpsAsync is started without await, so the method carries on while it runs.
            SubirAlVpsAsync(Retencion.getClaveAcc(), doc,TipoDoc , Id_FE);
            // A null state becomes ERROR, which later triggers the pending query and the resend.
            string RespuestaSRI = respuesta.getEstadoComprobante() == null ? "ERROR" : respuesta.getEstadoComprobante();
            // Joins the messages of the first answer as identificador-mensaje pairs separated by "
            // | ". For example, two messages give a-x | b-y. This text goes into the failure
            // alert.
            string mensajeReal = string.Join(" | ",
                                    respuesta.getMensajes().Select(m =>
                                        m.getIdentificador() + "-" + m.getMensaje()
                                    )
                                );
            string respuestaFINAL = "";

            // When BuscarRespuesta is false the method stops after the first submission and
            // returns an empty string from the final line.
            if (BuscarRespuesta)
            {
                //Devuelta Procesandose Error No contiene
                //Segunda respuesta llama comprobantependiente
                if (RespuestaSRI == "DEVUELTA" || RespuestaSRI == "PROCESANDOSE" || RespuestaSRI == "ERROR" || RespuestaSRI=="")
                {
                    await Task.Delay(100);
                    // documento_ is read as establecimiento-ptoEmision-secuencial, for example
                    // 001-002-000000123 with 17 characters. Anything shorter is replaced with the
                    // stored retention number before the substrings below are taken.
                    if (documento_.Length < 17)
                    {
                        documento_ = rem.nroretencion;
                    }

                    // The pending query copies configuration, environment, RUC, document code,
                    // sequence and date from the submitted voucher, so it refers to that same
                    // voucher.
                    DorraVio.TiposComprobantes.ComprobantePendiente comprobantePendiente = new DorraVio.TiposComprobantes.ComprobantePendiente();
                    comprobantePendiente.setConfigCorreo(Retencion.getConfigCorreo());
                    comprobantePendiente.setConfigAplicacion(Retencion.getConfigAplicacion());
                    comprobantePendiente.setAmbiente(Retencion.getAmbiente());
                    comprobantePendiente.setTipoEmision(Retencion.getTipoEmision());
                    comprobantePendiente.setRuc(Retencion.getRuc());
                    comprobantePendiente.setCodDoc(Retencion.getCodDoc());
                    // Characters 0 to 2 give the establishment and 4 to 6 the emission point,
                    // skipping the separator at index 3. With 001-002-000000123 that gives 001 and
                    // 002.
                    comprobantePendiente.setEstablecimiento(documento_.Substring(0, 3));
                    comprobantePendiente.setPtoEmision(documento_.Substring(4, 3));
                    comprobantePendiente.setSecuencial(Retencion.getSecuencial());
                    comprobantePendiente.setAlterno(Retencion.getAlterno());
                    comprobantePendiente.setFechaEmision(Retencion.getFechaEmision());
                    // The pending answer replaces respuesta and RespuestaSRI, so the resend
                    // checks, the result saves and the status codes below all use this second
                    // answer.
                    respuesta = dorraVio.procesarComprobantePendiente(comprobantePendiente);
                    RespuestaSRI = respuesta.getEstadoComprobante();
                    string mensajeReal1 = string.Join(" | ",
                                                respuesta.getMensajes().Select(m =>
                                                    m.getIdentificador() + "-" + m.getMensaje()
                                                )
                                            );
                }
                DorraVio.BraneLia ffact = new DorraVio.BraneLia();
                // A voucher still processing, or one whose follow-up came back as ERROR, is
                // submitted once more; the messages of this resend go into the alert, and an
                // authorized answer replaces respuesta and RespuestaSRI.
                if (RespuestaSRI == "PROCESANDOSE")
                {
                    resultado_comprobante = ffact.procesarComprobante(Retencion, true);
                    respuestaFINAL = string.Join(" | ",
                                    resultado_comprobante.getMensajes().Select(m =>
                                        m.getIdentificador() + "-" + m.getMensaje()
                                    )
                                );
                    if (resultado_comprobante.getEstadoComprobante() == "AUTORIZADO")
                    {
                        respuesta = resultado_comprobante;
                        RespuestaSRI = "AUTORIZADO";
                    }
                }
                // Reached with ERROR only when this state came from the pending query or the first
                // answer. A PROCESANDOSE voucher whose resend is not authorized keeps that state,
                // so at most one resend happens.
                if (RespuestaSRI == "ERROR")
                {
                    resultado_comprobante = ffact.procesarComprobante(Retencion, true);
                    respuestaFINAL = string.Join(" | ",
                                    resultado_comprobante.getMensajes().Select(m =>
                                        m.getIdentificador() + "-" + m.getMensaje()
                                    )
                                );
                    if (resultado_comprobante.getEstadoComprobante() == "AUTORIZADO")
                    {
                        respuesta = resultado_comprobante;
                        RespuestaSRI = "AUTORIZADO";
                    }

                }
                // Before alerting, the code waits for an _sri.xml file already under Retenciones
                // to settle. The check runs twice, and each false result is followed by a 100 ms
                // pause. Errors here are ignored.
                if (RespuestaSRI != "AUTORIZADO")
                {
                    try
                    {
                        string autorizados_pendiente = rutaautorizado + @"\Retenciones\" + rem.claveacc + "_sri.xml";
                        if (File.Exists(autorizados_pendiente))
                        {
                            if (!await EsperarArchivoEstableAsync(autorizados_pendiente, 20, 250))
                                await Task.Delay(100);
                            if (!await EsperarArchivoEstableAsync(autorizados_pendiente, 20, 250))
                                await Task.Delay(100);
                        }
                    }
                    catch (Exception)
                    {
                    }


                    try
                    {
                        // Sends the failure alert to EmailNotifFallasFE without awaiting. The body
                        // joins the first answer's messages, the access key and the resend
                        // messages, which stay empty when no resend ran.
                        EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(await ClsFacturacion.ObtenCofigCorreoAsync(),
                                                                EmailNotifFallasFE,
                                                                VariablesGlobales.NombreEmpresa + " Documento no autorizado",
                                                                "Retención devuelta respuesta Anterior: " + mensajeReal + "; " + respuesta.getClaveAcceso().ToString() + ". Respuesta Final..:" + respuestaFINAL,
                                                                "",
                                                                "",
                                                                "",
                                                                "https://api.example/api/Mail/Enviar",
                                                                "", "", "", "Bradaren", null);
                    }
                    catch (Exception)
                    {
                    }

                }

                // bEnviado starts from the service's own mail flag and becomes 1 below when the
                // supplier mail succeeds. It feeds the second result save.
                int bEnviado = respuesta.getCorreoEnviado() == true ? 1 : 0;
                string claveAcceso = respuesta.getClaveAcceso();
                string fechaAutorizacion = "";
                string sPathXML = rutaautorizado + @"\Retenciones\";
                // Path.Combine with a single element returns it unchanged, giving the key's
                // _sri.xml file inside the Retenciones folder under rutaautorizado.
                string ruta_XML = Path.Combine(new string[] { sPathXML + claveAcceso + "_sri.xml" });

                if (!File.Exists(ruta_XML))
                {
                    // When the authorized XML is not on disk, LlamarSriAsync is called with the
                    // access key and the Retenciones folder before the file is opened below.
                    await new Sri_xml().LlamarSriAsync(claveAcceso, sPathXML, "", "");
                }
                await Task.Delay(300).ConfigureAwait(true);
                try
                {
                    // The first result save uses the caller's TipoDoc and an email flag of 0. It
                    // comes before the file read, so it is stored even when the XML is missing and
                    // the open below throws into the empty catch.
                    await GuardaResultadoDoctoAsync(doc.ToString(), TipoDoc, claveAcceso, respuesta.getComprobanteID(), 0, respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());
                    GuardaLogSRI(doc, TipoDoc, respuesta);
                    XDocument xdoc;
                    // FileShare.ReadWrite lets the file be opened while another process still
                    // holds it for writing.
                    using (var fs = new FileStream(ruta_XML, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        xdoc = await UiAsyncOperations.RunIoAsync(() => XDocument.Load(fs));

                    var oautorizaciones = from i in xdoc.Descendants("autorizaciones") select i;
                    var mensaje = from i in xdoc.Descendants("mensajes") select i;

                    var lstfechaAutorizacion = from x in oautorizaciones.Descendants("autorizacion")
                                               select (string)x.Element("fechaAutorizacion");

                    var lstestados = from x in oautorizaciones.Descendants("autorizacion")
                                     select (string)x.Element("estado");

                    // Keeps the last non-empty fechaAutorizacion among the autorizacion elements.
                    // An element without that child yields null, ToString then throws, and the
                    // catch clears the date gathered so far.
                    foreach (String usu in lstfechaAutorizacion)
                    {
                        try
                        {
                            if (usu.ToString() != "")
                            {
                                fechaAutorizacion = usu.ToString();
                            }
                        }
                        catch (Exception ex)
                        {
                            fechaAutorizacion = "";
                        }

                    }
                    // Any autorizacion with estado AUTORIZADO marks the voucher authorized,
                    // whatever state the service returned. The stored date is updated only when a
                    // non-empty one was found.
                    foreach (String usu in lstestados)
                    {
                        try
                        {
                            if (usu.ToString() == "AUTORIZADO")
                            {
                                Entidades.Client.Fe fe = new Entidades.Client.Fe();
                                if (fechaAutorizacion != "")
                                {
                                    await fe.ActualizarFechaAu_EstadoAsync(claveAcceso, "AUTORIZADO", fechaAutorizacion);
                                }
                                validaAutorizacion = "AUTORIZADO";
                                RespuestaSRI = "AUTORIZADO";
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                    }
                }
                catch (Exception ex)
                {
                }


                // A voucher that is still unauthorized gets its signed file, the key's _fir.xml in
                // the Retenciones folder, copied to rutapendientes. The directory is created when
                // needed, and any earlier copy is replaced.
                if (RespuestaSRI != "AUTORIZADO")
                {
                    try
                    {
                        string sPathBackup = rutaautorizado;
                        string esFile = Retencion.getClaveAcc() + "_fir.xml";
                        string origenPath = Path.Combine(sPathXML, esFile);

                        if (File.Exists(origenPath))
                        {
                            if (!Directory.Exists(rutapendientes))
                                Directory.CreateDirectory(rutapendientes);

                            File.Copy(origenPath, Path.Combine(rutapendientes, esFile), overwrite: true);
                        }

                    }
                    catch (Exception ex)
                    {
                    }
                }
                //#####################XML
                String ruta_xml = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Bradaren\XML\";
                // If the user's Bradaren XML folder has no XML for the key, the voucher is built
                // again through the same call used at the start, and only Id_FE is kept from the
                // result. Otherwise the file is copied into the Retenciones folder.
                if (File.Exists(ruta_xml + Retencion.getClaveAcc() + ".xml") == false)
                {

                    Facturacion.ClsFacturacion.CrearComprobanteRetencionByRefResult pl1 = await ClsFacturacion.crearComprobanteRetencionByRefUiAsync(doc, TipoDoc, ambiente_.ToString(), fechaTxt, documento_, null);
                    Id_FE = pl1.Value_psConsec;
                    _ = pl1.ReturnValue;
                }
                else
                {
                    new Utilidades.SimpleFileCopy().Copiar(ruta_xml, rutaautorizado + @"\Retenciones\", Retencion.getClaveAcc() + ".xml", Retencion.getClaveAcc() + ".xml");
                }

                //############PDF
                if (File.Exists(rutaautorizado + @"\Retenciones\" + Retencion.getClaveAcc() + ".pdf") == false)
                {
                    // The RIDE PDF is created only when missing. It is built from the voucher XML,
                    // using the authorization date from respuesta, or an empty string when that
                    // date is null.
                    Ridex rd = new Ridex();
                    XmlDocument doc1 = Retencion.crearXMLComprobante();
                    rd.CrearRide(doc1, Retencion.getClaveAcc(), rutaautorizado + @"\Retenciones\" + Retencion.getClaveAcc() + ".pdf", rutalogo, respuesta.getFechaAutorizacion() == null ? "" : respuesta.getFechaAutorizacion().ToString());
                }


                String ide = "";
                // RegeneraPDFAsync runs on every pass, after the PDF check above, with type 3, the
                // voucher number and today's date.
                await this.RegeneraPDFAsync(rutaautorizado + @"\Retenciones\", Retencion.getClaveAcc(), numero_.ToString(), 3,  fechaTxt, ide);


                string destinatarios = await new Factura().ObtenerCorreoProveedorAsync(Convert.ToInt32(doc.ToString()), VariablesGlobales.CodEmpresa);
                // An address string of seven characters or fewer counts as no address, so no
                // supplier mail is sent. Mail also requires RespuestaSRI to be AUTORIZADO.
                if (destinatarios.Length > 7)
                {
                    if (RespuestaSRI == "AUTORIZADO")
                    {
                        DorraVio.Utiles.ConfigCorreo configCorreo = await ClsFacturacion.ObtenCofigCorreoAsync();
                        string asunto = configCorreo.getCorreoAsunto();
                        // The message body is built for document code 07 and the voucher number.
                        string mensaje = await GeneraMensaje.crearMensajeCorreoAsync("07", numero_);
                        string nombreArchivo = Retencion.getClaveAcc();
                        string rutaXml = Path.Combine(rutaautorizado, "Retenciones", nombreArchivo + ".xml");
                        string rutaPdf = Path.Combine(rutaautorizado, "Retenciones", nombreArchivo + ".pdf");
                        string rutaXml_SRI = Path.Combine(rutaautorizado, "Retenciones", nombreArchivo + "_sri.xml");
                        // A missing SRI XML is passed to the mail call as an empty path rather
                        // than as the path of a file that does not exist.
                        if (System.IO.File.Exists(rutaXml_SRI) != true) rutaXml_SRI = "";
                        bool blnCorreoEnviado;
                        try
                        {
                            blnCorreoEnviado = await EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(configCorreo,
                                                                                    destinatarios,
                                                                                    asunto,
                                                                                     mensaje,
                                                                                    rutaXml, rutaXml_SRI, rutaPdf, "https://api.example/api/Mail/Enviar", rutalogo, "",
                                                                                    "",
                                                                                    "Bradaren", null);




                            var resultadoObj = new
                            {
                                nombreArchivo = nombreArchivo,
                                destinatarios = destinatarios,
                                correoEnviado = blnCorreoEnviado,
                                rutaXml = rutaXml,
                                rutaPdf = rutaPdf,
                                rutaXml_SRI = rutaXml_SRI,
                            };
                            JsonConvert.SerializeObject(resultadoObj);
                        }
                        catch (Exception ex)
                        {
                            var resultadoObj = new
                            {
                                nombreArchivo = nombreArchivo,
                                destinatarios = destinatarios,
                                rutaXml = rutaXml,
                                rutaPdf = rutaPdf, rutaXml_SRI = rutaXml_SRI
                            };
                            JsonConvert.SerializeObject(resultadoObj);
                            blnCorreoEnviado = false;
                        }

                        // A sent mail changes the return text to this message, even when the XML
                        // read above never set AUTORIZADO. It also marks the key as sent.
                        if (blnCorreoEnviado)
                        {
                            validaAutorizacion = "Factura autorizada y enviada";
                            await new Entidades.Client.Fe().ActualizarEstadoEnvioAsync(nombreArchivo, 1);
                            bEnviado = 1;
                        }
                    }
                }
                // The second write uses type 3 regardless of TipoDoc, together with the email
                // flag.
                await GuardaResultadoDoctoAsync(doc.ToString(), 3, respuesta.getClaveAcceso(), respuesta.getComprobanteID(), bEnviado, respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());
                // Status codes come from the service state and are skipped when the saved XML
                // shows the voucher authorized; other states such as
                // PROCESANDOSE leave the status untouched.
                if (respuesta.getEstadoComprobante() != "AUTORIZADO" && RespuestaSRI != "AUTORIZADO")
                {
                    // The states map to codes as follows: DEVUELTA to DEV, ERROR to ERR, NO
                    // AUTORIZADO to NOA and FIRMADO to FIR. Each code is stored against the access
                    // key and the current company.
                    if (respuesta.getEstadoComprobante() == "DEVUELTA")
                    {
                        await new Retencionp().ActualizarStatusSRIAsync("DEV", respuesta.getClaveAcceso(), VariablesGlobales.CodEmpresa);
                    }
                    else if (respuesta.getEstadoComprobante() == "ERROR")
                    {
                        await new Retencionp().ActualizarStatusSRIAsync("ERR", respuesta.getClaveAcceso(), VariablesGlobales.CodEmpresa);
                    }
                    else if (respuesta.getEstadoComprobante() == "NO AUTORIZADO")
                    {
                        await new Retencionp().ActualizarStatusSRIAsync("NOA", respuesta.getClaveAcceso(), VariablesGlobales.CodEmpresa);
                    }
                    else if (respuesta.getEstadoComprobante() != "AUTORIZADO" && respuesta.getEstadoComprobante() == "FIRMADO")
                    {
                        await new Retencionp().ActualizarStatusSRIAsync("FIR", respuesta.getClaveAcceso(), VariablesGlobales.CodEmpresa);
                    }
                }
                // The service's own mail flag also marks the key as sent, separately from the
                // supplier mail above.
                if (respuesta.getCorreoEnviado())
                {
                    await new Entidades.Client.Fe().ActualizarEstadoEnvioAsync(respuesta.getClaveAcceso(), 1);
                }
                // Returns an empty string, AUTORIZADO or the sent-mail text, depending on which of
                // the steps above last set validaAutorizacion.
                return validaAutorizacion;
            }
            // Reached only when BuscarRespuesta is false, so validaAutorizacion is still empty
            // here.
            return validaAutorizacion;

        }

        
    }

}
