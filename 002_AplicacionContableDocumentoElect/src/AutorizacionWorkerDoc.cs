using System;
using System.CodeDom;
using System.Data;
using System.IO;
using System.Threading.Tasks;

using DorraVio;
using DorraVio.Respuesta;
using DorraVio.TiposComprobantes;
using DorraVio.Utiles;
using AplicacionContable.Utilidades;

// ── Aliases para tipos de Entidades que colisionan con DorraVio
using Factura              = Entidades.Factura;
using DevolucionFactura    = Entidades.DevolucionFactura;
using Compra               = Entidades.Compra;
using Retencionp           = Entidades.Retencionp;
using Empresa              = Entidades.Empresa;
using FeFacturador         = Entidades.FeFacturador;
using Fe                   = Entidades.Fe;

// ═══════════════════════════════════════════════════════════════
namespace AplicacionContable.DocumentoElectronicoWorker
{
    /// <summary>
    /// Every public method builds its own BraneLia and entity objects, so calls do not depend on
    /// each other's state; the only instance state they touch is subirXml, which SubirFTP replaces
    /// on each call.
    /// </summary>
    public class AutorizacionWorkerDoc
    {
        // ====== CONFIG ======
        private const string rutapendientes = @"C:\Bradaren\Autorizados\Pendientes";

        // ── FTP ──────────────────────────────────────────────────
        private SubirXmlGeneral subirXml;


        public string rutalogo = "";
        public string rutafirma = "";
        public string rutacontaseña = "";
        public string rutaautorizado = "";
        private bool BuscarRespuesta = true;
        private string vTipoemisionfe = "";

        // ══════════════════════════════════════════════════════════
        // AutorizaFactura – Factura
        // ══════════════════════════════════════════════════════════
        public async Task<string> AutorizaFactura(
            string doc, int TipoDoc, int ambiente_, int numero_,
            string documento_, string fecha_)
        {
            // Any exception here, including a Substring failure when documento_ is shorter than
            // seven characters, is logged and turned into an empty string, which callers must
            // treat as a failure distinct from every authority state.
            try
            {
                string estado = "";
                bool firmar = true;

                BraneLia oBraneLia = new BraneLia();
                string mResultadoTransaccion = "";
                DateTime fechaFac = DateTime.Today;

                // Regla de negocio: no se autoriza si la fecha de emisión del documento
                // no es la del día (caducó).
                var documentoGuardado = new Factura(Convert.ToInt32(doc), VariablesGlobales.CodEmpresa);
                // Only calendar dates are compared, so a document emitted at 23:59 is rejected
                // when this runs at 00:01 the next day.
                bool mismoDia = DateTime.Today == documentoGuardado.fecemis.Date;
                if (!mismoDia)
                {
                    return "La fecha de emisión caducó";
                }

                // The voucher is always built with today's date; mResultadoTransaccion is filled
                // by reference but its text is not read afterwards.
                DorraVio.TiposComprobantes.Factura oFactura =
                    Facturacion.ClsFacturacion.crearFactura(doc, TipoDoc,
                        ambiente_.ToString(), fechaFac, documento_,
                        ref mResultadoTransaccion);

                // With firmar true the voucher is signed before submission; a null state from the
                // reply is treated as "ERROR" so the retry branch below still runs.
                DorraVio.Respuesta.Respuesta oRespuesta =
                    oBraneLia.procesarComprobante(oFactura, firmar);

                estado = oRespuesta.getEstadoComprobante() ?? "ERROR";

                // En DEVUELTA / PROCESANDOSE / ERROR: consultar vía ComprobantePendiente
                if (estado == "DEVUELTA" || estado == "PROCESANDOSE" || estado == "ERROR")
                {
                    await Task.Delay(500); // desbloquear file lock

                    // The pending query copies configuration, environment, emission type, RUC,
                    // document code, sequence and date from the voucher just sent, so it targets
                    // the same document; for "001-002-000000123" the establishment is "001" and
                    // the emission point "002".
                    ComprobantePendiente oPend = new ComprobantePendiente();
                    oPend.setConfigCorreo(oFactura.getConfigCorreo());
                    oPend.setConfigAplicacion(oFactura.getConfigAplicacion());
                    oPend.setAmbiente(oFactura.getAmbiente());
                    oPend.setTipoEmision(oFactura.getTipoEmision());
                    oPend.setRuc(oFactura.getRuc());
                    oPend.setCodDoc(oFactura.getCodDoc());
                    oPend.setEstablecimiento(documento_.Substring(0, 3));
                    oPend.setPtoEmision(documento_.Substring(4, 3));
                    oPend.setSecuencial(oFactura.getSecuencial());
                    oPend.setFechaEmision(oFactura.getFechaEmision());
                    oRespuesta = oBraneLia.procesarComprobantePendiente(oPend);
                    // This second state is not null-coalesced; a null here reaches GuardaStatusDB,
                    // which stores it as "ERR".
                    estado = oRespuesta.getEstadoComprobante();
                }

                // Operation type is fixed at 1 for invoices, the e-mail flag at 0 and the message
                // empty; GuardaResultadoDocto deletes any earlier row for this document before
                // inserting.
                GuardaResultadoDocto(doc, 1, oRespuesta.getClaveAcceso(), oRespuesta.getComprobanteID(), 0,
                    estado, "", oRespuesta.getNumeroAutorizacion(), documento_, oRespuesta.getFechaAutorizacion());
                // numero_ is the key used for the status update, and tipo 1 routes it to the
                // Factura entity.
                GuardaStatusDB(estado, numero_.ToString(), 1);
                return estado;
            }
            catch (Exception ex)
            {
                LogAuto("AutorizaFactura", ex);
                return "";
            }
        }

