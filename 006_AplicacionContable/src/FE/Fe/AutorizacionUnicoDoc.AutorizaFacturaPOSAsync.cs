/*
 * Authorizes a single POS invoice with Ecuador's SRI tax service and returns the final state
 * string: "AUTORIZADO", another SRI state, "DIFERIDO", a pilot status, a date-expired message, or
 * "" on any exception. A pilot bridge gets the first chance to handle the document; only when it
 * asks for the legacy route and the company is explicitly in immediate (non-deferred) mode does
 * the method build and send the invoice itself through the BraneLia processor. A doubtful first
 * answer triggers a pending-document requery. The state is then confirmed from the SRI
 * authorization XML on disk. Finally the state is saved through GuardaResultadoDoctoAsync and
 * ActualizarStatusSRIAsync, files are copied, the RIDE PDF is generated or a failure email is
 * sent, and the class fields rutaautorizado, rutapendientes, rutalogo and BuscarRespuesta steer
 * paths and branches.
 */
using AplicacionContable.Utilidades;
using Entidades.Client;
using DorraVio.Respuesta;
using DorraVio.TiposComprobantes;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using Application = System.Windows.Forms.Application;
using Cursor = System.Windows.Forms.Cursor;
using File = System.IO.File;
using Font = System.Drawing.Font;
using ProgressBar = System.Windows.Forms.ProgressBar;

