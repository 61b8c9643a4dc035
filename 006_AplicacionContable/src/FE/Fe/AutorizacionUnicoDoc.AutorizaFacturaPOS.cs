/*
 * Authorizes one point-of-sale invoice and returns the resulting state text. It first lets a pilot
 * bridge handle the document, and stops there when the bridge says the older path should not run.
 * It then returns "DIFERIDO" unless deferred mode is known to be off. Otherwise it builds and
 * submits the invoice, and retries through a pending-document request when the first answer is not
 * final. It then reads the authority's answer file for a date and state, writes status codes and
 * results to the database, and, for authorized invoices, makes sure the XML and PDF exist in the
 * authorized folder.
 */
using AplicacionContable.Utilidades;
using Entidades.Client;
using DorraVio;
using DorraVio.Respuesta;
using Facturacion;
using GeneraRIDE;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace AplicacionContable.FE.Fe
{
    public partial class AutorizacionUnicoDoc
    {
        /// <summary>
        /// The result is one of these: the pilot's status, "DIFERIDO", the expired-date message,
        /// the state after the retry (possibly upgraded to "AUTORIZADO" from the answer file), or
        /// "" on an exception. doc is the number used to load and build the invoice, while numero_
        /// is the key passed to status updates and the client mail lookup.
        /// </summary>
        public async Task<string> AutorizaFacturaPOS(string doc, int TipoDoc, int ambiente_, int numero_, string documento_, string fecha_)
        {
            // Type 1 invoices use their own deferred-mode resolver, which may yield null; other
            // types get a plain bool widened to bool?. ConfigureAwait(true) resumes each
            // continuation on the captured UI synchronization context.
            bool? modoFeDiferido = TipoDoc == 1
                ? await ModoFE_ResolverDiferidoFactura01Async(VariablesGlobales.CodEmpresa).ConfigureAwait(true)
                : (bool?)await ModoFE_EsDiferidoAsync(VariablesGlobales.CodEmpresa).ConfigureAwait(true);

            var pilot = await SriFactura01PilotBridge.TryAuthorizeAsync(
                doc,
                TipoDoc,
                ambiente_,
                numero_,
                VariablesGlobales.CodEmpresa,
                modoFeDiferido).ConfigureAwait(true);

            // When the pilot handled the document, its status is returned as is, and none of the
            // database or file work below runs for it.
            if (!pilot.RunLegacy)
            {
                SriFactura01PilotBridge.TryShowCertificateBlock(pilot);
                return pilot.LegacyStatus;
            }

            // Both true and null (mode unknown) count as deferred; only an explicit false goes on
            // to immediate submission.
            if (modoFeDiferido != false)
                return "DIFERIDO";

            // The caller's environment value is overwritten here, so the value passed in only
            // reaches the pilot call above.
            ambiente_ = await ResolverAmbienteCatalogoEstrictoAsync();

            try
            {

                string CodigoNumerico = "";
                BraneLia factura1 = new BraneLia();
                List<ClsConstantes.sDetallesFact> vLstDetalleFactura = new List<ClsConstantes.sDetallesFact>();
                ClsUtileriasFrm oUt = new ClsUtileriasFrm();
                Resultado vRes = new Resultado();
                String sMsg = "";
                DateTime fechaTxt = DateTime.Today;
                // Convert.ToInt32 throws on a non-numeric doc, and the outer catch then makes the
                // method return "".
                Factura factura01Documento = await Factura.CreateAsync(Convert.ToInt32(doc), VariablesGlobales.CodEmpresa);
                DateTime fechaDoc = DateTime.Today;
                // Only invoices issued today are submitted. An invoice dated yesterday returns
                // this message without contacting the authority or writing to the database.
                if (fechaDoc != factura01Documento.fecemis.Date)
                    return "La fecha de emisión caducó";
                // fechaTxt is today's date, already checked to equal the emission date. The
                // consecutive value returned here becomes the numeric code passed to the upload
                // below.
                var facturaTyped = await ClsFacturacion.crearFacturaByRefUiAsync(doc, TipoDoc, ambiente_.ToString(), fechaTxt, documento_);
                CodigoNumerico = facturaTyped.Value_psConsec;
                var factura = facturaTyped.ReturnValue;
                var vSubirComprobantes = true;

                // vSubirComprobantes set to true asks the processor to send the document as well
                // as build it.
                var respuesta = factura1.procesarComprobante(factura, vSubirComprobantes);
                // The returned task is not awaited, so the upload runs alongside the rest of this
                // method.
                SubirAlVpsAsync(factura.getClaveAcc(), doc, TipoDoc, CodigoNumerico);
                string RespuestaSRI = respuesta.getEstadoComprobante();
                string respuestaanterior = RespuestaSRI;
                // These states, or an empty one, mean there is no final answer yet. The code then
                // asks again for the same document by its key fields instead of submitting it a
                // second time.
                if (RespuestaSRI == "DEVUELTA" || RespuestaSRI == "PROCESANDOSE" || RespuestaSRI == "ERROR" || RespuestaSRI == "")
                {
                    await Task.Delay(200);
                    // Messages are joined as "identifier-message" pairs separated by " | ". This
                    // text replaces respuestaanterior and later goes into the failure notification
                    // mail.
                    var mensajesSriDevuelta = respuesta.getMensajes().Select(m => m.getIdentificador() + "-" + m.getMensaje());

                    respuestaanterior = string.Join(" | ", mensajesSriDevuelta);
                    DorraVio.TiposComprobantes.ComprobantePendiente pendiente = new DorraVio.TiposComprobantes.ComprobantePendiente();
                    pendiente.setConfigCorreo(factura.getConfigCorreo());
                    pendiente.setConfigAplicacion(factura.getConfigAplicacion());
                    pendiente.setAmbiente(factura.getAmbiente());
                    pendiente.setTipoEmision(factura.getTipoEmision());
                    pendiente.setRuc(factura.getRuc());
                    pendiente.setCodDoc(factura.getCodDoc());
                    // documento_ is expected in the form "001-002-000000123": characters 0–2 give
                    // establishment "001" and characters 4–6 give emission point "002". A
                    // documento_ shorter than 7 characters throws here, and the method returns "".
                    pendiente.setEstablecimiento(documento_.Substring(0, 3));
                    pendiente.setPtoEmision(documento_.Substring(4, 3));
                    pendiente.setSecuencial(factura.getSecuencial());
                    pendiente.setAlterno(factura.getAlterno());
                    pendiente.setFechaEmision(factura.getFechaEmision());
                    // The pending request's answer replaces respuesta, so everything below reads
                    // the second answer, not the first.
                    respuesta = factura1.procesarComprobantePendiente(pendiente);
                    RespuestaSRI = respuesta.getEstadoComprobante();

                    try
                    {
                        string firmado = rutaautorizado + @"\Facturas\" + factura.getClaveAcc() + "_fir.xml";

                        if (File.Exists(firmado))
                        {
                            // These are two bounded waits for the signed XML file to stop
                            // changing, each followed by a short pause if it fails. Any error is
                            // ignored and the flow continues.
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

                // This first save records the state after the optional retry; the send flag is 0
                // and sMsg is still empty.
                await GuardaResultadoDoctoAsync(doc, 1, respuesta.getClaveAcceso(), respuesta.getComprobanteID(), 0, RespuestaSRI, sMsg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());

                GuardaLogSRI(doc, 1, respuesta);
                string fechaAutorizacion = "";
                // This branch sets RespuestaSRI, which is also the return value, to "AUTORIZADO"
                // when the authority's answer file confirms authorization with a non-empty date.
                if (RespuestaSRI != "AUTORIZADO")
                {
                    // Path.Combine with a single argument just returns the concatenated path. The
                    // answer file is fetched only when it is not already on disk, and the 500 ms
                    // pause follows either way.
                    var doc2 = Path.Combine(rutaautorizado + @"\Facturas\" + respuesta.getClaveAcceso() + "_sri.xml");
                    if (!File.Exists(doc2))
                    {
                        await new Sri_xml().LlamarSriAsync(respuesta.getClaveAcceso(), "", doc2, "");
                    }
                    await Task.Delay(500);
                    try
                    {
                        // 1. Cargar el XML desde el archivo
                        XDocument loadedData;
                        // FileShare.ReadWrite lets the file be read while another handle still has
                        // it open for writing.
                        using (var fs = new FileStream(doc2, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            loadedData = await UiAsyncOperations.RunIoAsync<XDocument>(() => XDocument.Load(fs));

                        var usuarios = from usu in loadedData.Descendants("autorizaciones")
                                       select usu;

                        // 3. Proyectar los datos que quieres mostrar
                        var autorizacion = from x in usuarios.Descendants("autorizacion")
                                           select (string)x.Element("fechaAutorizacion");
                        var estado = from x in usuarios.Descendants("autorizacion")
                                     select (string)x.Element("estado");

                        // The last non-empty fechaAutorizacion wins. A missing element casts to
                        // null, so row.ToString() throws and the catch resets the date to "". A
                        // later non-empty entry can still set it again.
                        foreach (string row in autorizacion)
                        {
                            try
                            {
                                if (row.ToString() != "")
                                    fechaAutorizacion = row.ToString();
                            }
                            catch (Exception ex)
                            {
                                fechaAutorizacion = "";
                            }
                        }

                        foreach (string row in estado)
                        {
                            try
                            {


                                // An AUTORIZADO entry upgrades the result only when a date was
                                // found. In that case the stored record gets that date and
                                // RespuestaSRI changes, while respuesta keeps the authority's own
                                // state.
                                if (row.ToString() == "AUTORIZADO")
                                {
                                    var Fe = new Entidades.Client.Fe();
                                    if (fechaAutorizacion != "")
                                    {
                                        await Fe.ActualizarFechaAu_EstadoAsync(respuesta.getClaveAcceso(), "AUTORIZADO", fechaAutorizacion);
                                        RespuestaSRI = "AUTORIZADO";
                                    }

                                }

                            }
                            catch (Exception ex)
                            {


                            }
                        }

                    }
                    catch (Exception e)
                    {


                    }

                    // Status codes come from respuesta's state, not from RespuestaSRI. An invoice
                    // upgraded from the answer file is therefore still coded by the response state
                    // here, and states other than the five listed leave the status unchanged.
                    if (respuesta.getEstadoComprobante() == "DEVUELTA")
                    {
                        await new Factura().ActualizarStatusSRIAsync("DEV", numero_, VariablesGlobales.CodEmpresa);
                    }
                    else
                    {
                        if (respuesta.getEstadoComprobante() == "ERROR")
                        {
                            await new Factura().ActualizarStatusSRIAsync("ERR", numero_, VariablesGlobales.CodEmpresa);
                        }
                        else
                        {
                            if (respuesta.getEstadoComprobante() == "NO AUTORIZADO")
                            {
                                await new Factura().ActualizarStatusSRIAsync("NOA", numero_, VariablesGlobales.CodEmpresa);
                            }
                            else
                            {
                                if (respuesta.getEstadoComprobante() == "AUTORIZADO")
                                {
                                    await new Factura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                                }
                                else
                                {
                                    if (respuesta.getEstadoComprobante() == "FIRMADO")
                                    {
                                        await new Factura().ActualizarStatusSRIAsync("FIR", numero_, VariablesGlobales.CodEmpresa);
                                    }

                                }
                            }
                        }
                    }

                    // Saves again with the response state, after the answer-file check and the
                    // status update.
                    await GuardaResultadoDoctoAsync(doc, 1, respuesta.getClaveAcceso(), respuesta.getComprobanteID(), 0, respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());
                    try
                    {
                        // Copies the signed XML into the pending folder, creating the folder if
                        // absent and overwriting any older copy; failures are ignored.
                        string rutaOrigenPen = rutaautorizado;
                        string nombreArchivo = factura.getClaveAcc() + "_fir.xml";
                        string firmado = Path.Combine(rutaOrigenPen + @"\Facturas\", nombreArchivo);

                        if (File.Exists(firmado))
                        {
                            Directory.CreateDirectory(rutapendientes);
                            File.Copy(firmado, Path.Combine(rutapendientes, nombreArchivo), true);
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }

                try
                {
                    // The notification depends on the response state, or on the answer file when
                    // it shows the document authorized. The send is not awaited, so a failure
                    // there is not caught here.
                    if (RespuestaSRI != "AUTORIZADO")
                    {
                        // respuestaanterior holds the joined messages when the retry ran;
                        // otherwise it holds the first state string.
                        var configCorreo = await ClsFacturacion.ObtenCofigCorreoAsync();
                        EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(configCorreo, EmailNotifFallasFE, VariablesGlobales.NombreEmpresa + " Documento DEVUELTO", "Factura devuelta respuesta Anterior: " + respuestaanterior + " " + respuesta.getClaveAcceso().ToString() + ".", "", "", "", "https://correo-api.example/api/Mail/Enviar", "", "", "", "Bradaren");
                    }
                }
                catch (Exception ex) { }
                // This test also uses the response state, or the answer file when it shows the
                // document authorized.
                if (RespuestaSRI == "AUTORIZADO")
                {
                    try

                    {
                        // The status is set to AUT before the file work. A later failure in this
                        // block is only logged, so the invoice stays marked authorized.
                        await new Factura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);


                        Utilidades.SimpleFileCopy sncopy3 = new Utilidades.SimpleFileCopy();
                        // SpecialFolder.Personal is the user's Documents folder; the XML is looked
                        // for under a fixed subfolder there.
                        string rutaPub3 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"\Bradaren\XML\";
                        // If the authorized folder lacks the XML, it is copied from the Documents
                        // folder when present there. Otherwise it is regenerated by building the
                        // invoice again, with numero_ as the document and the access key as
                        // documento_. When the XML already exists, a Documents copy is still
                        // copied over it.
                        if (!File.Exists(rutaautorizado + "\\Facturas\\" + factura.getClaveAcc() + ".xml"))
                        {
                            if (File.Exists(rutaPub3 + factura.getClaveAcc() + ".xml"))
                                sncopy3.Copiar(rutaPub3, rutaautorizado + @"\Facturas\", factura.getClaveAcc() + ".xml", factura.getClaveAcc() + ".xml");
                            else
                            {
                                await Facturacion.ClsFacturacion.crearFacturaByRefUiAsync(numero_.ToString(), 1, ambiente_.ToString(), fechaTxt,
                                              factura.getClaveAcc());
                            }
                        }
                        else
                        {
                            if (File.Exists(rutaPub3 + factura.getClaveAcc() + ".xml"))
                                sncopy3.Copiar(rutaPub3, rutaautorizado + @"\Facturas\", factura.getClaveAcc() + ".xml", factura.getClaveAcc() + ".xml");
                        }
                        // The PDF is built only when missing, from the XML the invoice object
                        // produces. With no date from the answer file, it uses the response's
                        // authorization date in string form.
                        if (!File.Exists(rutaautorizado + "\\Facturas\\" + factura.getClaveAcc() + ".pdf"))
                        {
                            GeneraRIDE.Ridex ride = new GeneraRIDE.Ridex();
                            System.Xml.XmlDocument comprobanteA = factura.crearXMLComprobante();
                            if (fechaAutorizacion == "")
                                fechaAutorizacion = respuesta.getFechaAutorizacion().ToString();
                            ride.CrearRide(comprobanteA, factura.getClaveAcc(), rutaautorizado + "\\Facturas\\" + factura.getClaveAcc() + ".pdf", rutalogo, fechaAutorizacion);
                        }

                        string Mail = await new Factura().ObtenerCorreoClienteAsync(numero_, VariablesGlobales.CodEmpresa);
                        Diseno diseno = new Diseno();
                        bool enviado = false;
                        if (Mail.Length <= 0)
                            enviado = false;
                        else
                            enviado = false;
                        if (enviado == true)
                        {
                            await new Entidades.Client.Fe().ActualizarEstadoEnvioAsync(factura.getClaveAcc(), 1);
                        }

                        // The send flag is 1 only when enviado is true. The result is saved with
                        // the response state and authorization number.
                        await GuardaResultadoDoctoAsync(doc, 1, respuesta.getClaveAcceso(), respuesta.getComprobanteID(), ((enviado == true) ? 1 : 0), respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());

                        // The status is written again from the response state, so a response still
                        // reading FIRMADO replaces the AUT set above with FIR.
                        if (respuesta.getEstadoComprobante() == "AUTORIZADO")
                        {
                            await new Factura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                        }
                        else
                        {
                            if (respuesta.getEstadoComprobante() == "FIRMADO")
                            {
                                await new Factura().ActualizarStatusSRIAsync("FIR", numero_, VariablesGlobales.CodEmpresa);
                            }

                        }
                    }
                    catch (Exception eu)
                    { LogAuto("REENVIAR_GENERAL", eu); }

                }
                else
                {

                    try
                    {
                        // When BuscarRespuesta is true, the status follows the response state.
                        // Otherwise the answer file is read, and only an AUTORIZADO entry in it
                        // changes the status.
                        if (BuscarRespuesta == true)
                        {
                            if (respuesta.getEstadoComprobante() == "DEVUELTA")
                            {
                                await new Factura().ActualizarStatusSRIAsync("DEV", numero_, VariablesGlobales.CodEmpresa);
                            }
                            else
                            {
                                if (respuesta.getEstadoComprobante() == "ERROR")
                                {
                                    await new Factura().ActualizarStatusSRIAsync("ERR", numero_, VariablesGlobales.CodEmpresa);
                                }
                                else
                                {
                                    if (respuesta.getEstadoComprobante() == "NO AUTORIZADO")
                                    {
                                        await new Factura().ActualizarStatusSRIAsync("NOA", numero_, VariablesGlobales.CodEmpresa);
                                    }
                                    else
                                    {
                                        if (respuesta.getEstadoComprobante() == "AUTORIZADO")
                                        {
                                            await new Factura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);
                                        }
                                        else
                                        {
                                            if (respuesta.getEstadoComprobante() == "FIRMADO")
                                            {
                                                await new Factura().ActualizarStatusSRIAsync("FIR", numero_, VariablesGlobales.CodEmpresa);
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
                                // Same fetch-and-read as above, but here an authorized entry only
                                // sets the AUT status. It does not update the stored date or
                                // RespuestaSRI, so the value returned does not change.
                                var doc2 = Path.Combine(rutaautorizado + @"\Facturas\" + respuesta.getClaveAcceso() + "_sri.xml");
                                if (!File.Exists(doc2))
                                {
                                    await new Sri_xml().LlamarSriAsync(respuesta.getClaveAcceso(), "", doc2, "");
                                }
                                await Task.Delay(500);
                                // 1. Cargar el XML desde el archivo
                                XDocument loadedData2;
                                using (var fs2 = new FileStream(doc2, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                    loadedData2 = await UiAsyncOperations.RunIoAsync<XDocument>(() => XDocument.Load(fs2));

                                var usuarios = from usu in loadedData2.Descendants("autorizaciones")
                                               select usu;

                                // 3. Proyectar los datos que quieres mostrar
                                var autorizacion = from x in usuarios.Descendants("autorizacion")
                                                   select (string)x.Element("fechaAutorizacion");
                                var estado = from x in usuarios.Descendants("autorizacion")
                                             select (string)x.Element("estado");

                                foreach (string row in autorizacion)
                                {
                                    try
                                    {
                                        if (row.ToString() != "")
                                            fechaAutorizacion = row.ToString();
                                    }
                                    catch (Exception ex)
                                    {
                                        fechaAutorizacion = "";
                                    }
                                }

                                foreach (string row in estado)
                                {
                                    try
                                    {


                                        if (row.ToString() == "AUTORIZADO")
                                        {
                                            await new Factura().ActualizarStatusSRIAsync("AUT", numero_, VariablesGlobales.CodEmpresa);

                                        }

                                    }
                                    catch (Exception ex)
                                    {


                                    }
                                }

                            }
                            catch (Exception e)
                            {
                                // Any failure fetching or reading the answer file clears the date
                                // and leaves the status as it was.
                                fechaAutorizacion = "";
                            }
                        }
                    }
                    catch (Exception ep)
                    {
                        // Errors from either branch are logged under the same tag as the
                        // authorized path.
                        LogAuto("REENVIAR_GENERAL", ep);
                    }
                }
                // The caller gets the state after the retry, or "AUTORIZADO" when the first
                // answer-file check upgraded it.
                return RespuestaSRI;
            }
            catch (Exception ex)
            {
                // Any failure not caught inside, such as a failed invoice load or the
                // establishment substring, is reported as an empty string.
                return "";
            }
        }
    }
}
