/*
 * Authorizes a purchase settlement voucher with the SRI, stores the outcome and, when authorized,
 * mails it to the supplier. The method builds the voucher from the purchase and submits it. If the
 * state is not final it queries it as pending and then resubmits. It then saves the result, reads
 * the authorization XML, keeps the signed file for retry, builds the PDF, mails the supplier and
 * writes a status code back to the purchase. It shares the class fields rutaautorizado,
 * rutapendientes, rutalogo, BuscarRespuesta and EmailNotifFallasFE with the other partial files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using DorraVio;
using DorraVio.Respuesta;
using DorraVio.Utiles;
using Facturacion;
using GeneraRIDE;
using Entidades.Client;
using Send_mail;
using SignalRBridge;
using File = System.IO.File;


namespace AplicacionContable.FE.Fe
{
	public partial class AutorizacionUnicoDoc
	{

		/// <summary>
		/// Returns "DIFERIDO", the expired-date message, or validaAutorizacion, which is "",
		/// "AUTORIZADO" or "Factura autorizada y enviada". documento_ must hold at least seven
		/// characters, because establishment and emission point are cut from fixed positions.
		/// </summary>
		public async Task<string> AutirizarLiquidAsync(string doc, int TipoDoc, int ambiente_, int numero_, string documento_, string fecha_)
		{
			Respuesta res;
			ClsConstantes.sDetallesFact detalles = default(ClsConstantes.sDetallesFact);
			// In deferred mode nothing is built or sent, and the caller only gets the marker text.
			if (await ModoFE_EsDiferidoAsync(VariablesGlobales.CodEmpresa)) { return "DIFERIDO"; }

			// The ambiente_ argument is replaced by the catalog value, so the caller's value never
			// reaches the voucher.
			ambiente_ = await ResolverAmbienteCatalogoEstrictoAsync();

			string validaAutorizacion = "";
			string sAutorizacion = "";
			BraneLia branelia = new BraneLia();
			List<ClsConstantes.sDetallesFact> IdLi = new List<ClsConstantes.sDetallesFact>();
			ClsUtileriasFrm us = new ClsUtileriasFrm();
			Resultado rs = new Resultado();

			string sMsg = "";
			DateTime fechaTxt = DateTime.Today;

			// doc must be numeric; Convert.ToInt32 throws before anything is submitted otherwise.
			Compra rem = await Compra.CreateAsync(Convert.ToInt32(doc), VariablesGlobales.CodEmpresa);

			DateTime FechaLocal = DateTime.Now;
			// Only the date parts are compared: a purchase emitted yesterday returns the message
			// and is never submitted.
			if (DateTime.Today != rem.fecemis.Date) {
				return "La fecha de emisión caducó";
			}

			Facturacion.ClsFacturacion.CrearLiquidacionByRefResult resultadoLiquidacion;
			// Value_psConsec from the creation result is later passed to the upload as
			// sAutorizacion.
			resultadoLiquidacion = await Facturacion.ClsFacturacion.crearLiquidacionByRefUiAsync(doc, TipoDoc, ambiente_.ToString(), fechaTxt, documento_, null);
			sAutorizacion = resultadoLiquidacion.Value_psConsec;

			DorraVio.TiposComprobantes.LiquidacionCompra Liquidacion = resultadoLiquidacion.ReturnValue;


			Respuesta respuesta = branelia.procesarComprobante(Liquidacion, true);
			// The upload is started without await, so the method goes on while it runs.
			SubirAlVpsAsync(Liquidacion.getClaveAcc(), doc, TipoDoc, sAutorizacion);
			string RespuestaSRI = respuesta.getEstadoComprobante();
			// When BuscarRespuesta is false, the method returns "" right after the first
			// submission, and nothing is saved or mailed.
			if (BuscarRespuesta == true)
			{
				// DEVUELTA, PROCESANDOSE, ERROR and an empty state count as non-final; after a 500
				// ms pause the voucher is queried as pending.
				if ((RespuestaSRI == "DEVUELTA") || (RespuestaSRI == "PROCESANDOSE") || (RespuestaSRI == "ERROR") || (RespuestaSRI == ""))
				{
					await Task.Delay(500);
					DorraVio.TiposComprobantes.ComprobantePendiente documentoPendiente = new DorraVio.TiposComprobantes.ComprobantePendiente();
					documentoPendiente.setConfigCorreo(Liquidacion.getConfigCorreo());
					documentoPendiente.setConfigAplicacion(Liquidacion.getConfigAplicacion());
					documentoPendiente.setAmbiente(Liquidacion.getAmbiente());
					documentoPendiente.setTipoEmision(Liquidacion.getTipoEmision());
					documentoPendiente.setRuc(Liquidacion.getRuc());
					documentoPendiente.setCodDoc(Liquidacion.getCodDoc());
					// For "001-002-000000123" this gives establishment "001" and emission point
					// "002".
					documentoPendiente.setEstablecimiento(documento_.Substring(0, 3));
					documentoPendiente.setPtoEmision(documento_.Substring(4, 3));
					documentoPendiente.setSecuencial(Liquidacion.getSecuencial());
					documentoPendiente.setAlterno(Liquidacion.getAlterno());
					documentoPendiente.setFechaEmision(Liquidacion.getFechaEmision());

					respuesta = branelia.procesarComprobantePendiente(documentoPendiente);
					RespuestaSRI = respuesta.getEstadoComprobante();
				}
				BraneLia fact = new BraneLia();
				// Stays empty unless the resubmission below runs; it is read only by the failure
				// mail.
				string respuestaFINAL="";
				// If the pending query still leaves a non-final state, the whole document is
				// submitted again. The new response goes to res; an authorized one then replaces
				// respuesta, so every later status write reads it.
				if ((RespuestaSRI == "DEVUELTA") || (RespuestaSRI == "PROCESANDOSE") || (RespuestaSRI == "ERROR") || (RespuestaSRI == ""))
				{
					res = fact.procesarComprobante(Liquidacion, true);
					if (res.getEstadoComprobante() == "AUTORIZADO")
						respuesta = res;
					RespuestaSRI = res.getEstadoComprobante();
					respuestaFINAL = string.Join(" | ", res.getMensajes().Select(m => m.getIdentificador() + "-" + m.getMensaje()));
				}

				if (RespuestaSRI != "AUTORIZADO")
				{
					try
					{
						// The key comes from respuesta, which still holds the last non-authorized
						// response here.
						string archivoXml = rutaautorizado + "\\Liquidacion\\" + respuesta.getClaveAcceso() + "_fir.xml";
						if (System.IO.File.Exists(archivoXml))
						{
							// Two rounds of stability checks, each followed by a 500 ms pause when
							// the file did not settle, before the failure notice is sent.
							if (!await EsperarArchivoEstableAsync(archivoXml, 20, 250))
							{
								await Task.Delay(500);
							}

							if (!await EsperarArchivoEstableAsync(archivoXml, 20, 250))
							{
								await Task.Delay(500);
							}
						}
					}
					catch (Exception)
					{

					}

					try
					{
						// The notice goes to EmailNotifFallasFE and carries the access key and the
						// identifier-message pairs of the resubmission.
						EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(await ClsFacturacion.ObtenCofigCorreoAsync(), EmailNotifFallasFE,
										VariablesGlobales.NombreEmpresa + " Documento no autorizado",
										"Liquidacion devuelta respuesta Anterior: VACIO " + respuesta.getClaveAcceso().ToString() + ". Respuesta Final..:" + respuestaFINAL,
										"", "", "",
										"https://correo-api.example/api/Mail/Enviar", "", "",
										"", "Bradaren");
					}
					catch (Exception)
					{
					}

				}


				detalles.sStatus = respuesta.getEstadoComprobante();

				// Messages are joined with no separator between them: "Clave" + "repetida" and
				// then "Error" + "x" give "Clave repetidaError x".
				foreach (MensajeGenerado cMens in respuesta.getMensajes())
				{
					sMsg = sMsg + cMens.getMensaje() + " " + cMens.getInformacionAdicional();

				}
				detalles.sError = sMsg;

				int bEnviado = 0;
				// bEnviado starts from the response's own mail flag; a confirmed supplier mail
				// below raises it to 1.
				if (respuesta.getCorreoEnviado())
				{
					bEnviado = 1;
				}
				string claveAcceso = respuesta.getClaveAcceso();
				string fechaAutorizacion = "";
				//Buscar el archivo xml que el server firmo 
				string ruta_XML = System.IO.Path.Combine(new string[] { rutaautorizado + "\\Liquidacion\\", claveAcceso + "_sri.xml" });
				// When the authority's XML is not stored yet, it is fetched into the Liquidacion
				// folder; the one-second wait follows before the file is opened.
				if (!System.IO.File.Exists(ruta_XML))
				{
					await new Sri_xml().LlamarSriAsync(claveAcceso, rutaautorizado + "\\Liquidacion\\", "", "");
				}

				await Task.Delay(1000).ConfigureAwait(true);
				try
				{
					// This first save always writes 0 as the send flag. Any exception in this
					// block, such as a missing _sri.xml, skips the XML parsing and leaves
					// validaAutorizacion empty.
					await GuardaResultadoDoctoAsync(doc, TipoDoc, claveAcceso, respuesta.getComprobanteID(), 0, respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());
					GuardaLogSRI(doc, TipoDoc, respuesta);
					XDocument doc1;
					using (FileStream fs = new FileStream(ruta_XML, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					{
						doc1 = await UiAsyncOperations.RunIoAsync(() => XDocument.Load(fs), CancellationToken.None);
					}

					// The queries run lazily inside the loops; with several autorizacion nodes,
					// the last non-empty fechaAutorizacion is kept.
					var productos = doc1.Descendants("autorizaciones").Select(usu => usu);
					var detallleFactura = doc1.Descendants("mensajes").Select(usu => usu);
					var sQueryT = productos.Descendants("autorizacion").Select(x => (string)x.Element("fechaAutorizacion"));
					var sQueryV = productos.Descendants("autorizacion").Select(x => (string)x.Element("estado"));

					foreach (var currentv in sQueryT)
					{
						try
						{
							if (currentv.ToString() != "")
							{
								fechaAutorizacion = currentv.ToString();
							}
						}
						catch (Exception ex)
						{
							fechaAutorizacion = "";
						}
					}
					foreach (var currentv in sQueryV)
					{
						try
						{
							// Only this XML check sets validaAutorizacion; the stored date and
							// state are updated only when a date was found.
							if (currentv.ToString() == "AUTORIZADO")
							{
								Entidades.Client.Fe doc11234 = new Entidades.Client.Fe();
								if (fechaAutorizacion != "")
								{
									await doc11234.ActualizarFechaAu_EstadoAsync(claveAcceso, "AUTORIZADO", fechaAutorizacion);
								}

								validaAutorizacion = "AUTORIZADO";
							}
						}
						catch (Exception ex)
						{


						}
					}
				}
				catch (Exception exc)
				{

				}

				// The signed file is copied to rutapendientes, overwriting any earlier copy and
				// creating the folder if needed.
				if (RespuestaSRI != "AUTORIZADO")
				{
					try
					{
						string archivo = Liquidacion.getClaveAcc() + "_fir.xml";
						string origen = System.IO.Path.Combine(rutaautorizado + "\\Liquidacion\\", archivo);

						if (System.IO.File.Exists(origen))
						{
							// Ruta destino
							if (!System.IO.Directory.Exists(rutapendientes))
								System.IO.Directory.CreateDirectory(rutapendientes);

							string destino = System.IO.Path.Combine(rutapendientes, archivo);

							// Copiar archivo
							System.IO.File.Copy(origen, destino, true); // true = sobreescribir si existe
						}

					}
					catch (Exception ex)
					{

					}

				}
				// An existing PDF is kept; RegeneraPDFAsync below runs in either case, with an
				// empty branch list.
				if (!File.Exists(rutaautorizado + "\\Liquidacion\\" + Liquidacion.getClaveAcc() + ".pdf"))
				{
					//Creando el documento RIDE
					Ridex clase = new Ridex();
					XmlDocument xmlReturn = Liquidacion.crearXMLComprobante();
					// A null authorization date is passed as an empty string.
					clase.CrearRide(xmlReturn, Liquidacion.getClaveAcc(), rutaautorizado + "\\Liquidacion\\" + Liquidacion.getClaveAcc() + ".pdf", rutalogo, respuesta.getFechaAutorizacion() == null ? "" : respuesta.getFechaAutorizacion().ToString());
				}

				string Sucursales = "";
				Sucursales = "";
				await RegeneraPDFAsync(rutaautorizado + "\\Liquidacion\\", Liquidacion.getClaveAcc(), numero_.ToString(), TipoDoc, fechaTxt, Sucursales);

				string destinatarios;
				destinatarios = await new Factura().ObtenerCorreoProveedorAsync(rem.codproveedor, VariablesGlobales.CodEmpresa);
				bool blnCorreoEnviado = false;
				if (destinatarios.Length > 7)
				{
					// Mail goes out only when the authorization XML showed AUTORIZADO, not merely
					// when the web response did.
					if (validaAutorizacion == "AUTORIZADO")
					{
						ConfigCorreo configCorreo = await ClsFacturacion.ObtenCofigCorreoAsync();

						string FromMailUserName = configCorreo.getCorreoAsunto();
						string correoDatosTributarios = await GeneraMensaje.crearMensajeCorreoAsync("03", Convert.ToInt32(numero_));
						string clave_acceso = Liquidacion.getClaveAcc();
						// Construir rutas de archivos
						string RutaXml1 = System.IO.Path.Combine(rutaautorizado, "Liquidacion", clave_acceso + ".xml");

						string RutaPdf = System.IO.Path.Combine(rutaautorizado, "Liquidacion", clave_acceso + ".pdf");
						string RutaXml2 = System.IO.Path.Combine(rutaautorizado, "Liquidacion", clave_acceso + "_sri.xml");
						// The authority's XML is dropped from the attachments when missing; the
						// voucher XML and PDF paths are always passed.
						if (!System.IO.File.Exists(RutaXml2))
						{
							RutaXml2 = "";
						}
						try
						{
							// 🚀 Enviar correo por API
							blnCorreoEnviado = await EnvioCorreoApiHelper.EnviarCorreoPorApiAsync(
								configCorreo,
								destinatarios,
								FromMailUserName,
								correoDatosTributarios,
	RutaXml1,
					RutaXml2,
				RutaPdf,
				"https://correo-api.example/api/Mail/Enviar",
				rutalogo, "", "", "Bradaren");

							string jsonEnviado = Newtonsoft.Json.JsonConvert.SerializeObject(new
							{
								ClaveAcceso = clave_acceso,
								Destinatarios = destinatarios,
								Enviado = blnCorreoEnviado,
								RutaXml_Adjunto1 = RutaXml1,
								RutaPdf_Adjunto2 = RutaPdf,
								RutaXml_Adjunto3 = RutaXml2
							});

						}
						catch (Exception ex)
						{
							string jsonError = Newtonsoft.Json.JsonConvert.SerializeObject(new
							{
								ClaveAcceso = clave_acceso,
								Destinatarios = destinatarios,
								RutaXml_Adjunto1 = RutaXml1,
								RutaPdf_Adjunto2 = RutaPdf,
								RutaXml_Adjunto3 = RutaXml2
							});

							blnCorreoEnviado = false;
						}



						// A confirmed send changes the return text and marks the voucher as sent
						// in storage.
						if (blnCorreoEnviado)
						{
							validaAutorizacion = "Factura autorizada y enviada";
							await new Entidades.Client.Fe().ActualizarEstadoEnvioAsync(clave_acceso, 1);
							bEnviado = 1;
						}
					}
				}
				// This second save carries bEnviado: the response's mail flag, or 1 after a
				// confirmed supplier mail.
				await GuardaResultadoDoctoAsync(doc.ToString(), TipoDoc, respuesta.getClaveAcceso(), respuesta.getComprobanteID(), bEnviado, respuesta.getEstadoComprobante(), sMsg, respuesta.getNumeroAutorizacion(), documento_, respuesta.getFechaAutorizacion());
				// Status codes written to the purchase: DEVUELTA→DEV, ERROR→ERR, NO
				// AUTORIZADO→NOA, FIRMADO→FIR. A voucher the authorization XML shows authorized,
				// and any other non-authorized state, leave the purchase status unchanged.
				if (respuesta.getEstadoComprobante() != "AUTORIZADO" && validaAutorizacion == ""){
					if (respuesta.getEstadoComprobante() == "DEVUELTA")
					{
						await new Compra().ActualizarStatusSRIAsync("DEV", respuesta.getClaveAcceso(), VariablesGlobales.CodEmpresa);
					}
					else if (respuesta.getEstadoComprobante() == "ERROR")
					{
						await new Compra().ActualizarStatusSRIAsync("ERR", respuesta.getClaveAcceso(), VariablesGlobales.CodEmpresa);
					}
					else if (respuesta.getEstadoComprobante() == "NO AUTORIZADO")
					{
						await new Compra().ActualizarStatusSRIAsync("NOA", respuesta.getClaveAcceso(), VariablesGlobales.CodEmpresa);
					}
					else if (respuesta.getEstadoComprobante() != "AUTORIZADO")
					{
						if (respuesta.getEstadoComprobante() == "FIRMADO")
						{
							await new Compra().ActualizarStatusSRIAsync("FIR", respuesta.getClaveAcceso(), VariablesGlobales.CodEmpresa);
						}
					}
				}
				
				// The response's own mail flag also marks the voucher as sent, independent of the
				// supplier mail above.
				if (respuesta.getCorreoEnviado())
				{
					await new Entidades.Client.Fe().ActualizarEstadoEnvioAsync(respuesta.getClaveAcceso(), 1);
				}

				// The caller gets "" when neither the XML check nor the mail step set a value.
				return validaAutorizacion;
			}
			return validaAutorizacion;
		}

	}
}