namespace AplicacionContable.FE.Fe
{
    public partial class AutorizacionUnicoDoc
    {
        /// <summary>
        /// doc is the invoice id, parsed with Convert.ToInt32 to load the invoice. numero_ is the
        /// number used for status updates and the rebuild call. documento_ is the printed document
        /// number, whose first seven characters hold establishment and emission point. fecha_ is
        /// not read here.
        /// </summary>
        public async Task<string> AutorizaFacturaPOSAsync(string doc, int TipoDoc, int ambiente_, int numero_, string documento_, string fecha_)
        {
            // Invoices (TipoDoc 1) resolve the deferred mode with a dedicated resolver that can
            // yield null; other types use the plain boolean check, cast to bool? so both branches
            // share one type.
            bool? modoDiferido = TipoDoc == 1
                ? await ModoFE_ResolverDiferidoFactura01Async(VariablesGlobales.CodEmpresa)
                : (bool?)await ModoFE_EsDiferidoAsync(VariablesGlobales.CodEmpresa);
            // ConfigureAwait(true) keeps the continuation on the calling UI context, which the
            // later WinForms calls and message boxes rely on.
            SriFactura01PilotResult pilot = await SriFactura01PilotBridge.TryAuthorizeAsync(doc, TipoDoc, ambiente_, numero_, VariablesGlobales.CodEmpresa, modoDiferido).ConfigureAwait(true);
            // The pilot decides whether it handled the document; when it did, its status is
            // returned as is and nothing below runs.
            if (!pilot.RunLegacy)
            {
                // Any certificate problem the pilot found is shown before its status is returned.
                SriFactura01PilotBridge.TryShowCertificateBlock(pilot);
                return pilot.LegacyStatus;
            }
            // Only an explicit false continues: both true and null (mode unresolved) return
            // "DIFERIDO" without contacting SRI.
            if (modoDiferido != false)
            {
                return "DIFERIDO";
            }
            #region legacy factura electronica
            // The environment passed by the caller is replaced by the value from the catalog
            // before anything is built.
            ambiente_ = await ResolverAmbienteCatalogoEstrictoAsync();
            try
            {
                // secuencialUsado is reassigned when the invoice is rebuilt but is not returned;
                // msg stays empty unless the pending requery runs.
                string secuencialUsado = "";
                string msg = "";
                string respuestaanterior;
                string firmado;
                #region autoriza facrtura

                DorraVio.BraneLia branelia = new DorraVio.BraneLia();
                List<Facturacion.ClsConstantes.sDetallesFact> dets = new List<Facturacion.ClsConstantes.sDetallesFact>();
                Facturacion.ClsUtileriasFrm uf = new Facturacion.ClsUtileriasFrm();
                Facturacion.Resultado r = new Facturacion.Resultado();

                DateTime hoy = DateTime.Now;
                DateTime fechaTxt = DateTime.Today;

                // The stored emission date is checked before building anything. For example, an
                // invoice dated yesterday returns "La fecha de emisión caducó" and is never sent.
                Entidades.Client.Factura fac = await Entidades.Client.Factura.CreateAsync(Convert.ToInt32(doc), VariablesGlobales.CodEmpresa);
                DateTime fechaemisionCtrl = fac.fecemis;
                DateTime hoyCtrl = DateTime.Today;
                if (hoyCtrl != fechaemisionCtrl.Date)
                {
                    return "La fecha de emisión caducó";
                }

                // The electronic invoice is built with today's date (fechaTxt) and documento_, and
                // the consecutive number actually used comes back by reference in Value_psConsec.
                Facturacion.ClsFacturacion.CrearFacturaByRefResult resultadoFactura = await Facturacion.ClsFacturacion.crearFacturaByRefUiAsync(doc, TipoDoc, ambiente_.ToString(), fechaTxt, documento_, null);
                secuencialUsado = resultadoFactura.Value_psConsec;
                DorraVio.TiposComprobantes.Factura factura = resultadoFactura.ReturnValue;
                bool enviarSinModal = true;
                // Signs and sends the invoice in one call. The second argument asks for processing
                // without a modal window, so the POS flow is not blocked by a dialog.
                DorraVio.Respuesta.Respuesta respuesta = branelia.procesarComprobante(factura, enviarSinModal);
                // The upload task is started without awaiting, so it runs alongside the rest of
                // the method and its failures do not reach this method's catch.
                SubirAlVpsAsync(factura.getClaveAcc(), doc, TipoDoc, secuencialUsado);

                string RespuestaSRI = respuesta.getEstadoComprobante();
                // respuestaanterior keeps the first answer so the failure email can report what
                // SRI said before any requery.
                respuestaanterior = RespuestaSRI;

                // An empty state counts as a doubtful answer too, so a response with no state
                // still goes through the pending requery.
                if (RespuestaSRI == "DEVUELTA" || RespuestaSRI == "PROCESANDOSE" || RespuestaSRI == "ERROR" || RespuestaSRI == "")
                {
                    await Task.Delay(200);
                    // The first response's messages replace the stored state in respuestaanterior,
                    // formatted as "identifier-message" pairs joined with " | ".
                    respuestaanterior = string.Join(" | ", respuesta.getMensajes().Select(m => m.getIdentificador() + "-" + m.getMensaje()));
                    // The pending request copies the configuration, environment, RUC, document
                    // code, sequential and emission date from the built invoice so the processor
                    // can look up the same voucher again.
                    ComprobantePendiente comp = new ComprobantePendiente();
                    comp.setConfigCorreo(factura.getConfigCorreo());
                    comp.setConfigAplicacion(factura.getConfigAplicacion());
                    comp.setAmbiente(factura.getAmbiente());
                    comp.setTipoEmision(factura.getTipoEmision());
                    comp.setRuc(factura.getRuc());
                    comp.setCodDoc(factura.getCodDoc());
                    // Establishment and emission point are cut from fixed positions of documento_:
                    // for "001-002-000000123", Substring(0,3) gives "001" and Substring(4,3) gives
                    // "002"; a shorter string throws and the outer catch returns "".
                    comp.setEstablecimiento(documento_.Substring(0, 3));
                    comp.setPtoEmision(documento_.Substring(4, 3));
                    comp.setSecuencial(factura.getSecuencial());
                    comp.setAlterno(factura.getAlterno()); //1-numerico  2-clave acceso
                    comp.setFechaEmision(factura.getFechaEmision());

                    // The requery result replaces respuesta, so every later save and status
                    // mapping uses the second answer.
                    respuesta = branelia.procesarComprobantePendiente(comp);
                    RespuestaSRI = respuesta.getEstadoComprobante();

                    // msg now holds the requery's messages and is what GuardaResultadoDoctoAsync
                    // stores as the message text.
                    msg = string.Join(" | ", respuesta.getMensajes().Select(m => m.getIdentificador() + "-" + m.getMensaje()));
                    try
                    {
                        // The wait only happens if the signed XML already exists; errors while
                        // waiting are ignored so the result can still be saved.
                        firmado = rutaautorizado + "\\Facturas\\" + factura.getClaveAcc() + "_fir.xml";
                        if (File.Exists(firmado))
                        {
                            // El generador (BraneLia) puede tardar unos ms en terminar de escribir y
                            // liberar el XML firmado. Espera hasta ~5 s antes de copiar para evitar
                            // "sharing violation".
                            if (!await EsperarArchivoEstableAsync(firmado, 20, 250))
                                await Task.Delay(200);
                            if (!await EsperarArchivoEstableAsync(firmado, 20, 250))
                                await Task.Delay(200);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // First save of the result, with the sent flag 0; this always runs, whether or not
                // the requery happened.
                await GuardaResultadoDoctoAsync(doc, 1, respuesta.getClaveAcceso(), respuesta.getComprobanteID(), 0, RespuestaSRI, msg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());
                GuardaLogSRI(doc, 1, respuesta);
                string fechaAutorizacion = "";

                // Not authorized yet: the state is cross-checked against the SRI authorization
                // XML, which is downloaded to <clave>_sri.xml only if no copy is on disk.
                if (RespuestaSRI != "AUTORIZADO")
                {
                    // Path.Combine with one argument returns the concatenated string unchanged.
                    firmado = System.IO.Path.Combine(rutaautorizado + "\\Facturas\\" + respuesta.getClaveAcceso() + "_sri.xml");
                    if (File.Exists(firmado) == false)
                    {
                        await new Sri_xml().LlamarSriAsync(respuesta.getClaveAcceso(), "", firmado, "");
                    }
                    // The short pause gives the just-written file time to settle before it is
                    // opened.
                    await Task.Delay(500);
                    try
                    {
                        XDocument xmlCustomer;
                        // FileShare.ReadWrite lets the XML be read even if another handle still
                        // has it open for writing.
                        using (var fsSri = new FileStream(firmado, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            xmlCustomer = await UiAsyncOperations.RunIoAsync(() => XDocument.Load(fsSri));
                        IEnumerable<XElement> Debit = from usu in xmlCustomer.Descendants("autorizaciones") select usu;
                        IEnumerable<XElement> mensaje = from usu in xmlCustomer.Descendants("mensajes") select usu;
                        // Each autorizacion element under autorizaciones yields its
                        // fechaAutorizacion and estado; a missing child element casts to null.
                        IEnumerable<string> FechaAut = from x in Debit.Descendants("autorizacion") select (string)x.Element("fechaAutorizacion");
                        IEnumerable<string> EstadoAu = from x in Debit.Descendants("autorizacion") select (string)x.Element("estado");
                        // The last non-empty date wins. A null item throws on ToString and the
                        // catch resets the date to "".
                        foreach (string Item in FechaAut)
                        {
                            try
                            {
                                if (Item.ToString() != "")
                                {
                                    fechaAutorizacion = Item.ToString();
                                }
                            }
                            catch (Exception) { fechaAutorizacion = ""; }
                        }
                        foreach (string itemauto in EstadoAu)
                        {
                            try
                            {
                                // An AUTORIZADO estado updates the stored date and state and
                                // upgrades RespuestaSRI, but only if a date was found; without a
                                // date the returned state is left as it was.
                                if (itemauto.ToString() == "AUTORIZADO")
                                {
                                    Entidades.Client.Fe feAut = new Entidades.Client.Fe();
                                    if (fechaAutorizacion != "")
                                    {
                                        await feAut.ActualizarFechaAu_EstadoAsync(respuesta.getClaveAcceso(), "AUTORIZADO", fechaAutorizacion);
                                        RespuestaSRI = "AUTORIZADO";
                                    }
                                }
                            }
                            catch (Exception) { }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // The status code is mapped from respuesta, not RespuestaSRI, so an upgrade
                    // found in the XML does not change it: DEVUELTA→DEV, ERROR→ERR, NO
                    // AUTORIZADO→NOA, AUTORIZADO→AUT, FIRMADO→FIR; any other state writes nothing.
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

                    // Second save, this time storing the processor's state instead of
                    // RespuestaSRI.
                    await GuardaResultadoDoctoAsync(doc, 1, respuesta.getClaveAcceso(), respuesta.getComprobanteID(), 0, respuesta.getEstadoComprobante(), msg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());
                    try
                    {
                        // The signed XML is copied, overwriting any older copy, into the pending
                        // folder, which is created if missing; copy errors are ignored.
                        string sArchivo2 = factura.getClaveAcc() + "_fir.xml";
                        string path2 = System.IO.Path.Combine(rutaautorizado + @"\Facturas\", sArchivo2);
                        if (File.Exists(path2))
                        {
                            if (!System.IO.Directory.Exists(rutapendientes)) { System.IO.Directory.CreateDirectory(rutapendientes); }
                            File.Copy(path2, System.IO.Path.Combine(rutapendientes, sArchivo2), true);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                try
                {
                    // Checks RespuestaSRI after the XML cross-check, so an invoice upgraded to
                    // AUTORIZADO sends no alert.
                    if (RespuestaSRI != "AUTORIZADO")
                    {
                        // The failure alert goes to EmailNotifFallasFE with the earlier answer and
                        // the access key. The call is not awaited, so a failure inside it does not
                        // reach this try/catch.
                        EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(await Facturacion.ClsFacturacion.ObtenCofigCorreoAsync(), EmailNotifFallasFE, VariablesGlobales.NombreEmpresa + " Documento DEVUELTO", "Factura devuelta respuesta Anterior: " + respuestaanterior + " " + respuesta.getClaveAcceso().ToString() + ".", "", "", "", @"https://correo.example/api/Mail/Enviar", "", "", "", "Bradaren");
                    }
                }
                catch (Exception)
                {
                }

                // Authorized path: the status is set to AUT first, then the XML and PDF copies for
                // the access key are ensured under rutaautorizado\Facturas.
                if (RespuestaSRI == "AUTORIZADO")
                {
                    try
                    {
                        await new Entidades.Client.Factura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                        string destino = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Bradaren\XML\";
                        AplicacionContable.Utilidades.SimpleFileCopy Documentos = new AplicacionContable.Utilidades.SimpleFileCopy();
                        // The local Documents\Bradaren\XML folder is the source for the authorized
                        // XML. If the file is in neither place, the invoice is rebuilt with the
                        // access key in place of documento_.
                        if (File.Exists(rutaautorizado + "\\Facturas\\" + factura.getClaveAcc() + ".xml") == false)
                        {
                            if (File.Exists(destino + factura.getClaveAcc() + ".xml"))
                            {
                                Documentos.Copiar(destino, rutaautorizado + "\\Facturas\\", factura.getClaveAcc() + ".xml", factura.getClaveAcc() + ".xml");
                            }
                            else
                            {
                                // The rebuild passes numero_ as the document, type 1 and the
                                // access key. Only the consecutive number is kept; the returned
                                // invoice is discarded.
                                Facturacion.ClsFacturacion.CrearFacturaByRefResult resultadoReenvio = await Facturacion.ClsFacturacion.crearFacturaByRefUiAsync(numero_.ToString(), 1, ambiente_.ToString(), fechaTxt, factura.getClaveAcc(), null);
                                secuencialUsado = resultadoReenvio.Value_psConsec;
                                _ = resultadoReenvio.ReturnValue;
                            }

                        }
                        else
                        {
                            // When the XML is already in the Facturas folder, it is still
                            // overwritten from the Documents copy whenever that copy exists.
                            if (File.Exists(destino + factura.getClaveAcc() + ".xml"))
                            {
                                Documentos.Copiar(destino, rutaautorizado + "\\Facturas\\", factura.getClaveAcc() + ".xml", factura.getClaveAcc() + ".xml");
                            }
                        }

                        // The RIDE PDF is generated only if missing, from the built invoice's XML.
                        // The authorization date comes from the SRI XML, or else from the
                        // processor's response.
                        if (File.Exists(rutaautorizado + "\\Facturas\\" + factura.getClaveAcc() + ".pdf") == false)
                        {
                            GeneraRIDE.Ridex pdf = new GeneraRIDE.Ridex();
                            System.Xml.XmlDocument xmlsend = factura.crearXMLComprobante();
                            if (fechaAutorizacion == "" && respuesta.getFechaAutorizacion() != null)
                            {
                                fechaAutorizacion = respuesta.getFechaAutorizacion().ToString();
                            }

                            pdf.CrearRide(xmlsend, factura.getClaveAcc(), rutaautorizado + "\\Facturas\\" + factura.getClaveAcc() + ".pdf", rutalogo, fechaAutorizacion);

                        }

                        string Respmailsend = await new Entidades.Client.Factura().ObtenerCorreoClienteAsync(numero_, VariablesGlobales.CodEmpresa);
                        AplicacionContable.Utilidades.Diseno repx = new AplicacionContable.Utilidades.Diseno();
                        // enviado is never set to true here, so the third save always stores a
                        // sent flag of 0.
                        bool enviado = false;

                        // Third save, after the files are in place. It repeats the processor's
                        // state, and the AUT/FIR updates that follow reapply the mapping for those
                        // two states.
                        await GuardaResultadoDoctoAsync(doc, 1, respuesta.getClaveAcceso(), respuesta.getComprobanteID(), enviado != false ? 1 : 0, respuesta.getEstadoComprobante(), msg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());

                        if (respuesta.getEstadoComprobante() == "AUTORIZADO")
                        {
                            await new Entidades.Client.Factura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                        }
                        else if (respuesta.getEstadoComprobante() == "FIRMADO")
                        {
                            await new Entidades.Client.Factura().ActualizarStatusSRIAsync("FIR", numero_, VariablesGlobales.CodEmpresa);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure on the authorized path is logged under REENVIAR_GENERAL and
                        // does not change the returned state.
                        AutorizacionUnicoDoc.LogAuto("REENVIAR_GENERAL", ex);
                    }
                }
                else
                {
                    try
                    {
                        // With the BuscarRespuesta field set, the processor's state is mapped to a
                        // status code again; otherwise the SRI XML is read once more.
                        if (BuscarRespuesta == true)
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
                            // This second XML read only sets the status to AUT when an AUTORIZADO
                            // estado is found; it neither updates the stored date nor changes the
                            // returned RespuestaSRI.
                            try
                            {
                                firmado = System.IO.Path.Combine(rutaautorizado + "\\Facturas\\" + respuesta.getClaveAcceso() + "_sri.xml");
                                if (File.Exists(firmado) == false)
                                {
                                    await new Sri_xml().LlamarSriAsync(respuesta.getClaveAcceso(), "", firmado, "");
                                }
                                await Task.Delay(500);
                                XDocument xmlCustomer;
                                using (var fsSri = new FileStream(firmado, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                    xmlCustomer = await UiAsyncOperations.RunIoAsync(() => XDocument.Load(fsSri));
                                IEnumerable<XElement> Debit = from usu in xmlCustomer.Descendants("autorizaciones") select usu;
                                IEnumerable<XElement> mensaje = from usu in xmlCustomer.Descendants("mensajes") select usu;
                                IEnumerable<string> FechaAut = from x in Debit.Descendants("autorizacion") select (string)x.Element("fechaAutorizacion");
                                IEnumerable<string> EstadoAu = from x in Debit.Descendants("autorizacion") select (string)x.Element("estado");
                                foreach (string Item in FechaAut)
                                {
                                    try
                                    {
                                        if (Item.ToString() != "")
                                        {
                                            fechaAutorizacion = Item.ToString();
                                        }
                                    }
                                    catch (Exception) { fechaAutorizacion = ""; }
                                }
                                foreach (string itemauto in EstadoAu)
                                {
                                    try
                                    {
                                        if (itemauto.ToString() == "AUTORIZADO")
                                        {
                                            await new Entidades.Client.Factura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                                        }
                                    }
                                    catch (Exception) { }
                                }
                            }
                            catch (Exception)
                            {
                                // If the XML cannot be fetched or parsed, only the authorization
                                // date is cleared; the status stays as already saved.
                                fechaAutorizacion = "";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        AutorizacionUnicoDoc.LogAuto("REENVIAR_GENERAL", ex);
                    }
                }
                // The caller gets RespuestaSRI, which is the processor's state unless the first
                // XML cross-check upgraded it to AUTORIZADO.
                return RespuestaSRI;
                #endregion

            }
            catch (Exception)
            {
                // Any exception not caught inside, such as a bad doc id or a short documento_,
                // returns an empty string rather than a state.
                return "";
            }


            #endregion // fin legacy factura electronica
        }

    }
}
