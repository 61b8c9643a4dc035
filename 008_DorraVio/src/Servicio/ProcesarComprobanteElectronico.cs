/*
 * Takes an electronic voucher through Facturacion and turns the returned RespuestaInterna into a
 * Respuesta for the caller, or into a batch response for a lot. It also writes the resulting XML
 * and a RIDE PDF to disk. There are four public entry points: a voucher built from objects, a
 * signed XML already on disk, a lot of vouchers, and a later check of a pending access key. In the
 * single-document flows, a failure before or during the Facturacion call ends the call with state
 * ERROR. After that point, failures while saving files or building the PDF only add WARNING
 * messages and keep the state Facturacion reported. Files go under the configured authorized
 * directory, in a subfolder chosen by crearNombreCarpeta from the document type code, with a name
 * built by crearNombreFichero from the access key.
 */
using System;
using System.IO;
using System.Xml;
using DorraVio;
using DorraVio.Respuesta;
using DorraVio.Facturacion;
using DorraVio.SRI.Recepcion;
using DorraVio.SRI.Autorizacion;
using DorraVio.Ride;
using DorraVio.TiposComprobantes;
using DorraVio.Utiles;
namespace DorraVio.Servicio {
    internal class ProcesarComprobanteElectronico {
        /// <summary>
        /// Metodo que se usa para procesar un comprobante electronico.
        /// Aqui se usa comprobante General que es la clase Base para los diferentes tipos
        /// de comprobantes.
        /// </summary>
        /// <param name="comprobante"></param>
        /// <returns></returns>
        public Respuesta.Respuesta procesarComprobante(ComprobanteGeneral comprobante, bool envioSRI) {
            // The method runs in three stages. A failure in stage one or two returns at once with
            // state ERROR and message code 1000. From stage three on, the response keeps the state
            // from Facturacion and failures only add warnings. envioSRI is passed unchanged to
            // Facturacion.
            ConfigAplicacion configAplicacion = comprobante.getConfigAplicacion();
            ConfigCorreo configCorreo = comprobante.getConfigCorreo();
            Util util = new Util();
            RespuestaInterna respuestaInterna = new RespuestaInterna();
            Respuesta.Respuesta respuesta = new Respuesta.Respuesta();
            Facturacion.Facturacion facturacion = new Facturacion.Facturacion();
            XmlDocument xmlComprobante = null;
            /** 01 - Creamos el Documento XML linea por linea  */
            try {
                xmlComprobante = comprobante.crearXMLComprobante();
                // The access key is the text of the first claveAcceso element. If that element or
                // its text is missing, the access throws and is reported as an error creating the
                // XML, with the exception message as detail.
                respuesta.setClaveAcceso(xmlComprobante.GetElementsByTagName("claveAcceso").Item(0).FirstChild.Value);
            } catch (Exception ex) {
                respuesta.setEstadoComprobante("ERROR");
                respuesta.addMensaje(new MensajeGenerado("1000", "ERROR CREANDO EL XML DEL DOCUMENTO RECIBIDO", ex.Message, "EXCEPCION"));
                return respuesta;
            }
            /** 02 - Procesamos el Documento XML en la Facturacion Electronica */
            try {
                // Facturacion receives the built XML, the application configuration and the
                // envioSRI flag. The RespuestaInterna it returns carries the state, the
                // authorization number, the messages and the documents that stage three reads.
                respuestaInterna = facturacion.ProcesarComprobante(xmlComprobante, configAplicacion, envioSRI);
            } catch (Exception ex) {
                respuesta.setEstadoComprobante("ERROR");
                respuesta.addMensaje(new MensajeGenerado("1000", "ERROR PROCESANDO EL XML DEL COMPROBANTE ELECTRONICO", ex.Message, "EXCEPCION"));
                return respuesta;
            }
            /** 03 - Procesamos la Respuesta de la Facturacion Electronica */
            respuesta.setEstadoComprobante(respuestaInterna.getEstadoComprobante());
            respuesta.setNumeroAutorizacion(respuestaInterna.getNumeroAutorizacion());
            // Facturacion's messages are placed on the response first, so any warnings added
            // further down come after them.
            respuesta.setMensajes(respuestaInterna.getMensajes());
            // A voucher that is only signed (FIRMADO) and an authorized one are both written to
            // disk and get a RIDE. Any other state skips straight to the final return.
            if (respuestaInterna.getEstadoComprobante() == "FIRMADO" || respuestaInterna.getEstadoComprobante() == "AUTORIZADO") {
                string dirAutorizados = configAplicacion.getDirAutorizados();
                string nombreFichero = "";
                string rutaCarpeta = "";
                try {
                    // For AUTORIZADO the response document is the <autorizacion> wrapper, so the
                    // folder and the RIDE are taken from the authorized voucher it carries.
                    xmlComprobante = respuestaInterna.getEstadoComprobante() == "AUTORIZADO"
                        ? util.convertirStringToXML(respuestaInterna.getDocAutorizado())
                        : respuestaInterna.getComprobante();
                    // crearNombreCarpeta returns an empty name for unknown type codes.
                    // Path.Combine with an empty second part leaves the base directory as it is,
                    // so such files land directly in the authorized folder.
                    string nombreCarpeta = crearNombreCarpeta(xmlComprobante);
                    dirAutorizados = Path.Combine(dirAutorizados, nombreCarpeta);
                    if (!Directory.Exists(dirAutorizados)) {
                        Directory.CreateDirectory(dirAutorizados);
                    }
                    // The file name comes from the access key set in stage one, so a key K becomes
                    // K.xml.
                    nombreFichero = crearNombreFichero(respuesta.getClaveAcceso());
                    rutaCarpeta = Path.Combine(dirAutorizados, nombreFichero);
                    // This writes the document Facturacion returned, not the one built in stage
                    // one. Any failure in this block, including creating the directory, becomes a
                    // WARNING and processing goes on to the PDF.
                    respuestaInterna.getComprobante().Save(rutaCarpeta);
                } catch (Exception ex) {
                    respuesta.addMensaje(new MensajeGenerado("1000", "ERROR GUARDANDO EL XML AUTORIZADO", ex.Message, "WARNING"));
                }
                try {
                    Ride.Ride objRide = new Ride.Ride();
                    String claveAcceso = respuesta.getClaveAcceso();
                    string fechaAutorizacion = "";
                    try {
                        // If the returned document has no fechaAutorizacion element, the lookup
                        // throws and the date stays empty. The response date is set only when a
                        // non-empty value is found.
                        fechaAutorizacion = respuestaInterna.getComprobante().GetElementsByTagName("fechaAutorizacion").Item(0).FirstChild.Value;
                        if (fechaAutorizacion != null)
                            if (fechaAutorizacion != "")
                                respuesta.setFechaAutorizacion(fechaAutorizacion);
                    } catch (Exception ex) {
                        try {
                            fechaAutorizacion = "";
                        } catch (Exception ex2) {
                            fechaAutorizacion = "";
                        }
                    }
                    // Both null and the literal "0" are turned into an empty string before the
                    // date is given to the RIDE builder.
                    if (fechaAutorizacion == null)
                        fechaAutorizacion = "";
                    if (fechaAutorizacion == "0")
                        fechaAutorizacion = "";
                    // The RIDE gets the document chosen above, the access key, the path of the
                    // saved XML and the logo directory. If the save block failed before the path
                    // was built, rutaCarpeta is still empty here. A RIDE failure adds its own
                    // WARNING.
                    objRide.CrearRide(xmlComprobante, claveAcceso, rutaCarpeta, configAplicacion.getDirLogo(), fechaAutorizacion);
                } catch (Exception ex) {
                    respuesta.addMensaje(new MensajeGenerado("1000", "ERROR GUARDANDO EL PDF AUTORIZADO", ex.Message, "WARNING"));
                }
                try {
                    // Within this branch the response is marked as having sent no mail. The catch
                    // adds a warning only if setting the flag itself throws.
                    respuesta.setCorreoEnviado(false);
                } catch (Exception ex) {
                    respuesta.setCorreoEnviado(false);
                    respuesta.addMensaje(new MensajeGenerado("1000", "ERROR ENVIANDO EL CORREO AL CLIENTE", ex.Message, "WARNING"));
                }
            }
            // Only for AUTORIZADO is the raw authorized XML text returned to the caller and the
            // authorization date read once more. A missing date here is ignored without a message.
            if (respuestaInterna.getEstadoComprobante() == "AUTORIZADO") {
                respuesta.setXmlAutorizado(respuestaInterna.getDocAutorizado());
                try {
                    string fechaAutorizacion = respuestaInterna.getComprobante().GetElementsByTagName("fechaAutorizacion").Item(0).FirstChild.Value;
                    if (fechaAutorizacion != null)
                        if (fechaAutorizacion != "")
                            respuesta.setFechaAutorizacion(fechaAutorizacion);
                } catch (Exception ex) {

                }
            }
            return respuesta;
        }

