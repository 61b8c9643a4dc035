/*
 * Submits an electronic remission guide for authorization and returns a status text. Deferred mode
 * returns "DIFERIDO", and a guide not dated today returns a message. Otherwise the guide is built
 * from its stored record and submitted, and the state may be re-read through up to three pending
 * queries. A non-authorized guide is checked against the authorization XML saved on disk, and its
 * signed file is copied to rutapendientes. An authorized guide gets status AUT and a PDF, and is
 * mailed to the client. Exceptions are logged through LogAuto and not rethrown.
 */
using AplicacionContable.Utilidades;
using DorraVio.Respuesta;
using DorraVio.TiposComprobantes;

using GeneraRIDE;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace AplicacionContable.FE.Fe
{
    public partial class AutorizacionUnicoDoc
    {
        /// <summary>
        /// The result is "AUTORIZADO", "Factura autorizada y enviada", "DIFERIDO", the expired-date
        /// message, or "" when authorization is not confirmed or a step fails. documento_ must have
        /// at least 7 characters: characters 0-2 become the establishment and 4-6 the emission
        /// point, so "001-002-000000123" gives "001" and "002". A shorter value throws inside the
        /// try, and the method returns "".
        /// </summary>
        public async System.Threading.Tasks.Task<string> AutorizaGuiaAsync(string doc, int TipoDoc, int ambiente_, int numero_, string documento_, string fecha_)
        {
            // Checked before any other work, so in deferred mode nothing is built, submitted or
            // saved.
            if (await ModoFE_EsDiferidoAsync(VariablesGlobales.CodEmpresa))
                return "DIFERIDO";

            // The incoming ambiente_ argument is discarded, and only the value resolved here
            // reaches the guide builder.
            ambiente_ = await ResolverAmbienteCatalogoEstrictoAsync();

            // Inicializa variable para estado final
            string validaAutorizacion;

            // Every catch below only logs, so this empty value is the result whenever no later
            // step sets it.
            validaAutorizacion = "";
            try
            {
                string serie;
                DorraVio.BraneLia ff = new DorraVio.BraneLia();
                List<Facturacion.ClsConstantes.sDetallesFact> ListaFact = new List<Facturacion.ClsConstantes.sDetallesFact>();
                Facturacion.ClsUtileriasFrm ClsUtileriasFrm = new Facturacion.ClsUtileriasFrm();
                Facturacion.Resultado Resultado = new Facturacion.Resultado();
                Facturacion.ClsConstantes.sDetallesFact detalle = default;
                string sMsg = "";

                DateTime fechaTxt = DateTime.Today;

                // doc must parse as an integer; otherwise Convert.ToInt32 throws and the outer
                // catch returns "".
                Entidades.Client.Remision remTem = await Entidades.Client.Remision.CreateAsync(Convert.ToInt32(doc), VariablesGlobales.CodEmpresa);
                DateTime timeUTC = System.DateTime.Now;

                // Only the date parts are compared, so a guide issued at any hour today passes,
                // and one issued yesterday returns the message without being submitted.
                if (!(DateTime.Today == remTem.fecemis.Date))
                {
                    return "La fecha de emisión caducó";
                }

                // The builder gets today's date, not the stored emission date, and also supplies
                // the consecutive used as serie for the upload.
                var resultadoGuia = await Facturacion.ClsFacturacion.crearGuiaByRefUiAsync(doc, TipoDoc, ambiente_.ToString(), fechaTxt, documento_, null);
                serie = resultadoGuia.Value_psConsec;
                DorraVio.TiposComprobantes.GuiaRemision factura = resultadoGuia.ReturnValue;



                // The state string of this response, and of any re-query below, decides every
                // branch that follows.
                Respuesta respuesta = ff.procesarComprobante(factura, true);
                SubirAlVpsAsync(factura.getClaveAcc(), doc, TipoDoc, serie);

             

                string RespuestaSRI = respuesta.getEstadoComprobante();
                // A returned guide whose first message has identifier 43 is re-read with a pending
                // query built from the same guide data.
                if (RespuestaSRI == "DEVUELTA" && respuesta.getMensajes().ElementAt(0).getIdentificador() == "43")
                { //SI YA SE AUTORIZO

                    ComprobantePendiente cp = new ComprobantePendiente();
                    cp.setConfigCorreo(factura.getConfigCorreo());
                    cp.setConfigAplicacion(factura.getConfigAplicacion());

                    cp.setAmbiente(factura.getAmbiente());
                    cp.setTipoEmision(factura.getTipoEmision());
                    cp.setRuc(factura.getRuc());
                    cp.setCodDoc(factura.getCodDoc());
                    cp.setEstablecimiento(documento_.Substring(0, 3));
                    cp.setPtoEmision(documento_.Substring(4, 3));
                    cp.setSecuencial(factura.getSecuencial());
                    cp.setAlterno(factura.getAlterno());
                    cp.setFechaEmision(factura.getFechaEmision());

                    // respuesta and RespuestaSRI are replaced by the pending query, so the
                    // branches below are chosen by the state of the latest answer.
                    respuesta = ff.procesarComprobantePendiente(cp);
                    RespuestaSRI = respuesta.getEstadoComprobante();
                }
                // This check runs after the block above, so the answer to that re-query can lead
                // here. For example, DEVUELTA/43 can turn into PROCESANDOSE and then ERROR, which
                // gives three pending queries in a row.
                if (RespuestaSRI == "PROCESANDOSE")
                {
                    ComprobantePendiente cp = new ComprobantePendiente();
                    cp.setConfigCorreo(factura.getConfigCorreo());
                    cp.setConfigAplicacion(factura.getConfigAplicacion());

                    cp.setAmbiente(factura.getAmbiente());
                    cp.setTipoEmision(factura.getTipoEmision());
                    cp.setRuc(factura.getRuc());
                    cp.setCodDoc(factura.getCodDoc());
                    cp.setEstablecimiento(documento_.Substring(0, 3));
                    cp.setPtoEmision(documento_.Substring(4, 3));
                    cp.setSecuencial(factura.getSecuencial());
                    cp.setAlterno(factura.getAlterno());
                    cp.setFechaEmision(factura.getFechaEmision());

                    respuesta = ff.procesarComprobantePendiente(cp);
                    RespuestaSRI = respuesta.getEstadoComprobante();

                }

                // An ERROR state gets one more pending query, and whatever that query returns is
                // final.
                if (RespuestaSRI == "ERROR")
                {
                    ComprobantePendiente cp = new ComprobantePendiente();
                    cp.setConfigCorreo(factura.getConfigCorreo());
                    cp.setConfigAplicacion(factura.getConfigAplicacion());

                    cp.setAmbiente(factura.getAmbiente());
                    cp.setTipoEmision(factura.getTipoEmision());
                    cp.setRuc(factura.getRuc());
                    cp.setCodDoc(factura.getCodDoc());
                    cp.setEstablecimiento(documento_.Substring(0, 3));
                    cp.setPtoEmision(documento_.Substring(4, 3));
                    cp.setSecuencial(factura.getSecuencial());
                    cp.setAlterno(factura.getAlterno());
                    cp.setFechaEmision(factura.getFechaEmision());

                    respuesta = ff.procesarComprobantePendiente(cp);
                    RespuestaSRI = respuesta.getEstadoComprobante();
                }

                if (RespuestaSRI != "AUTORIZADO")
                {
                    detalle.sError = sMsg;
                }
                else { detalle.sError = ""; }

                string fechaAutorizacion;
                fechaAutorizacion = "";



                // Without direct authorization, the authorization XML saved under the access key
                // is read to find out whether the guide was authorized after all.
                if (RespuestaSRI != "AUTORIZADO")
                {
                    detalle.sNoDocto = documento_;
                    detalle.sError2 = respuesta.getEstadoComprobante();
                    detalle.sStatus2 = respuesta.getEstadoComprobante();
                    string claveAcceso = "";
                    // A response access key shorter than 49 characters, such as an empty one, is
                    // replaced by the key generated from the guide.
                    if (respuesta.getClaveAcceso().Length < 49)
                    {
                        claveAcceso = factura.claveAcceso();
                    }
                    else { claveAcceso = respuesta.getClaveAcceso(); }
                    // The file is <rutaautorizado>\Guías de Remisión\<clave>_sri.xml, and it is
                    // downloaded only when it is not already on disk.
                    string ruta_XML = Path.Combine(rutaautorizado + "\\Guías de Remisión\\", claveAcceso + "_sri.xml");
                    if (!File.Exists(ruta_XML))
                    {
                        await new Sri_xml().LlamarSriAsync(claveAcceso, rutaautorizado + "\\Guías de Remisión\\", "", "");
                    }

                    // Pauses one second before saving and reading the file, and resumes on the
                    // captured context because of ConfigureAwait(true).
                    await System.Threading.Tasks.Task.Delay(1000).ConfigureAwait(true);
                    try
                    {
                        // Saves the result first with the response's date. The call after this try
                        // saves it again with the date from the file when one is found.
                        await GuardaResultadoDoctoAsync(doc, TipoDoc, claveAcceso, respuesta.getComprobanteID(), 0, respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());
                        GuardaLogSRI(doc.ToString(), TipoDoc, respuesta);
                        string fname = ruta_XML;

                        XDocument objDoc;
                        // FileShare.ReadWrite allows the file to be read while another handle
                        // holds it open for writing. If the file is missing, FileMode.Open throws,
                        // the empty catch skips the extraction, and fechaAutorizacion stays "".
                        using (var fs = new FileStream(fname, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            objDoc = await UiAsyncOperations.RunIoAsync(() => XDocument.Load(fs));
                        }
                        var query = from usu in objDoc.Descendants("autorizaciones")
                                    select usu;
                        var query2 = from msg in objDoc.Descendants("mensajes")
                                     select msg;



                        // Collects fechaAutorizacion and estado from every autorizacion node. An
                        // element that is absent casts to null.
                        var fecha = from x in query.Descendants("autorizacion")
                                    select (string)x.Element("fechaAutorizacion");
                        var estado = from x in query.Descendants("autorizacion")
                                     select (string)x.Element("estado");



                        // The last non-empty date wins. A node without a date throws on ToString,
                        // and the catch resets the date to "", even if an earlier node supplied
                        // one.
                        foreach (var cadena in fecha)
                        {
                            try
                            {
                                if (cadena.ToString() != "")
                                {
                                    fechaAutorizacion = cadena.ToString();
                                }
                            }
                            catch (Exception)
                            {
                                fechaAutorizacion = "";
                            }
                        }

                        // Any node whose state is AUTORIZADO sets the return value. The stored
                        // date and state are updated, and the AUTORIZADO branch below runs, only
                        // when a date was found above.
                        foreach (var aut in estado)
                        {
                            try
                            {

                                if (aut.ToString() == "AUTORIZADO")
                                {
                                    Entidades.Client.Fe fe = new Entidades.Client.Fe();
                                    if (fechaAutorizacion != "") { await fe.ActualizarFechaAu_EstadoAsync(claveAcceso, "AUTORIZADO", fechaAutorizacion); RespuestaSRI = "AUTORIZADO"; }

                                    validaAutorizacion = "AUTORIZADO";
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

                    // Stores the date read from the file when one was found; otherwise it repeats
                    // the response's date.
                    if (fechaAutorizacion != "")
                    {
                        await GuardaResultadoDoctoAsync(doc, TipoDoc, claveAcceso, respuesta.getComprobanteID(), 0, respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, fechaAutorizacion);
                    }
                    else { await GuardaResultadoDoctoAsync(doc, TipoDoc, claveAcceso, respuesta.getComprobanteID(), 0, respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion()); }


                    try
                    {
                        // Copies the signed <clave>_fir.xml to rutapendientes, overwriting any
                        // existing copy and creating the folder if needed. Copy errors are
                        // ignored.
                        string f1 = factura.getClaveAcc() + "_fir.xml";
                        string dire1 = Path.Combine(rutaautorizado + "\\Guías de Remisión\\", f1);
                        if (File.Exists(dire1))
                        {
                            if (!Directory.Exists(rutapendientes)) { Directory.CreateDirectory(rutapendientes); }

                            File.Copy(dire1, Path.Combine(rutapendientes, f1), true);
                        }
                    }
                    catch (Exception)
                    { }

                }

                // Reached on a direct AUTORIZADO answer, or when the saved XML showed
                // authorization with a date. In the second case respuesta still holds the earlier
                // state, so the stored state comes from it.
                if (RespuestaSRI == "AUTORIZADO")
                {
                    try
                    {

                        // A date taken from the saved XML takes precedence over the date in the
                        // response.
                        if (fechaAutorizacion != "")
                        {
                            await GuardaResultadoDoctoAsync(doc, TipoDoc, factura.getClaveAcc(), respuesta.getComprobanteID(), 0, respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, fechaAutorizacion);
                        }
                        else { await GuardaResultadoDoctoAsync(doc, TipoDoc, factura.getClaveAcc(), respuesta.getComprobanteID(), 0, respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion()); }

                        string ruta_XML = "";
                        try
                        {
                            // Status AUT is stored before the PDF and mail steps, so a failure in
                            // those steps leaves the guide marked as authorized.
                            await new Entidades.Client.Remision().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                            validaAutorizacion = "AUTORIZADO";




                            if (fechaAutorizacion == "")
                            {
                                fechaAutorizacion = respuesta.getFechaAutorizacion();
                            }
                            AplicacionContable.Utilidades.SimpleFileCopy sp = new AplicacionContable.Utilidades.SimpleFileCopy();
                            // Builds the PDF only when it is missing, from the guide's own XML.
                            // When the file gave no date, the response's authorization date is
                            // used.
                            if (!File.Exists(rutaautorizado + "\\Guías de Remisión\\" + factura.getClaveAcc() + ".pdf"))
                            {
                                Ridex ride = new Ridex();
                                XmlDocument xm = factura.crearXMLComprobante();
                                if (fechaAutorizacion == "")
                                {
                                    fechaAutorizacion = respuesta.getFechaAutorizacion().ToString();
                                }
                                ride.CrearRide(xm, factura.getClaveAcc(), rutaautorizado + "\\Guías de Remisión\\" + factura.getClaveAcc() + ".pdf", rutalogo, fechaAutorizacion);


                            }
                            string claveAcceso = "";

                            // Espera a que RegeneraPDF complete su ejecución antes de continuar.
                            await RegeneraPDFAsync(rutaautorizado + "\\Guías de Remisión\\", factura.getClaveAcc(), numero_.ToString(), TipoDoc, fechaTxt, claveAcceso);


                            Entidades.Client.Factura facDato = new Entidades.Client.Factura();

                            ruta_XML = await facDato.ObtenerCorreoClienteAsync(Convert.ToInt32(doc), VariablesGlobales.CodEmpresa);
                            Diseno h = new Diseno();
                            bool estado_envio = false;
                            ruta_XML = (ruta_XML ?? "").Trim();
                            if (ruta_XML.Length > 7)
                            {
                                DorraVio.Utiles.ConfigCorreo config = await Facturacion.ClsFacturacion.ObtenCofigCorreoAsync();


                                //asunto y cuerpo del correo
                                claveAcceso = config.getCorreoAsunto();
                                string cuerpo = await GeneraMensaje.crearMensajeCorreoAsync("06", numero_);
                                var clave = factura.getClaveAcc();
                                var rutaXml = Path.Combine(rutaautorizado, "Guías de Remisión", clave + ".xml");
                                var rutaPdf = Path.Combine(rutaautorizado, "Guías de Remisión", clave + ".pdf");
                                string rutaXmlSRI = Path.Combine(rutaautorizado, "Guías de Remisión", clave + "_sri.xml");

                                // The SRI XML is attached only if it exists. When both XML files
                                // exist, the plain XML path is cleared, so only the SRI copy is
                                // sent.
                                if (!System.IO.File.Exists(rutaXmlSRI))
                                {
                                    rutaXmlSRI = "";
                                }
                                if (System.IO.File.Exists(rutaXmlSRI) && System.IO.File.Exists(rutaXml))
                                {
                                    rutaXml = "";
                                }
                                {
                                    try
                                    {
                                        // ConfigureAwait(false) lets the rest of the method
                                        // continue off the captured context.
                                        estado_envio = await EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(config, ruta_XML, claveAcceso, cuerpo, rutaXml, rutaXmlSRI, rutaPdf, "https://correo.example/api/Mail/Enviar", rutalogo, "", "", "Bradaren", null).ConfigureAwait(false);
                                        var envioResultado = Newtonsoft.Json.JsonConvert.SerializeObject(new { Clave = clave, RutaXml = ruta_XML, Estado = estado_envio, RutaXmls = rutaXml, RutaPda = rutaPdf, RutaXmlSri = rutaXmlSRI });
                                    }
                                    catch (Exception)
                                    {


                                        var envioResultado = Newtonsoft.Json.JsonConvert.SerializeObject(new { Clave = clave, RutaXml = ruta_XML, RutaXmls = rutaXml, RutaPda = rutaPdf, RutaXmlSri = rutaXmlSRI });
                                        estado_envio = false;
                                    }

                                    // Only a successful send marks the guide as sent, with value
                                    // 1, and changes the returned text. A failed send leaves
                                    // "AUTORIZADO" as the result.
                                    if (estado_envio == true)
                                    {
                                        validaAutorizacion = "Factura autorizada y enviada";
                                        await new Entidades.Client.Fe().ActualizarEstadoEnvioAsync(clave.ToString(), 1);
                                    }
                                }

                            }

                        }
                        catch (Exception Excepcion)
                        {
                            // Failures in the status, PDF or mail steps are logged here, and the
                            // status mapping below still runs.
                            LogAuto("REENVIAR_GENERAL", Excepcion);
                        }

                        // Maps the response state to the stored status: AUTORIZADO to AUT and
                        // FIRMADO to FIR. DEVUELTA, NO AUTORIZADO and ERROR leave the status as it
                        // was, so the AUT set earlier is kept.
                        if (respuesta.getEstadoComprobante() == "DEVUELTA")
                        {

                        }
                        else
                        {
                            if (respuesta.getEstadoComprobante() == "NO AUTORIZADO")
                            {

                            }

                            else
                            {
                                if (respuesta.getEstadoComprobante() == "AUTORIZADO")
                                {
                                    await new Entidades.Client.Remision().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                                }
                                else
                                {
                                    if (respuesta.getEstadoComprobante() == "FIRMADO")
                                    {
                                        await new Entidades.Client.Remision().ActualizarStatusSRIAsync("FIR", numero_, VariablesGlobales.CodEmpresa);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception Excepcion)
                    {
                        // Failures while saving the result or updating the status are logged, and
                        // validaAutorizacion keeps whatever value it had reached.
                        LogAuto("REENVIAR_GENERAL", Excepcion);
                    }

                }
            }
            catch (Exception e)
            {
                // Logs any failure not caught earlier, including a bad doc or a short documento_.
                // The method then returns the value validaAutorizacion held at that point.
                LogAuto("REENVIAR_GENERAL", e);
            }


            // Retorna el estado final
            return validaAutorizacion;

        }
    }
}
