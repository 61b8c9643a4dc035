/*
 * Issues a purchase settlement electronically and records the outcome. Unless the company works in
 * deferred mode, it builds the document from the stored purchase and submits it through BraneLia.
 * If the state comes back returned, processing, error or empty, it queries the document as pending
 * and then resubmits once. The authorization response file on disk, downloaded when missing, is
 * then read; only that file, not the library state, sets the value that allows the supplier email
 * and the value returned. Results are saved before and after the supplier email, and the
 * purchase's short status code is updated last, all keyed by the access key under rutaautorizado
 * plus "\Liquidacion\".
 */
using Entidades.Client;
using DorraVio;
using GeneraRIDE;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using AplicacionContable.FE.Fe;

namespace AplicacionContable.FE.Fe
{
    public partial class AutorizacionUnicoDoc
    {
        /// <summary>
        /// Returns "DIFERIDO" in deferred mode, or "La fecha de emisión caducó" when the purchase
        /// is not dated today. Otherwise it returns validaAutorizacion: empty unless the response
        /// file shows AUTORIZADO, and "Factura autorizada y enviada" once the supplier email also
        /// succeeds. doc must parse as an integer, because Convert.ToInt32 turns it into the
        /// purchase id.
        /// </summary>
        public async System.Threading.Tasks.Task<string> AutirizarLiquid(string doc, int TipoDoc, int ambiente_, int numero_, string documento_, string fecha_)
        {

            Facturacion.ClsConstantes.sDetallesFact detalleFac = new Facturacion.ClsConstantes.sDetallesFact();
            // Checked before anything else, so in deferred mode nothing is built, submitted or
            // saved.
            if (await ModoFE_EsDiferidoAsync(VariablesGlobales.CodEmpresa))
            {
                return "DIFERIDO";
            }
            // The ambiente_ argument is replaced here; only the catalog value reaches the builder,
            // passed as text.
            ambiente_ = await ResolverAmbienteCatalogoEstrictoAsync();

            string validaAutorizacion = "";
            string secuencial = "";
            BraneLia branelia = new BraneLia();
            List<Facturacion.ClsConstantes.sDetallesFact> lstInformeDetallesFact = new List<Facturacion.ClsConstantes.sDetallesFact>();
            Facturacion.ClsUtileriasFrm udf = new Facturacion.ClsUtileriasFrm();
            Facturacion.Resultado res = new Facturacion.Resultado();
            String sMsg = "";

            DateTime fechaTxt;

            // Today's date serves as the issue date for the builder and later for the PDF
            // regeneration.
            fechaTxt = DateTime.Today;


            Compra rem = await Compra.CreateAsync(Convert.ToInt32(doc), VariablesGlobales.CodEmpresa);
            var _localTime = DateTime.Now;
            // Compares dates only, so a purchase dated yesterday, even at 23:59, gets the expired
            // message and nothing is built.
            if (DateTime.Today == rem.fecemis.Date)
            {

                var pagodato = await Facturacion.ClsFacturacion.crearLiquidacionByRefUiAsync(doc, TipoDoc, ambiente_.ToString(), fechaTxt, documento_);

                // The builder returns the consecutive number beside the document; secuencial is
                // only passed to the upload.
                secuencial = pagodato.Value_psConsec;

                DorraVio.TiposComprobantes.LiquidacionCompra Liquidacion = pagodato.ReturnValue;

                DorraVio.Respuesta.Respuesta respuesta = branelia.procesarComprobante(Liquidacion, true);
                // The upload is started and not awaited, so it runs alongside the rest and any
                // failure in it is not seen here.
                _ = SubirAlVpsAsync(Liquidacion.getClaveAcc(), doc, TipoDoc, secuencial);

                string RespuestaSRI = respuesta.getEstadoComprobante();
                // When BuscarRespuesta is false, none of the steps below run: the document stays
                // submitted, no result is saved and the method returns an empty string.
                if (BuscarRespuesta)
                {

                    // These four states count as not final; any other state, such as AUTORIZADO or
                    // NO AUTORIZADO, skips the pending query.
                    if ((RespuestaSRI == "DEVUELTA" || RespuestaSRI == "PROCESANDOSE" || RespuestaSRI == "ERROR" || RespuestaSRI == ""))
                    {



                        await System.Threading.Tasks.Task.Delay(500);
                        DorraVio.TiposComprobantes.ComprobantePendiente pendiente = new DorraVio.TiposComprobantes.ComprobantePendiente();
                        pendiente.setConfigCorreo(Liquidacion.getConfigCorreo());
                        pendiente.setConfigAplicacion(Liquidacion.getConfigAplicacion());
                        pendiente.setAmbiente(Liquidacion.getAmbiente());
                        pendiente.setTipoEmision(Liquidacion.getTipoEmision());
                        pendiente.setRuc(Liquidacion.getRuc());
                        pendiente.setCodDoc(Liquidacion.getCodDoc());
                        // documento_ is read by fixed positions: characters 0–2 give the
                        // establishment and 4–6 the emission point, so "001-002-000000123" gives
                        // "001" and "002". A value shorter than seven characters makes Substring
                        // throw.
                        pendiente.setEstablecimiento(documento_.Substring(0, 3));
                        pendiente.setPtoEmision(documento_.Substring(4, 3));
                        pendiente.setSecuencial(Liquidacion.getSecuencial());
                        pendiente.setAlterno(Liquidacion.getAlterno());
                        pendiente.setFechaEmision(Liquidacion.getFechaEmision());

                        respuesta = branelia.procesarComprobantePendiente(pendiente);
                        RespuestaSRI = respuesta.getEstadoComprobante();
                    }

                    // The resubmission below goes through this separate BraneLia instance.
                    var f = new BraneLia();

                    string respuestaFINAL = "";
                    if (RespuestaSRI == "DEVUELTA" || RespuestaSRI == "PROCESANDOSE" || RespuestaSRI == "ERROR" || RespuestaSRI == "")
                    {
                        // The retry answer updates RespuestaSRI; an authorized one also replaces
                        // respuesta, so everything stored below reads it.
                        DorraVio.Respuesta.Respuesta respuestaReintento = f.procesarComprobante(Liquidacion, true);
                        if (respuestaReintento.getEstadoComprobante() == "AUTORIZADO")
                            respuesta = respuestaReintento;
                        RespuestaSRI = respuestaReintento.getEstadoComprobante();
                        // Two messages with identifiers 1 and 2 and texts A and B give "1-A |
                        // 2-B". The value stays empty when no resubmission ran, and it is used
                        // only in the failure email.
                        respuestaFINAL = string.Join(" | ", respuestaReintento.getMensajes().Select(m => (m.getIdentificador() + "-" + m.getMensaje())));
                    }

                    
                    // Decided on the library state alone; the response file has not been read yet.
                    if (RespuestaSRI != "AUTORIZADO")
                    {
                        try
                        {
                            // Waits up to twice for the signed file to become stable, pausing 500
                            // ms after each failed check. The outcome is not used afterwards, and
                            // any exception is ignored.
                            string firmado = (rutaautorizado + "\\Liquidacion\\" + respuesta.getClaveAcceso() + "_fir.xml");
                            if (File.Exists(firmado))
                            {
                                if (!await EsperarArchivoEstableAsync(firmado))
                                {
                                    // 2do intento con más margen (archivo muy grande / Defender)
                                    await System.Threading.Tasks.Task.Delay(500);
                                }
                                if (!await EsperarArchivoEstableAsync(firmado))
                                {
                                    await System.Threading.Tasks.Task.Delay(500);
                                }
                            }
                        }
                        catch (Exception e)
                        {

                        }
                        // Tarea para enviar Falla
                        try
                        {
                            // Only the mail configuration lookup is awaited, so the catch covers
                            // that lookup; the send itself is started and not waited on.
                            _ = EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(await Facturacion.ClsFacturacion.ObtenCofigCorreoAsync(), EmailNotifFallasFE, VariablesGlobales.NombreEmpresa + " Documento no autorizado",
                                "Liquidacion devuelta respuesta Anterior: VACIO " + respuesta.getClaveAcceso().ToString()
                                + ". Respuesta Final..:" + respuestaFINAL,
                                "",
                                "",
                                "",
                                "https://correo.example/api/Mail/Enviar");
                        }
                        catch (Exception e)
                        {

                        }
                    }
                    detalleFac.sStatus = respuesta.getEstadoComprobante();
                    foreach (var n in respuesta.getMensajes())
                    {
                        // Messages are appended with no separator between them: "A x" followed by
                        // "B y" becomes "A xB y".
                        sMsg = (sMsg + (n.getMensaje() + " " + n.getInformacionAdicional()));
                    }

                    detalleFac.sError = sMsg;
                    // The library's email-sent flag is stored as 0 or 1, and a confirmed supplier
                    // email also sets it; the first save below always writes 0 and the final save
                    // writes this value.
                    int bEnviado = ((respuesta.getCorreoEnviado() == false) ? 0 : 1);

                    string claveAcceso = respuesta.getClaveAcceso();

                    string fechaAutorizacion = "";

                    // Path.Combine gets one already joined string, so it returns that string as it
                    // is.
                    string ruta_XML = Path.Combine(rutaautorizado + "\\Liquidacion\\" + claveAcceso + "_sri.xml");
                    if (!File.Exists(ruta_XML))
                    {
                        //iniciar desde error de conexion            
                        Sri_xml xml = new Sri_xml();
                        // Downloads the response into the same folder when it is missing, so the
                        // read below can find it.
                        await xml.LlamarSriAsync(claveAcceso, (rutaautorizado + "\\Liquidacion\\"), "", "");
                    }

                    await System.Threading.Tasks.Task.Delay(1000).ConfigureAwait(true); // Corrigiendo no existe el archivo XML cuando se autoriza 


                    try
                    {
                        // The first save always records a sent flag of 0, before any email is
                        // tried. If it throws, the log and the file reading below are skipped by
                        // the outer catch.
                        await GuardaResultadoDoctoAsync(doc, TipoDoc, claveAcceso, respuesta.getComprobanteID(),
                           0, respuesta.getEstadoComprobante(), sMsg,
                            respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());
                        GuardaLogSRI(doc, TipoDoc, respuesta);

                        // cambiar fecha de autorizacion
                        XDocument ar_estado;
                        // FileShare.ReadWrite lets the file be read while another handle has it
                        // open for writing. A file that is still missing makes this constructor
                        // throw, and the outer catch then skips the rest of the block silently.
                        using (var fs = new FileStream(ruta_XML, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            // The load is awaited inside the using block, so the stream is not
                            // disposed before reading ends.
                            ar_estado = await UiAsyncOperations.RunIoAsync(() => XDocument.Load(fs));
                        }

                        var xmlautorizados = from usu in ar_estado.Descendants("autorizaciones") select usu;
                        var xmlmensajes = from usu in ar_estado.Descendants("mensajes") select usu;
                        // Both queries walk every autorizacion element under any autorizaciones
                        // element, one for its date and one for its state.
                        var xmlestado = from x in xmlautorizados.Descendants("autorizacion")
                                        select (string)x.Element("fechaAutorizacion");
                        var xmlestado2 = from x in xmlautorizados.Descendants("autorizacion")
                                         select (string)x.Element("estado");

                        // The last non-empty date wins. A missing fechaAutorizacion element yields
                        // null, so m.ToString() throws and the catch resets the date; a later
                        // element without a date therefore clears a date found earlier.
                        foreach (string m in xmlestado)
                        {
                            try
                            {
                                if (m.ToString() != "")
                                {
                                    fechaAutorizacion = m.ToString();
                                }
                            }
                            catch (Exception e)
                            {
                                fechaAutorizacion = "";
                            }
                        }
                        foreach (string mn in xmlestado2)
                        {
                            try
                            {
                                // Any element with estado AUTORIZADO sets validaAutorizacion, even
                                // when the library state differs. The stored date is updated only
                                // when a date was found, using the value gathered from all
                                // elements.
                                if (mn.ToString() == "AUTORIZADO")
                                {
                                    Entidades.Client.Fe cd = new Entidades.Client.Fe();
                                    if (fechaAutorizacion != "")
                                    {
                                        await cd.ActualizarFechaAu_EstadoAsync(claveAcceso, "AUTORIZADO", fechaAutorizacion);
                                    }

                                    validaAutorizacion = "AUTORIZADO";
                                }
                            }
                            catch (Exception e)
                            {
                            }
                        }
                    }
                    catch (Exception e)
                    {

                    }

                    // Uses the library state, so a document that the file confirms but the library
                    // did not still leaves a copy in pendientes. overwrite replaces an earlier
                    // copy.
                    if (RespuestaSRI != "AUTORIZADO")
                    {
                        // En caso de que el documento este NO AUTORIZADO dejamos una copia del xml firmado en pendientes para un nuevo intento
                        try
                        {
                            string fileXmlfirmado = Liquidacion.getClaveAcc() + "_fir.xml";
                            string firmadoOrigen = Path.Combine(rutaautorizado + "\\Liquidacion\\", fileXmlfirmado);
                            if (File.Exists(firmadoOrigen))
                            {
                                if (!Directory.Exists(rutapendientes)) Directory.CreateDirectory(rutapendientes);
                                File.Copy(firmadoOrigen, Path.Combine(rutapendientes, fileXmlfirmado), overwrite: true);

                            }
                        }
                        catch (Exception e)
                        {
                        }

                    }


                    // RIDE                
                    if (!File.Exists(rutaautorizado + "\\Liquidacion\\" + Liquidacion.getClaveAcc() + ".pdf"))
                    {
                       // The RIDE is built only when no PDF exists yet. It uses the XML rebuilt
                       // from Liquidacion and the authorization date, or an empty string when that
                       // date is null.
                       GeneraRIDE.Ridex generaride = new GeneraRIDE.Ridex();
                        XmlDocument xml = Liquidacion.crearXMLComprobante();
                            generaride.CrearRide(xml,
                                Liquidacion.getClaveAcc(),
                                rutaautorizado + "\\Liquidacion\\" + Liquidacion.getClaveAcc() + ".pdf",
                                rutalogo,
                                (respuesta.getFechaAutorizacion()==null?"": respuesta.getFechaAutorizacion().ToString()));

                    }

                    string ruta2 = "";
                    // Runs every time, after the RIDE step, with numero_, today's date and an
                    // empty ruta2.
                    await RegeneraPDFAsync(rutaautorizado + "\\Liquidacion\\", Liquidacion.getClaveAcc(), numero_.ToString(), TipoDoc, fechaTxt.Date, ruta2);

                    //Envio automatico al proveedor
                    string destinatarios = await new Factura().ObtenerCorreoProveedorAsync(rem.codproveedor, VariablesGlobales.CodEmpresa);
                    if (destinatarios.Length > 7)
                    {
                        // Requires authorization confirmed by the response file, not only by the
                        // library state.
                        if (validaAutorizacion == "AUTORIZADO")
                        {
                            DorraVio.Utiles.ConfigCorreo configuracionCorreo = await Facturacion.ClsFacturacion.ObtenCofigCorreoAsync();
                            var asunto = configuracionCorreo.getCorreoAsunto();
                            string nameFic = Liquidacion.getClaveAcc();
                            string mensaje = await GeneraMensaje.crearMensajeCorreoAsync("03", numero_);
                            string rutarchivoxml = Path.Combine(rutaautorizado, "Liquidacion", $"{nameFic}.xml");
                            string rutarchivoxmlSRI = Path.Combine(rutaautorizado, "Liquidacion", $"{nameFic}_sri.xml");
                            string rutarchivopdf = Path.Combine(rutaautorizado, "Liquidacion", $"{nameFic}.pdf");

                            // A missing response file is sent as an empty attachment path; the
                            // .xml and .pdf paths are passed even if absent.
                            if (!File.Exists(rutarchivoxmlSRI))
                            {
                                rutarchivoxmlSRI = "";
                            }
                            bool pEnvioOk = false;
                            try
                            {
                                // Exceptions from the helper count as a failed send, which leaves
                                // the flags and the returned text unchanged.
                                pEnvioOk = await EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(configuracionCorreo, destinatarios, asunto, mensaje, rutarchivoxml, rutarchivoxmlSRI, rutarchivopdf, "https://correo.example/api/Mail/Enviar", rutalogo);

                            }
                            catch (Exception ex)
                            {
                                pEnvioOk = false;
                            }


                            if (pEnvioOk)
                            {
                                // This text is what the caller receives, and because it is not
                                // empty it also sends the switch below to the AUTORIZADO case.
                                validaAutorizacion = "Factura autorizada y enviada";
                                await new Entidades.Client.Fe().ActualizarEstadoEnvioAsync(nameFic, 1);
                                bEnviado = 1;
                            }
                        }
                    }


                    // The second save writes the same values as the first, except for the final
                    // sent flag.
                    await GuardaResultadoDoctoAsync(doc.ToString(), TipoDoc, respuesta.getClaveAcceso(), respuesta.getComprobanteID(),
                        bEnviado, respuesta.getEstadoComprobante(), sMsg,
                        respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());


                    // Maps the library state to the short code stored on the purchase: DEV, ERR or
                    // NOA; "AUTORIZADO", by the library or by the response file, leaves the stored
                    // code unchanged.
                    switch (validaAutorizacion == "" ? respuesta.getEstadoComprobante() : "AUTORIZADO")
                    {
                        case "AUTORIZADO":                            
                            break;

                        case "DEVUELTA":
                            await new Compra().ActualizarStatusSRIAsync("DEV", respuesta.getClaveAcceso(), VariablesGlobales.CodEmpresa);
                            break;
                        case "ERROR":
                            await new Compra().ActualizarStatusSRIAsync("ERR", respuesta.getClaveAcceso(), VariablesGlobales.CodEmpresa);
                            break;

                        case "NO AUTORIZADO":
                            await new Compra().ActualizarStatusSRIAsync("NOA", respuesta.getClaveAcceso(), VariablesGlobales.CodEmpresa);
                            break;

                        default:
                            // Only FIRMADO writes FIR here; PROCESANDOSE, an empty state or any
                            // other value leaves the stored code as it was.
                            if (respuesta.getEstadoComprobante() != "AUTORIZADO")
                            {
                                Compra lv_Envio = new Compra();

                                if (respuesta.getEstadoComprobante() != "AUTORIZADO")
                                {
                                    if (respuesta.getEstadoComprobante() == "FIRMADO") await lv_Envio.ActualizarStatusSRIAsync("FIR", respuesta.getClaveAcceso(), VariablesGlobales.CodEmpresa);
                                }
                            }
                            break;
                    }

                    // Depends on the library's own email flag, separate from the supplier email
                    // above; it updates the record by the response's access key.
                    if (respuesta.getCorreoEnviado())
                    {

                        await new Entidades.Client.Fe().ActualizarEstadoEnvioAsync(respuesta.getClaveAcceso(), 1);
                    }

                }

                return validaAutorizacion;
            }
            return "La fecha de emisión caducó";

        }




    }
}