        // ══════════════════════════════════════════════════════════
        // AutorizaFacturaPOS – POS
        // ══════════════════════════════════════════════════════════
        public async Task<string> AutorizaFacturaPOS(
            string doc, int TipoDoc, int ambiente_, int numero_,
            string documento_, string fecha_)
        {
            // Unlike AutorizaFactura, this variant asks the authority for the document's status
            // before creating or signing anything, so a document already authorized is not signed
            // and sent again.
            try
            {
                string estado = "";
                bool firmar = true;

                BraneLia oBraneLia = new BraneLia();
                string mResultadoTransaccion = "";
                DateTime fechaFac = DateTime.Today;

                // Regla de negocio: no se autoriza si la fecha de emisión del documento
                // no es la del día (caducó).
                var documentoGuardado = new Factura(Convert.ToInt32(doc), VariablesGlobales.CodEmpresa);
                // fechaFac is DateTime.Today, so this is the same calendar-date rule as the other
                // methods.
                bool mismoDia = fechaFac.Date == documentoGuardado.fecemis.Date;
                LogAuto("DIAG", $"[AutorizaFacturaPOS] doc={doc} mismoDia={mismoDia}");

                if (!mismoDia)
                {
                    return "La fecha de emisión caducó";
                }

                // [PRE-CHECK] Consultar SRI antes de crear/firmar
                LogAuto("DIAG", $"[AutorizaFacturaPOS] [PRE-CHECK] Consultando SRI para {documento_}");
                // The company and configuration queries sit between IniciarBatch and DartSetBatch,
                // and the resulting tables are read by index 1 and 2, so adding or reordering
                // calls in between can change which tables those indexes reach.
                var pre_empresa = new Empresa();
                pre_empresa.IniciarBatch();
                var pre_fe = new FeFacturador();
                pre_empresa.ObtenerEmpresas();
                pre_fe.ConfigComprobante("", VariablesGlobales.CodEmpresa);
                pre_fe.ObtenerRutaAutorizados(VariablesGlobales.CodEmpresa);
                DataSet pre_dt = pre_empresa.DartSetBatch();
                ConfigAplicacion pre_cfgApp = Facturacion.ClsFacturacion.ObtenConfigComprobante(
                    pre_dt.Tables[1], pre_dt.Tables[2]);
                ConfigCorreo pre_cfgCorreo = Facturacion.ClsFacturacion.ObtenCofigCorreo();

                var oPend = new ComprobantePendiente();
                oPend.setConfigCorreo(pre_cfgCorreo);
                oPend.setConfigAplicacion(pre_cfgApp);
                oPend.setAmbiente(ambiente_.ToString());
                // Emission type "1" and document code "01" are fixed here because no voucher
                // object exists yet to copy them from.
                oPend.setTipoEmision("1");
                // Dashes are stripped from the RUC, so "123-456" becomes "123456".
                oPend.setRuc(VariablesGlobales.RUC.Replace("-",""));
                oPend.setCodDoc("01");
                oPend.setEstablecimiento(documento_.Substring(0, 3));
                oPend.setPtoEmision(documento_.Substring(4, 3));
                // The sequence is the text after the last dash, left-padded to nine digits:
                // "001-002-123" gives "123", padded to "000000123".
                oPend.setSecuencial(documento_.Substring(documento_.LastIndexOf("-") + 1).PadLeft(9, '0'));
                // The date is sent as day/month/year, for example 05/03 for the fifth of March.
                oPend.setFechaEmision(documentoGuardado.fecemis.ToString("dd/MM/yyyy"));

                DorraVio.Respuesta.Respuesta oRespuesta = oBraneLia.procesarComprobantePendiente(oPend);
                estado = oRespuesta.getEstadoComprobante() ?? "ERROR";

                LogAuto("DIAG", $"[AutorizaFacturaPOS] [B] Respuesta SRI Inicial={estado}");

                // On the already-authorized path this stays null; nothing after the branch reads
                // it, so that path is safe only while that holds.
                DorraVio.TiposComprobantes.Factura oFactura = null;



                // Trace: AUTORIZADO skips creation and saves; DEVUELTA or PROCESANDOSE creates the
                // voucher but does not resend it and goes straight to the requery; any other
                // state, including "ERROR", creates and submits.
                if (estado == "AUTORIZADO")
                {
                    LogAuto("DIAG", "[AutorizaFacturaPOS] [SKIP] Documento ya autorizado. Omitiendo firma.");
                }
                else
                {
                    LogAuto("DIAG", "[AutorizaFacturaPOS] [A] Procediendo a crear y firmar factura...");
                    // 1) Crear objeto Factura de DorraVio
                    oFactura = Facturacion.ClsFacturacion.crearFactura(doc, TipoDoc,
                        ambiente_.ToString(), fechaFac, documento_,
                        ref mResultadoTransaccion);

                    // A null voucher returns a readable message without saving anything or
                    // updating the status.
                    if (oFactura == null)
                        return "Error al crear objeto factura";

                    // 2) Firmar, validar y enviar
                    if (estado != "DEVUELTA" && estado != "PROCESANDOSE")
                    {
                        oRespuesta = oBraneLia.procesarComprobante(oFactura, firmar);
                        estado = oRespuesta.getEstadoComprobante() ?? "ERROR";
                        LogAuto("DIAG", $"[AutorizaFacturaPOS] [C] Resultado Envio={estado}");
                    }
                }

                // 3) En DEVUELTA / PROCESANDOSE / ERROR: volver a consultar
                if (estado == "DEVUELTA" || estado == "PROCESANDOSE" || estado == "ERROR")
                {
                    await Task.Delay(500); // desbloquear file lock

                    oRespuesta = oBraneLia.procesarComprobantePendiente(oPend);
                    // Not null-coalesced; a null state is saved as is and mapped to "ERR" by
                    // GuardaStatusDB.
                    estado = oRespuesta.getEstadoComprobante();
                }

                // The result row and the status update use the final state, whether it came from
                // the pre-check, the submission or the requery.
                GuardaResultadoDocto(doc, 1, oRespuesta.getClaveAcceso(), oRespuesta.getComprobanteID(), 0,
                    estado, "", oRespuesta.getNumeroAutorizacion(), documento_, oRespuesta.getFechaAutorizacion());
                GuardaStatusDB(estado, numero_.ToString(), 1);
                return estado;
            }
            catch (Exception ex)
            {
                LogAuto("AutorizaFacturaPOS", ex);
                return "";
            }
        }

