/*
 * Holds the shared state for single-document authorization and implements invoice authorization.
 * Before any work, invoices go through a deferred-mode check and a pilot bridge that can handle
 * them on its own path. Both this method and AutorizaNC resolve the fiscal environment with
 * ResolverAmbienteCatalogoEstrictoAsync, which also writes it to VariablesGlobales.Ambiente. Both
 * use rutaautorizado as the root for the "Facturas" and "Notas de Crédito" folders, rutapendientes
 * for copies of signed files, and EmailNotifFallasFE as the recipient of failure notices.
 * AutorizaFactura returns the authorization state text itself, not a summary message.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using AplicacionContable.FE.Fe;
using AplicacionContable.Utilidades;
using Entidades;
using Entidades.Client;
using DorraVio;
using DorraVio.Respuesta;
using DorraVio.TiposComprobantes;
using DorraVio.Utiles;
using Facturacion;

namespace AplicacionContable.FE.Fe
{
    public partial class AutorizacionUnicoDoc
    {
        /// <summary>
        /// Signed "_fir.xml" files of documents that are not authorized are copied here. Both
        /// methods create the folder on first use.
        /// </summary>
        private const string rutapendientes = "C:\\Bradaren\\Autorizados\\Pendientes";

        /// <summary>
        /// This value is passed to the PDF builder and to the mail call as the logo.
        /// </summary>
        public string rutalogo = "";

        public string rutafirma = "";

        public string rutacontaseña = "";

        /// <summary>
        /// This is the root for the "Facturas" and "Notas de Crédito" subfolders that hold the XML,
        /// PDF and authorization files.
        /// </summary>
        public string rutaautorizado = "";

        /// <summary>
        /// While true, the not-authorized branch of both methods maps the response state to a
        /// status code. While false, it reads the authorization XML instead.
        /// </summary>
        private bool BuscarRespuesta = true;

        private string vTipoemisionfe = "";

        private readonly ConcurrentQueue<string> colaXml;

        /// <summary>
        /// The setting is read on every access. A missing key gives an empty recipient instead of
        /// null.
        /// </summary>
        private static string EmailNotifFallasFE
        {
            get
            {
                return ConfigurationManager.AppSettings["EmailNotifFallasFE"] ?? string.Empty;
            }
        }

        /// <summary>
        /// colaXml is readonly, so this is the only place it is assigned.
        /// </summary>
        public AutorizacionUnicoDoc()
        {
            colaXml = new ConcurrentQueue<string>();
        }

        /// <summary>
        /// Only 1 and 2 are accepted. Any other value throws before the global is touched, so
        /// VariablesGlobales.Ambiente changes only when a valid value is returned.
        /// </summary>
        private static async Task<int> ResolverAmbienteCatalogoEstrictoAsync()
        {
            int ambienteCatalogo = await Entidades.Client.FeEmisor.ObtenerAmbienteAsync(VariablesGlobales.CodEmpresa).ConfigureAwait(continueOnCapturedContext: true);
            if (ambienteCatalogo != 1 && ambienteCatalogo != 2)
            {
                throw new InvalidOperationException("BradarenCatalog no devolvió un ambiente fiscal válido.");
            }

            VariablesGlobales.Ambiente = ambienteCatalogo;
            return ambienteCatalogo;
        }

        /// <summary>
        /// Possible returns are "DIFERIDO", the pilot's LegacyStatus, "La fecha de emisión caducó",
        /// the final state text such as "AUTORIZADO" or "DEVUELTA", or "" when an exception reaches
        /// the outer catch.
        /// </summary>
        public async Task<string> AutorizaFactura(string doc, int TipoDoc, int ambiente_, int numero_, string documento_, string fecha_)
        {
            // Document type 1 uses a resolver that can return null. Other types convert the bool
            // result to bool?. The same value is passed to the pilot bridge and then checked
            // below.
            bool? modoDiferido = TipoDoc == 1 ? await ModoFE_ResolverDiferidoFactura01Async(VariablesGlobales.CodEmpresa) : await ModoFE_EsDiferidoAsync(VariablesGlobales.CodEmpresa);
            SriFactura01PilotResult pilotoFactura01 = await SriFactura01PilotBridge.TryAuthorizeAsync(doc, TipoDoc, ambiente_, numero_, VariablesGlobales.CodEmpresa, modoDiferido).ConfigureAwait(continueOnCapturedContext: true);
            // When the pilot handles the document, its status is returned as is, and none of the
            // legacy steps below run.
            if (!pilotoFactura01.RunLegacy)
            {
                SriFactura01PilotBridge.TryShowCertificateBlock(pilotoFactura01);
                return pilotoFactura01.LegacyStatus;
            }

            // Both true and null return "DIFERIDO". Only an explicit false continues to the legacy
            // flow.
            if (modoDiferido != false)
            {
                return "DIFERIDO";
            }

            // This call is outside the try block, so an invalid environment throws to the caller
            // instead of returning "".
            ambiente_ = await ResolverAmbienteCatalogoEstrictoAsync();
            try
            {
                string valEnvio = "";
                BraneLia clsEnvio = new BraneLia();
                List<Facturacion.ClsConstantes.sDetallesFact> lstDetalles = new List<Facturacion.ClsConstantes.sDetallesFact>();
                new ClsUtileriasFrm();
                Facturacion.Resultado miResultado = new Facturacion.Resultado();
                string smsg = "";
                DateTime fechaTxt = DateTime.Today;
                Entidades.Client.Factura auxvalDoc = await Entidades.Client.Factura.CreateAsync(Convert.ToInt32(doc), VariablesGlobales.CodEmpresa);
                // Today's date is compared with the invoice's issue date. An invoice issued on any
                // earlier day is refused before anything is built.
                if (DateTime.Today != auxvalDoc.fecemis.Date)
                {
                    return "La fecha de emisión caducó";
                }

                var resFactura = await Facturacion.ClsFacturacion.crearFacturaByRefUiAsync(doc, TipoDoc, ambiente_.ToString(), fechaTxt, documento_, null);
                valEnvio = resFactura.Value_psConsec;
                DorraVio.TiposComprobantes.Factura myFactura = resFactura.ReturnValue;
                // This response supplies the key, state, identifier and dates for every save that
                // follows, unless the pending query replaces it.
                DorraVio.Respuesta.Respuesta miRespuesta = clsEnvio.procesarComprobante(myFactura, firmar: true);
                // The upload task is neither awaited nor stored. Its failures do not affect the
                // authorization flow.
                SubirAlVpsAsync(myFactura.getClaveAcc(), doc, TipoDoc, valEnvio);
                string RespuestaSRI = miRespuesta.getEstadoComprobante();
                string respuestaanterior = RespuestaSRI;
                string respuestaactual;
                // Any of these four states leads to one pending query after a 500 ms pause. No
                // resubmission follows in this method.
                if (RespuestaSRI == "DEVUELTA" || RespuestaSRI == "PROCESANDOSE" || RespuestaSRI == "ERROR" || RespuestaSRI == "")
                {
                    await Task.Delay(500);
                    // Unlike the first-state text, respuestaanterior here holds the first
                    // response's messages as "id-text" pairs joined by " | ".
                    respuestaanterior = string.Join(" | ", miRespuesta.getMensajes().Select((MensajeGenerado m) => m.getIdentificador() + "-" + m.getMensaje()));
                    ComprobantePendiente comprobanteAutorizarPendiente = new ComprobantePendiente();
                    comprobanteAutorizarPendiente.setConfigCorreo(myFactura.getConfigCorreo());
                    comprobanteAutorizarPendiente.setConfigAplicacion(myFactura.getConfigAplicacion());
                    comprobanteAutorizarPendiente.setAmbiente(myFactura.getAmbiente());
                    comprobanteAutorizarPendiente.setTipoEmision(myFactura.getTipoEmision());
                    comprobanteAutorizarPendiente.setRuc(myFactura.getRuc());
                    comprobanteAutorizarPendiente.setCodDoc(myFactura.getCodDoc());
                    // documento_ must have at least 7 characters. "001-002-000000123" gives
                    // establishment "001" and emission point "002"; a shorter value throws, and
                    // the outer catch returns "".
                    comprobanteAutorizarPendiente.setEstablecimiento(documento_.Substring(0, 3));
                    comprobanteAutorizarPendiente.setPtoEmision(documento_.Substring(4, 3));
                    comprobanteAutorizarPendiente.setSecuencial(myFactura.getSecuencial());
                    comprobanteAutorizarPendiente.setAlterno(myFactura.getAlterno());
                    comprobanteAutorizarPendiente.setFechaEmision(myFactura.getFechaEmision());
                    miRespuesta = clsEnvio.procesarComprobantePendiente(comprobanteAutorizarPendiente);
                    RespuestaSRI = miRespuesta.getEstadoComprobante();
                    respuestaactual = string.Join(" | ", miRespuesta.getMensajes().Select((MensajeGenerado m) => m.getIdentificador() + "-" + m.getMensaje()));
                    try
                    {
                        if (RespuestaSRI != "AUTORIZADO")
                        {
                            ConfigCorreo configCorreo = await ClsFacturacion.ObtenCofigCorreoAsync();
                            // The notice task is started but not awaited. The catch only covers
                            // fetching the configuration and starting the call.
                            EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(configCorreo, EmailNotifFallasFE, VariablesGlobales.NombreEmpresa + " Documento DEVUELTO", "Factura devuelta respuesta Anterior: " + respuestaanterior + " " + miRespuesta.getClaveAcceso() + ". Respuesta Actual:" + respuestaactual, "", "", "", "https://mail.vendor.example/api/Mail/Enviar", "", "", "", "Bradaren");
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // respuestaFINAL is never filled in this method, so the "no autorizado" notice
                // always ends with an empty final text.
                string respuestaFINAL = "";
                if (RespuestaSRI != "AUTORIZADO")
                {
                    try
                    {
                        ConfigCorreo configCorreo2 = await ClsFacturacion.ObtenCofigCorreoAsync();
                        EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(configCorreo2, EmailNotifFallasFE, VariablesGlobales.NombreEmpresa + " Documento no autorizado", "Factura devuelta respuesta Anterior: VACIO " + miRespuesta.getClaveAcceso() + ". Respuesta Final..:" + respuestaFINAL, "", "", "", "https://mail.vendor.example/api/Mail/Enviar", "", "", "", "Bradaren");
                    }
                    catch (Exception)
                    {
                    }
                }

                // The result and the log are saved with document type 1, whatever TipoDoc was
                // passed.
                await GuardaResultadoDoctoAsync(doc, 1, miRespuesta.getClaveAcceso(), miRespuesta.getComprobanteID(), 0, RespuestaSRI, smsg, miRespuesta.getNumeroAutorizacion(), documento_, miRespuesta.getFechaAutorizacion());
                GuardaLogSRI(doc, 1, miRespuesta);
                string fechaAutorizacion = "";
                if (RespuestaSRI != "AUTORIZADO")
                {
                    // respuestaactual is reused as the path of "<key>_sri.xml" in the "Facturas"
                    // folder.
                    respuestaactual = System.IO.Path.Combine(rutaautorizado + $"\\Facturas\\{miRespuesta.getClaveAcceso()}_sri.xml");
                    if (!File.Exists(respuestaactual))
                    {
                        await new Sri_xml().LlamarSriAsync(miRespuesta.getClaveAcceso(), "", respuestaactual, "");
                    }

                    await Task.Delay(500);
                    try
                    {
                        XDocument xNodoLos;
                        // A missing file throws here, and the empty catch skips the XML check. The
                        // status mapping below still runs.
                        using (FileStream fs = new FileStream(respuestaactual, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            xNodoLos = await UiAsyncOperations.RunIoAsync(() => XDocument.Load(fs));
                        }

                        IEnumerable<XElement> SCabecera1 = from usu in xNodoLos.Descendants("autorizaciones")
                            select usu;
                        // The queries are materialized with ToList, so the two loops read fixed
                        // lists.
                        IEnumerable<string> recibidaAct1 = (from x in SCabecera1.Descendants("autorizacion")
                            select (string)x.Element("fechaAutorizacion")).ToList();
                        List<string> estado1 = (from x in SCabecera1.Descendants("autorizacion")
                            select (string)x.Element("estado")).ToList();
                        // The last non-empty date wins. A null date element makes ToString throw,
                        // and the catch clears any earlier date.
                        foreach (string rec1 in recibidaAct1)
                        {
                            try
                            {
                                if (rec1.ToString() != "")
                                {
                                    fechaAutorizacion = rec1.ToString();
                                }
                            }
                            catch (Exception)
                            {
                                fechaAutorizacion = "";
                            }
                        }

                        // An AUTORIZADO state with no date found leaves RespuestaSRI unchanged, so
                        // the invoice stays in the not-authorized path.
                        foreach (string rec in estado1)
                        {
                            try
                            {
                                if (rec.ToString() == "AUTORIZADO")
                                {
                                    Entidades.Client.Fe fe = new Entidades.Client.Fe();
                                    if (fechaAutorizacion != "")
                                    {
                                        await fe.ActualizarFechaAu_EstadoAsync(miRespuesta.getClaveAcceso(), "AUTORIZADO", fechaAutorizacion);
                                        // This changes RespuestaSRI, which is also the returned
                                        // value, so the filing, PDF and email block further down
                                        // runs.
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

                    // The mapping uses the live response state, not the XML. If the XML turned the
                    // result into AUTORIZADO, the block below writes "AUT" afterwards, so AUT is
                    // the final status.
                    if (miRespuesta.getEstadoComprobante() == "DEVUELTA")
                    {
                        await new Entidades.Client.Factura().ActualizarStatusSRIAsync("DEV", numero_, VariablesGlobales.CodEmpresa);
                    }
                    else if (miRespuesta.getEstadoComprobante() == "ERROR")
                    {
                        await new Entidades.Client.Factura().ActualizarStatusSRIAsync("ERR", numero_, VariablesGlobales.CodEmpresa);
                    }
                    else if (miRespuesta.getEstadoComprobante() == "NO AUTORIZADO")
                    {
                        await new Entidades.Client.Factura().ActualizarStatusSRIAsync("NOA", numero_, VariablesGlobales.CodEmpresa);
                    }
                    else if (miRespuesta.getEstadoComprobante() == "AUTORIZADO")
                    {
                        await new Entidades.Client.Factura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                    }
                    else if (miRespuesta.getEstadoComprobante() == "FIRMADO")
                    {
                        await new Entidades.Client.Factura().ActualizarStatusSRIAsync("FIR", numero_, VariablesGlobales.CodEmpresa);
                    }

                    // This second save repeats the first with the live response's state and date.
                    await GuardaResultadoDoctoAsync(doc, 1, miRespuesta.getClaveAcceso(), miRespuesta.getComprobanteID(), 0, miRespuesta.getEstadoComprobante(), smsg, miRespuesta.getNumeroAutorizacion(), documento_, miRespuesta.getFechaAutorizacion());
                    try
                    {
                        // The signed file is looked for directly under rutaautorizado, not in its
                        // "Facturas" folder.
                        string archivoOrigen = System.IO.Path.Combine(rutaautorizado, myFactura.getClaveAcc() + "_fir.xml");
                        if (File.Exists(archivoOrigen))
                        {
                            if (!Directory.Exists(rutapendientes))
                            {
                                Directory.CreateDirectory(rutapendientes);
                            }

                            File.Copy(archivoOrigen, System.IO.Path.Combine(rutapendientes, myFactura.getClaveAcc() + "_fir.xml"), overwrite: true);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                if (RespuestaSRI == "AUTORIZADO")
                {
                    try
                    {
                        // "AUT" is written first, so later failures in copying, PDF or email leave
                        // the invoice marked authorized.
                        await new Entidades.Client.Factura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                        SimpleFileCopy copiador = new SimpleFileCopy();
                        // This is the XML folder under the user's Documents, used as the source
                        // copy of "<key>.xml".
                        string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\Bradaren\\XML\\";
                        // When the filed XML is missing and there is no Documents copy, the
                        // invoice is regenerated with numero_ and the access key as the document
                        // reference. Only its sequence is kept.
                        if (!File.Exists(rutaautorizado + "\\Facturas\\" + myFactura.getClaveAcc() + ".xml"))
                        {
                            if (File.Exists(path + myFactura.getClaveAcc() + ".xml"))
                            {
                                copiador.Copiar(path, rutaautorizado + "\\Facturas\\", myFactura.getClaveAcc() + ".xml", myFactura.getClaveAcc() + ".xml");
                            }
                            else
                            {
                                var resFacturaInterna = await Facturacion.ClsFacturacion.crearFacturaByRefUiAsync(numero_.ToString(), 1, ambiente_.ToString(), fechaTxt, myFactura.getClaveAcc(), null);
                                valEnvio = resFacturaInterna.Value_psConsec;
                            }
                        }
                        else if (File.Exists(path + myFactura.getClaveAcc() + ".xml"))
                        {
                            copiador.Copiar(path, rutaautorizado + "\\Facturas\\", myFactura.getClaveAcc() + ".xml", myFactura.getClaveAcc() + ".xml");
                        }

                        // The PDF is built only when it is missing. It uses the XML date or,
                        // failing that, the response date.
                        if (!File.Exists(rutaautorizado + "\\Facturas\\" + myFactura.getClaveAcc() + ".pdf"))
                        {
                            GeneraRIDE.Ridex exeRide = new GeneraRIDE.Ridex();
                            System.Xml.XmlDocument xgendoc = myFactura.crearXMLComprobante();
                            // The response date is used when the file gave none.
                            if (fechaAutorizacion == "")
                            {
                                fechaAutorizacion = miRespuesta.getFechaAutorizacion().ToString();
                            }

                            exeRide.CrearRide(xgendoc, myFactura.getClaveAcc(), rutaautorizado + "\\Facturas\\" + myFactura.getClaveAcc() + ".pdf", rutalogo, fechaAutorizacion);
                        }

                        // The address is looked up by invoice number. Only an address longer than
                        // 7 characters is emailed.
                        respuestaactual = await new Entidades.Client.Factura().ObtenerCorreoClienteAsync(numero_, VariablesGlobales.CodEmpresa);
                        Diseno mydDiseno8 = new Diseno();
                        bool enviado = false;
                        if (respuestaactual.Length > 7)
                        {
                            try
                            {
                                ConfigCorreo configCorreo3 = await ClsFacturacion.ObtenCofigCorreoAsync();
                                string vasunto3 = configCorreo3.getCorreoAsunto();
                                string Xcuerpo3 = await GeneraMensaje.crearMensajeCorreoAsync("01", numero_);
                                string claveOk3 = myFactura.getClaveAcc();
                                string rutaxml3 = Path.Combine(rutaautorizado, "Facturas", claveOk3 + ".xml");
                                string rutapdf3 = Path.Combine(rutaautorizado, "Facturas", claveOk3 + ".pdf");
                                // The authority's XML is attached only if it exists. The invoice's
                                // own XML path is always passed, whether or not that file exists.
                                string rutasri3 = Path.Combine(rutaautorizado, "Facturas", claveOk3 + "_sri.xml");
                                if (!File.Exists(rutasri3))
                                {
                                    rutasri3 = "";
                                }

                                enviado = await EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(configCorreo3, respuestaactual, vasunto3, Xcuerpo3, rutaxml3, rutasri3, rutapdf3, "https://mail.vendor.example/api/Mail/Enviar", rutalogo, "", "", "Bradaren");
                            }
                            catch (Exception ex)
                            {
                                // A mail failure is logged and leaves enviado false, so the send
                                // state is not updated.
                                AplicacionContable.Utilidades.LogErrores.Log("CATCH_SILENCIADO", ex, null, 3, "CATCH_SILENCIADO");
                            }
                        }

                        if (enviado)
                        {
                            await new Entidades.Client.Fe().ActualizarEstadoEnvioAsync(myFactura.getClaveAcc(), 1);
                        }

                        // The saved send flag is 1 only after a successful email. The date saved
                        // here is always the response date, even when the XML supplied one.
                        await GuardaResultadoDoctoAsync(doc, 1, miRespuesta.getClaveAcceso(), miRespuesta.getComprobanteID(), enviado ? 1 : 0, miRespuesta.getEstadoComprobante(), smsg, miRespuesta.getNumeroAutorizacion(), documento_, miRespuesta.getFechaAutorizacion());
                        // Only AUTORIZADO and FIRMADO rewrite the status. For example, an invoice
                        // authorized only through the XML keeps the "AUT" written at the start of
                        // this block.
                        if (miRespuesta.getEstadoComprobante() == "AUTORIZADO")
                        {
                            await new Entidades.Client.Factura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                        }
                        else if (miRespuesta.getEstadoComprobante() == "FIRMADO")
                        {
                            await new Entidades.Client.Factura().ActualizarStatusSRIAsync("FIR", numero_, VariablesGlobales.CodEmpresa);
                        }
                    }
                    catch (Exception e2)
                    {
                        LogAuto("REENVIAR_GENERAL", e2);
                    }
                }
                else
                {
                    try
                    {
                        // DEVUELTA→DEV, ERROR→ERR, NO AUTORIZADO→NOA, AUTORIZADO→AUT and
                        // FIRMADO→FIR; any other state writes no status.
                        if (BuscarRespuesta)
                        {
                            if (miRespuesta.getEstadoComprobante() == "DEVUELTA")
                            {
                                await new Entidades.Client.Factura().ActualizarStatusSRIAsync("DEV", numero_, VariablesGlobales.CodEmpresa);
                            }
                            else if (miRespuesta.getEstadoComprobante() == "ERROR")
                            {
                                await new Entidades.Client.Factura().ActualizarStatusSRIAsync("ERR", numero_, VariablesGlobales.CodEmpresa);
                            }
                            else if (miRespuesta.getEstadoComprobante() == "NO AUTORIZADO")
                            {
                                await new Entidades.Client.Factura().ActualizarStatusSRIAsync("NOA", numero_, VariablesGlobales.CodEmpresa);
                            }
                            else if (miRespuesta.getEstadoComprobante() == "AUTORIZADO")
                            {
                                await new Entidades.Client.Factura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                            }
                            else if (miRespuesta.getEstadoComprobante() == "FIRMADO")
                            {
                                await new Entidades.Client.Factura().ActualizarStatusSRIAsync("FIR", numero_, VariablesGlobales.CodEmpresa);
                            }
                        }
                        else
                        {
                            // In this branch, an AUTORIZADO state in the XML only writes "AUT".
                            // The returned RespuestaSRI keeps the not-authorized state.
                            try
                            {
                                respuestaactual = System.IO.Path.Combine(rutaautorizado + $"\\Facturas\\{miRespuesta.getClaveAcceso()}_sri.xml");
                                if (!File.Exists(respuestaactual))
                                {
                                    await new Sri_xml().LlamarSriAsync(miRespuesta.getClaveAcceso(), "", respuestaactual, "");
                                }

                                await Task.Delay(500);
                                XDocument xNodoLos2;
                                using (FileStream fs2 = new FileStream(respuestaactual, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                {
                                    xNodoLos2 = await UiAsyncOperations.RunIoAsync(() => XDocument.Load(fs2));
                                }

                                IEnumerable<XElement> SCabecera = from usu in xNodoLos2.Descendants("autorizaciones")
                                    select usu;
                                IEnumerable<string> recibidaAct = (from x in SCabecera.Descendants("autorizacion")
                                    select (string)x.Element("fechaAutorizacion")).ToList();
                                List<string> estado = (from x in SCabecera.Descendants("autorizacion")
                                    select (string)x.Element("estado")).ToList();
                                foreach (string rec3 in recibidaAct)
                                {
                                    try
                                    {
                                        if (rec3.ToString() != "")
                                        {
                                            fechaAutorizacion = rec3.ToString();
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        fechaAutorizacion = "";
                                    }
                                }

                                foreach (string rec2 in estado)
                                {
                                    try
                                    {
                                        if (rec2.ToString() == "AUTORIZADO")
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
                                fechaAutorizacion = "";
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        LogAuto("REENVIAR_GENERAL", e);
                    }
                }

                // The authorization-file check may turn a not-authorized answer into "AUTORIZADO";
                // otherwise the authority's own state is returned.
                return RespuestaSRI;
            }
            catch (Exception)
            {
                // Any exception inside the try block, such as a non-numeric doc, turns into an
                // empty string for the caller.
                return "";
            }
        }
    }
}