        /// <summary>
        /// Follows the same three stages as procesarComprobante, but starts from a signed XML file
        /// on disk instead of building one. Writing the file and building the RIDE is left to
        /// ProcesarFirmado.
        /// </summary>
        public Respuesta.Respuesta procesarComprobanteFirmado(string rutaXmlFirmado, ConfigAplicacion configAplicacion, bool envioSRI) {
            RespuestaInterna respuestaInterna = new RespuestaInterna();
            Respuesta.Respuesta respuestaComprobante = new Respuesta.Respuesta();
            var facturacion = new Facturacion.Facturacion();
            XmlDocument xmlComprobante = null;

            /** 01 - Cargamos el Documento XML firmado desde el Archivo en disco */
            try {
                // A missing file is reported with its own code 2000, and the path that was
                // searched is given as additional information.
                if (!File.Exists(rutaXmlFirmado)) {
                    respuestaComprobante.setEstadoComprobante("ERROR");
                    respuestaComprobante.addMensaje(new MensajeGenerado("2000",
                        "NO SE ENCONTRO EL XML FIRMADO EN DISCO",
                        "Ruta buscada: " + rutaXmlFirmado, "ERROR"));
                    return respuestaComprobante;
                }

                xmlComprobante = new XmlDocument();
                // Whitespace is kept so the loaded text is not reformatted. An XML signature's
                // digest covers the exact content, so reformatting would break it.
                xmlComprobante.PreserveWhitespace = true;
                xmlComprobante.Load(rutaXmlFirmado);

                // A missing access key does not stop processing. The response gets the placeholder
                // SIN_CA, which ProcesarFirmado later turns into the file name SIN_CA.xml.
                try {
                    string ca = xmlComprobante.GetElementsByTagName("claveAcceso")
                                              .Item(0).FirstChild.Value;
                    respuestaComprobante.setClaveAcceso(ca);
                } catch { respuestaComprobante.setClaveAcceso("SIN_CA"); }
            } catch (Exception ex) {
                respuestaComprobante.setEstadoComprobante("ERROR");
                respuestaComprobante.addMensaje(new MensajeGenerado("1000",
                    "ERROR CARGANDO EL XML FIRMADO DESDE DISCO",
                    ex.Message, "EXCEPCION"));
                return respuestaComprobante;
            }

            /** 02 - Enviamos al SRI y procesamos la autorización */
            try {
                // The loaded document is passed to Facturacion.ProcesarComprobanteFirmado
                // unchanged, together with the configuration and envioSRI.
                respuestaInterna = facturacion.ProcesarComprobanteFirmado(
                                        xmlComprobante, configAplicacion, envioSRI);
            } catch (Exception ex) {
                respuestaComprobante.setEstadoComprobante("ERROR");
                respuestaComprobante.addMensaje(new MensajeGenerado("1000",
                    "ERROR PROCESANDO EL XML FIRMADO CON EL SRI",
                    ex.Message, "EXCEPCION"));
                return respuestaComprobante;
            }

            /** 03 - Armamos la respuesta */
            respuestaComprobante.setEstadoComprobante(respuestaInterna.getEstadoComprobante());
            respuestaComprobante.setNumeroAutorizacion(respuestaInterna.getNumeroAutorizacion());
            respuestaComprobante.setMensajes(respuestaInterna.getMensajes());

            if (respuestaInterna.getEstadoComprobante() == "FIRMADO" ||
                respuestaInterna.getEstadoComprobante() == "AUTORIZADO") {

                string dirAutorizados = configAplicacion.getDirAutorizados();
                string rutaCarpeta = "";
                string nombreFichero = "";

                try {
                    // Exceptions from ProcesarFirmado's unguarded steps land here as a WARNING,
                    // for example while working out the folder or on the first directory creation.
                    // The state set above is kept.
                    ProcesarFirmado(xmlComprobante, respuestaInterna, configAplicacion, respuestaComprobante);
                } catch (Exception ex) {
                    respuestaComprobante.addMensaje(new MensajeGenerado("1000",
                        "ERROR GUARDANDO EL XML AUTORIZADO", ex.Message, "WARNING"));
                }
            }

            if (respuestaInterna.getEstadoComprobante() == "AUTORIZADO") {
                // As in procesarComprobante, only an authorized voucher returns its authorized XML
                // text and date. A missing date is skipped without a message.
                respuestaComprobante.setXmlAutorizado(respuestaInterna.getDocAutorizado());
                try {
                    string fa = respuestaInterna.getComprobante()
                                               .GetElementsByTagName("fechaAutorizacion")
                                               .Item(0).FirstChild.Value;
                    if (fa != null && fa != "")
                        respuestaComprobante.setFechaAutorizacion(fa);
                } catch (Exception) { }
            }

            return respuestaComprobante;
        }
        /// <summary>
        /// Writes the XML and the RIDE for procesarComprobanteFirmado. The folder comes from the
        /// document loaded from disk. The file written and the RIDE input come from the document
        /// Facturacion returned. Each of the save and RIDE steps reports its own WARNING, and the
        /// method never changes the response state.
        /// </summary>
        private void ProcesarFirmado(XmlDocument xmlComprobante, RespuestaInterna respuestaInterna, ConfigAplicacion configAplicacion, Respuesta.Respuesta respuesta) {

            string claveAcceso = "";
            // Falls back to SIN_CA when any link in the chain is null or the lookup throws.
            try {
                claveAcceso = respuestaInterna
                                ?.getComprobante()
                                ?.GetElementsByTagName("claveAcceso")
                                ?.Item(0)?.FirstChild?.Value ?? "SIN_CA";
            } catch {
                claveAcceso = "SIN_CA";
            }

            string dirAutorizados = configAplicacion.getDirAutorizados();
            string nombreCarpeta = crearNombreCarpeta(xmlComprobante);
            dirAutorizados = System.IO.Path.Combine(dirAutorizados, nombreCarpeta);

            if (!System.IO.Directory.Exists(dirAutorizados))
                System.IO.Directory.CreateDirectory(dirAutorizados);

            // The file name uses the key the caller stored on the response, not the key read
            // above.
            string nombreFichero = crearNombreFichero(respuesta.getClaveAcceso());
            string rutaCompleta = System.IO.Path.Combine(dirAutorizados, nombreFichero);

            try {
                // Because this second check runs inside a guarded block, a creation failure here
                // becomes a warning and the method returns before the save and the PDF.
                if (!System.IO.Directory.Exists(dirAutorizados)) {
                    System.IO.Directory.CreateDirectory(dirAutorizados);
                } else {
                }
            } catch (System.Exception ex) {
                respuesta.addMensaje(new MensajeGenerado(
                    "1000", "ERROR CREANDO DIRECTORIO", ex.Message, "WARNING"));
                return;
            }

            try {

                // From here on, xmlComprobante is the document Facturacion returned, so both the
                // save and the RIDE below use it.
                xmlComprobante = respuestaInterna.getComprobante();

                // A relative configured directory is resolved against the process's current
                // directory. For example, Autorizados\Facturas\K.xml becomes an absolute path
                // under that directory.
                if (!System.IO.Path.IsPathRooted(rutaCompleta)) {

                    rutaCompleta = System.IO.Path.GetFullPath(rutaCompleta);
                }

                xmlComprobante.Save(rutaCompleta);

            } catch (System.Exception ex) {
                respuesta.addMensaje(new MensajeGenerado(
                    "1000", "ERROR GUARDANDO EL XML FIRMADO", ex.Message, "WARNING"));
            }

            try {
                var objRide = new Ride.Ride();
                // The RIDE key is read without a guard. If it is missing, the whole RIDE step ends
                // with the ERROR CREANDO PDF RIDE warning.
                var ca = respuestaInterna.getComprobante()
                                         .GetElementsByTagName("claveAcceso")
                                         .Item(0).FirstChild.Value;
                string fechaAut = "";
                try {
                    // The date comes from the returned document. When it is absent, the inner
                    // catch leaves it empty and the RIDE is still built.
                    fechaAut = xmlComprobante.GetElementsByTagName("fechaAutorizacion")
                                            .Item(0).FirstChild.Value;
                    if (!string.IsNullOrEmpty(fechaAut))
                        respuesta.setFechaAutorizacion(fechaAut);
                } catch { fechaAut = ""; }

                objRide.CrearRide(xmlComprobante, ca, rutaCompleta,
                                  configAplicacion.getDirLogo(), fechaAut);
            } catch (System.Exception ex) {
                respuesta.addMensaje(new MensajeGenerado(
                    "1000", "ERROR CREANDO PDF RIDE", ex.Message, "WARNING"));
            }
        }

