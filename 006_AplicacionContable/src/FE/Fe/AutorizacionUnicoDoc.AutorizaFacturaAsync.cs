/*
 * Sends one invoice for electronic authorization and returns a state string. It picks a
 * deferred-mode flag and offers the document to SriFactura01PilotBridge first. Only when the
 * bridge asks for the legacy path and the flag is exactly false does it continue. The legacy path
 * builds the comprobante, processes it through DorraVio.BraneLia and retries once as a pending
 * comprobante for unsettled states. If still not authorized, it reads the downloaded _sri.xml for
 * an authorization, and once authorized it copies the XML, builds the PDF and emails the customer.
 * Results are stored with GuardaResultadoDoctoAsync and ActualizarStatusSRIAsync, using the
 * class's rutaautorizado, rutapendientes and rutalogo folders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DorraVio.Respuesta;
using DorraVio;
using DorraVio.TiposComprobantes;
using DorraVio.Utiles;
using AplicacionContable.Utilidades;
using AplicacionContable.FE.Fe;
using Facturacion;
using Entidades.Client;
using System.Xml;
using System.Xml.Linq;

namespace AplicacionContable.FE.Fe
{
    public partial class AutorizacionUnicoDoc
    {
        /// <summary>
        /// Possible results are the bridge's LegacyStatus, "DIFERIDO", the expired-date message, a
        /// state string from the service or the downloaded XML, or "" when anything in the main try
        /// throws. doc must convert with Convert.ToInt32. documento_ needs at least seven
        /// characters when the pending retry runs.
        /// </summary>
        public async System.Threading.Tasks.Task<string> AutorizaFacturaAsync(String doc, int TipoDoc, int ambiente_, int numero_, string documento_, string fecha_)
        {
            // TipoDoc 1 uses the factura-01 resolver, which can yield null. Other types get a
            // plain bool lifted to bool?.
            bool? modoDiferido = TipoDoc == 1
                ? await ModoFE_ResolverDiferidoFactura01Async(VariablesGlobales.CodEmpresa)
                : (bool?)await ModoFE_EsDiferidoAsync(VariablesGlobales.CodEmpresa);
            // ConfigureAwait(true) resumes on the captured WinForms context, so the code after it
            // can still touch UI-bound objects.
            var pilotResult = await SriFactura01PilotBridge.TryAuthorizeAsync(
                doc: doc,
                tipoDoc: TipoDoc,
                ambienteTxt: ambiente_,
                numeroDocumento: numero_,
                idEmpresa: VariablesGlobales.CodEmpresa,
                modoDiferido: modoDiferido).ConfigureAwait(true);
            // When the bridge does not ask for the legacy path, it has settled the document. Its
            // certificate notice is shown and its status returned, and none of the code below
            // runs.
            if (!pilotResult.RunLegacy)
            {
                SriFactura01PilotBridge.TryShowCertificateBlock(pilotResult);
                return pilotResult.LegacyStatus;
            }

            // Both true and null end here with "DIFERIDO", so only an explicit false reaches
            // direct authorization.
            if (modoDiferido != false)
            {
                return "DIFERIDO";
            }

            // The caller's ambiente_ is replaced here, so the incoming value only ever reached the
            // pilot bridge.
            ambiente_ = await ResolverAmbienteCatalogoEstrictoAsync();

            // Any exception not caught by an inner handler, such as a non-numeric doc or a short
            // documento_, makes the method return "".
            try
            {
                string CampoTagConsec = "";
                var branelia = new DorraVio.BraneLia();
                List<ClsConstantes.sDetallesFact> listaDetalle = new List<ClsConstantes.sDetallesFact>();
                ClsUtileriasFrm utilerias = new ClsUtileriasFrm();
                Resultado miResul = new Resultado();
                string sMsg = "";
                DateTime fechaTxt;

                // Today's date serves as the comprobante date for both crearFacturaByRefUiAsync
                // calls in this method.
                fechaTxt = System.DateTime.Today;

                // AQUI VAMOS A CONSULTAR LA FECHA DE CADUCACION//
                Entidades.Client.Factura Factura1 = await Entidades.Client.Factura.CreateAsync(System.Convert.ToInt32(doc), VariablesGlobales.CodEmpresa);

                DateTime ss = System.DateTime.Now;
                DateTime f = System.DateTime.Today;
                // Only the date part of fecemis is compared. An invoice emitted yesterday returns
                // the expiry message before anything is sent.
                if (f != Factura1.fecemis.Date) //CUANDO LA FECHA DE EMISION ES DIFERENTE A LA ACTUAL
                {
                    return "La fecha de emisión caducó";
                }
                    // Value_psConsec is kept in CampoTagConsec for the upload call below.
                    // ReturnValue is the comprobante object used for the rest of the method.
                    var r = await ClsFacturacion.crearFacturaByRefUiAsync( doc, TipoDoc, ambiente_.ToString(), fechaTxt, documento_, null);
                    CampoTagConsec = r.Value_psConsec;
                    var factura = r.ReturnValue;

                Respuesta respuesta = branelia.procesarComprobante(factura, true);

                // Takes the access key from the freshly built comprobante, before any service
                // response is read.
                SubirAlVpsAsync(factura.getClaveAcc(), doc, TipoDoc, CampoTagConsec);

                string RespuestaSRI = respuesta.getEstadoComprobante();

                string respuestaanterior = RespuestaSRI;
                string respuestaactual;


                // DEVUELTA, PROCESANDOSE, ERROR or an empty state get one retry as a pending
                // comprobante after a 500 ms pause. AUTORIZADO, NO AUTORIZADO and other states
                // skip the retry.
                if (RespuestaSRI == "DEVUELTA" || RespuestaSRI == "PROCESANDOSE" || RespuestaSRI == "ERROR" || RespuestaSRI == "")
                {
                    await Task.Delay(500);
                    // Each message becomes identifier-dash-text, joined by " | ". Messages
                    // (10,"x") and (20,"y") give "10-x | 20-y".
                    respuestaanterior = String.Join(" | ",
                    respuesta.getMensajes()
                    .Select(m => m.getIdentificador() + "-" + m.getMensaje() )
                    );
                    // Most fields come from the built comprobante. Establishment and emission
                    // point are cut from documento_ instead.
                    ComprobantePendiente comprobantePendiente = new ComprobantePendiente();
                    comprobantePendiente.setConfigCorreo(factura.getConfigCorreo());
                    comprobantePendiente.setConfigAplicacion(factura.getConfigAplicacion());
                    comprobantePendiente.setAmbiente(factura.getAmbiente());
                    comprobantePendiente.setTipoEmision(factura.getTipoEmision());
                    comprobantePendiente.setRuc(factura.getRuc());
                    comprobantePendiente.setCodDoc(factura.getCodDoc());
                    comprobantePendiente.setEstablecimiento(documento_.Substring(0, 3));
                    comprobantePendiente.setPtoEmision(documento_.Substring(4, 3));
                    comprobantePendiente.setSecuencial(factura.getSecuencial());
                    comprobantePendiente.setAlterno(factura.getAlterno());
                    comprobantePendiente.setFechaEmision(factura.getFechaEmision());
                     // From here on respuesta is the retry's response, so later access keys,
                     // states and dates come from it and not from the first call.
                     respuesta = branelia.procesarComprobantePendiente(comprobantePendiente);
                    RespuestaSRI = respuesta.getEstadoComprobante();
                    respuestaactual = String.Join(" | ",
                       respuesta.getMensajes()
                       .Select(m => m.getIdentificador() + "-" + m.getMensaje())
                      ); ;
                    try
                    {

                        // The failure notice is discarded rather than awaited. Only exceptions
                        // raised while building the call, such as fetching the mail config, reach
                        // the empty catch.
                        if (RespuestaSRI != "AUTORIZADO")
                        {
                            _ = EnvioCorreoApiHelper.EnviarCorreoPorApiAsync((await ClsFacturacion.ObtenCofigCorreoAsync()), EmailNotifFallasFE, VariablesGlobales.NombreEmpresa + " " + "Documento DEVUELTO", "Factura devuelta respuesta Anterior: " + respuestaanterior + " " + respuesta.getClaveAcceso() + ". Respuesta Actual:" + respuestaactual, "", "", "", "https://correo-api.example/api/Mail/Enviar", "", "", "", "Bradaren"); 
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                var branelia2 = new DorraVio.BraneLia();
                string respuestaFINAL = "";

                // Runs for every non-authorized state, whether or not the retry ran, so a failed
                // retry queues two notices. respuestaFINAL is still empty when it is used here.
                if (RespuestaSRI != "AUTORIZADO")
                {
                    try
                    {
                        _ = EnvioCorreoApiHelper.EnviarCorreoPorApiAsync((await ClsFacturacion.ObtenCofigCorreoAsync()), EmailNotifFallasFE, VariablesGlobales.NombreEmpresa + " " + "Documento no autorizado", "Factura devuelta respuesta Anterior: VACIO " + respuesta.getClaveAcceso() + ". Respuesta Final..:" + respuestaFINAL, "", "", "", "https://correo-api.example/api/Mail/Enviar", "", "", "", "Bradaren"); 
                    }
                    catch (Exception)
                    {
                    }
                }

                // First save of the outcome, with the send flag 0 and RespuestaSRI as the state.
                // GuardaLogSRI then records the response.
                await GuardaResultadoDoctoAsync(doc, 1, respuesta.getClaveAcceso(), respuesta.getComprobanteID(), 0, RespuestaSRI, sMsg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());
                GuardaLogSRI(doc, 1, respuesta);
                // Filled from the downloaded XML. The PDF step falls back to the service's date
                // when it stays empty.
                string fechaAutorizacion = "";
                if (RespuestaSRI != "AUTORIZADO")
                {
                    // respuestaactual is reused as the path of Facturas\<accessKey>_sri.xml.
                    respuestaactual = Path.Combine(new string[] { rutaautorizado + @"\Facturas\", respuesta.getClaveAcceso() + "_sri.xml" });

                    // The file is downloaded only when absent, so an earlier copy of the same
                    // access key is reused as is.
                    if (!File.Exists(respuestaactual))
                    {
                        await new Sri_xml().LlamarSriAsync(respuesta.getClaveAcceso(), "", respuestaactual, "");
                    }
                    await Task.Delay(500);
                    try
                    {
                        XDocument document;
                        // If the file is still missing, opening it throws. The catch at the end of
                        // this block swallows that and leaves RespuestaSRI unchanged.
                        using (var fs = new FileStream(respuestaactual, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) // FileShare.ReadWrite
                        {
                            // The load runs through RunIoAsync and is awaited inside the using, so
                            // the stream is disposed only after parsing ends.
                            document = await UiAsyncOperations.RunIoAsync(() => XDocument.Load(fs));
                        }
                        var busEle = document.Descendants("autorizaciones").Select(usu => usu);
                        var busmen = document.Descendants("mensajes").Select(usu => usu);
                        // The cast gives null where an autorizacion lacks fechaAutorizacion.
                        var fec = from x in busEle.Descendants("autorizacion") select (string)x.Element("fechaAutorizacion");
                        var ValorEstado = from x in busEle.Descendants("autorizacion") select (string)x.Element("estado");
                        // Calling ToString on a null date throws, and the catch clears
                        // fechaAutorizacion. With a dated autorizacion followed by an undated one,
                        // the result is "".
                        foreach (var fec1 in fec)
                        {
                            try
                            {
                                if (fec1.ToString() != "")
                                {
                                    fechaAutorizacion = fec1.ToString();
                                }
                            }
                            catch (Exception)
                            {
                                fechaAutorizacion = "";
                            }

                        }
                        // An AUTORIZADO estado counts only if a date was found above. Without one,
                        // neither the Fe record nor RespuestaSRI changes.
                        foreach (var ValorEstado1 in ValorEstado)
                        {
                            try
                            {
                                if (ValorEstado1.ToString() == "AUTORIZADO")
                                {
                                    Entidades.Client.Fe clfe = new Entidades.Client.Fe();
                                    if (fechaAutorizacion != "")
                                    {
                                        await clfe.ActualizarFechaAu_EstadoAsync(respuesta.getClaveAcceso(), "AUTORIZADO", fechaAutorizacion);
                                        // RespuestaSRI, which is also the return value, is set
                                        // here, so the AUTORIZADO branch below runs.
                                        RespuestaSRI = "AUTORIZADO";
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }

                        }
                    }
                    catch (Exception)
                    {
                    }

                    // Status codes follow the service response, not RespuestaSRI, so an
                    // authorization found only in the XML is not reflected here. PROCESANDOSE or
                    // an empty state leaves the status untouched.
                    if (respuesta.getEstadoComprobante() == "DEVUELTA")
                    {
                        await new Entidades.Client.Factura().ActualizarStatusSRIAsync("DEV", numero_, VariablesGlobales.CodEmpresa);
                    }
                    else if (respuesta.getEstadoComprobante() == "ERROR")
                    {
                        await new Entidades.Client.Factura().ActualizarStatusSRIAsync("ERR", numero_, VariablesGlobales.CodEmpresa);
                    }
                    else if (respuesta.getEstadoComprobante() == "NO AUTORIZADO")
                    {
                        await new Entidades.Client.Factura().ActualizarStatusSRIAsync("NOA", numero_, VariablesGlobales.CodEmpresa);
                    }
                    else if (respuesta.getEstadoComprobante() == "AUTORIZADO")
                    {
                        await new Entidades.Client.Factura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                    }
                    else if (respuesta.getEstadoComprobante() == "FIRMADO")
                    {
                        await new Entidades.Client.Factura().ActualizarStatusSRIAsync("FIR", numero_, VariablesGlobales.CodEmpresa);
                    }


                    // Saved again with the service's own state, which can differ from RespuestaSRI
                    // after the XML check.
                    await GuardaResultadoDoctoAsync(doc, 1, respuesta.getClaveAcceso(), respuesta.getComprobanteID(), 0, respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());

                    try
                    {

                        // The signed _fir.xml is looked up in the rutaautorizado root, not in
                        // Facturas. It is copied with overwrite into rutapendientes, whose folder
                        // is created when missing. Any failure is ignored.
                        string rutaXML = Path.Combine(rutaautorizado, factura.getClaveAcc() + "_fir.xml");
                        if (File.Exists(rutaXML))
                        {
                            if (!Directory.Exists(rutapendientes))
                            {
                                Directory.CreateDirectory(rutapendientes);
                            }
                            File.Copy(rutaXML, Path.Combine(rutapendientes, factura.getClaveAcc() + "_fir.xml"), true);
                        }
                    }
                    catch (Exception)
                    {
                    }

                }

                // This branch runs for the state the service returned, or for an authorization
                // found in the downloaded XML.
                if (RespuestaSRI == "AUTORIZADO")
                {
                    try
                    {
                        // AUT is written before any file work, so it is already stored even if
                        // copying, the PDF or email fails.
                        await new Entidades.Client.Factura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);

                        //Copia de XML AUTORIZADO
                        SimpleFileCopy simple = new SimpleFileCopy();
                        // This is the Bradaren\XML folder under the user's Documents folder.
                        string rutaXML =
                        Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Bradaren\\" + "XML" + "\\";
                        // A missing Facturas XML is copied from the Documents folder. If that copy
                        // is missing too, the comprobante is rebuilt with numero_ as the document
                        // and the access key as documento_, and CampoTagConsec is overwritten.
                        if (!File.Exists(rutaautorizado + "\\Facturas\\" + factura.getClaveAcc() + ".xml"))
                        {
                            if (File.Exists(rutaXML + factura.getClaveAcc() + ".xml"))
                            {
                                simple.Copiar(rutaXML, rutaautorizado + @"\Facturas\", factura.getClaveAcc() + ".xml", factura.getClaveAcc() + ".xml");
                            }
                            else
                            {
                                var rr = await ClsFacturacion.crearFacturaByRefUiAsync( numero_.ToString(), 1, ambiente_.ToString(), fechaTxt, factura.getClaveAcc(), null);
                                CampoTagConsec = rr.Value_psConsec;
                                var factura1 = rr.ReturnValue;
                            }
                        }

                        else
                        {
                            // When Facturas already has the XML, the copy from Documents is still
                            // tried whenever that file exists.
                            if (File.Exists(rutaXML + factura.getClaveAcc() + ".xml"))
                            {
                                simple.Copiar(rutaXML, rutaautorizado + @"\Facturas\", factura.getClaveAcc() + ".xml", factura.getClaveAcc() + ".xml");
                            }
                        }


                        //Crear PDF AUTORIZADO
                        if (!File.Exists(rutaautorizado + "\\Facturas\\" + factura.getClaveAcc() + ".pdf"))
                        {
                            GeneraRIDE.Ridex ride = new GeneraRIDE.Ridex();
                            // The PDF is drawn from XML that the comprobante object builds, not
                            // from the file on disk.
                            XmlDocument RIDE = factura.crearXMLComprobante();
                            // The service's authorization date is used when the downloaded XML
                            // gave none.
                            if (fechaAutorizacion == "")
                                fechaAutorizacion = respuesta.getFechaAutorizacion().ToString();
                            ride.CrearRide(RIDE, factura.getClaveAcc(), rutaautorizado + "\\Facturas\\" + factura.getClaveAcc() + ".pdf", rutalogo, fechaAutorizacion);
                        }



                        //Buscar correos
                        Entidades.Client.Factura clte = new Entidades.Client.Factura();
                        // respuestaactual now holds the customer's email text.
                        respuestaactual = await clte.ObtenerCorreoClienteAsync(numero_, VariablesGlobales.CodEmpresa);
                        Diseno dis = new Diseno();

                        // Enviar por correo
                        bool enviado = false;
                        if (respuestaactual.Length > 7)
                        {

                            try
                            {
                                var configCorreo = await ClsFacturacion.ObtenCofigCorreoAsync();
                                var asunto = configCorreo.getCorreoAsunto();
                                var response = await GeneraMensaje.crearMensajeCorreoAsync("01", numero_);
                                var fileName = factura.getClaveAcc();

                                var xmlPath = Path.Combine(rutaautorizado, "Facturas", fileName + ".xml");
                                var pdfPath = Path.Combine(rutaautorizado, "Facturas", fileName + ".pdf");
                                var xml2Path = Path.Combine(rutaautorizado, "Facturas", fileName + "_sri.xml");

                                // The _sri.xml attachment is passed as "" when that file does not
                                // exist. The XML and PDF paths are passed unchecked.
                                if (!File.Exists(xml2Path)) { xml2Path = ""; }
                                
                                // This send is awaited, unlike the failure notices. Its bool
                                // result decides the send state stored below.
                                enviado =  await EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(
                                    configCorreo, 
                                    respuestaactual,
                                    asunto,
                                    response,
                                    xmlPath,
                                    xml2Path,
                                    pdfPath,
                                    "https://correo-api.example/api/Mail/Enviar",
                                    rutalogo,
                                    "",
                                    "",
                                    "Bradaren");
                            }
                            catch (Exception e)
                            {
                                // A failed send is logged, and enviado stays false.
                                AplicacionContable.Utilidades.LogErrores.Log("CATCH_SILENCIADO", e, null, 3, "CATCH_SILENCIADO");
                            }
                        }

                        // The Fe send state is set to 1 only after a confirmed send. Nothing is
                        // written when sending fails or is skipped.
                        if (enviado == true)
                        {
                            await new Entidades.Client.Fe().ActualizarEstadoEnvioAsync(factura.getClaveAcc(), 1);
                        }
                        // Third save, now with the real send flag.
                        await GuardaResultadoDoctoAsync(doc, 1, respuesta.getClaveAcceso(), respuesta.getComprobanteID(), enviado == true ? 1 : 0, respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());
                        // When authorization came only from the XML and the service said FIRMADO,
                        // this replaces the AUT written above with FIR.
                        if (respuesta.getEstadoComprobante() == "AUTORIZADO")
                        {
                            await new Entidades.Client.Factura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                        }
                        else if (respuesta.getEstadoComprobante() == "FIRMADO")
                        {
                            await new Entidades.Client.Factura().ActualizarStatusSRIAsync("FIR", numero_, VariablesGlobales.CodEmpresa);
                        }


                    }
                    catch (Exception e5)
                    {
                        // Any failure after the AUT update is logged, and the method still returns
                        // RespuestaSRI.
                        LogAuto("REENVIAR_GENERAL", e5);
                    }

                }
                else
                {
                    try
                    {
                        // With BuscarRespuesta set, only the state-to-status mapping runs.
                        // Otherwise the SRI XML is checked again.
                        if (BuscarRespuesta)
                        {
                            if (respuesta.getEstadoComprobante() == "DEVUELTA")
                            {
                                await new Entidades.Client.Factura().ActualizarStatusSRIAsync("DEV", numero_, VariablesGlobales.CodEmpresa);
                            }
                            else if (respuesta.getEstadoComprobante() == "ERROR")
                            {
                                await new Entidades.Client.Factura().ActualizarStatusSRIAsync("ERR", numero_, VariablesGlobales.CodEmpresa);
                            }
                            else if (respuesta.getEstadoComprobante() == "NO AUTORIZADO")
                            {
                                await new Entidades.Client.Factura().ActualizarStatusSRIAsync("NOA", numero_, VariablesGlobales.CodEmpresa);
                            }
                            else if (respuesta.getEstadoComprobante() == "AUTORIZADO")
                            {
                                await new Entidades.Client.Factura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                            }
                            else if (respuesta.getEstadoComprobante() == "FIRMADO")
                            {
                                await new Entidades.Client.Factura().ActualizarStatusSRIAsync("FIR", numero_, VariablesGlobales.CodEmpresa);
                            }

                        }
                        else
                        {
                            //Copiando para validar mientras se implemente los redirect 301
                            try
                            {
                                // Same Facturas path as before, so a file fetched earlier in this
                                // call is reused and the download only repeats if it is still
                                // missing.
                                respuestaactual = Path.Combine(new string[] { rutaautorizado + @"\Facturas\",  respuesta.getClaveAcceso() + "_sri.xml" });

                                if (!File.Exists(respuestaactual))
                                {
                                    await new Sri_xml().LlamarSriAsync(respuesta.getClaveAcceso(), "", respuestaactual, "");
                                }
                                await Task.Delay(500);
                                // A missing or unreadable file lands in the catch at the end of
                                // this block, which only clears fechaAutorizacion.
                                XDocument document;
                                using (var fs = new FileStream(respuestaactual, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) // FileShare.ReadWrite
                                {
                                    document = await UiAsyncOperations.RunIoAsync(() => XDocument.Load(fs));
                                }
                                var busEle = document.Descendants("autorizaciones").Select(usu => usu);
                                var busmen = document.Descendants("mensajes").Select(usu => usu);
                                var fec = from x in busEle.Descendants("autorizacion") select (string)x.Element("fechaAutorizacion");
                                var ValorEstado = from x in busEle.Descendants("autorizacion") select (string)x.Element("estado");
                                // The same null-date rule applies: a later undated autorizacion
                                // clears a date set by an earlier one.
                                foreach (var fec1 in fec)
                                {
                                    try
                                    {
                                        if (fec1.ToString() != "")
                                        {
                                            fechaAutorizacion = fec1.ToString();
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        fechaAutorizacion = "";
                                    }

                                }
                                foreach (var ValorEstado1 in ValorEstado)
                                {
                                    try
                                    {
                                        // In this path an AUTORIZADO estado updates the invoice
                                        // status to AUT without needing a date, and RespuestaSRI
                                        // is left unchanged.
                                        if (ValorEstado1.ToString() == "AUTORIZADO")
                                        {
                                            await new Entidades.Client.Factura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }

                                }
                            }
                            catch (Exception)
                            {
                                // Any failure while fetching or parsing clears the date. The
                                // status and return value stay as they were.
                                fechaAutorizacion = "";
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors from the status updates are logged rather than rethrown, so the
                        // method still returns RespuestaSRI.
                        LogAuto("REENVIAR_GENERAL", e);
                    }

                }
                // This is "AUTORIZADO" when the service or a dated XML authorization said so.
                // Otherwise it is the state from the last service response.
                return RespuestaSRI;
            }
            catch (Exception)
            {
                // Callers cannot tell an empty service state from a failure, because both come
                // back as "".
                return "";
            }
        }
    }
    }