        // ══════════════════════════════════════════════════════════
        // AutorizaNC – Nota de Crédito
        // ══════════════════════════════════════════════════════════
        public async Task<string> AutorizaNC(
            string doc, int TipoDoc, int ambiente_, int numero_,
            string documento_, string fecha_)
        {
            // Follows the same pipeline as AutorizaFactura, with the credit-note entity for the
            // date check and a NotaCredito voucher.
            try
            {
                string estado = "";
                bool firmar = true;

                BraneLia oBraneLia = new BraneLia();
                string mResultadoTransaccion = "";
                DateTime fechaFac = DateTime.Today;

                // Regla de negocio: no se autoriza si la fecha de emisión del documento
                // no es la del día (caducó).
                var documentoGuardado = new DevolucionFactura(Convert.ToInt32(doc), VariablesGlobales.CodEmpresa);
                // Same calendar-date rule, read from the stored credit note's emission date.
                if (DateTime.Today != documentoGuardado.fecemis.Date)
                {
                    return "La fecha de emisión caducó";
                }

                // Built with today's date like the invoice; the by-reference message is not read.
                NotaCredito oNC =
                    Facturacion.ClsFacturacion.crearNotaCredito(doc, TipoDoc,
                        ambiente_.ToString(), fechaFac,
                        documento_, ref mResultadoTransaccion);

                DorraVio.Respuesta.Respuesta oRespuesta =
                    oBraneLia.procesarComprobante(oNC, firmar);

                estado = oRespuesta.getEstadoComprobante() ?? "ERROR";

                if (estado == "DEVUELTA" || estado == "PROCESANDOSE" || estado == "ERROR")
                {
                    await Task.Delay(500); // desbloquear file lock

                    ComprobantePendiente oPend = new ComprobantePendiente();
                    oPend.setConfigCorreo(oNC.getConfigCorreo());
                    oPend.setConfigAplicacion(oNC.getConfigAplicacion());
                    oPend.setAmbiente(oNC.getAmbiente());
                    oPend.setTipoEmision(oNC.getTipoEmision());
                    oPend.setRuc(oNC.getRuc());
                    oPend.setCodDoc(oNC.getCodDoc());
                    oPend.setEstablecimiento(documento_.Substring(0, 3));
                    oPend.setPtoEmision(documento_.Substring(4, 3));
                    oPend.setSecuencial(oNC.getSecuencial());
                    oPend.setFechaEmision(oNC.getFechaEmision());
                    oRespuesta = oBraneLia.procesarComprobantePendiente(oPend);
                    estado = oRespuesta.getEstadoComprobante();
                }

                // TipoDoc is passed as the operation type here, whereas the invoice methods fix it
                // at 1; tipo 4 routes the status update to DevolucionFactura.
                GuardaResultadoDocto(doc, TipoDoc, oRespuesta.getClaveAcceso(), oRespuesta.getComprobanteID(), 0,
                    estado, "", oRespuesta.getNumeroAutorizacion(), documento_, oRespuesta.getFechaAutorizacion());
                GuardaStatusDB(estado, numero_.ToString(), 4);
                return estado;
            }
            catch (Exception ex)
            {
                LogAuto("AutorizaNC", ex);
                return "";
            }
        }

