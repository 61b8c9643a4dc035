/*
 * Authorizes one remittance guide with the SRI, then records, files and mails the result.
 * AutorizaGuia builds the guide through ClsFacturacion and sends it with
 * BraneLia.procesarComprobante. It resends it as a pending document when the answer is DEVUELTA
 * with identifier 43, PROCESANDOSE or ERROR. While the guide is still not authorized, it fetches
 * the SRI's XML, reads its authorizacion entries and may promote the result to AUTORIZADO. An
 * authorized guide gets status AUT, a RIDE PDF, a regenerated PDF and an e-mail to the customer
 * when an address is on file.
 */
using AplicacionContable.Utilidades;
using Entidades.Client;
using DorraVio;
using DorraVio.Respuesta;
using DorraVio.TiposComprobantes;
using DorraVio.Utiles;
using Facturacion;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace AplicacionContable.FE.Fe
{
    public partial class AutorizacionUnicoDoc
    {
        /// <summary>
        /// Autoriza una guía de remisión ante el SRI y genera los archivos autorizados.
        /// </summary>
        /// <param name="doc">Número de la guía de remisión</param>
        /// <param name="TipoDoc">Tipo de documento</param>
        public async Task<string> AutorizaGuia(string doc, int TipoDoc, int ambiente_, int numero_, string documento_, string fecha_)
        {
            // Filled below with the error text, document number and service status; the method
            // returns only validaAutorizacion, not this struct.
            Facturacion.ClsConstantes.sDetallesFact objDetalles = new Facturacion.ClsConstantes.sDetallesFact();
            // In deferred mode the method returns the marker DIFERIDO before touching the guide,
            // so callers must tell it apart from the empty or AUTORIZADO results returned further
            // down.
            if (await ModoFE_EsDiferidoAsync(VariablesGlobales.CodEmpresa)) { return "DIFERIDO"; }
            // The ambiente_ argument is overwritten here, so the caller's value is not used.
            // validaAutorizacion stays empty until a later step confirms authorization, and it is
            // what the method returns, also after a caught exception.
            ambiente_ = await ResolverAmbienteCatalogoEstrictoAsync(); string validaAutorizacion = "";
            try
            {
                string sConsecutivo_ = "";
                BraneLia branelia = new BraneLia();
                List<ClsConstantes.sDetallesFact> lstDetalles = new List<ClsConstantes.sDetallesFact>();
                ClsUtileriasFrm objUtiles = new ClsUtileriasFrm();
                Resultado objResultado = new Resultado();
                string sMsg = "";
                DateTime fechaTxt = DateTime.Today;
                // doc must parse as an integer; otherwise Convert.ToInt32 throws, the outer catch
                // logs it and the method returns an empty string.
                Remision fact = await Remision.CreateAsync(Convert.ToInt32(doc), VariablesGlobales.CodEmpresa);
                DateTime dDateTime = DateTime.Now;
                // Only a guide issued today can be sent: a guide whose fecemis is yesterday
                // returns the expiry message here, without any call to the service.
                if (DateTime.Today != fact.fecemis.Date)
                {
                    return "La fecha de emisión caducó";
                }

                DorraVio.TiposComprobantes.GuiaRemision guiaRemision = null;
                // fechaTxt is today's date; the result carries both the built guide and the
                // consecutive number that the upload below needs.
                Facturacion.ClsFacturacion.CrearGuiaByRefResult resultadoGuia = await ClsFacturacion.crearGuiaByRefUiAsync(doc, TipoDoc, ambiente_.ToString(), fechaTxt, documento_, null);
                sConsecutivo_ = resultadoGuia.Value_psConsec;
                guiaRemision = resultadoGuia.ReturnValue;
                Respuesta objRespuesta = branelia.procesarComprobante(guiaRemision, true);
                // The upload is started but not awaited, so it runs alongside the authorization
                // and its outcome does not change the returned value.
                _ = SubirAlVpsAsync(guiaRemision.getClaveAcc(), doc, TipoDoc, sConsecutivo_);

                // The states handled below are DEVUELTA, PROCESANDOSE, ERROR and AUTORIZADO; any
                // other state goes straight to the not-authorized path.
                string RespuestaSRI = objRespuesta.getEstadoComprobante();


                // A DEVUELTA answer is resent only when its first message has identifier 43; any
                // other DEVUELTA answer takes the not-authorized path.
                if (RespuestaSRI == "DEVUELTA" && objRespuesta.getMensajes().ElementAt(0).getIdentificador() == "43")
                {
                    // The pending request copies configuration, RUC, document code, sequence and
                    // date from the guide. Establishment and emission point are cut from
                    // documento_, which must be at least 7 characters: 001-002-000000123 gives 001
                    // and 002.
                    DorraVio.TiposComprobantes.ComprobantePendiente pendienteDevuelta = new DorraVio.TiposComprobantes.ComprobantePendiente();

                    pendienteDevuelta.setConfigCorreo(guiaRemision.getConfigCorreo());
                    pendienteDevuelta.setConfigAplicacion(guiaRemision.getConfigAplicacion());
                    pendienteDevuelta.setAmbiente(guiaRemision.getAmbiente());
                    pendienteDevuelta.setTipoEmision(guiaRemision.getTipoEmision());
                    pendienteDevuelta.setRuc(guiaRemision.getRuc());
                    pendienteDevuelta.setCodDoc(guiaRemision.getCodDoc());
                    pendienteDevuelta.setEstablecimiento(documento_.Substring(0, 3));
                    pendienteDevuelta.setPtoEmision(documento_.Substring(4, 3));
                    pendienteDevuelta.setSecuencial(guiaRemision.getSecuencial());
                    pendienteDevuelta.setAlterno(guiaRemision.getAlterno());
                    pendienteDevuelta.setFechaEmision(guiaRemision.getFechaEmision());

                    objRespuesta = branelia.procesarComprobantePendiente(pendienteDevuelta);
                    RespuestaSRI = objRespuesta.getEstadoComprobante();
                }

                // RespuestaSRI is refreshed after each pending retry, so this check and those
                // below use the status of the latest answer held in objRespuesta.
                if (RespuestaSRI == "PROCESANDOSE")
                {
                    // Built the same way as the request above. Because the state was refreshed, a
                    // DEVUELTA 43 resend that comes back PROCESANDOSE is sent once more here.
                    DorraVio.TiposComprobantes.ComprobantePendiente pendienteProcesandose = new DorraVio.TiposComprobantes.ComprobantePendiente();

                    pendienteProcesandose.setConfigCorreo(guiaRemision.getConfigCorreo());
                    pendienteProcesandose.setConfigAplicacion(guiaRemision.getConfigAplicacion());
                    pendienteProcesandose.setAmbiente(guiaRemision.getAmbiente());
                    pendienteProcesandose.setTipoEmision(guiaRemision.getTipoEmision());
                    pendienteProcesandose.setRuc(guiaRemision.getRuc());
                    pendienteProcesandose.setCodDoc(guiaRemision.getCodDoc());
                    pendienteProcesandose.setEstablecimiento(documento_.Substring(0, 3));
                    pendienteProcesandose.setPtoEmision(documento_.Substring(4, 3));
                    pendienteProcesandose.setSecuencial(guiaRemision.getSecuencial());
                    pendienteProcesandose.setAlterno(guiaRemision.getAlterno());
                    pendienteProcesandose.setFechaEmision(guiaRemision.getFechaEmision());

                    objRespuesta = branelia.procesarComprobantePendiente(pendienteProcesandose);
                    RespuestaSRI = objRespuesta.getEstadoComprobante();
                }
                if (RespuestaSRI == "ERROR")
                {
                    // A third pending resend, for ERROR. Each state gets at most one resend, so
                    // one run makes up to three pending calls, in the order DEVUELTA,
                    // PROCESANDOSE, ERROR.
                    DorraVio.TiposComprobantes.ComprobantePendiente pendienteError = new DorraVio.TiposComprobantes.ComprobantePendiente();

                    pendienteError.setConfigCorreo(guiaRemision.getConfigCorreo());
                    pendienteError.setConfigAplicacion(guiaRemision.getConfigAplicacion());
                    pendienteError.setAmbiente(guiaRemision.getAmbiente());
                    pendienteError.setTipoEmision(guiaRemision.getTipoEmision());
                    pendienteError.setRuc(guiaRemision.getRuc());
                    pendienteError.setCodDoc(guiaRemision.getCodDoc());
                    pendienteError.setEstablecimiento(documento_.Substring(0, 3));
                    pendienteError.setPtoEmision(documento_.Substring(4, 3));
                    pendienteError.setSecuencial(guiaRemision.getSecuencial());
                    pendienteError.setAlterno(guiaRemision.getAlterno());
                    pendienteError.setFechaEmision(guiaRemision.getFechaEmision());

                    objRespuesta = branelia.procesarComprobantePendiente(pendienteError);
                    RespuestaSRI = objRespuesta.getEstadoComprobante();
                }

                // sMsg is still empty at this point, so sError ends up empty in both branches.
                if (RespuestaSRI != "AUTORIZADO")
                {
                    objDetalles.sError = sMsg;
                }
                else
                {
                    objDetalles.sError = "";
                }
                string fechaAutorizacion = "";
                if (RespuestaSRI != "AUTORIZADO")
                {
                    // The status fields take the service's own state, not RespuestaSRI, which the
                    // XML check below may still change.
                    objDetalles.sNoDocto = documento_;
                    objDetalles.sError2 = objRespuesta.getEstadoComprobante();
                    objDetalles.sStatus2 = objRespuesta.getEstadoComprobante();
                    
                    string claveAcceso = string.Empty;
                    // A key from the answer shorter than 49 characters is replaced by the guide's
                    // own key; an empty key returned by a failed call therefore falls back to
                    // guiaRemision.claveAcceso().
                    if (objRespuesta.getClaveAcceso().Length < 49)
                    {
                        claveAcceso = guiaRemision.claveAcceso();
                    }
                    else
                    {
                        claveAcceso = objRespuesta.getClaveAcceso();
                    }
                    // The SRI's copy is kept as <key>_sri.xml in the Guías de Remisión folder;
                    // LlamarSriAsync is asked for it only when that file is not already on disk.
                    string ruta = rutaautorizado + "\\Guías de Remisión\\"+ claveAcceso + "_sri.xml";
                    string ruta_XML = Path.Combine(ruta);
                    if (!File.Exists(ruta_XML)) {
                        await new Sri_xml().LlamarSriAsync(claveAcceso, rutaautorizado + "\\Guías de Remisión\\", "", "");
                    }
                    
                    // Waits one second before the file is read; ConfigureAwait(true) keeps the
                    // rest of the method on the captured context.
                    await Task.Delay(1000).ConfigureAwait(true);  



                    try
                    {
                        // This first save uses the chosen access key. The saves after this block
                        // use the same chosen key.
                        await GuardaResultadoDoctoAsync(doc, TipoDoc, claveAcceso, objRespuesta.getComprobanteID(), 0, objRespuesta.getEstadoComprobante(), sMsg, objRespuesta.getNumeroAutorizacion(), documento_, objRespuesta.getFechaAutorizacion());
                        GuardaLogSRI(doc, TipoDoc, objRespuesta);
                       

                        XDocument xmlA;
                        // FileShare.ReadWrite lets the file open while another handle may still
                        // have it open. If the file was never fetched, FileMode.Open throws, the
                        // outer catch skips the whole XML check and fechaAutorizacion stays empty.
                        using (var fs = new FileStream(ruta_XML, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            xmlA = await UiAsyncOperations.RunIoAsync(() => XDocument.Load(fs));
                        }
                        // The queries are deferred and only run in the loops below, one pass over
                        // all autorizacion elements for dates and one for states.
                        var query = from usu in xmlA.Descendants("autorizaciones")
                                    select usu;
                        var queryMens = from usu in xmlA.Descendants("mensajes")
                                        select usu;
                        var lstFechaA = from x in query.Descendants("autorizacion")
                                        select (string)x.Element("fechaAutorizacion");
                        var lstEstadoA = from x in query.Descendants("autorizacion")
                                         select (string)x.Element("estado");
                        // With several entries holding dates A then B, fechaAutorizacion ends as
                        // B. An entry without fechaAutorizacion gives null, item.ToString() then
                        // throws, and the catch resets the date to empty.
                        foreach (string item in lstFechaA)
                        {
                            try
                            {
                                if (item.ToString() != "")
                                {
                                    fechaAutorizacion = item.ToString();
                                }
                            }
                            catch (Exception e)
                            {
                                fechaAutorizacion = "";
                            }
                        }

                        foreach (string item in lstEstadoA)
                        {
                            try
                            {
                                // Any entry with status AUTORIZADO sets the result. The stored
                                // date and status are only updated, and the AUTORIZADO branch
                                // below only runs, when a date was found.
                                if (item.ToString() == "AUTORIZADO")
                                {
                                    Entidades.Client.Fe fe = new Entidades.Client.Fe();
                                    if (fechaAutorizacion != "")
                                    {
                                        await fe.ActualizarFechaAu_EstadoAsync(claveAcceso, "AUTORIZADO", fechaAutorizacion);
                                        RespuestaSRI = "AUTORIZADO";
                                    }
                                    validaAutorizacion = "AUTORIZADO";
                                }
                                
                            }
                            catch (Exception e) { }
                        }
                    }
                    catch (Exception e) { }

                    // This save replaces the service's date with the date read from the SRI's XML
                    // when one was found; otherwise it repeats the service's date.
                    if (fechaAutorizacion != "")
                    {
                        await GuardaResultadoDoctoAsync(doc, TipoDoc, claveAcceso, objRespuesta.getComprobanteID(), 0, objRespuesta.getEstadoComprobante(), sMsg, objRespuesta.getNumeroAutorizacion(), documento_, fechaAutorizacion);
                    }
                    else
                    {
                        await GuardaResultadoDoctoAsync(doc, TipoDoc, claveAcceso, objRespuesta.getComprobanteID(), 0, objRespuesta.getEstadoComprobante(), sMsg, objRespuesta.getNumeroAutorizacion(), documento_, objRespuesta.getFechaAutorizacion());
                    }

                    try
                    {
                        // The signed copy <key>_fir.xml is copied into the pending folder,
                        // overwriting any earlier copy; the folder is created first if it does not
                        // exist. Any failure here is ignored.
                        string name = guiaRemision.getClaveAcc() + "_fir.xml";
                        string sourceFile = Path.Combine(rutaautorizado + "\\Guías de Remisión\\", name);
                        if (File.Exists(sourceFile))
                        {
                            if (!Directory.Exists(rutapendientes))
                            {
                                Directory.CreateDirectory(rutapendientes);
                            }
                            File.Copy(sourceFile, Path.Combine(rutapendientes, name), true);
                        }
                    }
                    catch (Exception e)
                    {

                    }

                }
                // Reached when the service answered AUTORIZADO, or when the XML check above set
                // RespuestaSRI because it found an authorized entry with a date.
                if (RespuestaSRI == "AUTORIZADO")
                {
                    try
                    {
                        if (fechaAutorizacion != "")
                        {
                            // These saves use the guide's own key, not the key chosen above, and
                            // prefer the date from the XML when there is one.
                            await GuardaResultadoDoctoAsync(doc, TipoDoc, guiaRemision.getClaveAcc(), objRespuesta.getComprobanteID(), 0, objRespuesta.getEstadoComprobante(), sMsg, objRespuesta.getNumeroAutorizacion(), documento_, fechaAutorizacion);
                        }
                        else
                        {
                            await GuardaResultadoDoctoAsync(doc, TipoDoc, guiaRemision.getClaveAcc(), objRespuesta.getComprobanteID(), 0, objRespuesta.getEstadoComprobante(), sMsg, objRespuesta.getNumeroAutorizacion(), documento_, objRespuesta.getFechaAutorizacion());
                        }
                        string ruta_XML = "";
                        try {
                            Remision entFact = new Remision();
                            // Status AUT is stored against numero_, not doc; both must refer to
                            // the same guide.
                            await entFact.ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                            validaAutorizacion = "AUTORIZADO";

                            
                            // Falls back to the service's date when the XML gave none, so the RIDE
                            // and the regenerated PDF get a date.
                            if (fechaAutorizacion == "")
                            {
                                fechaAutorizacion = objRespuesta.getFechaAutorizacion();
                            }

                            AplicacionContable.Utilidades.SimpleFileCopy osfc = new AplicacionContable.Utilidades.SimpleFileCopy();
                            
                            // Generar RIDE si no existe
                            if (!File.Exists(rutaautorizado + "\\Guías de Remisión\\" + guiaRemision.getClaveAcc() + ".pdf"))
                            {
                                // The RIDE is built from a freshly generated XML of the guide plus
                                // the logo and authorization date; an existing PDF is left in
                                // place.
                                GeneraRIDE.Ridex rid = new GeneraRIDE.Ridex();
                                XmlDocument xmlComp = guiaRemision.crearXMLComprobante();
                                if (fechaAutorizacion == "")
                                {
                                    fechaAutorizacion = objRespuesta.getFechaAutorizacion().ToString();
                                }
                                rid.CrearRide(xmlComp, guiaRemision.getClaveAcc(),rutaautorizado + "\\Guías de Remisión\\" + guiaRemision.getClaveAcc() + ".pdf", rutalogo, fechaAutorizacion);
                            }
                            string nada = "";

                            // Called whether or not the RIDE was just created, with numero_ as
                            // text and an empty last argument.
                            await RegeneraPDFAsync(rutaautorizado + "\\Guías de Remisión\\", guiaRemision.getClaveAcc(), numero_.ToString(), TipoDoc, fechaTxt,  nada);

                            Entidades.Client.Factura ofe = new Entidades.Client.Factura();
                            // ruta_XML holds the customer's e-mail address here, not a path; it is
                            // the recipient passed to the mail API below.
                            ruta_XML = await ofe.ObtenerCorreoClienteAsync(Convert.ToInt32(doc), VariablesGlobales.CodEmpresa);
                            AplicacionContable.Utilidades.Diseno od = new AplicacionContable.Utilidades.Diseno();
                            bool correoEnviado = false;
                            
                            
                            ruta_XML = (ruta_XML ?? "").Trim();
                            // An address of seven characters or fewer, including a null one, which
                            // becomes empty above, skips mailing and leaves the result as
                            // AUTORIZADO.
                            if (ruta_XML.Length > 7)
                            {

                                ConfigCorreo objConfigCorreo = await ClsFacturacion.ObtenCofigCorreoAsync();
                                string asunto = objConfigCorreo.getCorreoAsunto();
                                string mensaje = await GeneraMensaje.crearMensajeCorreoAsync("06", numero_);
                                string clave = guiaRemision.getClaveAcc();
                                string dir = rutaautorizado;
                                string rutaXml = Path.Combine(dir, "Guías de Remisión", clave + ".xml");
                                string rutaPdf = Path.Combine(dir, "Guías de Remisión", clave + ".pdf");
                                string rutaXmlSRI = Path.Combine(dir, "Guías de Remisión", clave + "_sri.xml");

                                // A missing SRI copy has its attachment path blanked, so only the
                                // files that exist are attached.
                                if (!File.Exists(rutaXmlSRI))
                                {
                                    rutaXmlSRI = "";
                                }

                                // When both the SRI copy and the plain XML exist, the plain XML
                                // path is blanked, so only one XML is attached; the PDF path is
                                // always passed.
                                if (File.Exists(rutaXmlSRI) && File.Exists(rutaXml))
                                {
                                    rutaXml = "";
                                }

                                try
                                {
                                    // Awaited with ConfigureAwait(false), so the steps after it
                                    // may run off the captured context; an exception here is
                                    // caught and counts as not sent.
                                    correoEnviado = await EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(
                                        objConfigCorreo, ruta_XML, asunto, mensaje,
                                        rutaXml, rutaXmlSRI, rutaPdf,
                                        "https://correo-api.example/api/Mail/Enviar", rutalogo, "", "", "Bradaren", null).ConfigureAwait(false);
                                    var datos = new
                                    {
                                        clave,
                                        ruta_XML,
                                        correoEnviado,
                                        rutaXml,
                                        rutaPdf,
                                        rutaXmlSRI
                                    };
                                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(datos);
                                }
                                catch (Exception ex)
                                {
                                    var datos = new
                                    {
                                        clave,
                                        ruta_XML,
                                        rutaXml,
                                        rutaPdf,
                                        rutaXmlSRI
                                    };
                                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(datos);
                                    correoEnviado = false;
                                }

                                // Only a successful send changes the return value and marks the
                                // key as sent with 1; a failed send still returns AUTORIZADO.
                                if (correoEnviado)
                                {
                                    validaAutorizacion = "Factura autorizada y enviada";
                                    await new Entidades.Client.Fe().ActualizarEstadoEnvioAsync(clave, 1);
                                }

                            }
                        }
                        catch (Exception ex) { LogAuto("REENVIAR_GENERAL", ex); }

                        // This chain uses the service's own state rather than RespuestaSRI, so
                        // DEVUELTA and NO AUTORIZADO leave the stored status unchanged; no ERR is
                        // written here, so the AUT status set above is kept.
                        if (objRespuesta.getEstadoComprobante() == "DEVUELTA")
                        {
                            
                        }
                        else if (objRespuesta.getEstadoComprobante() == "NO AUTORIZADO")
                        {
                            
                        }
                        else if (objRespuesta.getEstadoComprobante() == "AUTORIZADO")
                        {
                            await new Entidades.Client.Remision().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);

                        }
                        else if (objRespuesta.getEstadoComprobante() == "FIRMADO")
                        {
                            // A FIRMADO answer writes FIR, which replaces the AUT written above
                            // when the guide was promoted to authorized from the SRI's XML.
                            await new Entidades.Client.Remision().ActualizarStatusSRIAsync("FIR", numero_, VariablesGlobales.CodEmpresa);
                        }
                        
                    }
                    catch (Exception ex) {  LogAuto("REENVIAR_GENERAL", ex); }
                }
            }
            catch (Exception e)
            {
                // Any uncaught failure is logged, and the method returns what validaAutorizacion
                // held, empty if authorization was not yet confirmed.
                LogAuto("REENVIAR_GENERAL", e);
            }
            return validaAutorizacion;
        }

        /// <summary>
        /// Reads the company's authorization mode synchronously. B, compared after trimming and
        /// upper-casing so that " b " also matches, means deferred. A null mode, or any exception
        /// while loading the parameters, returns false, meaning immediate mode.
        /// </summary>
        private bool ModoFE_EsDiferido(int codempresa)
        {
            try
            {
                EmpresaFEparametros p = new EmpresaFEparametros(codempresa);
                return p.modoAutorizacion != null && p.modoAutorizacion.Trim().ToUpper() == "B";
            }
            catch { return false; }
        }
    }
}
