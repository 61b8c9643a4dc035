/*
 * Authorizes one withholding voucher with the SRI through the BraneLia library, then records the
 * outcome, prepares its files and notifies by e-mail. The voucher is rejected unless its issue
 * date is today. Otherwise it is built, submitted, and, only when BuscarRespuesta is set, queried
 * as pending or resubmitted. Its authorization is then confirmed from the SRI response XML, saved
 * twice and mapped to a status code. The instance fields rutaautorizado, rutapendientes, rutalogo,
 * EmailNotifFallasFE and BuscarRespuesta, plus VariablesGlobales.CodEmpresa, drive every path and
 * folder used. The result is "DIFERIDO", the expiry message, an empty string, "AUTORIZADO" or the
 * sent message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using AplicacionContable;
using AplicacionContable.FE;
using AplicacionContable.Utilidades;
using Entidades.Client;
using DorraVio;
using DorraVio.Respuesta;
using DorraVio.TiposComprobantes;
using DorraVio.Utiles;
using GeneraRIDE;
using Newtonsoft.Json;
using Facturacion;
using Send_mail;

namespace AplicacionContable.FE.Fe
{
    public partial class AutorizacionUnicoDoc
    {
        /// <summary>
        /// doc is the numeric id of the withholding record, since it goes through Convert.ToInt32.
        /// documento_ is expected as "EEE-PPP-sequence", so establishment and emission point can be
        /// cut from it. numero_ feeds the e-mail body and the PDF regeneration.
        /// </summary>
        public async Task<string> AutorizarRetencion(string doc, int TipoDoc, int ambiente_, int numero_, string documento_, string fecha_)
        {
            // DIFERIDO: el comprobante no se autoriza en el SRI; se retorna un valor
            // que el llamador usa para saltar el proceso posterior.
            if (await ModoFE_EsDiferidoAsync(VariablesGlobales.CodEmpresa))
                return "DIFERIDO";

            // El ambiente se resuelve desde el catálogo.
            ambiente_ = await ResolverAmbienteCatalogoEstrictoAsync().ConfigureAwait(true);
            // Stays empty unless the SRI XML confirms authorization or the supplier e-mail
            // succeeds; it is the method's return value.
            string validaAutorizacion = "";
            string consec = "";
            DorraVio.BraneLia objBranelia = new BraneLia();
            Facturacion.ClsUtileriasFrm objUtilidadesFrm = new Facturacion.ClsUtileriasFrm();
            Facturacion.Resultado rtnvalor = new Facturacion.Resultado();
            string sMsg = "";
            // Today's date, passed both to the voucher builder and to the PDF regeneration, not
            // the record's own date.
            DateTime fechaTxt = DateTime.Today;

            string mensajeReal = "";
            string respuestaFINAL = "";

            // Convert.ToInt32 throws FormatException when doc is not numeric, before anything is
            // built or sent.
            global::Entidades.Client.Retencionp rem = await global::Entidades.Client.Retencionp.CreateAsync(Convert.ToInt32(doc), VariablesGlobales.CodEmpresa);

            DateTime fecha = DateTime.Now;
            // Only same-day vouchers continue. A record dated yesterday returns the expiry message
            // here, with nothing built, submitted or saved.
            if (DateTime.Today != (DateTime)rem.fecha.Date)
            {
                return "La fecha de emisión caducó";
            }

            // Builds the voucher from the stored record; consec receives the sequence the builder
            // reports through its by-ref result.
            Facturacion.ClsFacturacion.CrearComprobanteRetencionByRefResult crr_result = await Facturacion.ClsFacturacion.crearComprobanteRetencionByRefUiAsync(doc, TipoDoc, ambiente_.ToString(),fechaTxt,documento_);
            consec = crr_result.Value_psConsec;
            DorraVio.TiposComprobantes.ComprobanteRetencion Retencion = crr_result.ReturnValue;

            // First submission. Its state and messages are the baseline that the retries below may
            // replace.
            Respuesta resp_ = objBranelia.procesarComprobante(Retencion, true);


            SubirAlVpsAsync(Retencion.getClaveAcc(), doc, TipoDoc, consec);

            // A null state is mapped to "ERROR" so that the pending query and the resubmission
            // below still run for it.
            string RespuestaSRI = resp_.getEstadoComprobante() == null ? "ERROR" : resp_.getEstadoComprobante();
            // Joins each message as identifier-message with " | ", so two messages give "A-x |
            // B-y"; the text is kept for the failure notice.
            mensajeReal = string.Join(" | ", resp_.getMensajes().Select(m => m.getIdentificador() + "-" + m.getMensaje()));

            // Every later step, saving, files, e-mails and status codes, happens only inside this
            // block; when the flag is off the method returns an empty string right after
            // submission.
            if (BuscarRespuesta)
            {
                if (RespuestaSRI == "DEVUELTA" || RespuestaSRI == "PROCESANDOSE" || RespuestaSRI == "ERROR" || RespuestaSRI == "")
                {
                    await Task.Delay(100);
                    // The substrings below need at least seven characters in "EEE-PPP" form. A
                    // shorter value is replaced by the record's number; "001-002-000000045" yields
                    // establishment "001" and point "002".
                    if (documento_.Length < 17)
                    {
                        documento_ = rem.nroretencion;
                    }
                    DorraVio.TiposComprobantes.ComprobantePendiente cp = new ComprobantePendiente();
                    cp.setConfigCorreo(Retencion.getConfigCorreo());
                    cp.setConfigAplicacion(Retencion.getConfigAplicacion());
                    cp.setAmbiente(Retencion.getAmbiente());
                    cp.setTipoEmision(Retencion.getTipoEmision());
                    cp.setRuc(Retencion.getRuc());
                    cp.setCodDoc(Retencion.getCodDoc());
                    cp.setEstablecimiento(documento_.Substring(0, 3));
                    cp.setPtoEmision(documento_.Substring(4, 3));
                    cp.setSecuencial(Retencion.getSecuencial());
                    cp.setAlterno(Retencion.getAlterno());
                    cp.setFechaEmision(Retencion.getFechaEmision());
                    // The pending query reuses the submitted voucher's identifiers. Unlike the
                    // first call, a null state is not mapped to "ERROR" here, so it skips both
                    // retries but still counts as not authorized.
                    resp_ = objBranelia.procesarComprobantePendiente(cp);
                    RespuestaSRI = resp_.getEstadoComprobante();
                }
                DorraVio.BraneLia objFF = new DorraVio.BraneLia();
                // A second "PROCESANDOSE" or "ERROR" resubmits the voucher. The messages of that
                // retry are kept for the failure e-mail. An authorized retry replaces resp_ and
                // RespuestaSRI; any other keeps them as they were.
                if (RespuestaSRI == "PROCESANDOSE")
                {
                    Respuesta respReintento = objFF.procesarComprobante(Retencion, true);
                    respuestaFINAL = string.Join(" | ", respReintento.getMensajes().Select(m => m.getIdentificador() + "-" + m.getMensaje()));
                    if (respReintento.getEstadoComprobante() == "AUTORIZADO")
                    {
                        resp_ = respReintento;
                        RespuestaSRI = "AUTORIZADO";
                    }
                }
                if (RespuestaSRI == "ERROR")
                {
                    Respuesta respReintento = objFF.procesarComprobante(Retencion, true);
                    respuestaFINAL = string.Join(" | ", respReintento.getMensajes().Select(m => m.getIdentificador() + "-" + m.getMensaje()));
                    if (respReintento.getEstadoComprobante() == "AUTORIZADO")
                    {
                        resp_ = respReintento;
                        RespuestaSRI = "AUTORIZADO";
                    }
                }
                // Not authorized after the retries: wait briefly for the SRI file, then send a
                // failure notice.
                if (RespuestaSRI != "AUTORIZADO")
                {
                    try
                    {
                        // This path uses the access key stored on the record, not the one returned
                        // by the library.
                        string firmado = rutaautorizado + @"\Retenciones\" + rem.claveacc + "_sri" + ".xml";
                        if (File.Exists(firmado))
                        {
                            // The stability check may run twice with a short pause; its result
                            // decides nothing beyond these pauses.
                            if (await EsperarArchivoEstableAsync(firmado) == false) await Task.Delay(100);
                            if (await EsperarArchivoEstableAsync(firmado) == false) await Task.Delay(100);
                        }

                    }
                    catch (Exception) { }
                    try
                    {
                        ConfigCorreo config1 = await Facturacion.ClsFacturacion.ObtenCofigCorreoAsync();
                        // respuestaFINAL stays empty when no resubmission happened, so the body
                        // then ends with an empty final reply.
                        var initBody = "Retención devuelta respuesta Anterior: " + mensajeReal + "; " + resp_.getClaveAcceso().ToString() + ". Respuesta Final..:" + respuestaFINAL;
                        // The returned task is discarded, so the method does not wait for this
                        // notice and does not check its outcome.
                        _ = EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(config1: config1,
                                               toDest: EmailNotifFallasFE,
                                               subject: VariablesGlobales.NombreEmpresa + " " + "Documento no autorizado",
                                               body: initBody,
                                               ruta_Xml: "",
                                               ruta_Xml_Sri: "",
                                               ruta_Pdf: "",
                                               urlApi: "https://correo-api.example/api/Mail/Enviar",
                                               logoApp: "",
                                               logoGif: "",
                                               rutaApp: "",
                                               systemNameHeader: "Bradaren",
                                               adjuntosExtras: null);
                    }
                    catch (Exception) { }
                }

                // The sent flag is taken from the response, before the supplier e-mail is tried
                // below; a confirmed supplier e-mail also sets it.
                int bEnviado = resp_.getCorreoEnviado() == true ? 1 : 0;
                // The response's access key names the SRI XML read below, while the file steps
                // further down use the voucher's own key.
                string claveAcceso = resp_.getClaveAcceso();
                string fechaAutorizacion = "";
                // Path.Combine with a single element returns that string unchanged, so the path is
                // the concatenation itself.
                string ruta_XML =
                       System.IO.Path.Combine(new string[] {
                           rutaautorizado + @"\Retenciones\" + claveAcceso + "_sri.xml"
                       });

                    // Si el XML del SRI no existe, se consulta al SRI.
                    if (!System.IO.File.Exists(ruta_XML))
                    {
                        // When the SRI XML is missing, it is fetched from the SRI into the same
                        // folder before it is read.
                        await new Sri_xml().LlamarSriAsync(claveAcceso, rutaautorizado + @"\Retenciones\");
                    }

                    // Short pause before the file is opened for reading.
                    await Task.Delay(300).ConfigureAwait(true);
                    try
                    {
                        // First save, with the sent flag 0 and the library's state. A second save
                        // further down records the final sent flag.
                        await GuardaResultadoDoctoAsync(doc,
                           TipoDoc,
                           claveAcceso,
                           resp_.getComprobanteID(),
                           0,
                           resp_.getEstadoComprobante(),
                           "",
                           resp_.getNumeroAutorizacion(),
                           documento_,
                           resp_.getFechaAutorizacion());
                        GuardaLogSRI(doc, TipoDoc, resp_);

                        XDocument doc_xml;
                        // FileShare.ReadWrite lets the file be read while another handle still
                        // writes it. A missing file throws here and the outer catch skips the
                        // whole XML check.
                        using (var fs = new System.IO.FileStream(ruta_XML, System.IO.FileMode.Open,
                            System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                        {
                            // The load runs through RunIoAsync, which takes the blocking read away
                            // from the calling context.
                            doc_xml = await AplicacionContable.UiAsyncOperations.RunIoAsync(() => XDocument.Load(fs));
                        }
                        // Assumes the layout autorizaciones containing autorizacion nodes with
                        // fechaAutorizacion and estado children.
                        var xml = from usu in doc_xml.Descendants("autorizaciones")
                                  select usu;
                        // importante: asume estructura según SRI actual (nodo autorizacion en autorizaciones)
                        IEnumerable<string> xmlfechaAutorizacion = from x in xml.Descendants("autorizacion")
                                                                   select (string)x.Element("fechaAutorizacion");
                        IEnumerable<string> xmlestado = from x in xml.Descendants("autorizacion")
                                                        select (string)x.Element("estado");

                        // The last non-empty date wins. A node with no fechaAutorizacion gives
                        // null, null.ToString() throws, and the catch resets the date to empty.
                        foreach (var item in xmlfechaAutorizacion)
                        {
                            try
                            {
                                if (item.ToString() != "")
                                {
                                    fechaAutorizacion = item.ToString();
                                }
                            }
                            catch (System.Exception)
                            {
                                fechaAutorizacion = "";
                            }
                        }
                        foreach (var item in xmlestado)
                        {
                            try
                            {
                                // An "AUTORIZADO" estado in the XML overrides whatever state the
                                // library reported. The stored date and state are updated only
                                // when a date was found, but both flags are set either way.
                                if(item.ToString() == "AUTORIZADO")
                                    {
                                    //actualiza estado y fecha
                                    global::Entidades.Client.Fe objfe = new global::Entidades.Client.Fe();
                                    if(fechaAutorizacion != "")
                                        await objfe.ActualizarFechaAu_EstadoAsync(claveAcceso, "AUTORIZADO", fechaAutorizacion);
                                        validaAutorizacion = "AUTORIZADO";
                                        RespuestaSRI = "AUTORIZADO";
                                    }                                

                            }
                            catch (System.Exception)
                            {
                            }
                        }
                  

                    }
                    catch (Exception)
                    {
                    }

                    // Still unauthorized after the XML check: the signed _fir file is copied, with
                    // overwrite, into the pending folder.
                    if (RespuestaSRI != "AUTORIZADO")
                    {
                        // Copia el _fir a Pendientes.
                        try
                        {
                            string clavePen = Retencion.getClaveAcc();
                            string rutaPendOrig = System.IO.Path.Combine(rutaautorizado + @"\Retenciones\", clavePen + "_fir.xml");
                            if (System.IO.File.Exists(rutaPendOrig))
                            {
                                // The pending folder is created on first use.
                                if (!System.IO.Directory.Exists(rutapendientes))
                                    System.IO.Directory.CreateDirectory(rutapendientes);
                                System.IO.File.Copy(rutaPendOrig, System.IO.Path.Combine(rutapendientes, clavePen + "_fir.xml"), true);
                            }
                        }
                        catch (System.Exception) { }
                    }

                    // Location in the user's Documents folder where the voucher XML is looked up
                    // by access key.
                    string rutaInicio = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + "Bradaren" + @"\" + "XML" + @"\";

                    // If the XML is not there, the voucher is built again with the same arguments
                    // and consec is refreshed. Otherwise the existing XML is copied into the
                    // Retenciones folder.
                    if (!System.IO.File.Exists(rutaInicio + Retencion.getClaveAcc() + ".xml"))
                    {
                        Facturacion.ClsFacturacion.CrearComprobanteRetencionByRefResult crr_result2 = await Facturacion.ClsFacturacion.crearComprobanteRetencionByRefUiAsync(doc, TipoDoc, ambiente_.ToString(), fechaTxt, documento_);
                        consec = crr_result2.Value_psConsec;
                        DorraVio.TiposComprobantes.ComprobanteRetencion retencion2 = crr_result2.ReturnValue;
                    }
                    else
                    {
                        new AplicacionContable.Utilidades.SimpleFileCopy().Copiar(rutaInicio, rutaautorizado + @"\Retenciones\", Retencion.getClaveAcc() + ".xml", Retencion.getClaveAcc() + ".xml");

                    }


                    // The RIDE PDF is created only when none exists, using the library's
                    // authorization date or an empty string when it has none.
                    if (!System.IO.File.Exists(rutaautorizado + @"\Retenciones\" + Retencion.getClaveAcc() + ".pdf"))
                    {
                        Ridex objRide = new Ridex();
                        System.Xml.XmlDocument xml__ = Retencion.crearXMLComprobante();
                        objRide.CrearRide(xml__, Retencion.getClaveAcc(), rutaautorizado + @"\Retenciones\" + Retencion.getClaveAcc() + ".pdf",
                            rutalogo, resp_.getFechaAutorizacion() == null ? "" : resp_.getFechaAutorizacion().ToString());
                    }

                    // Regeneration always runs, with type 3 and today's date, whether or not a PDF
                    // was just created.
                    await RegeneraPDFAsync(rutaautorizado + @"\Retenciones\", Retencion.getClaveAcc(), numero_.ToString(), 3, fechaTxt, "");

                    string destinatario = "";
                    bool todobien = false;
                    destinatario = await new global::Entidades.Client.Factura().ObtenerCorreoProveedorAsync(Convert.ToInt32(doc.ToString()), VariablesGlobales.CodEmpresa);
                    if (destinatario.Length > 7)
                    {
                        // Only authorized vouchers are e-mailed to the supplier.
                        if (RespuestaSRI == "AUTORIZADO")
                        {
                            ConfigCorreo configCorreo = await Facturacion.ClsFacturacion.ObtenCofigCorreoAsync();
                            String sAsunto = configCorreo.getCorreoAsunto();
                            var body = await GeneraMensaje.crearMensajeCorreoAsync("07", numero_);

                            var clave = Retencion.getClaveAcc();
                            var ruta_Xml = System.IO.Path.Combine(rutaautorizado, "Retenciones", clave + ".xml");
                            var ruta_Pdf = System.IO.Path.Combine(rutaautorizado, "Retenciones", clave + ".pdf");
                            var ruta_Xml_Sri = System.IO.Path.Combine(rutaautorizado, "Retenciones", clave + "_sri.xml");
                            // An absent SRI XML is passed as an empty path, so the mail goes out
                            // with the XML and PDF only.
                            if (!System.IO.File.Exists(ruta_Xml_Sri)) ruta_Xml_Sri = "";

                            try
                            {
                                // Unlike the failure notice, this send is awaited, and its boolean
                                // result decides whether the voucher is marked as sent.
                                todobien = await EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(config1: configCorreo,
                                 toDest: destinatario,
                                 subject: sAsunto,
                                 body: body,
                                 ruta_Xml: ruta_Xml,
                                 ruta_Xml_Sri: ruta_Xml_Sri,
                                 ruta_Pdf: ruta_Pdf,
                                 urlApi: "https://correo-api.example/api/Mail/Enviar",
                                 logoApp: rutalogo,
                                 logoGif: "",
                                 rutaApp: "",
                                 systemNameHeader: "Bradaren",
                                 adjuntosExtras: null);

                                var dataEnvio = new
                                {
                                    clave = clave,
                                    destinatario = destinatario,
                                    exito = todobien,
                                    ruta_Xml = ruta_Xml,
                                    ruta_Pdf = ruta_Pdf,
                                    ruta_Xml_Sri = ruta_Xml_Sri
                                };
                                var json = JsonConvert.SerializeObject(dataEnvio);

                            }
                            catch (Exception)
                            {
                                var dataEnvio = new
                                {
                                    clave = clave,
                                    destinatario = destinatario,
                                    ruta_Xml = ruta_Xml,
                                    ruta_Pdf = ruta_Pdf,
                                    ruta_Xml_Sri = ruta_Xml_Sri
                                };

                                var json = JsonConvert.SerializeObject(dataEnvio);

                                todobien = false;
                            }


                            // A confirmed send marks the stored voucher as sent, raises bEnviado
                            // for the second save, and sets the returned message.
                            if (todobien)
                            {
                                validaAutorizacion = "Factura autorizada y enviada";
                                // actualizar envio_SRI a 1 si enviado
                                global::Entidades.Client.Fe objfe = new global::Entidades.Client.Fe();
                                await objfe.ActualizarEstadoEnvioAsync(clave, 1);
                                bEnviado = 1;
                            }
                        }
                    }

                    // Second save, with the document type fixed at 3 and the final sent flag. It
                    // still uses the library's state, not the one confirmed from the XML.
                    await GuardaResultadoDoctoAsync(doc.ToString(),
                        3,
                        resp_.getClaveAcceso(),
                        resp_.getComprobanteID(),
                        bEnviado,
                        resp_.getEstadoComprobante(),
                        "",
                        resp_.getNumeroAutorizacion(),
                        documento_,
                        resp_.getFechaAutorizacion());

                // A voucher found authorized, by the library or in the XML, keeps its status. Otherwise
                // the status code is chosen from the library's state. Any other state leaves the
                // status as it was.
                if (RespuestaSRI != "AUTORIZADO")
                {
                    // Maps the library state to a three-letter code, for example "NO AUTORIZADO"
                    // becomes "NOA" and "FIRMADO" becomes "FIR".
                    if (resp_.getEstadoComprobante() == "DEVUELTA")
                    {
                        await new global::Entidades.Client.Retencionp().ActualizarStatusSRIAsync("DEV",
                                            resp_.getClaveAcceso(), VariablesGlobales.CodEmpresa);
                    }
                    else
                        if (resp_.getEstadoComprobante() == "ERROR")
                        {
                            await new global::Entidades.Client.Retencionp().ActualizarStatusSRIAsync("ERR",
                                            resp_.getClaveAcceso(), VariablesGlobales.CodEmpresa);
                        }
                        else if (resp_.getEstadoComprobante() == "NO AUTORIZADO")
                        {
                            await new global::Entidades.Client.Retencionp().ActualizarStatusSRIAsync("NOA",
                                            resp_.getClaveAcceso(), VariablesGlobales.CodEmpresa);
                        }
                        else if (resp_.getEstadoComprobante() == "FIRMADO")
                        {
                            await new global::Entidades.Client.Retencionp().ActualizarStatusSRIAsync("FIR",
                                            resp_.getClaveAcceso(), VariablesGlobales.CodEmpresa);
                        }
                }

                // The library's own e-mail flag also marks the voucher as sent, independently of
                // the supplier e-mail above.
                if (resp_.getCorreoEnviado() == true)
                {
                    global::Entidades.Client.Fe objfe = new global::Entidades.Client.Fe();
                    await objfe.ActualizarEstadoEnvioAsync(resp_.getClaveAcceso(), 1);
                }
            }
            // Empty unless authorization was confirmed in the XML or the supplier e-mail
            // succeeded, which overwrites the value.
            return validaAutorizacion;

        }
    }
}