        // ══════════════════════════════════════════════════════════
        // AutorizarRetencion – Comprobante de Retención
        // ══════════════════════════════════════════════════════════
        public async Task<string> AutorizarRetencion(
            string doc, int TipoDoc, int ambiente_, int numero_,
            string documento_, string fecha_)
        {
            // Follows the POS pattern (pre-check, conditional submission, one requery), but the
            // requery sits inside the not-authorized branch, so an AUTORIZADO pre-check goes
            // straight to saving.
            try
            {
                string estado = "";
                bool firmar = true;

                BraneLia oBraneLia = new BraneLia();
                DateTime fechaFac = DateTime.Today;
                string mResultadoTransaccion = "";

                // Regla de negocio: no se autoriza si la fecha de emisión del documento
                // no es la del día (caducó).
                var documentoGuardado = new Retencionp(Convert.ToInt32(doc), VariablesGlobales.CodEmpresa);
                // The date check reads the retention's fecha field instead of fecemis.
                if (DateTime.Today != documentoGuardado.fecha.Date)
                {
                    return "La fecha de emisión caducó";
                }

                // [PRE-CHECK] Consultar SRI antes de crear/firmar
                LogAuto("DIAG", $"[AutorizarRetencion] [PRE-CHECK] Consultando SRI para {documento_}");
                var pre_empresa = new Empresa();
                pre_empresa.IniciarBatch();
                var pre_fe = new FeFacturador();
                pre_empresa.ObtenerEmpresas();
                pre_fe.ConfigComprobante("", VariablesGlobales.CodEmpresa);
                pre_fe.ObtenerRutaAutorizados(VariablesGlobales.CodEmpresa);
                DataSet pre_dt = pre_empresa.DartSetBatch();
                ConfigAplicacion pre_cfgApp = Facturacion.ClsFacturacion.ObtenConfigComprobante(
                    pre_dt.Tables[1], pre_dt.Tables[2]);
                ConfigCorreo pre_cfgCorreo = Facturacion.ClsFacturacion.ObtenCofigCorreo();
                // TipoDoc 2 selects code "03" and any other value "07", so this choice must match
                // the voucher crearComprobanteRetencion builds for the same TipoDoc.
                string pre_codDoc = TipoDoc == 2 ? "03" : "07";

                var oPend = new ComprobantePendiente();
                oPend.setConfigCorreo(pre_cfgCorreo);
                oPend.setConfigAplicacion(pre_cfgApp);
                oPend.setAmbiente(ambiente_.ToString());
                oPend.setTipoEmision("1");
                oPend.setRuc(VariablesGlobales.RUC.Replace("-",""));
                oPend.setCodDoc(pre_codDoc);
                oPend.setEstablecimiento(documento_.Substring(0, 3));
                oPend.setPtoEmision(documento_.Substring(4, 3));
                // Same sequence derivation as the POS invoice: text after the last dash, padded to
                // nine digits.
                oPend.setSecuencial(documento_.Substring(documento_.LastIndexOf("-") + 1).PadLeft(9, '0'));
                oPend.setFechaEmision(documentoGuardado.fecha.ToString("dd/MM/yyyy"));

                DorraVio.Respuesta.Respuesta oRespuesta = oBraneLia.procesarComprobantePendiente(oPend);
                estado = oRespuesta.getEstadoComprobante() ?? "ERROR";
                LogAuto("DIAG", $"[AutorizarRetencion] [PRE-CHECK] Respuesta SRI={estado}");

                if (estado == "AUTORIZADO")
                {
                    LogAuto("DIAG", "[AutorizarRetencion] [SKIP] Documento ya autorizado.");
                }
                else
                {
                    // Created whenever the document is not yet authorized, even when it is then
                    // only requeried.
                    ComprobanteRetencion oRet =
                        Facturacion.ClsFacturacion.crearComprobanteRetencion(doc, TipoDoc,
                            ambiente_.ToString(), fechaFac, documento_,
                            ref mResultadoTransaccion);

                    // Returned or in-process documents are not resubmitted; only the requery is
                    // used for them.
                    if (estado != "DEVUELTA" && estado != "PROCESANDOSE")
                    {
                        oRespuesta = oBraneLia.procesarComprobante(oRet, firmar);
                        estado = oRespuesta.getEstadoComprobante() ?? "ERROR";
                        LogAuto("DIAG", $"[AutorizarRetencion] Resultado Envio={estado}");
                    }

                    // Reached only when the pre-check was not AUTORIZADO; a single requery after a
                    // half-second wait.
                    if (estado == "DEVUELTA" || estado == "PROCESANDOSE" || estado == "ERROR")
                    {
                        await Task.Delay(500); // desbloquear file lock

                        oRespuesta = oBraneLia.procesarComprobantePendiente(oPend);
                        estado = oRespuesta.getEstadoComprobante();
                    }
                }

                GuardaResultadoDocto(doc, TipoDoc, oRespuesta.getClaveAcceso(), oRespuesta.getComprobanteID(), 0,
                    estado, "", oRespuesta.getNumeroAutorizacion(), documento_, oRespuesta.getFechaAutorizacion());
                // The internal document id doc, not numero_, is the key here, and tipo 3 passes it
                // as a string to Retencionp.
                GuardaStatusDB(estado, doc, 3);
                return estado;
            }
            catch (Exception ex)
            {
                LogAuto("AutorizarRetencion", ex);
                return "";
            }
        }