        /// <summary>
        /// Metodo que se usa para procesar un comprobante electronico en Lotes.
        /// El parametro que recibe es Comprobante Lote.
        /// </summary>
        /// <param name="comprobanteLote"> Recibe un Comprobante Lote</param>
        /// <returns></returns>
        public Respuesta.RespuestaComprobanteLote procesarComprobanteLotes(ComprobanteLote comprobanteLote) {
            // The lot builds its own XML and Facturacion submits it. One Respuesta per document is
            // then added to the batch response, from either the reception reply or the
            // authorization reply. Failures for the whole batch set the error flag and one general
            // message rather than a state.
            Util objUtil = new Util();
            ConfigAplicacion configAplicacion = comprobanteLote.getConfigAplicacion();
            ConfigCorreo configCorreo = comprobanteLote.getConfigCorreo();
            RespuestaInterna respuestaInterna = new RespuestaInterna();
            RespuestaComprobanteLote respuestaComprobanteLote = new RespuestaComprobanteLote();
            /**Creamos el Comprobante XML*/
            try {
                var facturacion = new Facturacion.Facturacion();
                // Here crearXMLComprobante returns a RespuestaInterna instead of an XmlDocument.
                // On ERROR only its first message is passed on, so that list must hold at least
                // one entry.
                respuestaInterna = comprobanteLote.crearXMLComprobante();
                // Verificamos si es que hubo errores en el Documento
                if (respuestaInterna.getEstadoComprobante() == "ERROR") {
                    respuestaComprobanteLote.setError(true);
                    respuestaComprobanteLote.setMensajeGeneral(respuestaInterna.getMensajes()[0]);
                    return respuestaComprobanteLote;
                }

                //Ahora Procesamos el Comprobante Electronico
                respuestaInterna = facturacion.ProcesarComprobanteLote(respuestaInterna.getComprobante());
                // An ERROR from submission is handled like a build error. Any other state,
                // including null, moves on to reading the replies.
                if (respuestaInterna.getEstadoComprobante() != null && respuestaInterna.getEstadoComprobante() == "ERROR") {
                    respuestaComprobanteLote.setError(true);
                    respuestaComprobanteLote.setMensajeGeneral(respuestaInterna.getMensajes()[0]);
                    return respuestaComprobanteLote;
                }
                // From here the batch counts as processed even when single documents were returned
                // or not authorized. Their outcome is found only in the per-document responses.
                respuestaComprobanteLote.setError(false);

                /**********************    Procesamos las Respustas --------------->     */
                //Ahora Procesamos la Respuessta que nos da la Recepcion enviada al SRI
                if (respuestaInterna.getRespuestaRecepcion() != null) {
                    // Each document in the reception reply becomes a response marked DEVUELTA. Its
                    // messages are copied field by field into MensajeGenerado objects.
                    DorraVio.SRI.Recepcion.comprobante[] arrComprobantesRespRecepcion = respuestaInterna.getRespuestaRecepcion().comprobantes;
                    foreach (DorraVio.SRI.Recepcion.comprobante itemRespRecepcion in arrComprobantesRespRecepcion) {
                        Respuesta.Respuesta respComprobanteXLote = new Respuesta.Respuesta();
                        respComprobanteXLote.setEstadoComprobante("DEVUELTA");
                        DorraVio.SRI.Recepcion.mensaje[] arrMensajes = itemRespRecepcion.mensajes;
                        foreach (DorraVio.SRI.Recepcion.mensaje itemMensaje in arrMensajes) {
                            MensajeGenerado mensajeGenerado = new MensajeGenerado();
                            mensajeGenerado.setIdentificador(itemMensaje.identificador);
                            mensajeGenerado.setMensaje(itemMensaje.mensaje1);
                            mensajeGenerado.setInformacionAdicional(itemMensaje.informacionAdicional);
                            mensajeGenerado.setTipo(itemMensaje.tipo);
                            respComprobanteXLote.getMensajes().Add(mensajeGenerado);
                        }
                        // The document ID is the 15 characters starting at index 24 of the access
                        // key. A key shorter than 39 characters therefore throws, and the whole
                        // batch falls into the general error catch.
                        string itemComprobanteID = itemRespRecepcion.claveAcceso.Substring(24, 15);
                        respComprobanteXLote.setComprobanteID(itemComprobanteID);
                        respuestaComprobanteLote.getRespuestas().Add(respComprobanteXLote);
                    }
                }

                //Ahora Procesamos la Respuesta que nos da la Verificación de Autorizacion de los Documentos
                if (respuestaInterna.getRespuestaLote() != null) {
                    // The key returned by the authorization query is stored on the batch response.
                    respuestaComprobanteLote.setClaveAccesoConsultada(respuestaInterna.getRespuestaLote().claveAccesoLoteConsultada);
                    // The loop stops at the smaller of this count and the array length; Int16
                    // also fails above 32767.
                    int cantidadRespuestas = Convert.ToInt16(respuestaInterna.getRespuestaLote().numeroComprobantesLote);
                    DorraVio.SRI.Autorizacion.autorizacion[] arrAutorizaciones = respuestaInterna.getRespuestaLote().autorizaciones;
                    // For example, numeroComprobantesLote 5 with only 3 entries in autorizaciones
                    // processes indices 0, 1 and 2.
                    for (int i = 0; i < cantidadRespuestas && i < arrAutorizaciones.Length; i++) {
                        Respuesta.Respuesta respComprobanteXLote = new Respuesta.Respuesta();
                        respComprobanteXLote.setEstadoComprobante(arrAutorizaciones[i].estado);
                        respComprobanteXLote.setNumeroAutorizacion(arrAutorizaciones[i].numeroAutorizacion);
                        DorraVio.SRI.Autorizacion.mensaje[] arrMensajes = arrAutorizaciones[i].mensajes;
                        int cantidadMensajes = arrMensajes.Length;
                        for (int j = 0; j < cantidadMensajes; j++) {
                            MensajeGenerado mensajeGenerado = new MensajeGenerado();
                            mensajeGenerado.setIdentificador(arrMensajes[j].identificador);
                            mensajeGenerado.setMensaje(arrMensajes[j].mensaje1);
                            mensajeGenerado.setInformacionAdicional(arrMensajes[j].informacionAdicional);
                            mensajeGenerado.setTipo(arrMensajes[j].tipo);
                            respComprobanteXLote.getMensajes().Add(mensajeGenerado);
                        }

                        // Each authorization carries its voucher as text. It is parsed here for
                        // the access key and ID, and later for the folder.
                        XmlDocument xmlComprobante = objUtil.convertirStringToXML(arrAutorizaciones[i].comprobante);
                        string ca = xmlComprobante.GetElementsByTagName("claveAcceso").Item(0).FirstChild.Value;
                        respComprobanteXLote.setClaveAcceso(ca);
                        respComprobanteXLote.setComprobanteID(ca.Substring(24, 15));
                        respuestaComprobanteLote.getRespuestas().Add(respComprobanteXLote);

                        // Only authorized documents are written to disk and get a RIDE. All others
                        // are returned with just their state, authorization number and messages.
                        if (respComprobanteXLote.getEstadoComprobante() == "AUTORIZADO") {
                            // CrearRespuestaAutorizacionLote builds the authorization document for
                            // this entry. That document is what gets saved, not the parsed
                            // voucher.
                            RespuestaInterna respuestaObtenerDoc = facturacion.CrearRespuestaAutorizacionLote(arrAutorizaciones[i]);
                            string dirAutorizados = configAplicacion.getDirAutorizados();
                            string nombreCarpeta = crearNombreCarpeta(xmlComprobante);
                            dirAutorizados = Path.Combine(dirAutorizados, nombreCarpeta);
                            if (!Directory.Exists(dirAutorizados)) {
                                Directory.CreateDirectory(dirAutorizados);
                            }
                            // The key was set on this per-document response from its own
                            // document above, so each file gets its own name.
                            String nombreFichero = crearNombreFichero(respComprobanteXLote.getClaveAcceso());
                            String rutaCarpeta = Path.Combine(dirAutorizados, nombreFichero);
                            // A save failure is not caught per document, so it ends the whole
                            // batch through the general catch.
                            respuestaObtenerDoc.getComprobante().Save(rutaCarpeta);

                            Ride.Ride objRide = new Ride.Ride();
                            // The key given to the RIDE is the numeroAutorizacion text of the
                            // saved document, not claveAcceso.
                            string claveAcceso = respuestaObtenerDoc.getComprobante().GetElementsByTagName("numeroAutorizacion").Item(0).FirstChild.Value;
                            string fechaAutorizacion = "";
                            try {
                                // The date is read from this document's authorization response.
                                fechaAutorizacion = respuestaObtenerDoc.getComprobante().GetElementsByTagName("fechaAutorizacion").Item(0).FirstChild.Value;
                                if (fechaAutorizacion != null)
                                    if (fechaAutorizacion != "")
                                        respComprobanteXLote.setFechaAutorizacion(fechaAutorizacion);
                            } catch (Exception ex) {
                                fechaAutorizacion = "";
                            }
                            try {
                                // As in the single flows, null and "0" become an empty date before
                                // the RIDE is built.
                                if (fechaAutorizacion == null)
                                    fechaAutorizacion = "";
                                if (fechaAutorizacion == "0")
                                    fechaAutorizacion = "";
                                objRide.CrearRide(xmlComprobante, claveAcceso, rutaCarpeta, configAplicacion.getDirLogo(), fechaAutorizacion);
                            } catch (Exception ex) {
                                // A RIDE failure adds an EXCEPCION message, with no detail text,
                                // to this document's response only. The loop then continues with
                                // the next authorization.
                                respComprobanteXLote.addMensaje(new MensajeGenerado("1000", "ERROR CREANDO EL DOCUMENTO PDF(RIDE)", null, "EXCEPCION"));
                            }
                        }
                    }
                }
                /**********************    Fin Procesar Respuestas <--------------------*/
                return respuestaComprobanteLote;
            } catch (Exception ex) {
                // Any unexpected failure in the batch, including parsing or saving, is reported
                // under one general message that carries the exception detail.
                respuestaComprobanteLote.setError(true);
                // Responses added to the list before the failure stay in the returned object next
                // to the error flag.
                respuestaComprobanteLote.setMensajeGeneral(new MensajeGenerado("1000", "ERROR PROCESANDO EL LOTE DE COMPROBANTES", ex.Message, "EXCEPCION"));
                return respuestaComprobanteLote;
            }
        }

