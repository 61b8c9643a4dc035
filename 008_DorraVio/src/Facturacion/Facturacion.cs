/*
 * Signs XML vouchers, sends them to the SRI reception web service, then asks the SRI authorization
 * service about each one by access key, and turns every answer into a RespuestaInterna.
 * ProcesarComprobante writes the XML into a folder chosen by document type, has Firma sign that
 * file, reloads the signed copy, keeps a one-time backup and removes the working file before
 * sending. ProcesarComprobanteFirmado starts from a document that is already signed.
 * ProcesarComprobanteLote and procesarComprobantesPendientesAutorizacion handle batch answers and
 * queries by key alone. ValidarComprobante and AutorizarComprobante map the raw XmlNode arrays
 * from the service clients into response objects, and the CrearRespuesta methods build XML and
 * messages from those objects. Most communication and parsing failures become an ERROR response
 * with code 1000, but file system steps and missing ambiente or claveAcceso nodes read outside a
 * try still throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using DorraVio.Respuesta;
using DorraVio.Utiles;
using DorraVio.FirmaElectronica;
using DorraVio.SRI.Recepcion;
using DorraVio.SRI.Autorizacion;

namespace DorraVio.Facturacion
{
    public class Facturacion
    {

        /// <summary>
        /// One signer serves every ProcesarComprobante call. Its passCertificado, dirCertificado
        /// and dirXml are reassigned on each call just before FirmarComprobante, so they describe
        /// the current voucher when signing starts.
        /// </summary>
        Firma firma;
        /// <summary>
        /// Serialises XmlDocument to a string before each reception call, in all three processing
        /// paths.
        /// </summary>
        Util util;

        public Facturacion()
        {
            this.util = new Util();
            this.firma = new Firma();
        }

        // Obtiene el codDoc del XML. Primero del tag <codDoc>, y si no existe, del campo 9-10 de la claveAcceso.
        private string obtenerCodDoc(XmlDocument xmlComprobante)
        {
            // Reads the text of the first codDoc element anywhere in the document. If that element
            // has no child node, the method falls through to the access-key fallback.
            XmlNode nodoCodDoc = xmlComprobante.GetElementsByTagName("codDoc").Item(0);
            if (nodoCodDoc != null && nodoCodDoc.FirstChild != null)
                return nodoCodDoc.FirstChild.Value;

            // Substring(8, 2) takes the characters at index 8 and 9. For example, a key with '0'
            // and '4' in those places yields "04". A missing claveAcceso, or a key shorter than 10
            // characters, ends with the empty string.
            XmlNode nodoClave = xmlComprobante.GetElementsByTagName("claveAcceso").Item(0);
            if (nodoClave != null && nodoClave.FirstChild != null)
            {
                string claveAcceso = nodoClave.FirstChild.Value;
                if (claveAcceso.Length >= 10)
                    return claveAcceso.Substring(8, 2);
            }

            return "";
        }

        // Crea la ruta de carpeta para guardar el XML según el tipo de documento.
        private string crearNombreCarpeta(XmlDocument xmlComprobante)
        {
            string carpeta="";
            string codDoc = obtenerCodDoc(xmlComprobante);

            // An empty code returns an empty folder name. Path.Combine in ProcesarComprobante
            // treats that as no subfolder, so the file is written directly in the authorized
            // directory.
            if(codDoc == "")
                return carpeta;

            // A code not listed here, for example "02", also leaves the name empty and uses that
            // same root directory.
            if (codDoc == "01")
            {
                carpeta = "Facturas";
            }
            else if (codDoc == "04")
            {
                carpeta = "Notas de Crédito";
            }
            else if (codDoc == "03")
            {
                carpeta = "Liquidacion";
            }
            else if (codDoc == "05")
            {
                carpeta = "Notas de Débito";
            }
            else if (codDoc == "06")
            {
                carpeta = "Guías de Remisión";
            }
            else if (codDoc == "07")
            {
                carpeta = "Retenciones";
            }

            return carpeta;
           
        }

        // Arma el nombre de archivo a partir de la clave de acceso; la clave no puede contener separadores de ruta.
        private static string NombreArchivoClave(string claveAcceso, string sufijo)
        {
            string nombre = claveAcceso + sufijo;
            // GetInvalidFileNameChars includes the directory separators, so a key that passes this
            // check combines into a file directly inside the target folder. ProcesarComprobante
            // does not catch this ArgumentException, while the try blocks in
            // GuardarXmlFirmadoUnaVez and LogErrorSRI absorb it.
            if (nombre.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
                throw new ArgumentException("LA CLAVE DE ACCESO NO ES UN NOMBRE DE ARCHIVO VALIDO");
            return nombre;
        }

        // Mantiene un respaldo único del XML firmado y evita duplicados exactos en el directorio de autorizados.
        private void GuardarXmlFirmadoUnaVez(string directorioRaiz, XmlDocument xmlComprobante)
        {
            try
            {
                // CreateDirectory on a directory that already exists does nothing, so repeating
                // the check is harmless.
                if (!System.IO.Directory.Exists(directorioRaiz))
                    System.IO.Directory.CreateDirectory(directorioRaiz);

                // A missing claveAcceso element throws NullReferenceException here. The catch
                // below swallows it, and no backup is written.
                string claveAcceso = xmlComprobante.GetElementsByTagName("claveAcceso").Item(0).FirstChild.Value;
                string rutaFirmado = System.IO.Path.Combine(directorioRaiz, NombreArchivoClave(claveAcceso, "_fir.xml"));

                // The first signed copy for a key is kept. Later runs with the same key leave it
                // untouched, even if the new signature differs.
                if (System.IO.File.Exists(rutaFirmado))
                    return;

                // Whitespace is preserved on save so the bytes covered by the XML signature are
                // not reformatted.
                xmlComprobante.PreserveWhitespace = true;
                xmlComprobante.Save(rutaFirmado);
            }
            catch
            {
                // Si no se puede guardar el respaldo, no bloqueamos la facturación principal.
            }
        }

        // Procesa el comprobante
        public RespuestaInterna ProcesarComprobante(XmlDocument xmlComprobante, ConfigAplicacion configAplicacion,
            bool envioSRI)
        {

            // Every file from this call goes under the configured authorized directory: the
            // working XML and the _fir.xml backup in the type subfolder, and error logs in LOGS at
            // the base level.
            String dirAutorizados = configAplicacion.getDirAutorizados();

            String carpetaNombre = crearNombreCarpeta(xmlComprobante);

            dirAutorizados = System.IO.Path.Combine(dirAutorizados, carpetaNombre);

            if (!System.IO.Directory.Exists(dirAutorizados))
            {
                System.IO.Directory.CreateDirectory(dirAutorizados);
            }

            // The voucher is written to disk as <claveAcceso>.xml because Firma is given a file
            // path through dirXml. A missing claveAcceso throws NullReferenceException before
            // anything is saved, and an invalid key throws ArgumentException.
            String nombreArchivoXML = dirAutorizados + "\\"
                + NombreArchivoClave(xmlComprobante.GetElementsByTagName("claveAcceso").Item(0).FirstChild.Value, ".xml");

            // An old file with the same name is deleted first. Each failed attempt waits 300 ms,
            // with up to five attempts, so there are at most about 1.5 s of waiting, and a
            // successful delete leaves the loop through break. If all five attempts fail, the Save
            // below either overwrites the file or throws, depending on whether it can still be
            // opened.
            if (System.IO.File.Exists(nombreArchivoXML))
            {
                int intentos = 0;
                while (intentos < 5)
                {
                    try
                    {
                        System.IO.File.Delete(nombreArchivoXML);
                    }
                    catch
                    {
                        System.Threading.Thread.Sleep(300);
                        intentos++;
                        continue;
                    }
                    break;
                }
            }

            xmlComprobante.Save(nombreArchivoXML);

            //Firma el documento
            firma.passCertificado = configAplicacion.getPassFirma();
            firma.dirCertificado = configAplicacion.getDirFirma();
            firma.dirXml = nombreArchivoXML;

            // Firma reports its outcome through the estado string. Only "FIRMADO" causes the
            // signed file to be reloaded, and "ERROR" ends the method below once the working file
            // has been removed.
            RespuestaInterna firmado = firma.FirmarComprobante();

            if (firmado.getEstadoComprobante() == "FIRMADO")
            {
                // PreserveWhitespace is set before Load so the signed content is kept exactly.
                // Load replaces the content of the XmlDocument that was passed in, so the caller's
                // object now holds the signed version.
                xmlComprobante.PreserveWhitespace = true;
                xmlComprobante.Load(nombreArchivoXML);
                firmado.setComprobante(xmlComprobante);
                // The backup goes into the same type folder as <claveAcceso>_fir.xml, and it is
                // written before the working <claveAcceso>.xml is deleted.
                GuardarXmlFirmadoUnaVez(dirAutorizados, xmlComprobante);
            }

            try
            {
                // The working file is deleted whether or not signing succeeded. A failed delete is
                // ignored, and the retry loop of the next call with the same key deals with the
                // leftover file.
                System.IO.File.Delete(nombreArchivoXML);
            }
            catch
            {
            }


            if (firmado.getEstadoComprobante() == "ERROR")
            {
                return firmado;
            }
            // With envioSRI false, Firma's response is returned as is, without contacting SRI.
            if (envioSRI == false)
            {
                return firmado;
            }

            // ambiente is read from the voucher and passed to the reception client. This line is
            // outside any try, so a document without an ambiente element throws here.
            String ambiente = xmlComprobante.GetElementsByTagName("ambiente").Item(0).FirstChild.Value;
            respuestaSolicitud respuestaRecepcion = null;

            try
            {
                // The signed document held in firmado is serialised and sent. The file on disk is
                // not read again.
                respuestaRecepcion = ValidarComprobante(this.util.convertirXMLToString(firmado.getComprobante()), ambiente);
            }
            catch (Exception ex)
            {
                string mensajeError = ex.Message;
                // For HTTP errors the server's response body is appended after " RESPUESTA HTTP:
                // ", so both the log line and the returned ERROR carry the explanation from SRI.
                if (ex is System.Net.WebException webEx)
                {
                    mensajeError = webEx.Message;
                    if (webEx.Response != null)
                    {
                        using (var reader = new System.IO.StreamReader(webEx.Response.GetResponseStream()))
                        {
                            mensajeError += " RESPUESTA HTTP: " + reader.ReadToEnd();
                        }
                    }
                }
                // The detailed text is both logged and returned here. ProcesarComprobanteFirmado
                // logs the same detail but returns a fixed message.
                LogErrorSRI(xmlComprobante, mensajeError, configAplicacion);
                return CrearRespuestaException(mensajeError);
            }
            // A DEVUELTA answer whose messages all mention ds:Signature is not treated as a
            // rejection and goes on to the authorization query. Any other DEVUELTA that has
            // comprobantes becomes a reception response built on the signed document.
            if (respuestaRecepcion.estado == "DEVUELTA" && respuestaRecepcion.comprobantes != null &&
                respuestaRecepcion.comprobantes.Length != 0 && !EsSoloErrorFirmaXAdES(respuestaRecepcion))
            {
                try
                {
                    return CrearRespuestaRecepcion(respuestaRecepcion, firmado.getComprobante());
                }
                catch (Exception ex)
                {
                    return CrearRespuestaException("PROBLEMAS CREANDO LA RESPUESTA DE RECEPCION DEL SRI");
                }
                
            }
            else if (respuestaRecepcion.estado == "DEVUELTA" &&
                     (respuestaRecepcion.comprobantes == null || respuestaRecepcion.comprobantes.Length == 0) &&
                     !EsSoloErrorFirmaXAdES(respuestaRecepcion))
            {
                return CrearRespuestaException("RESPUESTA DE RECEPCION CON ARREGLO DE COMPROBANTES VACIOS");
            }
            else
            {
                respuestaComprobante respuestaAutorizacion = null;
                try
                {
                    string claveAccesoAutorizar = xmlComprobante.GetElementsByTagName("claveAcceso").Item(0).FirstChild.Value;
                    // Authorization is requested by access key only. AutorizarComprobante rethrows
                    // any failure with the key prefixed, and the catch below replaces that with a
                    // fixed ERROR message.
                    respuestaAutorizacion = AutorizarComprobante(claveAccesoAutorizar);
                    if (respuestaAutorizacion.autorizaciones != null) { 
                        foreach (autorizacion auth in respuestaAutorizacion.autorizaciones) {
                            if (auth.estado != "AUTORIZADO") {
                                foreach (mensaje msg in auth.mensajes) {
                                    CrearRespuestaException("Clave:" + claveAccesoAutorizar + " Cod:" + msg.identificador + " Msg:" + msg.mensaje1 + " Info:" + msg.informacionAdicional);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    return CrearRespuestaException("PROBLEMAS EN LA COMUNICACION CON EL SERVICIO DE AUTORIZACION DEL SRI");
                }
                // CrearRespuestaAutorizacion decides the final state, including PROCESANDOSE when
                // SRI has not yet returned any autorizacion.
                return CrearRespuestaAutorizacion(respuestaAutorizacion);
            }

        }

        // Procesa un comprobante ya firmado: recepción y autorización
        public RespuestaInterna ProcesarComprobanteFirmado(XmlDocument xmlFirmado, ConfigAplicacion configAplicacion, bool envioSRI)
        {
            // Without envioSRI the input is returned labelled FIRMADO, and its signature is not
            // checked.
            if (!envioSRI)
            {
                RespuestaInterna soloFirmado = new RespuestaInterna();
                soloFirmado.setEstadoComprobante("FIRMADO");
                soloFirmado.setComprobante(xmlFirmado);
                return soloFirmado;
            }

            string ambiente = xmlFirmado.GetElementsByTagName("ambiente").Item(0).FirstChild.Value;
            respuestaSolicitud respuestaRecepcion = null;

            try
            {
                // No signing or file writing happens in this path. The caller's document is
                // serialised and sent directly.
                respuestaRecepcion = ValidarComprobante(util.convertirXMLToString(xmlFirmado), ambiente);
            }
            catch (Exception ex)
            {
                string mensajeError = ex.Message;
                if (ex is System.Net.WebException webEx)
                {
                    mensajeError = webEx.Message;
                    if (webEx.Response != null)
                    {
                        using (var reader = new System.IO.StreamReader(webEx.Response.GetResponseStream()))
                        {
                            mensajeError += " RESPUESTA HTTP: " + reader.ReadToEnd();
                        }
                    }
                }
                // The detailed error text goes only to the log, and the caller receives a fixed
                // message.
                LogErrorSRI(xmlFirmado, mensajeError, configAplicacion);
                return CrearRespuestaException("PROBLEMAS EN LA COMUNICACION CON EL SERVICIO DE RECEPCION DEL SRI");
            }

            if (respuestaRecepcion.estado == "DEVUELTA" && respuestaRecepcion.comprobantes != null &&
                respuestaRecepcion.comprobantes.Length != 0 && !EsSoloErrorFirmaXAdES(respuestaRecepcion))
            {
                try
                {
                    // CrearRespuestaRecepcion appends a respuestaSolicitud node to xmlFirmado
                    // itself, so the caller's document is modified.
                    return CrearRespuestaRecepcion(respuestaRecepcion, xmlFirmado);
                }
                catch (Exception)
                {
                    return CrearRespuestaException("PROBLEMAS CREANDO LA RESPUESTA DE RECEPCION DEL SRI");
                }
            }
            else if (respuestaRecepcion.estado == "DEVUELTA" && !EsSoloErrorFirmaXAdES(respuestaRecepcion))
            {
                return CrearRespuestaException("RESPUESTA DE RECEPCION CON ARREGLO DE COMPROBANTES VACIOS");
            }
            else
            {
                respuestaComprobante respuestaAutorizacion = null;
                try
                {
                    string claveAccesoAutorizar = xmlFirmado.GetElementsByTagName("claveAcceso").Item(0).FirstChild.Value;
                    // Any failure in the query or in parsing its answer becomes a fixed ERROR
                    // response.
                    respuestaAutorizacion = AutorizarComprobante(claveAccesoAutorizar);
                }
                catch (Exception)
                {
                    return CrearRespuestaException("PROBLEMAS EN LA COMUNICACION CON EL SERVICIO DE AUTORIZACION DEL SRI");
                }
                return CrearRespuestaAutorizacion(respuestaAutorizacion);
            }
        }

        /// <summary>
        /// Appends one line per failure to LOGS/&lt;claveAcceso&gt;.log under the base authorized
        /// directory, so repeated failures for the same key build up in one file.
        /// </summary>
        private void LogErrorSRI(XmlDocument xmlComprobante, string mensaje, ConfigAplicacion configAplicacion)
        {
            try
            {
                // The key stays empty when the document has no claveAcceso element with text.
                string claveAcceso = "";
                XmlNodeList nodosClave = xmlComprobante.GetElementsByTagName("claveAcceso");
                if (nodosClave != null && nodosClave.Count > 0 && nodosClave.Item(0)?.FirstChild != null)
                    claveAcceso = nodosClave.Item(0).FirstChild.Value;

                string rutaBase = configAplicacion.getDirAutorizados();
                string rutaLogs = System.IO.Path.Combine(rutaBase, "LOGS");
                if (!System.IO.Directory.Exists(rutaLogs))
                    System.IO.Directory.CreateDirectory(rutaLogs);

                string archivoLog = System.IO.Path.Combine(rutaLogs, NombreArchivoClave(claveAcceso, ".log"));
                // Each line has the form "yyyy-MM-dd HH:mm:ss | CLAVE:<key> | <message>". CR and
                // LF are turned into spaces so that a multi-line HTTP body stays inside a single
                // log entry.
                string linea = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " | CLAVE:" + claveAcceso + " | " + mensaje.Replace("\r", " ").Replace("\n", " ");
                // Any failure, such as a bad path, missing permissions or an invalid key, is
                // swallowed, so logging never changes what the caller returns.
                System.IO.File.AppendAllText(archivoLog, linea + System.Environment.NewLine, System.Text.Encoding.UTF8);
            }
            catch
            {
                // No bloqueamos el flujo si no se puede escribir el log
            }
        }

        /// <summary>
        /// Batch path: there is no signing and no exemption for signature-only rejections. Results
        /// are returned as raw respuestaSolicitud or respuestaLote objects attached to one
        /// RespuestaInterna, not as generated XML.
        /// </summary>
        public RespuestaInterna ProcesarComprobanteLote(XmlDocument xmlComprobante)
        {
            respuestaSolicitud respuestaRecepcion = null;
            RespuestaInterna ri = new RespuestaInterna();
            // This read is outside the try, so a missing ambiente throws to the caller.
            String ambiente = xmlComprobante.GetElementsByTagName("ambiente").Item(0).FirstChild.Value;

            //Intenta validar
            try
            {
                respuestaRecepcion = ValidarComprobante(this.util.convertirXMLToString(xmlComprobante), ambiente);
                // The reception answer is stored before its state is examined, so the ri returned
                // on success already carries it.
                ri.setRespuestaRecepcion(respuestaRecepcion);
            }
            catch (Exception ex)
            {
                return CrearRespuestaException("PROBLEMAS EN LA COMUNICACION CON EL SERVICIO DE RECEPCION DEL SRI");
            }

            //Si la respuesta de la validacion es DEVUELTA
            if (respuestaRecepcion.estado == "DEVUELTA" && respuestaRecepcion.comprobantes != null && respuestaRecepcion.comprobantes.Length != 0)
            {
                // For DEVUELTA with comprobantes, ri holds only the reception answer, and the
                // caller reads the rejection details from it.
                return ri;
            }
            else if (respuestaRecepcion.estado == "DEVUELTA")
            {
                return CrearRespuestaException("RESPUESTA DE RECEPCION CON ARREGLO DE COMPROBANTES VACIOS");
            }
            else //si la respuesta de validacion es RECIBIDA
            {
                respuestaLote respuestaAutorizacion = null;
                //INTENTA PEDIR LA AUTORIZACION
                try
                {
                    string claveAccesoAutorizar = xmlComprobante.GetElementsByTagName("claveAcceso").Item(0).FirstChild.Value;
                    // Uses the strict batch parser, which expects every element to be present.
                    respuestaAutorizacion = AutorizarComprobanteLote(claveAccesoAutorizar);
                }
                catch (Exception ex)
                {
                    return CrearRespuestaException("PROBLEMAS EN LA COMUNICACION CON EL SERVICIO DE AUTORIZACION DEL SRI");
                }

                // ri now carries both the reception answer and the batch authorization answer.
                ri.setRespuestaLote(respuestaAutorizacion);
                return ri;

            }

        }

        //PROCESA LOS COMPROBANTES PENDIENTES DE LLENAR EN EL WEBSERVICE POR EL CLIENTE
        //LA ENTRADA ES LA CLAVE QUE VIENE EN LA LISTA DE COMPROBANTES PENDIENTES
        public RespuestaInterna procesarComprobantesPendientesAutorizacion(String claveAcceso)
        {

            respuestaComprobante respuestaAutorizacion = null;
            try
            {
                // Only the authorization service is queried for this key. If SRI has no
                // autorizacion for it yet, CrearRespuestaAutorizacion answers PROCESANDOSE.
                respuestaAutorizacion = AutorizarComprobante(claveAcceso);
                if (respuestaAutorizacion.autorizaciones != null)
                {
                    foreach (autorizacion auth in respuestaAutorizacion.autorizaciones)
                    {
                        if (auth.estado != "AUTORIZADO")
                        {
                            foreach (mensaje msg in auth.mensajes)
                            {
                                CrearRespuestaException("Clave:" + claveAcceso + " Cod:" + msg.identificador + " Msg:" + msg.mensaje1 + " Info:" + msg.informacionAdicional);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return CrearRespuestaException("PROBLEMAS EN LA COMUNICACION CON EL SERVICIO DE AUTORIZACION DEL SRI");
            }
            return CrearRespuestaAutorizacion(respuestaAutorizacion);
        }

        //VALIDA EL COMPROBANTE
        private respuestaSolicitud ValidarComprobante(string comprobante, string ambiente)
        {

            // A new client is built on each call from the ambiente string taken from the document.
            RecepcionComprobantesOfflineService cliente = new RecepcionComprobantesOfflineService(ambiente);

            // This call is outside the try below, so network and service failures reach the
            // caller's catch, which is where the HTTP response body is extracted.
            object[] obj = cliente.validarComprobante(Encoding.UTF8.GetBytes(comprobante));

            respuestaSolicitud respuesta = new respuestaSolicitud();

            try
            {
                // Expected shape: obj[0] is an object[] whose first item is the XmlNode[] of the
                // answer's children. Node 0 holds the estado text and node 1 holds the list of
                // comprobantes.
                XmlNode[] nodoRespuestaArreglo = (XmlNode[])((object[])obj[0])[0];

                if (nodoRespuestaArreglo.Length != 0)
                {
                    respuesta.estado = nodoRespuestaArreglo.ElementAt(0).FirstChild.Value;

                    XmlNodeList nodoComprobantes = nodoRespuestaArreglo.ElementAt(1).ChildNodes;
                    int numComprobantes = nodoComprobantes.Count;

                    comprobante[] comprobantes = new comprobante[numComprobantes];

                    // In each comprobante, the text of the first child is the access key and the
                    // children of the last child are its messages.
                    for (int p = 0; p < numComprobantes; p++)
                    {
                        comprobante cb = new comprobante();
                        XmlNode comprobanteActual = nodoComprobantes.Item(p);

                        cb.claveAcceso = comprobanteActual.FirstChild.FirstChild.Value;

                        // The key and the message list are read before comprobanteActual is reused
                        // as the message cursor. The outer loop fetches each comprobante again by
                        // index, so that reuse does not disturb it.
                        XmlNodeList nodoListaMensajes = comprobanteActual.LastChild.ChildNodes;
                        int numMensajes = nodoListaMensajes.Count;
                        mensaje[] mensajes = new mensaje[numMensajes];

                        for (int k = 0; k < numMensajes; k++)
                        {
                            comprobanteActual = nodoListaMensajes.Item(k);
                            mensaje msg = new mensaje();
                            // identificador, mensaje and tipo must be present.
                            // informacionAdicional is optional and stays unset when it is missing.
                            msg.identificador = comprobanteActual["identificador"].FirstChild.Value;
                            msg.mensaje1 = comprobanteActual["mensaje"].FirstChild.Value;

                            if (comprobanteActual["informacionAdicional"] != null)
                            {

                                msg.informacionAdicional = comprobanteActual["informacionAdicional"].FirstChild.Value;
                            }

                            msg.tipo = comprobanteActual["tipo"].FirstChild.Value;
                            mensajes[k] = msg;
                        }
                        cb.mensajes = mensajes;
                        comprobantes[p] = cb;
                    }
                    respuesta.comprobantes = comprobantes;

                }
            }
            catch (Exception ex)
            {
                //No hace nada
            }

            // Any parsing exception is swallowed. The returned object can then hold only estado,
            // which is set first, with comprobantes never assigned, or it can hold neither.
            return respuesta;

        }

        //PIDE LA RESPUESTA DE LA AUTORIZACION EN BASE A LA CLAVE PROPORCIONADA
        private respuestaComprobante AutorizarComprobante(string claveAcceso)
        {

            // Parsing here is tolerant: a missing element becomes null, or "" and "0" for the two
            // header fields, instead of throwing.
            respuestaComprobante respuesta = new respuestaComprobante();

            try
            {
                // The client receives the single character at index 23 of the key. A key shorter
                // than 24 characters throws ArgumentOutOfRangeException, which the catch below
                // rewraps.
                AutorizacionComprobantesOfflineService cliente = new AutorizacionComprobantesOfflineService(claveAcceso.Substring(23, 1));

                object[] obj = cliente.autorizacionComprobante(claveAcceso);

                // An empty service answer returns the new respuestaComprobante without assigning
                // autorizaciones.
                if (obj == null || obj.Length == 0)
                    return respuesta;

                // Header nodes are read by position: 0 is the key that was queried, 1 is the count
                // and 2 is the list of autorizaciones. Fewer than three nodes throws
                // IndexOutOfRangeException into the catch.
                XmlNode[] nodoRespuestaArreglo = (XmlNode[])((object[])obj[0])[0];

                if (nodoRespuestaArreglo == null || nodoRespuestaArreglo.Length == 0)
                    return respuesta;

                respuesta.claveAccesoConsultada = nodoRespuestaArreglo[0]?.InnerText ?? "";
                respuesta.numeroComprobantes = nodoRespuestaArreglo[1]?.InnerText ?? "0";

                XmlNodeList nodoAutorizaciones = nodoRespuestaArreglo[2]?.ChildNodes;
                if (nodoAutorizaciones == null)
                    return respuesta;

                List<autorizacion> autorizaciones = new List<autorizacion>();

                foreach (XmlNode nodoAuth in nodoAutorizaciones)
                {
                    autorizacion auth = new autorizacion();
                    auth.ambiente = nodoAuth["ambiente"]?.InnerText;
                    auth.estado = nodoAuth["estado"]?.InnerText;
                    auth.comprobante = nodoAuth["comprobante"]?.InnerText;

                    if (nodoAuth["fechaAutorizacion"] != null)
                    {
                        // An unparseable date leaves fechaAutorizacion untouched. TryParse uses
                        // the current culture.
                        if (DateTime.TryParse(nodoAuth["fechaAutorizacion"].InnerText, out DateTime fecha))
                            auth.fechaAutorizacion = fecha;
                    }

                    if (auth.estado == "AUTORIZADO")
                    {
                        // numeroAutorizacion is read only for AUTORIZADO entries.
                        auth.numeroAutorizacion = nodoAuth["numeroAutorizacion"]?.InnerText;
                    }

                    List<mensaje> mensajes = new List<mensaje>();
                    XmlNode nodoMensajes = nodoAuth["mensajes"];
                    if (nodoMensajes != null)
                    {
                        foreach (XmlNode msgNode in nodoMensajes.ChildNodes)
                        {
                            mensaje msg = new mensaje
                            {
                                identificador = msgNode["identificador"]?.InnerText,
                                mensaje1 = msgNode["mensaje"]?.InnerText,
                                informacionAdicional = msgNode["informacionAdicional"]?.InnerText,
                                tipo = msgNode["tipo"]?.InnerText
                            };
                            mensajes.Add(msg);
                        }
                    }
                    // A missing mensajes element gives an empty array, not null, so later loops
                    // over auth.mensajes can run without a null check.
                    auth.mensajes = mensajes.ToArray();

                    autorizaciones.Add(auth);
                }

                respuesta.autorizaciones = autorizaciones.ToArray();
            }
            catch (Exception ex)
            {
                // Every failure, including the client constructor and the Substring, is rethrown
                // with the key and the full text of the original exception in its message, and the
                // original is kept as InnerException.
                throw new Exception("Clave:" + claveAcceso + " Ex:" + ex.ToString(), ex);
            }

            return respuesta;
        }

        //PIDE LA RESPUESTA DE LA AUTORIZACION DE LOTES EN BASE A LA CLAVE DE ACCESO PROPORCIONADA
        private respuestaLote AutorizarComprobanteLote(string claveAcceso)
        {

            // Nothing here is guarded. A null answer or a missing element throws to
            // ProcesarComprobanteLote, which then returns a fixed ERROR response; this includes
            // the mensajes element, and numeroAutorizacion for AUTORIZADO entries.
            AutorizacionComprobantesOfflineService cliente = new AutorizacionComprobantesOfflineService(claveAcceso.Substring(23, 1));

            respuestaLote respuesta = new respuestaLote();
            object[] obj = cliente.autorizacionComprobanteLote(claveAcceso);
            XmlNode[] nodoRespuestaArreglo = (XmlNode[])((object[])obj[0])[0];

            if (nodoRespuestaArreglo.Length != 0)
            {

                // Same positional layout as the single-voucher answer: the key, then the count,
                // then the autorizaciones.
                respuesta.claveAccesoLoteConsultada = nodoRespuestaArreglo.ElementAt(0).FirstChild.Value;
                respuesta.numeroComprobantesLote = nodoRespuestaArreglo.ElementAt(1).FirstChild.Value;
                XmlNodeList nodoAutorizaciones = nodoRespuestaArreglo.ElementAt(2).ChildNodes;



                int numAuth = nodoAutorizaciones.Count;
                autorizacion[] autorizaciones = new autorizacion[numAuth];

                for (int p = 0; p < numAuth; p++)
                {
                    autorizacion auth = new autorizacion();
                    XmlNode authActual = nodoAutorizaciones.Item(p);

                    auth.ambiente = authActual["ambiente"].FirstChild.Value;
                    auth.estado = authActual["estado"].FirstChild.Value;

                    auth.comprobante = authActual["comprobante"].FirstChild.Value;

                    if (auth.estado == "AUTORIZADO")
                    {
                        auth.numeroAutorizacion = authActual["numeroAutorizacion"].FirstChild.Value;

                    }

                    // authActual is reused as the message cursor only after every autorizacion
                    // field has been read from it.
                    XmlNodeList nodoListaMensajes = authActual["mensajes"].ChildNodes;
                    int numMensajes = nodoListaMensajes.Count;
                    mensaje[] mensajes = new mensaje[numMensajes];

                    for (int k = 0; k < numMensajes; k++)
                    {
                        authActual = nodoListaMensajes.Item(k);
                        mensaje msg = new mensaje();
                        msg.identificador = authActual["identificador"].FirstChild.Value;
                        msg.mensaje1 = authActual["mensaje"].FirstChild.Value;

                        if (authActual["informacionAdicional"] != null)
                        {

                            msg.informacionAdicional = authActual["informacionAdicional"].FirstChild.Value;
                        }

                        msg.tipo = authActual["tipo"].FirstChild.Value;
                        mensajes[k] = msg;

                    }

                    auth.mensajes = mensajes;
                    autorizaciones[p] = auth;
                }

                respuesta.autorizaciones = autorizaciones;

            }
            return respuesta;
        }

        /// <summary>
        /// Returns true when there are no comprobantes, or when every non-null message text
        /// contains "ds:Signature" in any letter case. It returns false at the first message
        /// without that text. For example, two messages containing "ds:Signature" and
        /// "DS:SIGNATURE" give true, and adding one message without it gives false. Null mensajes
        /// arrays and null texts are skipped.
        /// </summary>
        private bool EsSoloErrorFirmaXAdES(respuestaSolicitud respuesta)
        {
            if (respuesta == null || respuesta.comprobantes == null || respuesta.comprobantes.Length == 0)
                return true;

            foreach (comprobante comp in respuesta.comprobantes)
            {
                if (comp.mensajes == null)
                    continue;

                foreach (mensaje msg in comp.mensajes)
                {
                    if (msg.mensaje1 == null)
                        continue;

                    if (msg.mensaje1.IndexOf("ds:Signature", StringComparison.OrdinalIgnoreCase) < 0)
                        return false;
                }
            }

            return true;
        }

        //CREA LA RESPUESTA DE UN COMPROBANTE SIN AUTORIZAR DEVUELTO POR EL SRI
        private RespuestaInterna CrearRespuestaRecepcion(respuestaSolicitud respuestaRecepcion, XmlDocument xmlComprobante)
        {

            // The response starts with the estado from SRI, and only the first comprobante of the
            // answer is reported.
            RespuestaInterna resInterna = new RespuestaInterna();
            resInterna.setEstadoComprobante(respuestaRecepcion.estado);

            comprobante soloComprobanteDevuelto = respuestaRecepcion.comprobantes.ElementAt(0);
            // The respuestaSolicitud element is built with the voucher's own XmlDocument and
            // appended under its root. The returned document is therefore the voucher plus the
            // rejection details.
            XmlNode comprobanteNodo = xmlComprobante.DocumentElement;
            XmlNode nodoRespuestaSolicitud = xmlComprobante.CreateElement("respuestaSolicitud");

            XmlNode nodoEstado = xmlComprobante.CreateElement("estado");
            nodoEstado.AppendChild(xmlComprobante.CreateTextNode(respuestaRecepcion.estado));
            nodoRespuestaSolicitud.AppendChild(nodoEstado);

            XmlNode nodoComprobantes = xmlComprobante.CreateElement("comprobantes");

            XmlNode nodoComprobante = xmlComprobante.CreateElement("comprobante");
            XmlNode nodoClaveAcceso = xmlComprobante.CreateElement("claveAcceso");
            nodoClaveAcceso.AppendChild(xmlComprobante.CreateTextNode(soloComprobanteDevuelto.claveAcceso));
            nodoComprobante.AppendChild(nodoClaveAcceso);
            XmlNode nodoMensajes = xmlComprobante.CreateElement("mensajes");

            mensaje[] mensajesDevueltos = soloComprobanteDevuelto.mensajes;
            // A comprobante whose mensajes is null throws here. Both callers catch that and return
            // a fixed ERROR response.
            foreach (mensaje msg in mensajesDevueltos)
            {
                XmlNode nodoMensaje = xmlComprobante.CreateElement("mensaje");
                XmlNode nodoIdentificador = xmlComprobante.CreateElement("identificador");
                nodoIdentificador.AppendChild(xmlComprobante.CreateTextNode(msg.identificador));
                nodoMensaje.AppendChild(nodoIdentificador);

                XmlNode nodoM = xmlComprobante.CreateElement("mensaje");
                nodoM.AppendChild(xmlComprobante.CreateTextNode(msg.mensaje1));
                nodoMensaje.AppendChild(nodoM);

                // informacionAdicional is written only when it is non-empty. identificador,
                // mensaje and tipo elements are always created, even with null text.
                if (msg.informacionAdicional != null && msg.informacionAdicional != "")
                {
                    XmlNode nodoInfoAdicional = xmlComprobante.CreateElement("informacionAdicional");
                    nodoInfoAdicional.AppendChild(xmlComprobante.CreateTextNode(msg.informacionAdicional));
                    nodoMensaje.AppendChild(nodoInfoAdicional);
                }

                XmlNode nodoTipo = xmlComprobante.CreateElement("tipo");
                nodoTipo.AppendChild(xmlComprobante.CreateTextNode(msg.tipo));
                nodoMensaje.AppendChild(nodoTipo);

                nodoMensajes.AppendChild(nodoMensaje);

                //ESTADO DE PROCESANDOSE
                if (msg.identificador == "70")
                {
                    resInterna.setEstadoComprobante("PROCESANDOSE");
                    resInterna.addMensaje(new MensajeGenerado("3000", "EL COMPROBANTE SE ENCUENTRA SIENDO PROCESADO POR EL SRI. ENVIAR NUEVAMENTE EN UNOS 2 MIN", null, "PROCESANDOSE"));
                }
                else
                {
                    resInterna.addMensaje(new MensajeGenerado(msg.identificador, msg.mensaje1, msg.informacionAdicional, msg.tipo));
                }
            }

            nodoComprobante.AppendChild(nodoMensajes);
            nodoComprobantes.AppendChild(nodoComprobante);
            nodoRespuestaSolicitud.AppendChild(nodoComprobantes);
            // The new element is added after the root's existing children.
            comprobanteNodo.AppendChild(nodoRespuestaSolicitud);

            resInterna.setComprobante(xmlComprobante);

            return resInterna;
        }

        //CREA LA RESPUESTA DE UN COMPROBANTE AUTORIZADO O DEVUELTO
        public RespuestaInterna CrearRespuestaAutorizacionLote(autorizacion respuestaAutorizacion)
        {

            // Builds a standalone autorizacion document for one batch entry. estado and
            // numeroAutorizacion are also copied onto resInterna, and the comprobante goes into a
            // CDATA section so its embedded XML stays as text.
            RespuestaInterna resInterna = new RespuestaInterna();

            try
            {
                XmlDocument nuevoXml = new XmlDocument();
                XmlNode nuevoNodoDeclaracion = nuevoXml.CreateXmlDeclaration("1.0", "UTF-8", null);

                nuevoXml.AppendChild(nuevoNodoDeclaracion);

                XmlNode nodoAuth = nuevoXml.CreateElement("autorizacion");

                XmlNode nodoEstado = nuevoXml.CreateElement("estado");
                nodoEstado.AppendChild(nuevoXml.CreateTextNode(respuestaAutorizacion.estado));
                nodoAuth.AppendChild(nodoEstado);
                resInterna.setEstadoComprobante(respuestaAutorizacion.estado);

                if (respuestaAutorizacion.numeroAutorizacion != null && respuestaAutorizacion.numeroAutorizacion != "")
                {

                    XmlNode nodoNumAuth = nuevoXml.CreateElement("numeroAutorizacion");
                    nodoNumAuth.AppendChild(nuevoXml.CreateTextNode(respuestaAutorizacion.numeroAutorizacion));
                    nodoAuth.AppendChild(nodoNumAuth);
                    resInterna.setNumeroAutorizacion(respuestaAutorizacion.numeroAutorizacion);
                }

                XmlElement fechaAutorizacion = nuevoXml.CreateElement("fechaAutorizacion");
                // The date is written day first with a 24-hour clock. In .NET custom formats '/'
                // and ':' are replaced by the current culture's separators, so the output can
                // differ between cultures.
                fechaAutorizacion.AppendChild(nuevoXml.CreateTextNode((respuestaAutorizacion.fechaAutorizacion).ToString("dd/MM/yyyy HH:mm:ss")));
                fechaAutorizacion.SetAttribute("class", "fechaAutorizacion");
                nodoAuth.AppendChild(fechaAutorizacion);

                XmlNode nodoComprobante = nuevoXml.CreateElement("comprobante");
                nodoComprobante.AppendChild(nuevoXml.CreateCDataSection(respuestaAutorizacion.comprobante));
                nodoAuth.AppendChild(nodoComprobante);
                resInterna.setDocAutorizado(respuestaAutorizacion.comprobante);

                mensaje[] mensajes = respuestaAutorizacion.mensajes;
                if (mensajes != null)
                {
                    XmlNode nodoMensajes = nuevoXml.CreateElement("mensajes");
                    foreach (mensaje msg in mensajes)
                    {
                        XmlNode nodoMensaje = nuevoXml.CreateElement("mensaje");
                        XmlNode nodoIdentificador = nuevoXml.CreateElement("identificador");
                        nodoIdentificador.AppendChild(nuevoXml.CreateTextNode(msg.identificador));
                        nodoMensaje.AppendChild(nodoIdentificador);
                        XmlNode nodoTextoMensaje = nuevoXml.CreateElement("mensaje");
                        nodoTextoMensaje.AppendChild(nuevoXml.CreateTextNode(msg.mensaje1));
                        nodoMensaje.AppendChild(nodoTextoMensaje);
                        if (msg.informacionAdicional != null && msg.informacionAdicional != "")
                        {
                            XmlNode nodoInfoAdicional = nuevoXml.CreateElement("informacionAdicional");
                            nodoInfoAdicional.AppendChild(nuevoXml.CreateTextNode(msg.informacionAdicional));
                            nodoMensaje.AppendChild(nodoInfoAdicional);
                        }
                        XmlNode nodoTipo = nuevoXml.CreateElement("tipo");
                        nodoTipo.AppendChild(nuevoXml.CreateTextNode(msg.tipo));
                        nodoMensaje.AppendChild(nodoTipo);

                        nodoMensajes.AppendChild(nodoMensaje);
                        resInterna.addMensaje(new MensajeGenerado(msg.identificador, msg.mensaje1, msg.informacionAdicional, msg.tipo));
                    }
                    nodoAuth.AppendChild(nodoMensajes);
                }

                nuevoXml.AppendChild(nodoAuth);
                resInterna.setComprobante(nuevoXml);

            }
            catch (Exception ex)
            {
                // Any failure while building, for example a null element in mensajes, yields the
                // generic ERROR response instead of a partial document.
                return CrearRespuestaException("ERROR CREANDO EL XML DE RESPUESTA DE AUTORIZACION");
            }

            return resInterna;
        }

        /// <summary>
        /// Turns a single-voucher authorization answer into a standalone autorizacion document, and
        /// copies the state, number, authorized document and messages onto RespuestaInterna.
        /// </summary>
        private RespuestaInterna CrearRespuestaAutorizacion(respuestaComprobante respuestaAutorizacion)
        {

            RespuestaInterna resInterna = new RespuestaInterna();

            try
            {
                autorizacion[] autorizaciones = null;
                autorizacion auth = null;

                // A null or empty autorizaciones array makes the indexing throw. That case is
                // taken to mean SRI has not finished, and it is answered with PROCESANDOSE and
                // code 3000 rather than ERROR.
                try
                {
                    autorizaciones = respuestaAutorizacion.autorizaciones;
                    auth = autorizaciones[0];
                }
                catch (Exception ex)
                {
                    resInterna.setEstadoComprobante("PROCESANDOSE");
                    MensajeGenerado men = new MensajeGenerado();
                    men.setTipo("PROCESANDOSE");
                    men.setIdentificador("3000");
                    men.setMensaje("EL COMPROBANTE SE ENCUENTRA SIENDO PROCESADO POR EL SRI. ENVIAR NUEVAMENTE EN UNOS 2 MIN");
                    resInterna.addMensaje(men);
                    return resInterna;
                }
                
                // If the first entry is not AUTORIZADO, the first AUTORIZADO entry further down is
                // used; if there is none, the first entry stays. For example, [X, AUTORIZADO]
                // reports the second entry, while [X, Y] with neither authorized reports X.
                if (auth.estado != "AUTORIZADO")
                {
                    for (int i = autorizaciones.Length, j = 0; j < i; j++)
                    {
                        if (autorizaciones[j].estado == "AUTORIZADO")
                        {
                            auth = autorizaciones[j];
                            break;
                        }
                    }
                }

                XmlDocument nuevoXml = new XmlDocument();
                XmlNode nuevoNodoDeclaracion = nuevoXml.CreateXmlDeclaration("1.0", "UTF-8", null);

                nuevoXml.AppendChild(nuevoNodoDeclaracion);

                XmlNode nodoAuth = nuevoXml.CreateElement("autorizacion");

                XmlNode nodoEstado = nuevoXml.CreateElement("estado");
                nodoEstado.AppendChild(nuevoXml.CreateTextNode(auth.estado));
                nodoAuth.AppendChild(nodoEstado);
                resInterna.setEstadoComprobante(auth.estado);

                if (auth.numeroAutorizacion != null && auth.numeroAutorizacion != "")
                {
                    XmlNode nodoNumAuth = nuevoXml.CreateElement("numeroAutorizacion");
                    nodoNumAuth.AppendChild(nuevoXml.CreateTextNode(auth.numeroAutorizacion));
                    nodoAuth.AppendChild(nodoNumAuth);
                    resInterna.setNumeroAutorizacion(auth.numeroAutorizacion);
                }

                XmlElement fechaAutorizacion = nuevoXml.CreateElement("fechaAutorizacion");
                // Same day-first layout and culture-dependent separators as in
                // CrearRespuestaAutorizacionLote.
                fechaAutorizacion.AppendChild(nuevoXml.CreateTextNode(auth.fechaAutorizacion.ToString("dd/MM/yyyy HH:mm:ss")));
                fechaAutorizacion.SetAttribute("class", "fechaAutorizacion");
                nodoAuth.AppendChild(fechaAutorizacion);

                XmlNode nodoComprobante = nuevoXml.CreateElement("comprobante");
                // A null comprobante leaves the comprobante element empty, and docAutorizado is
                // not set.
                if (auth.comprobante != null)
                    nodoComprobante.AppendChild(nuevoXml.CreateCDataSection(auth.comprobante));
                nodoAuth.AppendChild(nodoComprobante);
                if (auth.comprobante != null)
                    resInterna.setDocAutorizado(auth.comprobante);

                mensaje[] mensajes = auth.mensajes;
                if (mensajes != null)
                {
                    XmlNode nodoMensajes = nuevoXml.CreateElement("mensajes");
                    foreach (mensaje msg in mensajes)
                    {
                        XmlNode nodoMensaje = nuevoXml.CreateElement("mensaje");
                        XmlNode nodoIdentificador = nuevoXml.CreateElement("identificador");
                        nodoIdentificador.AppendChild(nuevoXml.CreateTextNode(msg.identificador));
                        nodoMensaje.AppendChild(nodoIdentificador);
                        XmlNode nodoTextoMensaje = nuevoXml.CreateElement("mensaje");
                        nodoTextoMensaje.AppendChild(nuevoXml.CreateTextNode(msg.mensaje1));
                        nodoMensaje.AppendChild(nodoTextoMensaje);
                        if (msg.informacionAdicional != null && msg.informacionAdicional != "")
                        {
                            XmlNode nodoInfoAdicional = nuevoXml.CreateElement("informacionAdicional");
                            nodoInfoAdicional.AppendChild(nuevoXml.CreateTextNode(msg.informacionAdicional));
                            nodoMensaje.AppendChild(nodoInfoAdicional);
                        }
                        XmlNode nodoTipo = nuevoXml.CreateElement("tipo");
                        nodoTipo.AppendChild(nuevoXml.CreateTextNode(msg.tipo));
                        nodoMensaje.AppendChild(nodoTipo);

                        nodoMensajes.AppendChild(nodoMensaje);
                        // Only the chosen entry's messages are copied. Messages belonging to other
                        // autorizaciones are not reported.
                        resInterna.addMensaje(new MensajeGenerado(msg.identificador, msg.mensaje1, msg.informacionAdicional, msg.tipo));
                    }
                    nodoAuth.AppendChild(nodoMensajes);
                }

                nuevoXml.AppendChild(nodoAuth);
                resInterna.setComprobante(nuevoXml);

            }
            catch (Exception ex)
            {
                return CrearRespuestaException("ERROR CREANDO EL XML DE RESPUESTA DE AUTORIZACION");
            }

            return resInterna;
        }


        //Metodo que crea una respuesta en caso de que ocurra una excepcion
        private RespuestaInterna CrearRespuestaException(String mensaje)
        {
            // The error paths in this class end here: estado ERROR, identifier 1000, the given
            // text, no additional info, and tipo "EXCEPCION" taken from the enum name.
            RespuestaInterna resInterna = new RespuestaInterna();
            resInterna.setEstadoComprobante("ERROR");
            resInterna.addMensaje(new MensajeGenerado("1000", mensaje, null, TipoError.EXCEPCION.ToString()));
            return resInterna;
        }

        /// <summary>
        /// Names of this enum become MensajeGenerado tipo values through ToString.
        /// </summary>
        private enum TipoError
        {
            EXCEPCION = 0,
            AUTORIZACION = 1
        }

    }
}