        // ══════════════════════════════════════════════════════════
        // AutirizarLiquid – Liquidación de Compra
        // ══════════════════════════════════════════════════════════
        public async Task<string> AutirizarLiquid(
            string doc, int TipoDoc, int ambiente_, int numero_,
            string documento_, string fecha_)
        {
            // This method has no date check, no pre-query, no requery and no GuardaStatusDB call;
            // only the result row is written, with whatever state the submission returned, null
            // included.
            try
            {
                string estado = "";
                bool firmar = true;

                BraneLia oBraneLia = new BraneLia();
                string mResultadoTransaccion = "";
                DateTime fechaFac = DateTime.Today;

                LiquidacionCompra oLiq =
                    Facturacion.ClsFacturacion.crearLiquidacion(doc, TipoDoc,
                        ambiente_.ToString(), fechaFac, documento_,
                        ref mResultadoTransaccion);

                DorraVio.Respuesta.Respuesta oRespuesta =
                    oBraneLia.procesarComprobante(oLiq, firmar);

                // Not null-coalesced, so a missing state is saved as null in the result row.
                estado = oRespuesta.getEstadoComprobante();

                GuardaResultadoDocto(doc, TipoDoc, oRespuesta.getClaveAcceso(), oRespuesta.getComprobanteID(), 0,
                    estado, "", oRespuesta.getNumeroAutorizacion(), documento_, oRespuesta.getFechaAutorizacion());
                return estado;
            }
            catch (Exception ex)
            {
                LogAuto("AutirizarLiquid", ex);
                return "";
            }
        }