        /// <summary>
        /// Metodo que se usa para procesar un comprobante electronico en la que aun no se tiene la respuesta de Autorizacion 
        /// es decir que la clave de acceso no es valida o el SRI no se a procesado la autorizacion y se la quiere verificar
        /// despues de um cierto tiempo.
        /// 
        /// El parametro que recibe es comprobantePendiente , la cual es la CLAVE DE ACCESO del comprobante pendiente de autorización.
        /// </summary>
        /// <param name="comprobantePendiente"> Recibe la Clave de Acceso del Comprobante</param>
        /// <returns></returns>
        public Respuesta.Respuesta procesarComprobantePendiente(ComprobantePendiente comprobantePendiente) {
            // Checks a voucher again using only its access key. Once the query returns, the key
            // from comprobantePendiente is echoed on the response. Only an AUTORIZADO answer leads
            // to writing the XML and building a RIDE.
            Util util = new Util();
            RespuestaInterna respuestaInterna = new RespuestaInterna();
            Respuesta.Respuesta respuestaComprobante = new Respuesta.Respuesta();
            ConfigAplicacion configAplicacion = comprobantePendiente.getConfigAplicacion();
            ConfigCorreo configCorreo = comprobantePendiente.getConfigCorreo();
            try {
                var facturacion = new Facturacion.Facturacion();
                // The query gets only the access key. The configuration is used just for the
                // output folder and the logo.
                respuestaInterna = facturacion.procesarComprobantesPendientesAutorizacion(comprobantePendiente.claveAcceso());

                //Ahora Procesamos la Respuesta de la Facturacion Electronica
                try {
                    respuestaComprobante.setEstadoComprobante(respuestaInterna.getEstadoComprobante());
                    respuestaComprobante.setNumeroAutorizacion(respuestaInterna.getNumeroAutorizacion());
                    respuestaComprobante.setClaveAcceso(comprobantePendiente.claveAcceso());
                    respuestaComprobante.setMensajes(respuestaInterna.getMensajes());
                    if (respuestaInterna.getEstadoComprobante() == "AUTORIZADO") {
                        // The folder is chosen from the authorized voucher text, while the file
                        // written is the returned response document.
                        XmlDocument xmlComprobante = util.convertirStringToXML(respuestaInterna.getDocAutorizado());
                        string dirAutorizados = configAplicacion.getDirAutorizados();
                        string nombreCarpeta = crearNombreCarpeta(xmlComprobante);
                        dirAutorizados = Path.Combine(dirAutorizados, nombreCarpeta);
                        if (!Directory.Exists(dirAutorizados)) {
                            Directory.CreateDirectory(dirAutorizados);
                        }
                        String nombreFichero = crearNombreFichero(respuestaComprobante.getClaveAcceso());
                        String rutaCarpeta = Path.Combine(dirAutorizados, nombreFichero);
                        respuestaInterna.getComprobante().Save(rutaCarpeta);
                        Ride.Ride objRide = new Ride.Ride();
                        // As in the batch flow, the RIDE key is the numeroAutorizacion text of the
                        // returned document.
                        string claveAcceso = respuestaInterna.getComprobante().GetElementsByTagName("numeroAutorizacion").Item(0).FirstChild.Value;
                        string fechaAutorizacion = "";
                        try {
                            // Obtener fecha y hora del objeto Autorizacion
                            fechaAutorizacion = respuestaInterna.getComprobante().GetElementsByTagName("fechaAutorizacion").Item(0).FirstChild.Value;
                            if (fechaAutorizacion != null)
                                if (fechaAutorizacion != "")
                                    respuestaComprobante.setFechaAutorizacion(fechaAutorizacion);
                        } catch (Exception ex) {
                            fechaAutorizacion = "";
                        }
                        try {
                            // Null and "0" become an empty date, the same as in the other flows.
                            if (fechaAutorizacion == null)
                                fechaAutorizacion = "";
                            if (fechaAutorizacion == "0")
                                fechaAutorizacion = "";
                            objRide.CrearRide(xmlComprobante, claveAcceso, rutaCarpeta, configAplicacion.getDirLogo(), fechaAutorizacion);
                        } catch (Exception ex) {
                            respuestaComprobante.addMensaje(new MensajeGenerado("1000", "ERROR CREANDO EL DOCUMENTO PDF(RIDE)", null, "EXCEPCION"));
                        }
                    }
                } catch (Exception ex) {
                    // Errors while saving the XML or reading the reply replace the state with
                    // ERROR, unless the document was authorized; then only a warning is added.
                    bool autorizado = respuestaInterna != null && respuestaInterna.getEstadoComprobante() == "AUTORIZADO";
                    if (!autorizado)
                        respuestaComprobante.setEstadoComprobante("ERROR");
                    // For example, a save failure after AUTORIZADO keeps that state and adds ERROR
                    // GUARDANDO EL XML AUTORIZADO as a WARNING. A failure with any other state
                    // sets ERROR and adds the conversion message as EXCEPCION.
                    respuestaComprobante.addMensaje(new MensajeGenerado("1000", autorizado ? "ERROR GUARDANDO EL XML AUTORIZADO" : "ERROR CONVIRTIENDO XML DE RESPUESTA A TEXTO", ex.Message, autorizado ? "WARNING" : "EXCEPCION"));
                    return respuestaComprobante;
                }

            } catch (Exception ex) {
                // Reached when the query itself throws. The response then carries state ERROR, no
                // access key and a message with no detail.
                respuestaComprobante.setEstadoComprobante("ERROR");
                respuestaComprobante.addMensaje(new MensajeGenerado("1000", "ERROR CREANDO EL XML DEL DOCUMENTO RECIBIDO", null, "EXCEPCION"));
                return respuestaComprobante;
            }
            return respuestaComprobante;
        }

