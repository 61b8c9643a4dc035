/*
 * Authorizes a credit note for one return document. It stops early when the company is in deferred
 * mode or the document was not issued today, then builds and submits the note. When the first
 * answer is not final, it queries the pending note and resubmits once for a PROCESANDOSE or ERROR
 * state. A note that is still not authorized is checked against the downloaded authorization XML
 * kept under rutaautorizado, which can still mark it authorized. The authorized path stores the
 * result, builds the PDF and emails the client; the other path maps the state to a stored status
 * code and returns a summary text.
 */
using DevExpress.DataAccess.Native.Excel;
using Entidades.Client;
using Facturacion;
using DorraVio;
using DorraVio.Respuesta;
using DorraVio.TiposComprobantes;
using DorraVio.Utiles;
using GeneraRIDE;
using Newtonsoft.Json;
using Send_mail;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml.Linq;
using static Facturacion.ClsConstantes;
using static Microsoft.VisualBasic.Information;

namespace AplicacionContable.FE.Fe
{
    public partial class AutorizacionUnicoDoc
    {
        /// <summary>
        /// The possible return values are "DIFERIDO", "La fecha de emisión caducó", "Factura
        /// autorizada.", "Factura autorizada y enviada" or an empty string. The empty string covers
        /// two cases: a note that stays unauthorized with no authorizing XML, and any exception
        /// that reaches the outer catch. The ambiente_ argument is overwritten before use.
        /// </summary>
        public async Task<string> AutorizaNC(string doc, int TipoDoc, int ambiente_, int numero_, string documento_, string fecha_)
        {
            // This check runs before anything is built or sent. A true result returns "DIFERIDO"
            // with no database or file work.
            if (await ModoFE_EsDiferidoAsync(VariablesGlobales.CodEmpresa))
            {
                return "DIFERIDO";
            }

            // This call sits outside the try block, so its InvalidOperationException for an
            // environment other than 1 or 2 reaches the caller instead of being turned into an
            // empty return.
            ambiente_ = await ResolverAmbienteCatalogoEstrictoAsync();
            // This holds the return value. It stays empty unless one of the authorized paths below
            // sets it.
            string validaAutorizacion = "";
            try
            {
                string nuevaSecuencia = "";

                string respuestaactual;
                string respuestaanterior;

                DorraVio.BraneLia FEbranelia = new DorraVio.BraneLia();
                DorraVio.Respuesta.Respuesta FERespuesta;
                DorraVio.Respuesta.Respuesta FERespuestaFinal;

                List<Facturacion.ClsConstantes.sDetallesFact> ldf = new List<Facturacion.ClsConstantes.sDetallesFact>();
                Facturacion.ClsConstantes.sDetallesFact DG = new sDetallesFact();

                Facturacion.ClsUtileriasFrm dssUtilFrm = new ClsUtileriasFrm();
                Facturacion.Resultado dssResultado = new Facturacion.Resultado();

                string sMsg = "";
                DateTime fechaTxt = DateTime.Today;
                // Convert.ToInt32 throws on a non-numeric doc. The outer catch then returns the
                // still-empty validaAutorizacion.
                var remision = await Entidades.Client.DevolucionFactura.CreateAsync(Convert.ToInt32(doc), VariablesGlobales.CodEmpresa);
                DateTime FechaFactura = remision.fecemis;
                DateTime fechaActual = DateTime.Now;
                // Only the calendar day is compared. For example, a return issued yesterday at
                // 23:59 and processed today at 00:01 is rejected.
                if (fechaActual.Date != FechaFactura.Date)
                {
                    return "La fecha de emisión caducó";
                }

                // The result carries two values: the new sequence in Value_psConsec, which goes to
                // the upload below, and the note object that every later step submits, queries and
                // files.
                var resultadoNota = await Facturacion.ClsFacturacion.crearNotaCreditoByRefUiAsync(doc, TipoDoc, ambiente_.ToString(), fechaTxt, documento_);
                nuevaSecuencia = resultadoNota.Value_psConsec;
                DorraVio.TiposComprobantes.NotaCredito factura = resultadoNota.ReturnValue;

                // The state of this first response decides whether the pending query runs.
                // FERespuesta is later replaced by the pending-query response or by an authorized
                // resubmission.
                FERespuesta = FEbranelia.procesarComprobante(factura, true);
                // The upload is started without awaiting it. The authorization flow continues at
                // once, and the upload's outcome is not checked here.
                _ = SubirAlVpsAsync(factura.getClaveAcc(), doc, TipoDoc, nuevaSecuencia);

                // A null state becomes "" so that it falls into the pending-query branch with the
                // other non-final states.
                string RespuestaSRI = FERespuesta.getEstadoComprobante() ?? "";
                respuestaanterior = RespuestaSRI;
                // Any of these four states triggers one pending query after a 500 ms pause.
                // AUTORIZADO and other states skip straight to the resubmission checks.
                if (RespuestaSRI == "DEVUELTA" || RespuestaSRI == "PROCESANDOSE" || RespuestaSRI == "ERROR" || RespuestaSRI == "")
                {
                    await Task.Delay(500);
                    ComprobantePendiente comprobantePendiente = new ComprobantePendiente();
                    comprobantePendiente.setConfigCorreo(factura.getConfigCorreo());
                    comprobantePendiente.setConfigAplicacion(factura.getConfigAplicacion());
                    comprobantePendiente.setAmbiente(factura.getAmbiente());
                    comprobantePendiente.setTipoEmision(factura.getTipoEmision());
                    comprobantePendiente.setRuc(factura.getRuc());
                    comprobantePendiente.setCodDoc(factura.getCodDoc());
                    // documento_ must have at least 7 characters. For "001-002-000000123", the
                    // establishment is "001" and the emission point is "002". A shorter value
                    // throws, and the outer catch returns "".
                    comprobantePendiente.setEstablecimiento(documento_.Substring(0, 3));
                    comprobantePendiente.setPtoEmision(documento_.Substring(4, 3));
                    comprobantePendiente.setSecuencial(factura.getSecuencial());
                    comprobantePendiente.setAlterno(factura.getAlterno());
                    comprobantePendiente.setFechaEmision(factura.getFechaEmision());
                    // From here on, FERespuesta and RespuestaSRI reflect the pending query, not
                    // the first submission.
                    FERespuesta = FEbranelia.procesarComprobantePendiente(comprobantePendiente);
                    RespuestaSRI = FERespuesta.getEstadoComprobante();
                    // The messages are flattened as "id-text" pairs joined by " | ". For example,
                    // two messages become "35-ERROR A | 43-ERROR B".
                    respuestaactual = String.Join(" | ", FERespuesta.getMensajes().Select(m => (m.getIdentificador() + "-" + m.getMensaje())));
                    try
                    {
                        if (RespuestaSRI != "AUTORIZADO")
                        {
                            // The notice is only started, not awaited. The catch covers only
                            // fetching the mail configuration and starting the call, not a later
                            // failure of the send.
                            _ = EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(await Facturacion.ClsFacturacion.ObtenCofigCorreoAsync(), EmailNotifFallasFE, VariablesGlobales.NombreEmpresa + " Documento DEVUELTO", "Factura devuelta respuesta Anterior: " + respuestaanterior + " " + FERespuesta.getClaveAcceso().ToString() + ". Respuesta Actual:" + respuestaactual, "", "", "", "https://correo-api.example/api/Mail/Enviar", "", "", "", "Bradaren");
                        }
                    }
                    catch (Exception) { }
                }

                DorraVio.BraneLia factura1 = new DorraVio.BraneLia();
                string respuestaFINAL = "";
                // At most one resubmission per state. Because PROCESANDOSE is checked before
                // ERROR, a resubmission that returns ERROR gets one more attempt below. Only
                // RespuestaSRI reflects the result, unless it is authorized; then it also replaces
                // FERespuesta.
                if (RespuestaSRI == "PROCESANDOSE")
                {
                    FERespuestaFinal = factura1.procesarComprobante(factura, true);
                    if (FERespuestaFinal.getEstadoComprobante() == "AUTORIZADO")
                        FERespuesta = FERespuestaFinal;
                    RespuestaSRI = FERespuestaFinal.getEstadoComprobante();
                    respuestaFINAL = String.Join(" | ", FERespuestaFinal.getMensajes().Select(m => (m.getIdentificador() + "-" + m.getMensaje())));
                }

                if (RespuestaSRI == "ERROR")
                {
                    FERespuestaFinal = factura1.procesarComprobante(factura, true);
                    if (FERespuestaFinal.getEstadoComprobante() == "AUTORIZADO")
                        FERespuesta = FERespuestaFinal;
                    RespuestaSRI = FERespuestaFinal.getEstadoComprobante();
                    respuestaFINAL = String.Join(" | ", FERespuestaFinal.getMensajes().Select(m => (m.getIdentificador() + "-" + m.getMensaje())));
                }



                // When no resubmission ran, respuestaFINAL is still empty, so the notice carries
                // no final messages.
                if (RespuestaSRI != "AUTORIZADO")
                {
                    try
                    {
                        _ = EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(await Facturacion.ClsFacturacion.ObtenCofigCorreoAsync(), EmailNotifFallasFE, VariablesGlobales.NombreEmpresa + " Documento no autorizado", "Factura devuelta respuesta Anterior: VACIO " + FERespuesta.getClaveAcceso().ToString() + ". Respuesta Final..:" + respuestaFINAL, "", "", "", "https://correo-api.example/api/Mail/Enviar", "", "", "", "Bradaren");
                    }
                    catch (Exception) { }
                }

                string fechaAutorizacion = "";
                if (RespuestaSRI != "AUTORIZADO")
                {
                    DG.sNoDocto = documento_;
                    DG.sError2 = FERespuesta.getEstadoComprobante();
                    DG.sStatus2 = FERespuesta.getEstadoComprobante();
                    respuestaactual = String.Empty;
                    // The response key is used only when it has at least 49 characters; otherwise
                    // the key computed from the note is used. For example, an empty response key
                    // (length 0) falls back to factura.claveAcceso(). The chosen key names the XML
                    // file and is passed to every save in this branch.
                    if (FERespuesta.getClaveAcceso().Length < 49)
                    {
                        respuestaactual = factura.claveAcceso();
                    }
                    else
                    {
                        respuestaactual = FERespuesta.getClaveAcceso();
                    }

                    // The authorization file is looked up as "<key>_sri.xml" in the "Notas de
                    // Crédito" folder. It is downloaded only when it is not already there.
                    string ruta_XML = Path.Combine(rutaautorizado + @"\Notas de Crédito\", respuestaactual + "_sri.xml");
                    if (!File.Exists(ruta_XML))
                    {
                        Sri_xml sri = new Sri_xml();
                        await sri.LlamarSriAsync(respuestaactual, rutaautorizado + @"\Notas de Crédito\");
                    }
                    await Task.Delay(1000).ConfigureAwait(true);
                    try
                    {
                        // This first save uses the response date. The saves after the XML check
                        // can replace that date with one read from the file.
                        await GuardaResultadoDoctoAsync(doc, TipoDoc, respuestaactual, FERespuesta.getComprobanteID(), 0, FERespuesta.getEstadoComprobante(), sMsg, FERespuesta.getNumeroAutorizacion(), documento_, FERespuesta.getFechaAutorizacion());
                        GuardaLogSRI(doc, TipoDoc, FERespuesta);
                        XDocument xdoc;
                        // FileShare.ReadWrite lets the file open even when another handle holds it
                        // for writing. A missing file throws here, and the empty catch below skips
                        // the XML check while the later saves still run.
                        using (FileStream fs = new FileStream(ruta_XML, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            xdoc = await UiAsyncOperations.RunIoAsync(() => XDocument.Load(fs));
                        }

                        var autorizaciones = from usu in xdoc.Descendants("autorizaciones") select usu;
                        var mensajes = from usu in xdoc.Descendants("mensajes") select usu;
                        var Autorizacion = from x in autorizaciones.Descendants("autorizacion") select (string)x.Element("fechaAutorizacion");
                        var auto = from x in autorizaciones.Descendants("autorizacion") select (string)x.Element("estado");
                        // The last non-empty date wins. An autorizacion with no fechaAutorizacion
                        // element yields null; calling ToString on it throws, and the catch clears
                        // any date found earlier.
                        foreach (String elemento in Autorizacion)
                        {
                            try
                            {
                                if (elemento.ToString() != "")
                                {
                                    fechaAutorizacion = elemento.ToString();
                                }
                            }
                            catch (Exception)
                            {
                                fechaAutorizacion = "";
                            }
                        }
                        foreach (String elemento in auto)
                        {
                            try
                            {
                                // An "AUTORIZADO" state in the downloaded XML overrides the failed
                                // live status and sets RespuestaSRI, so the AUTORIZADO branch below
                                // runs. With a date, that date is also stored.
                                if (elemento.ToString() == "AUTORIZADO")
                                {
                                    // The stored date and state are updated only when a date was
                                    // found. Without a date, the branch still marks the note
                                    // authorized for the steps below.
                                    Entidades.Client.Fe GFE = new Entidades.Client.Fe();
                                    if (fechaAutorizacion != "")
                                    {
                                        await GFE.ActualizarFechaAu_EstadoAsync(respuestaactual, "AUTORIZADO", fechaAutorizacion);
                                    }
                                    RespuestaSRI = "AUTORIZADO";
                                    validaAutorizacion = "AUTORIZADO";
                                }
                            }
                            catch (Exception)
                            { }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // The result is saved again. If the XML gave a date, it replaces the one from
                    // the response. This call uses the same key chosen above.
                    if (fechaAutorizacion != "")
                    {
                        await GuardaResultadoDoctoAsync(doc, TipoDoc, respuestaactual, FERespuesta.getComprobanteID(), 0, FERespuesta.getEstadoComprobante(), sMsg, FERespuesta.getNumeroAutorizacion(), documento_, fechaAutorizacion);
                    }
                    else
                    {
                        await GuardaResultadoDoctoAsync(doc, TipoDoc, respuestaactual, FERespuesta.getComprobanteID(), 0, FERespuesta.getEstadoComprobante(), sMsg, FERespuesta.getNumeroAutorizacion(), documento_, FERespuesta.getFechaAutorizacion());
                    }
                    try
                    {
                        // When the signed "<key>_fir.xml" exists in the note folder, it is copied
                        // into rutapendientes, overwriting an earlier copy. The folder is created
                        // on first use, and a missing file is skipped silently.
                        string nombreArchivo = factura.getClaveAcc() + "_fir.xml";
                        string rutaCompleta = Path.Combine(rutaautorizado + @"\Notas de Crédito\", nombreArchivo);
                        if (File.Exists(rutaCompleta))
                        {
                            if (!Directory.Exists(rutapendientes))
                            { Directory.CreateDirectory(rutapendientes); }
                            File.Copy(rutaCompleta, Path.Combine(rutapendientes, nombreArchivo), true);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // fechaAutorizacion is set on this path only when the downloaded XML showed the
                // note authorized; otherwise the response date is the one stored.
                if (RespuestaSRI == "AUTORIZADO")
                {
                    // Every authorized outcome starts with this message. Only a successful client
                    // email upgrades it.
                    validaAutorizacion = "Factura autorizada.";
                    try
                    {
                        // Unlike the not-authorized branch, this save always uses the note's own
                        // key.
                        if (fechaAutorizacion != "")
                        {
                            await GuardaResultadoDoctoAsync(doc, TipoDoc, factura.getClaveAcc(), FERespuesta.getComprobanteID(), 0, FERespuesta.getEstadoComprobante(), sMsg, FERespuesta.getNumeroAutorizacion(), documento_, fechaAutorizacion);
                        }
                        else
                        {
                            await GuardaResultadoDoctoAsync(doc, TipoDoc, factura.getClaveAcc(), FERespuesta.getComprobanteID(), 0, FERespuesta.getEstadoComprobante(), sMsg, FERespuesta.getNumeroAutorizacion(), documento_, FERespuesta.getFechaAutorizacion());
                        }


                        string ruta_XML = "";
                        //Para actualizar el estado del sri
                        try
                        {
                            var GNC = new Entidades.Client.DevolucionFactura();
                            // Status "AUT" is written before the PDF and email steps, so a failure
                            // in those steps still leaves the note marked authorized.
                            await GNC.ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                            if (fechaAutorizacion == "")
                            {
                                fechaAutorizacion = FERespuesta.getFechaAutorizacion();
                            }

                            var _simpleFileCopy = new AplicacionContable.Utilidades.SimpleFileCopy();

                            // The PDF is built from the note's generated XML only when "<key>.pdf"
                            // is missing. It uses the XML date if one was read, else the response
                            // date.
                            string rutaPDF = rutaautorizado + @"\Notas de Crédito\" + factura.getClaveAcc() + ".pdf";
                            if (!File.Exists(rutaPDF))
                            {
                                Ridex RIDEXml = new Ridex();
                                var xmlDocuments = factura.crearXMLComprobante();
                                if (fechaAutorizacion == "")
                                {
                                    fechaAutorizacion = FERespuesta.getFechaAutorizacion().ToString();

                                }
                                RIDEXml.CrearRide(xmlDocuments, factura.getClaveAcc(), rutaPDF,rutalogo, fechaAutorizacion);
                            }
                            string facturaClaveAcceso = "";
                            // This call runs whether or not the PDF already existed or was just
                            // created.
                            await RegeneraPDFAsync(rutaautorizado + @"\Notas de Crédito\", factura.getClaveAcc(), numero_.ToString(), TipoDoc, fechaTxt, facturaClaveAcceso);
                            var rem = await new Entidades.Client.Factura().ObtenerCorreoPorClienteAsync(remision.codcliente, VariablesGlobales.CodEmpresa);
                            var diseño = new AplicacionContable.Utilidades.Diseno();
                            bool seEnvio = false;
                            // A null address becomes "" and whitespace is trimmed. An address of 7
                            // characters or fewer skips the email entirely.
                            rem = (rem ?? "").Trim();
                            if (rem.Length > 7)
                            {
                                ConfigCorreo configCorreoNC = await Facturacion.ClsFacturacion.ObtenCofigCorreoAsync();
                                // respuestaactual is reused here as the email subject taken from
                                // the mail configuration.
                                respuestaactual = configCorreoNC.getCorreoAsunto();
                                var msg = await GeneraMensaje.crearMensajeCorreoAsync("04", numero_);
                                string claveAcc = factura.getClaveAcc();

                                string rutaXml = Path.Combine(rutaautorizado, "Notas de Crédito", claveAcc + ".xml");
                                string rutaPdf = Path.Combine(rutaautorizado, "Notas de Crédito", claveAcc + ".pdf");

                                string global = Path.Combine(rutaautorizado, "Notas de Crédito", claveAcc + "_sri.xml");
                                // The authority's XML is attached only if it exists; otherwise an
                                // empty path is passed. When both files exist, the attachments are
                                // "", "<key>_sri.xml" and the PDF.
                                string rutaXmlSRI = File.Exists(global) ? global : "";

                                // Evita duplicar el XML: si existe el XML del SRI, no adjuntes el XML normal de la NC
                                if (File.Exists(rutaXmlSRI) && File.Exists(rutaXml))
                                    rutaXml = "";

                                try
                                {
                                    // This send is awaited and returns whether it succeeded.
                                    // ConfigureAwait(false) lets the status update below continue
                                    // off the captured context.
                                    seEnvio = await EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(
                                        configCorreoNC,
                                        rem,                                  // → Destinatario
                                        respuestaactual,                      // → Asunto
                                        msg,                                  // → Cuerpo
                                        rutaXml,                              // → Adjunto1 (XML normal)
                                        rutaXmlSRI,                         // → Adjunto2 (XML sri)
                                        rutaPdf,                              // → Adjunto3 (PDF)
                                        "https://correo-api.example/api/Mail/Enviar",  // Server
                                        rutalogo,                             // UrlLogo
                                        "",                                   // CedulaUsuario
                                        "",                                   // NombreComercialEmpresa
                                        "Bradaren"                            // NombreComercialSistema

                                    ).ConfigureAwait(false);
                                    var debugPayload = new
                                    {
                                        ClaveAcceso = claveAcc,
                                        Destinatario = rem,
                                        SeEnvio = seEnvio,
                                        PathXml = rutaXml,
                                        PathPdf = rutaPdf,
                                        PathXmlSri = rutaXmlSRI
                                    };

                                    string jsonDebug = JsonConvert.SerializeObject(debugPayload);

                                }
                                catch (Exception)
                                {
                                    var debugPayload = new
                                    {
                                        ClaveAcceso = claveAcc,
                                        Destinatario = rem,
                                        PathXml = rutaXml,
                                        PathPdf = rutaPdf,
                                        PathXmlSri = rutaXmlSRI
                                    };

                                    string jsonDebug = JsonConvert.SerializeObject(debugPayload);

                                    seEnvio = false;
                                }

                                // The send state is updated only on success. A failed send leaves
                                // the authorized message set at the start of this branch.
                                if (seEnvio)
                                {
                                    validaAutorizacion = "Factura autorizada y enviada";
                                    await new Entidades.Client.Fe().ActualizarEstadoEnvioAsync(claveAcc, 1);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Manejar cualquier error que ocurra dentro del bloque try (sin especificar el tipo de excepción)  
                            LogAuto("REENVIAR_GENERAL", ex);
                        }

                        // These checks read FERespuesta, the pending-query response. No ERR is
                        // written here, so the "AUT" written above is kept.
                        if (FERespuesta.getEstadoComprobante() != "DEVUELTA")
                        {
                            if (FERespuesta.getEstadoComprobante() != "NO AUTORIZADO")
                            {
                                if (FERespuesta.getEstadoComprobante() == "AUTORIZADO")
                                {
                                    await new Entidades.Client.DevolucionFactura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                                }
                                else
                                {
                                    if (FERespuesta.getEstadoComprobante() == "FIRMADO")
                                    {
                                        await new Entidades.Client.DevolucionFactura().ActualizarStatusSRIAsync("FIR", numero_, VariablesGlobales.CodEmpresa);
                                    }

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Manejar cualquier error que ocurra dentro del bloque try (sin especificar el tipo de excepción)  
                        LogAuto("REENVIAR_GENERAL", ex);
                    }

                }
                else
                {
                    try
                    {
                        // BuscarRespuesta starts true. In that case FERespuesta's state is mapped
                        // as DEVUELTA→DEV, ERROR→ERR, NO AUTORIZADO→NOA, AUTORIZADO→FIR's sibling
                        // AUT, and FIRMADO→FIR; any other state writes no status.
                        if (BuscarRespuesta)
                        {
                            if (FERespuesta.getEstadoComprobante() == "DEVUELTA")
                            {
                                await new Entidades.Client.DevolucionFactura().ActualizarStatusSRIAsync("DEV", numero_, VariablesGlobales.CodEmpresa);
                            }
                            else
                            {
                                if (FERespuesta.getEstadoComprobante() == "ERROR")
                                {
                                    await new Entidades.Client.DevolucionFactura().ActualizarStatusSRIAsync("ERR", numero_, VariablesGlobales.CodEmpresa);
                                }
                                else
                                {
                                    if (FERespuesta.getEstadoComprobante() == "NO AUTORIZADO")
                                    {
                                        await new Entidades.Client.DevolucionFactura().ActualizarStatusSRIAsync("NOA", numero_, VariablesGlobales.CodEmpresa);
                                    }
                                    else
                                    {
                                        if (FERespuesta.getEstadoComprobante() == "AUTORIZADO")
                                        {
                                            await new Entidades.Client.DevolucionFactura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                                        }
                                        else
                                        {
                                            if (FERespuesta.getEstadoComprobante() == "FIRMADO")
                                            {
                                                await new Entidades.Client.DevolucionFactura().ActualizarStatusSRIAsync("FIR", numero_, VariablesGlobales.CodEmpresa);
                                            }

                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                // This path uses the response key as given, with no length
                                // fallback. It calls a download overload that takes the full file
                                // path.
                                string ruta_XML = Path.Combine(rutaautorizado + @"\Notas de Crédito\", FERespuesta.getClaveAcceso() + "_sri.xml");
                                if (!File.Exists(ruta_XML))
                                {
                                    Sri_xml sri = new Sri_xml();
                                    await sri.LlamarSriAsync(FERespuesta.getClaveAcceso(), "", ruta_XML);
                                }

                                await Task.Delay(500);
                                XDocument xdoc;
                                using (FileStream fs = new FileStream(ruta_XML, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                {
                                    xdoc = await UiAsyncOperations.RunIoAsync(() => XDocument.Load(fs));
                                }

                                var autorizaciones = from usu in xdoc.Descendants("autorizaciones") select usu;
                                var mensajes = from usu in xdoc.Descendants("mensajes") select usu;
                                var Autorizacion = from x in autorizaciones.Descendants("autorizacion") select (string)x.Element("fechaAutorizacion");
                                var auto1 = from x in autorizaciones.Descendants("autorizacion") select (string)x.Element("estado");
                                foreach (String elemento in Autorizacion)
                                {
                                    try
                                    {
                                        if (elemento.ToString() != "")
                                        {
                                            fechaAutorizacion = elemento.ToString();
                                            // Only a date longer than 10 characters triggers a
                                            // save. That save stores "AUTORIZADO" and passes doc
                                            // as the comprobante identifier.
                                            if (fechaAutorizacion.Length > 10)
                                            {
                                                await GuardaResultadoDoctoAsync(doc, TipoDoc, FERespuesta.getClaveAcceso(), doc, 0, "AUTORIZADO", "", FERespuesta.getNumeroAutorizacion(), documento_, fechaAutorizacion);
                                            }
                                        }
                                    }
                                    catch (Exception exFecha)
                                    {
                                        LogAuto("REENVIAR_GENERAL", exFecha);
                                        fechaAutorizacion = "";
                                    }
                                }
                                foreach (String elemento in auto1)
                                {
                                    try
                                    {
                                        if (elemento.ToString() == "AUTORIZADO")
                                        {
                                            await new Entidades.Client.DevolucionFactura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                                            // The authorized message is set only when nothing set
                                            // it earlier, so an existing text is kept.
                                            if (validaAutorizacion.Length == 0)
                                            {
                                                validaAutorizacion = "Factura autorizada.";
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    { }
                                }
                            }
                            catch (Exception)
                            {
                                fechaAutorizacion = "";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Manejar cualquier error que ocurra dentro del bloque try (sin especificar el tipo de excepción)  
                        LogAuto("REENVIAR_GENERAL", ex);
                    }
                }
            }
            catch (Exception)
            {
            }

            // The outer catch falls through to here. Whatever validaAutorizacion held when the
            // exception occurred is returned.
            return validaAutorizacion;
        }
    }
}