        // ══════════════════════════════════════════════════════════
        // AutirizarGuia – Guía de Remisión
        // ══════════════════════════════════════════════════════════
        public async Task<string> AutirizarGuia(
            string doc, int TipoDoc, int ambiente_, int numero_,
            string documento_, string fecha_)
        {
            // Same single-submission flow as AutirizarLiquid: sign, send once and save the result
            // row without a status update.
            try
            {
                string estado = "";
                bool firmar = true;

                BraneLia oBraneLia = new BraneLia();
                string mResultadoTransaccion = "";
                DateTime fechaFac = DateTime.Today;

                GuiaRemision oGuia =
                    Facturacion.ClsFacturacion.crearGuia(doc, TipoDoc,
                        ambiente_.ToString(), fechaFac, documento_,
                        ref mResultadoTransaccion);

                DorraVio.Respuesta.Respuesta oRespuesta =
                    oBraneLia.procesarComprobante(oGuia, firmar);

                estado = oRespuesta.getEstadoComprobante();

                GuardaResultadoDocto(doc, TipoDoc, oRespuesta.getClaveAcceso(), oRespuesta.getComprobanteID(), 0,
                    estado, "", oRespuesta.getNumeroAutorizacion(), documento_, oRespuesta.getFechaAutorizacion());
                return estado;
            }
            catch (Exception ex)
            {
                LogAuto("AutirizarGuia", ex);
                return "";
            }
        }

        // ══════════════════════════════════════════════════════════
        // GuardaStatusDB
        // ══════════════════════════════════════════════════════════
        private void GuardaStatusDB(string estado, string id, int tipo)
        {
            // Exceptions are swallowed, so a failed status update leaves the result row from
            // GuardaResultadoDocto in place without any log entry.
            try
            {
                // Only three authority states have their own codes; every other value, including
                // "ERROR", "PROCESANDOSE" and null, is stored as "ERR".
                string estadoDB = "ERR";
                if (estado == "AUTORIZADO") estadoDB = "AUT";
                else if (estado == "DEVUELTA") estadoDB = "DEV";
                else if (estado == "FIRMADO") estadoDB = "FIR";

                // tipo 1 and 4 parse id as an integer (a non-numeric id throws and is swallowed),
                // tipo 2 and 3 pass it as text, and any other tipo updates nothing.
                if (tipo == 1) new Factura().ActualizarStatusSRI(estadoDB, Convert.ToInt32(id), VariablesGlobales.CodEmpresa);
                else if (tipo == 4) new DevolucionFactura().ActualizarStatusSRI(estadoDB, Convert.ToInt32(id), VariablesGlobales.CodEmpresa);
                else if (tipo == 2) new Compra().ActualizarStatusSRI(estadoDB, id, VariablesGlobales.CodEmpresa);
                else if (tipo == 3) new Retencionp().ActualizarStatusSRI(estadoDB, id, VariablesGlobales.CodEmpresa);
            }
            catch { }
        }