        /// <summary>
        /// Metodo para crear el nombre de Fichero
        /// </summary>
        /// <param name="claveAcceso">Recibe la Clave de Acceso del Comprobante</param>
        /// <returns></returns>
        private string crearNombreFichero(string claveAcceso) {
            // The key is used exactly as given, so SIN_CA gives SIN_CA.xml. A null key yields just
            // .xml, because string concatenation treats null as empty.
            string nombreFichero = claveAcceso + ".xml";
            return nombreFichero;
        }

        /// <summary>
        /// Metodo que se usa para obtener el codigo de documento de todos los tipos de comprobantes electronicos
        /// </summary>
        /// <param name="xmlComprobante"></param>
        /// <returns>retorna codigo de documento</returns>
        private string obtenerCodDoc(XmlDocument xmlComprobante) {
            // Intentar obtener de codDoc si existe
            System.Xml.XmlNode codDocNode = xmlComprobante.GetElementsByTagName("codDoc").Item(0);
            // An element with no text child counts as absent, and the code falls back to the
            // access key.
            if (codDocNode != null && codDocNode.FirstChild != null)
                return codDocNode.FirstChild.Value;

            // Si no hay codDoc, extraer de la clave de acceso (posiciones 8-9)
            System.Xml.XmlNode claveAccesoNode = xmlComprobante.GetElementsByTagName("claveAcceso").Item(0);
            if (claveAccesoNode != null && claveAccesoNode.FirstChild != null) {
                string claveAcceso = claveAccesoNode.FirstChild.Value;
                // A key shorter than 10 characters, or no key element at all, results in an empty
                // code.
                if (claveAcceso.Length >= 10)
                    return claveAcceso.Substring(8, 2);
            }
            return "";
        }

