/*
 * Builds a credit note from a stored return document and sends it through DorraVio.BraneLia. When
 * the first answer is not authorized, it sends a pending query, retries and reads a downloaded
 * authorization XML before recording the outcome. AutorizaNCAsync runs the steps in a fixed order:
 * a deferred-mode check, resolving the environment, a same-day check on the issue date, then
 * building and sending the note. Two paths follow, one for an answer that is not authorized and
 * one for an authorized note, and both save results through GuardaResultadoDoctoAsync. It relies
 * on other members of the partial class AutorizacionUnicoDoc, such as rutaautorizado,
 * rutapendientes, rutalogo, EmailNotifFallasFE, BuscarRespuesta and LogAuto. The returned string
 * is the caller's only result, and it can be empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using DevExpress.XtraEditors;
using Entidades.Client;
using DorraVio;
using DorraVio.Respuesta;
using DorraVio.TiposComprobantes;
using DorraVio.Utiles;
using AplicacionContable.Utilidades;
using GeneraRIDE;
using Microsoft.Win32;
using Newtonsoft.Json;
using Facturacion;



namespace AplicacionContable.FE.Fe
{
    public partial class AutorizacionUnicoDoc
    {
        /// <summary>
        /// Returns "DIFERIDO", the expired-date message, or validaAutorizacion, which is empty
        /// unless an authorization was confirmed. doc must hold an integer, because it is converted
        /// to load the return, and it also serves as the reference for the note. numero_ keys every
        /// status update. documento_ supplies the establishment from characters 0 to 2 and the
        /// emission point from characters 4 to 6, so "001-002-000000123" gives "001" and "002". The
        /// ambiente_ argument is replaced before use.
        /// </summary>
        public async Task<string> AutorizaNCAsync(string doc, int TipoDoc,
                                         int ambiente_, int numero_,
                                         string documento_, string fecha_)
        {
            Facturacion.ClsConstantes.sDetallesFact opRetHttp = default(Facturacion.ClsConstantes.sDetallesFact);

            // When the company works in deferred mode, the method stops here. No note is created
            // or sent and nothing is saved.
            if (await ModoFE_EsDiferidoAsync(VariablesGlobales.CodEmpresa))
            {
                return "DIFERIDO";
            }

            // The environment always comes from the catalog, so the caller's ambiente_ value has
            // no effect. It is passed as text when the note is created.
            ambiente_ = await ResolverAmbienteCatalogoEstrictoAsync();
            string validaAutorizacion = "";

            // An exception that is not caught further in ends at the empty outer catch. The method
            // then returns whatever validaAutorizacion held at that moment, which is usually "".
            try
            {
                string consec;
                DorraVio.BraneLia clsBraneLia = new DorraVio.BraneLia();
                List<Facturacion.ClsConstantes.sDetallesFact> detalles = new List<Facturacion.ClsConstantes.sDetallesFact>();
                Facturacion.ClsUtileriasFrm utilFrm = new Facturacion.ClsUtileriasFrm();
                Facturacion.Resultado resultado = new Facturacion.Resultado();
                string sMsg = "";
                Entidades.Client.DevolucionFactura rem;
                DateTime fechaTxt = DateTime.Today;
                // Convert.ToInt32 throws on text that is not numeric. The outer catch turns that
                // into an empty return.
                rem = await Entidades.Client.DevolucionFactura.CreateAsync(Convert.ToInt32(doc), VariablesGlobales.CodEmpresa);
                DateTime fechas = System.DateTime.Now;

                // Only a return issued today can be sent. The date parts are compared, so a return
                // issued yesterday at 23:59 gets the expiry message. fechaTxt, which is today, is
                // passed as the note's date.
                if (DateTime.Today != (rem.fecemis).Date)
                {
                    return "La fecha de emisión caducó";
                }
                else
                {
                    NotaCredito notaCredito;
                    // The call returns the built note in ReturnValue and the consecutive number in
                    // Value_psConsec. The consecutive is used only for the upload call below.
                    var respuestaNC = await Facturacion.ClsFacturacion.crearNotaCreditoByRefUiAsync(doc, TipoDoc, ambiente_.ToString(), fechaTxt, documento_);
                    consec = respuestaNC.Value_psConsec;

                    notaCredito = respuestaNC.ReturnValue;
                    // This is the first send. A null state from this answer is turned into "" on
                    // the next lines.
                    DorraVio.Respuesta.Respuesta respuesta = clsBraneLia.procesarComprobante(notaCredito, true);
                    SubirAlVpsAsync(notaCredito.getClaveAcc(), doc, TipoDoc, consec);
                    string varRespSRI = respuesta.getEstadoComprobante() ?? "";
                    // The first state is kept so the notification mail can show it next to the
                    // state after the pending query.
                    string varRespSRIAnterior = varRespSRI;
                    // An empty state triggers the same follow-up as DEVUELTA, PROCESANDOSE and
                    // ERROR. AUTORIZADO and any other state skip the pending query.
                    if (varRespSRI == "DEVUELTA" || varRespSRI == "PROCESANDOSE" || varRespSRI == "ERROR" || varRespSRI == "")
                    {
                        await Task.Delay(500);
                        // The pending query copies its settings from the note. Only the
                        // establishment and emission point are cut from documento_; a value
                        // shorter than seven characters makes Substring throw, and the outer catch
                        // ends the method.
                        ComprobantePendiente pend = new ComprobantePendiente();
                        pend.setConfigCorreo(notaCredito.getConfigCorreo());
                        pend.setConfigAplicacion(notaCredito.getConfigAplicacion());
                        pend.setAmbiente(notaCredito.getAmbiente());
                        pend.setTipoEmision(notaCredito.getTipoEmision());
                        pend.setRuc(notaCredito.getRuc());
                        pend.setCodDoc(notaCredito.getCodDoc());
                        pend.setEstablecimiento(documento_.Substring(0, 3));
                        pend.setPtoEmision(documento_.Substring(4, 3));
                        pend.setSecuencial(notaCredito.getSecuencial());
                        pend.setAlterno(notaCredito.getAlterno());
                        pend.setFechaEmision(notaCredito.getFechaEmision());
                        // The pending answer replaces respuesta. Unlike the first answer, its
                        // state is not null-coalesced.
                        respuesta = clsBraneLia.procesarComprobantePendiente(pend);
                        varRespSRI = respuesta.getEstadoComprobante();
                        // Each message becomes "identifier-text", and the messages are joined with
                        // " | " to form the body of the failure mail.
                        string respuestasactual = string.Join(" | ", respuesta.getMensajes().Select(m => $"{m.getIdentificador()}-{m.getMensaje()}"));
                        try
                        {
                            // A failure mail goes out whenever the pending query does not return
                            // AUTORIZADO. Errors from fetching the mail settings are swallowed by
                            // the catch below.
                            if (varRespSRI != "AUTORIZADO")
                            {
                                EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(
                                    await Facturacion.ClsFacturacion.ObtenCofigCorreoAsync(),
                                    EmailNotifFallasFE,
                                    VariablesGlobales.NombreEmpresa + " Documento DEVUELTO",
                                    "Factura devuelta respuesta Anterior: " + varRespSRIAnterior + " " + respuesta.getClaveAcceso().ToString() + ". Respuesta Actual:" + respuestasactual,
                                    "", "", "", "https://api-correo.example/api/Mail/Enviar", "", "", "", "Bradaren");
                            }

                        }
                        catch { }

                    }
                    // A separate BraneLia instance is used for the retries, and each retry sends
                    // the whole note again.
                    DorraVio.BraneLia clsFact = new DorraVio.BraneLia();
                    string respuestaFINAL = "";
                    DorraVio.Respuesta.Respuesta respuestaReintento;
                    // A PROCESANDOSE state gets one resend. Because that resend can come back as
                    // ERROR, the ERROR block below can run right after it, which gives at most two
                    // resends. A DEVUELTA state gets none.
                    if (varRespSRI == "PROCESANDOSE")
                    {
                        // The retry result is kept in varRespSRI and respuestaFINAL. An authorized
                        // one also replaces respuesta, which everything below reads.
                        respuestaReintento = clsFact.procesarComprobante(notaCredito, true);
                        if (respuestaReintento.getEstadoComprobante() == "AUTORIZADO")
                            respuesta = respuestaReintento;
                        varRespSRI = respuestaReintento.getEstadoComprobante();
                        respuestaFINAL = string.Join(" | ", respuestaReintento.getMensajes().Select(m => $"{m.getIdentificador()}-{m.getMensaje()}"));

                    }
                    // This block runs when the first answer was authorized but the pending answer
                    // said ERROR. It also runs when the PROCESANDOSE retry ended in ERROR.
                    if (varRespSRI == "ERROR")
                    {

                        respuestaReintento = clsFact.procesarComprobante(notaCredito, true);
                        if (respuestaReintento.getEstadoComprobante() == "AUTORIZADO")
                            respuesta = respuestaReintento;
                        varRespSRI = respuestaReintento.getEstadoComprobante();
                        respuestaFINAL = string.Join(" | ", respuestaReintento.getMensajes().Select(m => $"{m.getIdentificador()}-{m.getMensaje()}"));
                    }
                    // respuestaFINAL is empty when no retry ran, so the mail then carries only the
                    // access key.
                    if (varRespSRI != "AUTORIZADO")
                    {
                        try
                        {
                            EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(
                                await Facturacion.ClsFacturacion.ObtenCofigCorreoAsync(),
                                EmailNotifFallasFE,
                                VariablesGlobales.NombreEmpresa + " Documento no autorizado",
                                "Factura devuelta respuesta Anterior: VACIO " + respuesta.getClaveAcceso().ToString() + ". Respuesta Final.." + ":" + respuestaFINAL,
                                "", "", "", "https://api-correo.example/api/Mail/Enviar", "", "", "", "Bradaren");
                        }
                        catch { }

                    }
                    // fechaAutorizacion is shared by both paths below. It stays empty unless a
                    // downloaded XML supplies a date; in the authorized path it then falls back to
                    // the answer's date.
                    string fechaAutorizacion = "";

                    if (varRespSRI != "AUTORIZADO")
                    {
                        opRetHttp.sNoDocto = documento_;
                        opRetHttp.sError2 = respuesta.getEstadoComprobante();
                        opRetHttp.sStatus2 = respuesta.getEstadoComprobante();
                        string rutaxml = string.Empty;
                        // A key shorter than 49 characters is replaced by the note's own key, so
                        // an empty key from the answer still gives a usable file name.
                        if (respuesta.getClaveAcceso().Length < 49)
                        {
                            rutaxml = notaCredito.claveAcceso();
                        }
                        else
                        {
                            rutaxml = respuesta.getClaveAcceso();
                        }
                        // The path is built by concatenation, so Path.Combine with a single
                        // argument returns it unchanged.
                        string ruta_XML = Path.Combine(rutaautorizado + @"\Notas de Crédito\" + rutaxml + "_sri.xml");
                        // The authorization XML is downloaded only when it is missing. Here the
                        // folder is passed as the second argument, while the other path further
                        // down passes the full file path as the third.
                        if (!File.Exists(ruta_XML))
                        {
                            Sri_xml obj_xml = new Sri_xml();
                            await obj_xml.LlamarSriAsync(rutaxml, rutaautorizado + @"\Notas de Crédito\", "", "");
                        }
                        // The one-second pause happens before the downloaded file is opened.
                        await Task.Delay(1000).ConfigureAwait(true);
                        try
                        {

                            // This first save uses the answer's own date and the key chosen above.
                            await GuardaResultadoDoctoAsync(doc, TipoDoc, rutaxml, respuesta.getComprobanteID(), 0, respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());

                            GuardaLogSRI(doc, TipoDoc, respuesta);
                            XDocument document;
                            // If the file still does not exist, the exception skips all XML
                            // reading. fechaAutorizacion then stays empty and varRespSRI keeps the
                            // answer's state.
                            using (var fs = new FileStream(ruta_XML, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                document = await UiAsyncOperations.RunIoAsync(() => XDocument.Load(fs));
                            }

                            // Only elements under "autorizaciones" are searched. Each
                            // "autorizacion" yields its fechaAutorizacion and estado text, and a
                            // missing child yields null.
                            IEnumerable<XElement> autorizacions1 = from usu in document.Descendants("autorizaciones") select usu;
                            IEnumerable<XElement> mensajes1 = from usu in document.Descendants("mensajes") select usu;

                            var query1 = from x in autorizacions1.Descendants("autorizacion")
                                         select (string)x.Element("fechaAutorizacion");
                            var query2 = from x in autorizacions1.Descendants("autorizacion")
                                         select (string)x.Element("estado");
                            // A null item throws in ToString and is swallowed by the catch, so it
                            // leaves the date unchanged. With several authorizations, the last
                            // non-empty date wins.
                            foreach (string item in query1)
                            {
                                try
                                {
                                    if (item.ToString() != "")
                                    {
                                        fechaAutorizacion = item.ToString();
                                    }
                                }
                                catch (Exception) { fechaAutorizacion = ""; }
                            }
                            // A single AUTORIZADO among the authorizations is enough to switch to
                            // the authorized path.
                            foreach (string item in query2)
                            {
                                try
                                {
                                    // An AUTORIZADO in the downloaded XML sets varRespSRI, so the
                                    // AUT, mail and PDF branch below runs. With a date, that date
                                    // is also stored.
                                    if (item.ToString() == "AUTORIZADO")
                                    {
                                        var objFe = new Entidades.Client.Fe();
                                        if (fechaAutorizacion != "")
                                        {
                                            await objFe.ActualizarFechaAu_EstadoAsync(rutaxml, "AUTORIZADO", fechaAutorizacion);
                                        }
                                        varRespSRI = "AUTORIZADO";
                                        // This text is replaced by "Factura autorizada." once the
                                        // authorized branch below runs.
                                        validaAutorizacion = "AUTORIZADO";
                                    }
                                }
                                catch (Exception) { }
                            }

                        }
                        catch (Exception)
                        {

                        }

                        // The result is saved again, now with the date from the XML when one was
                        // found, so it replaces the date from the earlier save. It uses the same
                        // key chosen above.
                        if (fechaAutorizacion != "")
                        {
                            await GuardaResultadoDoctoAsync(doc, TipoDoc, rutaxml, respuesta.getComprobanteID(), 0, respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, fechaAutorizacion);
                        }
                        else
                        {
                            await GuardaResultadoDoctoAsync(doc, TipoDoc, rutaxml, respuesta.getComprobanteID(), 0, respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());
                        }

                        // The signed XML is copied into the pending folder, and an existing copy
                        // is overwritten. The folder is created on demand. This runs even when the
                        // downloaded XML showed the note authorized, and it uses the note's key,
                        // which can differ from rutaxml.
                        try
                        {
                            string fileName2 = notaCredito.getClaveAcc() + "_fir.xml";
                            string origenXmlPath = Path.Combine(rutaautorizado + @"\Notas de Crédito\", fileName2);
                            if (File.Exists(origenXmlPath))
                            {
                                if (!Directory.Exists(rutapendientes))
                                {
                                    Directory.CreateDirectory(rutapendientes);
                                }
                                var destinoXmlPath = Path.Combine(rutapendientes, fileName2);
                                File.Copy(origenXmlPath, destinoXmlPath, true);
                            }
                        }
                        catch (Exception)
                        {

                        }

                    }
                    // respuesta may still hold a non-authorized answer when the downloaded XML
                    // showed the note authorized.
                    if (varRespSRI == "AUTORIZADO")
                    {
                        // A mail that goes through upgrades this text further down. Any failure
                        // after this point leaves this text in place.
                        validaAutorizacion = "Factura autorizada.";

                        try
                        {
                            // fechaAutorizacion is filled only when the downloaded XML showed the
                            // note authorized; otherwise the else path runs.
                            if (fechaAutorizacion != "")
                            {
                                // This path keys the save by the note's own access key, unlike the
                                // key chosen from the answer in the other path.
                                await GuardaResultadoDoctoAsync(doc, TipoDoc, notaCredito.getClaveAcc(), respuesta.getComprobanteID(), 0, respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, fechaAutorizacion);
                            }
                            else
                            {
                                await GuardaResultadoDoctoAsync(doc, TipoDoc, notaCredito.getClaveAcc(), respuesta.getComprobanteID(), 0, respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());
                            }

                            string correoCliente = "";
                            try
                            {
                                var objrem = new Entidades.Client.DevolucionFactura();
                                // The return is marked AUT before the PDF and the mail are
                                // handled, so a later failure there does not undo this status.
                                await objrem.ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);

                                if (fechaAutorizacion == "")
                                {
                                    fechaAutorizacion = respuesta.getFechaAutorizacion();
                                }
                                SimpleFileCopy simpleFileCopy = new SimpleFileCopy();
                                // A RIDE PDF is created only when none exists for this key.
                                // RegeneraPDFAsync is called afterwards in every case, with an
                                // empty archpdf.
                                if (!File.Exists($@"{rutaautorizado}\Notas de Crédito\{notaCredito.getClaveAcc()}.pdf"))
                                {
                                    Ridex ride = new Ridex();
                                    var xml = notaCredito.crearXMLComprobante();
                                    if (fechaAutorizacion == "")
                                    {
                                        fechaAutorizacion = respuesta.getFechaAutorizacion().ToString();
                                    }
                                    ride.CrearRide(xml, notaCredito.getClaveAcc(), $@"{rutaautorizado}\Notas de Crédito\{notaCredito.getClaveAcc()}.pdf", rutalogo, fechaAutorizacion);
                                }
                                string archpdf = "";
                                await RegeneraPDFAsync($@"{rutaautorizado}\Notas de Crédito\", notaCredito.getClaveAcc(), numero_.ToString(), TipoDoc, fechaTxt, archpdf);

                                // The recipient comes from the client of the loaded return, not
                                // from the note.
                                correoCliente = await new Entidades.Client.Factura().ObtenerCorreoPorClienteAsync(rem.codcliente, VariablesGlobales.CodEmpresa);

                                Diseno diseno = new Diseno();
                                bool sEnviado = false;
                                correoCliente = (correoCliente ?? "").Trim();
                                if (correoCliente.Length > 7)
                                {
                                    DorraVio.Utiles.ConfigCorreo configCorreo = await Facturacion.ClsFacturacion.ObtenCofigCorreoAsync();
                                    string asunto = configCorreo.getCorreoAsunto();
                                    string cRutaPdf = "";
                                    // The body is built from the code "04" and the return number.
                                    string cuerpo = await GeneraMensaje.crearMensajeCorreoAsync("04", numero_);
                                    string clave = notaCredito.getClaveAcc();
                                    string rutaXml = Path.Combine(rutaautorizado, "Notas de Crédito", clave + ".xml");
                                    string rutaPdf = Path.Combine(rutaautorizado, "Notas de Crédito", clave + ".pdf");
                                    string rutaXmlSRI = Path.Combine(rutaautorizado, "Notas de Crédito", clave + "_sri.xml");
                                    // The attachments are chosen here. If the _sri.xml file is
                                    // missing, its path is emptied. If both files exist, the plain
                                    // XML path is emptied so that only the SRI XML goes out. If
                                    // only the plain XML exists, it is kept, because
                                    // File.Exists("") is false.
                                    if (!File.Exists(rutaXmlSRI))
                                    {
                                        rutaXmlSRI = "";
                                    }
                                    if (File.Exists(rutaXmlSRI) && File.Exists(rutaXml))
                                    {
                                        rutaXml = "";
                                    }
                                    try
                                    {
                                        // The logo path is passed in the argument slot that
                                        // follows the API address.
                                        cRutaPdf = rutalogo;
                                        sEnviado = await EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(configCorreo, correoCliente, asunto, cuerpo,
                                            rutaXml, rutaXmlSRI, rutaPdf, "https://api-correo.example/api/Mail/Enviar",
                                            cRutaPdf, "", "", "Bradaren").ConfigureAwait(false);
                                        JsonConvert.SerializeObject(new { clave, correoCliente, sEnviado, rutaXml, rutaPdf, rutaXmlSRI });
                                    }
                                    catch (Exception)
                                    {
                                        JsonConvert.SerializeObject(new { clave, correoCliente, rutaXml, rutaPdf, rutaXmlSRI });
                                        sEnviado = false;
                                    }

                                    // The success text and the sent flag are set only when the
                                    // mail helper returns true. Otherwise validaAutorizacion keeps
                                    // the authorized message set at the start of this branch.
                                    if (sEnviado)
                                    {
                                        validaAutorizacion = "Factura autorizada y enviada";
                                        // The send flag is stored against the note's access key
                                        // with the value 1.
                                        await new Entidades.Client.Fe().ActualizarEstadoEnvioAsync(clave, 1);
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                // An error while updating the status, building the PDF or sending
                                // the mail is logged under REENVIAR_GENERAL. The status cascade
                                // below still runs.
                                LogAuto("REENVIAR_GENERAL", ex);
                            }
                            // This cascade uses respuesta. No ERR is written here, so the "AUT"
                            // written above is kept.
                            if (respuesta.getEstadoComprobante() == "DEVUELTA")
                            {

                            }
                            else if (respuesta.getEstadoComprobante() == "NO AUTORIZADO")
                            {

                            }
                            else if (respuesta.getEstadoComprobante() == "AUTORIZADO")
                            {
                                // This writes AUT again, and a FIRMADO answer writes FIR.
                                // DEVUELTA, NO AUTORIZADO and any other state write nothing here.
                                await new Entidades.Client.DevolucionFactura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                            }
                            else if (respuesta.getEstadoComprobante() == "FIRMADO")
                            {
                                await new Entidades.Client.DevolucionFactura().ActualizarStatusSRIAsync("FIR", numero_, VariablesGlobales.CodEmpresa);
                            }

                        }
                        catch (Exception ex)
                        {
                            LogAuto("REENVIAR_GENERAL", ex);
                        }
                    }
                    else
                    {
                        // This path is reached when neither the retries nor the downloaded XML
                        // showed the note authorized. BuscarRespuesta decides whether the answer's
                        // state is stored as a code or the authorization XML is fetched and read
                        // again.
                        try
                        {
                            if (BuscarRespuesta)
                            {
                                // The states map to codes: DEVUELTA to DEV, ERROR to ERR, NO
                                // AUTORIZADO to NOA, AUTORIZADO to AUT and FIRMADO to FIR. Any
                                // other state leaves the stored status as it was.
                                if (respuesta.getEstadoComprobante() == "DEVUELTA")
                                {
                                    await new Entidades.Client.DevolucionFactura().ActualizarStatusSRIAsync("DEV", numero_, VariablesGlobales.CodEmpresa);
                                }
                                else if (respuesta.getEstadoComprobante() == "ERROR")
                                {
                                    await new Entidades.Client.DevolucionFactura().ActualizarStatusSRIAsync("ERR", numero_, VariablesGlobales.CodEmpresa);
                                }
                                else if (respuesta.getEstadoComprobante() == "NO AUTORIZADO")
                                {
                                    await new Entidades.Client.DevolucionFactura().ActualizarStatusSRIAsync("NOA", numero_, VariablesGlobales.CodEmpresa);
                                }
                                else if (respuesta.getEstadoComprobante() == "AUTORIZADO")
                                {
                                    await new Entidades.Client.DevolucionFactura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                                }
                                else if (respuesta.getEstadoComprobante() == "FIRMADO")
                                {
                                    await new Entidades.Client.DevolucionFactura().ActualizarStatusSRIAsync("FIR", numero_, VariablesGlobales.CodEmpresa);
                                }
                            }
                            else
                            {
                                try
                                {
                                    // This path uses the answer's key directly and has no length
                                    // fallback. An empty key therefore gives a file named only
                                    // "_sri.xml".
                                    string ruta_XML = Path.Combine(new[] { rutaautorizado + @"\Notas de Crédito\" + respuesta.getClaveAcceso() + "_sri.xml" });
                                    if (!File.Exists(ruta_XML))
                                    {
                                        Sri_xml obj_xml = new Sri_xml();
                                        // Here the full file path is passed as the third argument
                                        // and the folder is left empty.
                                        await obj_xml.LlamarSriAsync(respuesta.getClaveAcceso(), "", ruta_XML, "");
                                    }
                                    await Task.Delay(500);

                                    XDocument document;
                                    using (var fs = new FileStream(ruta_XML, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                    {
                                        document = await UiAsyncOperations.RunIoAsync(() => XDocument.Load(fs));
                                    }

                                    IEnumerable<XElement> autorizacions1 = from usu in document.Descendants("autorizaciones") select usu;
                                    IEnumerable<XElement> mensajes1 = from usu in document.Descendants("mensajes") select usu;

                                    var query1 = from x in autorizacions1.Descendants("autorizacion")
                                                 select (string)x.Element("fechaAutorizacion");
                                    var query2 = from x in autorizacions1.Descendants("autorizacion")
                                                 select (string)x.Element("estado");



                                    foreach (string item in query1)
                                    {
                                        try
                                        {
                                            if (item.ToString() != "")
                                            {
                                                fechaAutorizacion = item.ToString();
                                                // Only a date longer than ten characters triggers a
                                                // save. That save forces the state to AUTORIZADO and
                                                // passes doc as the document id.
                                                if (fechaAutorizacion.Length > 10)
                                                {
                                                    await GuardaResultadoDoctoAsync(doc, TipoDoc, respuesta.getClaveAcceso(), doc, 0, "AUTORIZADO", "", respuesta.getNumeroAutorizacion(), documento_, fechaAutorizacion);
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            LogAuto("REENVIAR_GENERAL", ex);
                                            // After a failed save the date is cleared. A later
                                            // authorization element can still set it again.
                                            fechaAutorizacion = "";
                                        }
                                    }
                                    foreach (string item in query2)
                                    {
                                        try
                                        {
                                            if (item.ToString() == "AUTORIZADO")
                                            {
                                                await new Entidades.Client.DevolucionFactura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                                                // A message that is already set is not overwritten.
                                                // Only an empty result becomes "Factura
                                                // autorizada.".
                                                if (validaAutorizacion.Length == 0)
                                                {
                                                    validaAutorizacion = "Factura autorizada.";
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
                                    // If the file cannot be read, only the date is cleared. The
                                    // return status and validaAutorizacion are left unchanged.
                                    fechaAutorizacion = "";
                                }
                            }


                        }
                        catch (Exception ex)
                        {
                            LogAuto("REENVIAR_GENERAL", ex);

                        }

                    }
                }
            }
            catch (Exception) { }

            // This is reached after both paths. It is empty unless one of the authorized branches
            // set a message.
            return validaAutorizacion;
        }

    }
}