        // ══════════════════════════════════════════════════════════
        // GuardaResultadoDocto
        // ══════════════════════════════════════════════════════════
        public short GuardaResultadoDocto(
            string piDocto, int piTipoOp, string psClaveAcceso, string psComprobanteId,
            int piEmailEnviado, string psEstadoCom, string psMsg,
            string psNoAutorizacion, string psNoComprobante, string FechaAutorizacion)
        {
            // Returns 1 when both database calls complete and -1 on any exception; none of the
            // callers here read the return value.
            try
            {
                Fe oFe = new Fe();
                // Deleting before inserting keeps one row per document and operation type, so each
                // new attempt overwrites the previous result.
                oFe.Eliminar(piDocto, piTipoOp, VariablesGlobales.CodEmpresa);
                // Single quotes in the message are replaced with backticks before insertion; a
                // null message would throw and return -1, and a null authorization date is stored
                // as an empty string.
                oFe.Agregar(piDocto, piTipoOp, psClaveAcceso, psComprobanteId,
                    piEmailEnviado, psEstadoCom, psMsg.Replace("'", "`"),
                    psNoAutorizacion, psNoComprobante,
                    FechaAutorizacion ?? "", VariablesGlobales.CodEmpresa);
                return 1;
            }
            catch { return -1; }
        }

        // ══════════════════════════════════════════════════════════
        // Helpers privados
        // ══════════════════════════════════════════════════════════

        // ── LOG: diagnóstico de autorización ────────────────────
        private void LogAuto(string modulo, Exception ex)
        {
            // Exception.ToString includes the type, message and stack trace, so the log keeps the
            // full failure.
            LogAuto(modulo, ex.ToString());
        }

        private void LogAuto(string modulo, string mensaje)
        {
            try
            {
                // The log folder is placed under the application's base directory and created on
                // first use.
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logsUnicoDoc");
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                string archivo = Path.Combine(dir, "FrmAutorizarDocumentos.log");
                // Each entry is one line of the form "[timestamp] module | message", appended to a
                // single shared file.
                File.AppendAllText(archivo,
                    string.Format("[{0:yyyy-MM-dd HH:mm:ss}] {1} | {2}{3}",
                        DateTime.Now, modulo, mensaje, Environment.NewLine));
            }
            catch { /* LOG no debe provocar fallos en la autorización */ }
        }

        /// <summary>
        /// Builds a fresh uploader and sends only the signed XML at path to the "/var/firmados"
        /// destination; any failure is silently ignored.
        /// </summary>
        private void SubirFTP(string path)
        {
            try
            {
                XmlOrganizador oXmlOrg = new XmlOrganizador();
                subirXml = new SubirXmlGeneral(oXmlOrg);
                subirXml.DirectDestino = "/var/firmados";
                subirXml.ProcesarArchivoXmlSoloFirmado(path);
            }
            catch { }
        }

        /// <summary>
        /// Polls until the file exists, is non-empty and has kept the same length between two
        /// checks, then proves it can be opened for reading; with the defaults that is at most 20
        /// polls of 250 ms, about five seconds.
        /// </summary>
        private async Task<bool> EsperarArchivoEstableAsync(
            string path, int intentos = 20, int delayMs = 250)
        {
            long lastLen = -1;
            for (int i = 0; i < intentos; i++)
            {
                // A missing file still uses up one of the attempts.
                if (!File.Exists(path)) { await Task.Delay(delayMs); continue; }
                try
                {
                    long len = new FileInfo(path).Length;
                    // Example: lengths 0, 1200, 1200 on successive polls return true on the third,
                    // provided the open for reading succeeds.
                    if (len > 0 && len == lastLen)
                        using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                            return true;
                    // Recording the length only after the comparison means the earliest possible
                    // success is the second poll that sees the file.
                    lastLen = len;
                }
                catch { }
                // The wait also follows an open or size failure, since the empty catch above
                // leaves lastLen unchanged and moves to the next attempt.
                await Task.Delay(delayMs);
            }
            // False means the file never stayed stable or never became readable within the
            // attempts; callers must not assume it exists.
            return false;
        }
    }
}