        /// <summary>
        /// Metodo para crear el nombre segun el tipo de Comprobante
        /// </summary>
        /// <param name="xmlComprobante">Recibe el Xml del Comprobante</param>
        /// <returns></returns>
        private string crearNombreCarpeta(XmlDocument xmlComprobante) {
            string carpeta = "";
            string codDoc = obtenerCodDoc(xmlComprobante);
            // A code not matched below also returns the empty name, so "99" gives "" just like a
            // missing code.
            if (codDoc == "")
                return carpeta;
            // En la versión actual la carpeta principal en AUTORIZADOS es por tipo de documento
            if (codDoc == "01") {
                // FACTURA
                carpeta = "Facturas";
            } else if (codDoc == "04") {
                // NOTA DE CREDITO
                carpeta = "Notas de Crédito";
            } else if (codDoc == "03") {
                // LIQUIDACION DE COMPRAS
                carpeta = "Liquidacion";
            } else if (codDoc == "05") {
                // NOTA DE DEBITO
                carpeta = "Notas de Débito";
            } else if (codDoc == "06") {
                // GUIA DE REMISION
                carpeta = "Guías de Remisión";
            } else if (codDoc == "07") {
                // COMPROBANTE DE RETENCION
                carpeta = "Retenciones";
            }
            return carpeta;
        }

        private string obtenerDestinatarios(XmlDocument xmlComprobante) {
            // Goes through every campoAdicional element and reads the value of its first
            // attribute. Each element must have at least one attribute, or the access throws.
            System.Xml.XmlNodeList listaAdicionales = xmlComprobante.GetElementsByTagName("campoAdicional");
            int cantidadAdicionales = listaAdicionales.Count;
            string destinatariosCorreo = "";
            for (int i = 0; i < cantidadAdicionales; i++) {
                XmlNode campoAdicional = listaAdicionales.Item(i);
                string nombreCampo = campoAdicional.Attributes.Item(0).FirstChild.Value;
                // The comparison is case-sensitive and a later match overwrites an earlier one.
                // With two Email fields the second one's text is returned, and with none the
                // result is empty.
                if (nombreCampo == "Email") {
                    destinatariosCorreo = campoAdicional.InnerText;
                }
            }
            return destinatariosCorreo;
        }
        private string crearMensajeCorreo(XmlDocument xmlComprobante) {
            // Builds a plain-text mail body from the voucher. codDoc picks the document label and
            // the tag that holds the other party's name; for example, 06 reads
            // razonSocialDestinatario.
            string codDoc = obtenerCodDoc(xmlComprobante);
            string nombreDocumento = "";
            string nombreNodoComprador = "";
            string valorTotal = "";
            string razonSocialCliente = "";
            string cuerpoCorreo = "";

            if (codDoc == "01") {
                // FACTURA
                nombreDocumento = "FACTURA";
                nombreNodoComprador = "razonSocialComprador";
            } else if (codDoc == "04") {
                // NOTA DE CREDITO
                nombreDocumento = "NOTA DE CRÉDITO";
                nombreNodoComprador = "razonSocialComprador";
            } else if (codDoc == "03") {
                // LIQUIDACION DE COMPRAS
                nombreDocumento = "LIQUIDACION DE COMPRAS";
                nombreNodoComprador = "razonSocialProveedor";
            } else if (codDoc == "05") {
                // NOTA DE DEBITO
                nombreDocumento = "NOTA DE DÉBITO";
                nombreNodoComprador = "razonSocialComprador";
            } else if (codDoc == "06") {
                // GUIA DE REMISION
                nombreDocumento = "GUÍA DE REMISIÓN";
                nombreNodoComprador = "razonSocialDestinatario";
            } else if (codDoc == "07") {
                // COMPROBANTE DE RETENCION
                nombreDocumento = "COMPROBANTE DE RETENCIÓN";
                nombreNodoComprador = "razonSocialSujetoRetenido";
            }
            // For every code except 07, importeTotal must be present. For a code outside the six
            // mapped ones, the party tag name stays empty, the lookup finds no node and the call
            // throws.
            if (codDoc != "07") {
                // OBTIENE EL VALOR TOTAL DEL DOCUMENTO
                valorTotal = xmlComprobante.GetElementsByTagName("importeTotal").Item(0).FirstChild.Value;
                valorTotal = "Valor Total: " + valorTotal + " ";
                // OBTIENE LA RAZON SOCIAL DEL CLIENTE 
                razonSocialCliente = xmlComprobante.GetElementsByTagName(nombreNodoComprador).Item(0).FirstChild.Value;
                // OBTIENE LA RAZON SOCIAL DEL EMISOR  
                string razonSocialEmisor = xmlComprobante.GetElementsByTagName("razonSocial").Item(0).FirstChild.Value;

                // ARMA EL MENSAJE DE CORREO A PARTIR DE LOS CAMPOS ANTERIORES
                cuerpoCorreo = "Estimado(a), " + razonSocialCliente;
                cuerpoCorreo += "Esta es una notificación automatica de un documento tributario electrónico emitido por " + razonSocialEmisor + " ";
                // estab, ptoEmi and secuencial are joined with hyphens, so 001, 002 and 000000123
                // give 001-002-000000123.
                string estabDoc = xmlComprobante.GetElementsByTagName("estab").Item(0).FirstChild.Value;
                string ptoEmiDoc = xmlComprobante.GetElementsByTagName("ptoEmi").Item(0).FirstChild.Value;
                string secuencialDoc = xmlComprobante.GetElementsByTagName("secuencial").Item(0).FirstChild.Value;

                cuerpoCorreo += "\nTipo de Comprobante: " + nombreDocumento + " ";
                cuerpoCorreo += "\nNro de Comprobante: " + estabDoc + "-" + ptoEmiDoc + "-" + secuencialDoc + " ";
                cuerpoCorreo += "\n" + valorTotal;
                cuerpoCorreo += "\nLos detalles generales del comprobante pueden ser consultados en el archivo pdf adjunto en este correo.\n"
                 + " \nAtentamente " + razonSocialEmisor;
                return cuerpoCorreo;
            } else if (codDoc == "07") {
                try {
                    // For 07 the total is optional. If importeTotal is missing, the catch leaves
                    // the total line empty and the rest of the body is still built.
                    valorTotal = xmlComprobante.GetElementsByTagName("importeTotal").Item(0).FirstChild.Value;
                    valorTotal = "Valor Total: " + valorTotal + " ";
                } catch (Exception ex) {
                }
                // OBTIENE LA RAZON SOCIAL DEL CLIENTE 
                razonSocialCliente = xmlComprobante.GetElementsByTagName(nombreNodoComprador).Item(0).FirstChild.Value;
                // OBTIENE LA RAZON SOCIAL DEL EMISOR  
                string razonSocialEmisor = xmlComprobante.GetElementsByTagName("razonSocial").Item(0).FirstChild.Value;

                // ARMA EL MENSAJE DE CORREO A PARTIR DE LOS CAMPOS ANTERIORES
                cuerpoCorreo = "Estimado(a), " + razonSocialCliente;
                cuerpoCorreo += "Esta es una notificación automatica de un documento tributario electrónico emitido por " + razonSocialEmisor + " ";
                string estabDoc = xmlComprobante.GetElementsByTagName("estab").Item(0).FirstChild.Value;
                string ptoEmiDoc = xmlComprobante.GetElementsByTagName("ptoEmi").Item(0).FirstChild.Value;
                string secuencialDoc = xmlComprobante.GetElementsByTagName("secuencial").Item(0).FirstChild.Value;

                cuerpoCorreo += "\nTipo de Comprobante: " + nombreDocumento + " ";
                cuerpoCorreo += "\nNro de Comprobante: " + estabDoc + "-" + ptoEmiDoc + "-" + secuencialDoc + " ";
                cuerpoCorreo += "\n" + valorTotal;
                cuerpoCorreo += "\nLos detalles generales del comprobante pueden ser consultados en el archivo pdf adjunto en este correo.\n"
                 + " \nAtentamente " + razonSocialEmisor;
                return cuerpoCorreo;
            }
            return cuerpoCorreo;
        }
    }
}
