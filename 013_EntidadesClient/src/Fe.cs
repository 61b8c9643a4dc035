/*
 * Wraps the calls reached through ServiceLocator.Fe in a client class that turns typed result
 * lists into DataTable objects and plain arguments into input DTOs. Each query method awaits the
 * service, builds a table with fixed column names and types, adds one row per item with null
 * strings replaced by empty strings and missing dates by DBNull, then calls AcceptChanges. Most
 * write methods also replace null string arguments with empty strings before sending the DTO. Most
 * synchronous methods block on their async counterparts, so both call styles share one mapping.
 * The free-form pending query returns a generic column/row payload whose JSON cells are converted
 * by ToDt and Unwrap.
 */
namespace Entidades.Client
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text.Json;
    using System.Threading.Tasks;
    using Entidades.Contracts.Dtos;

    /// <summary>
    /// Holds no fields, so every method depends only on its arguments and on ServiceLocator.Fe, and
    /// instances carry no state between calls.
    /// </summary>
    public class Fe
    {
        /// <summary>
        /// Returns a two-column table with one row per operation item; a null description becomes
        /// an empty string so the string column never holds DBNull.
        /// </summary>
        public async Task<DataTable> ObtenerOperacionAsync()
        {
            // ConfigureAwait(false) lets the continuation run without the captured synchronization
            // context, which the blocking wrappers further down rely on while they wait.
            var list = await ServiceLocator.Fe.ObtenerOperacion().ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("c_tipooperacion", typeof(int));
            dt.Columns.AddDedup("d_tipooperacion", typeof(string));
            foreach (var x in list)
                dt.Rows.Add(x.c_tipooperacion, x.d_tipooperacion ?? "");
            // AcceptChanges marks every added row as Unchanged, so later edits in a bound grid
            // show up as Modified and GetChanges returns only those edits.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Builds a single-column table from the TipoDoc values, turning null into an empty string.
        /// </summary>
        public async Task<DataTable> CboObtenerOperacionAsync()
        {
            var list = await ServiceLocator.Fe.CboObtenerOperacion().ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("TipoDoc", typeof(string));
            foreach (var x in list)
                dt.Rows.Add(x.TipoDoc ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Sends every filter in one FePendientesSPDto and maps each returned item to one row of a
        /// 26-column table.
        /// </summary>
        public async Task<DataTable> ObtenerPendientesAsync(DateTime fechaini, DateTime fechafin, int codempresa,
            int? tipoOp, byte filtroEnvio, byte filtroAutorizacion, bool incluirConsumidorFinal)
        {
            var list = await ServiceLocator.Fe.ObtenerPendientesSP(
                new FePendientesSPDto
                {
                    fechaini = fechaini,
                    fechafin = fechafin,
                    codempresa = codempresa,
                    tipoOp = tipoOp,
                    filtroEnvio = filtroEnvio,
                    filtroAutorizacion = filtroAutorizacion,
                    incluirConsumidorFinal = incluirConsumidorFinal
                }).ConfigureAwait(false);
            // The columns are declared in the same order as the object array below, because
            // Rows.Add with an array fills cells by position; adding, removing or reordering a
            // column here needs the same change in the array.
            var dt = new DataTable();
            dt.Columns.AddDedup("TipoOp", typeof(int));
            dt.Columns.AddDedup("IdDoc", typeof(int));
            dt.Columns.AddDedup("fec", typeof(DateTime));
            dt.Columns.AddDedup("Numdoc", typeof(string));
            dt.Columns.AddDedup("ruc", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("IVA", typeof(decimal));
            dt.Columns.AddDedup("aux", typeof(decimal));
            dt.Columns.AddDedup("Total", typeof(decimal));
            dt.Columns.AddDedup("d_tipoOp", typeof(string));
            dt.Columns.AddDedup("d_EstadoComprobante", typeof(string));
            dt.Columns.AddDedup("Mensaje", typeof(string));
            dt.Columns.AddDedup("envio", typeof(string));
            dt.Columns.AddDedup("Clave", typeof(string));
            dt.Columns.AddDedup("CorreoErrorCodigo", typeof(string));
            dt.Columns.AddDedup("CorreoErrorTexto", typeof(string));
            dt.Columns.AddDedup("SftpEntradaOk", typeof(bool));
            dt.Columns.AddDedup("SftpFirmadoOk", typeof(bool));
            dt.Columns.AddDedup("SftpAutorizadoOk", typeof(bool));
            dt.Columns.AddDedup("SriIntentosEnvio", typeof(int));
            dt.Columns.AddDedup("SriProximoIntento", typeof(DateTime));
            dt.Columns.AddDedup("OrigenProceso", typeof(string));
            dt.Columns.AddDedup("WhatsAppUltimo", typeof(DateTime));
            dt.Columns.AddDedup("WhatsAppUsuario", typeof(string));
            dt.Columns.AddDedup("PortalXml", typeof(string));
            dt.Columns.AddDedup("PortalXmlError", typeof(string));
            foreach (var x in list)
            {
                // Null handling differs by column: string columns get an empty string, the
                // nullable date columns fec, SriProximoIntento and WhatsAppUltimo get DBNull, and
                // OrigenProceso gets DBNull when it is null or empty. The casts to object let both
                // branches of each conditional share one type, so DBNull can stand next to a
                // DateTime or string.
                dt.Rows.Add(
                    new object[]
                    {
                        x.TipoOp,
                        x.IdDoc,
                        x.fec.HasValue ? (object)x.fec.Value : DBNull.Value,
                        x.Numdoc ?? "",
                        x.ruc ?? "",
                        x.nombre ?? "",
                        x.IVA,
                        x.aux,
                        x.Total,
                        x.d_tipoOp ?? "",
                        x.d_EstadoComprobante ?? "",
                        x.Mensaje ?? "",
                        x.envio ?? "",
                        x.Clave ?? "",
                        x.CorreoErrorCodigo ?? "",
                        x.CorreoErrorTexto ?? "",
                        x.SftpEntradaOk,
                        x.SftpFirmadoOk,
                        x.SftpAutorizadoOk,
                        x.SriIntentosEnvio,
                        x.SriProximoIntento ?? (object)DBNull.Value,
                        string.IsNullOrEmpty(x.OrigenProceso) ? (object)DBNull.Value : x.OrigenProceso,
                        x.WhatsAppUltimo ?? (object)DBNull.Value,
                        x.WhatsAppUsuario ?? "",
                        x.PortalXml ?? "",
                        x.PortalXmlError ?? ""
                    });
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Unlike the other overload, the server decides the shape of the result, so the table's
        /// columns come from the returned payload instead of being declared here; a null SqlString
        /// is sent as an empty string.
        /// </summary>
        public async Task<DataTable> ObtenerPendientesAsync(DateTime fechaini, DateTime fechafin, string SqlString,
            int codempresa)
        {
            var dto = await ServiceLocator.Fe.ObtenerPendientesSqlString(
                new FePendientesSqlStringDto
                {
                    fechaini = fechaini,
                    fechafin = fechafin,
                    SqlString = SqlString ?? "",
                    codempresa = codempresa
                }).ConfigureAwait(false);
            // ToDt does not call AcceptChanges, so rows from this overload stay in the Added
            // state, unlike the tables built by the other query methods.
            return ToDt(dto);
        }

        /// <summary>
        /// Passes pIdDoc and psNoDoc unchanged, nulls included, and returns a one-column TipoOp
        /// table.
        /// </summary>
        public async Task<DataTable> ObtenTipoOperacionAsync(string pIdDoc, string psNoDoc, int codempresa)
        {
            var list = await ServiceLocator.Fe.ObtenTipoOperacion(pIdDoc, psNoDoc, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("TipoOp", typeof(int));
            foreach (var x in list)
                dt.Rows.Add(x.TipoOp);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Returns the name, RUC and ambiente values as strings, with null values turned into empty
        /// strings.
        /// </summary>
        public async Task<DataTable> ObtenerDatosAsync(int codempresa)
        {
            var list = await ServiceLocator.Fe.ObtenerDatos(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("d_NombreRazonSoc", typeof(string));
            dt.Columns.AddDedup("d_RUC", typeof(string));
            dt.Columns.AddDedup("c_ambiente", typeof(string));
            foreach (var x in list)
                dt.Rows.Add(x.d_NombreRazonSoc ?? "", x.d_RUC ?? "", x.c_ambiente ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Each item in the returned list is added as the single cell of its row, so the list's
        /// elements fill the int codempresa column directly.
        /// </summary>
        public async Task<DataTable> ObtenerEmpresasFacturacionAsync()
        {
            var list = await ServiceLocator.Fe.ObtenerEmpresasFacturacion().ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codempresa", typeof(int));
            foreach (var c in list)
                dt.Rows.Add(c);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// This method and the _hoy variant below differ only in the service method they call; both
        /// share WorkerToDt so their tables have identical columns.
        /// </summary>
        public async Task<DataTable> ObtenerPendientesWorkerAsync(int codempresa, int lookbackDays)
        {
            var list = await ServiceLocator.Fe.ObtenerPendientesWorker(codempresa, lookbackDays).ConfigureAwait(false);
            return WorkerToDt(list);
        }

        public async Task<DataTable> ObtenerPendientesWorker_hoyAsync(int codempresa, int lookbackDays)
        {
            var list = await ServiceLocator.Fe.ObtenerPendientesWorker_hoy(codempresa, lookbackDays).ConfigureAwait(false);
            return WorkerToDt(list);
        }

        /// <summary>
        /// Replaces null paths, password and logo with empty strings before sending them with the
        /// company code.
        /// </summary>
        public async Task UpFirmaClaveAsync(string rutafirma, string clave, string logo, int codempresa)
        {
            await ServiceLocator.Fe.UpFirmaClave(
                new FeUpFirmaClaveInputDto
                {
                    rutafirma = rutafirma ?? "",
                    clave = clave ?? "",
                    logo = logo ?? "",
                    codempresa = codempresa
                }).ConfigureAwait(false);
        }

        /// <summary>
        /// Packs the eleven arguments into one FeAgregarInputDto; the two int fields pass through
        /// unchanged and every null string becomes an empty string.
        /// </summary>
        public async Task AgregarAsync(string piDocto, int piTipoOp, string psClaveAcceso, string psComprobanteId,
            int piEmailEnviado, string psEstadoCom, string psMsg, string psNoAutorizacion, string psNoComprobante,
            string psFechaAutorizacion, int codempresa)
        {
            await ServiceLocator.Fe.Agregar(
                new FeAgregarInputDto
                {
                    piDocto = piDocto ?? "",
                    piTipoOp = piTipoOp,
                    psClaveAcceso = psClaveAcceso ?? "",
                    psComprobanteId = psComprobanteId ?? "",
                    piEmailEnviado = piEmailEnviado,
                    psEstadoCom = psEstadoCom ?? "",
                    psMsg = psMsg ?? "",
                    psNoAutorizacion = psNoAutorizacion ?? "",
                    psNoComprobante = psNoComprobante ?? "",
                    psFechaAutorizacion = psFechaAutorizacion ?? "",
                    codempresa = codempresa
                }).ConfigureAwait(false);
        }

        /// <summary>
        /// Passes clave unchanged, null included, and returns whatever string the service call
        /// yields.
        /// </summary>
        public async Task<string> ObtenerEstadoDocAsync(string clave)
        {
            return await ServiceLocator.Fe.ObtenerEstadoDoc(clave).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends resultado as an int, unlike the string-based updates below.
        /// </summary>
        public async Task ActualizarEstadoEnvioLegacyAsync(string clave, int resultado)
        {
            await ServiceLocator.Fe.ActualizarEstadoEnvio(clave, resultado).ConfigureAwait(false);
        }

        /// <summary>
        /// Same DTO type as ActualizarFechaAuLegacyAsync; the two differ only in the service method
        /// called.
        /// </summary>
        public async Task ActualizarEstadoLegacyAsync(string clave, string resultado)
        {
            await ServiceLocator.Fe.ActualizarEstado(
                new FeActualizarClaveInputDto { clave = clave ?? "", resultado = resultado ?? "" }).ConfigureAwait(false);
        }

        public async Task ActualizarFechaAuLegacyAsync(string clave, string resultado)
        {
            await ServiceLocator.Fe.ActualizarFechaAu(
                new FeActualizarClaveInputDto { clave = clave ?? "", resultado = resultado ?? "" }).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends Estado and resultado together in one DTO, with nulls turned into empty strings.
        /// </summary>
        public async Task ActualizarFechaAu_EstadoAsync(string clave, string Estado, string resultado)
        {
            await ServiceLocator.Fe.ActualizarFechaAu_Estado(
                new FeActualizarFechaEstadoInputDto
                {
                    clave = clave ?? "",
                    Estado = Estado ?? "",
                    resultado = resultado ?? ""
                }).ConfigureAwait(false);
        }

        /// <summary>
        /// Passes clave through without replacing null.
        /// </summary>
        public async Task MarcarSftpAutorizadoSubidoAsync(string clave)
        {
            await ServiceLocator.Fe.MarcarSftpAutorizadoSubido(clave).ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike the other write methods, fase, codigoSri and claveAcceso stay null when null;
        /// only severidad defaults to "INFO" and origen to "CLI".
        /// </summary>
        public async Task AgregarLogAsync(int idDoc, int tipoOp, int codEmpresa, string logSRI, string fase, string severidad,
            string codigoSri, string origen, string claveAcceso)
        {
            // Any exception from the awaited call is caught and discarded, so the returned task
            // always completes successfully and callers cannot tell whether the log row was
            // written.
            try
            {
                await ServiceLocator.Fe.AgregarLog(
                    new FeAgregarLogInputDto
                    {
                        idDoc = idDoc,
                        tipoOp = tipoOp,
                        codEmpresa = codEmpresa,
                        logSRI = logSRI,
                        fase = fase,
                        severidad = severidad ?? "INFO",
                        codigoSri = codigoSri,
                        origen = origen ?? "CLI",
                        claveAcceso = claveAcceso
                    }).ConfigureAwait(false);
            }
            catch
            {
                // Log no debe abortar el flujo principal.
            }
        }

        /// <summary>
        /// Sends clave, logo and firma with nulls replaced by empty strings.
        /// </summary>
        public async Task InsertarAsync(string clave, string logo, string firma, int codempresa)
        {
            await ServiceLocator.Fe.Insertar(
                new FeInsertarInputDto
                {
                    clave = clave ?? "",
                    logo = logo ?? "",
                    firma = firma ?? "",
                    codempresa = codempresa
                }).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends only the company code; the call's result is not inspected.
        /// </summary>
        public async Task EliminarDatosTribAsync(int codempresa)
        {
            await ServiceLocator.Fe.EliminarDatosTrib(codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the logo, signature path and signature password as strings, each null turned
        /// into an empty string.
        /// </summary>
        public async Task<DataTable> ObtenerInfoAsync(int codempresa)
        {
            var list = await ServiceLocator.Fe.ObtenerInfo(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("d_logo", typeof(string));
            dt.Columns.AddDedup("d_RutaFirma", typeof(string));
            dt.Columns.AddDedup("d_pwdfirma", typeof(string));
            foreach (var x in list)
                dt.Rows.Add(x.d_logo ?? "", x.d_RutaFirma ?? "", x.d_pwdfirma ?? "");
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// The synchronous methods from here on block the calling thread until the async version
        /// finishes; GetAwaiter().GetResult() rethrows the original exception instead of wrapping
        /// it in an AggregateException.
        /// </summary>
        public DataTable ObtenerOperacion()
        {
            return ObtenerOperacionAsync().GetAwaiter().GetResult();
        }

        public DataTable CboObtenerOperacion()
        {
            return CboObtenerOperacionAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Forwards all seven filter arguments unchanged, so the typed 26-column table is returned.
        /// </summary>
        public DataTable ObtenerPendientes(DateTime fechaini, DateTime fechafin, int codempresa,
            int? tipoOp, byte filtroEnvio, byte filtroAutorizacion, bool incluirConsumidorFinal)
        {
            return ObtenerPendientesAsync(fechaini, fechafin, codempresa, tipoOp, filtroEnvio, filtroAutorizacion,
                    incluirConsumidorFinal)
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocks on the SqlString overload, so the returned table has object-typed columns defined
        /// by the server payload.
        /// </summary>
        public DataTable ObtenerPendientes(DateTime fechaini, DateTime fechafin, string SqlString, int codempresa)
        {
            return ObtenerPendientesAsync(fechaini, fechafin, SqlString, codempresa)
                .GetAwaiter().GetResult();
        }

        public DataTable ObtenTipoOperacion(string pIdDoc, string psNoDoc, int codempresa)
        {
            return ObtenTipoOperacionAsync(pIdDoc, psNoDoc, codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerDatos(int codempresa)
        {
            return ObtenerDatosAsync(codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerEmpresasFacturacion()
        {
            return ObtenerEmpresasFacturacionAsync().GetAwaiter().GetResult();
        }

        public DataTable ObtenerPendientesWorker(int codempresa, int lookbackDays)
        {
            return ObtenerPendientesWorkerAsync(codempresa, lookbackDays).GetAwaiter().GetResult();
        }

        public DataTable ObtenerPendientesWorker_hoy(int codempresa, int lookbackDays)
        {
            return ObtenerPendientesWorker_hoyAsync(codempresa, lookbackDays).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Builds the seven-column worker table; FechaEmision becomes DBNull when it has no value
        /// and null strings become empty strings.
        /// </summary>
        private static DataTable WorkerToDt(List<FePendienteWorkerDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("CodEmpresa", typeof(int));
            dt.Columns.AddDedup("TipoOp", typeof(int));
            dt.Columns.AddDedup("IdDoc", typeof(int));
            dt.Columns.AddDedup("FechaEmision", typeof(DateTime));
            dt.Columns.AddDedup("Numdoc", typeof(string));
            dt.Columns.AddDedup("EstadoComprobante", typeof(string));
            dt.Columns.AddDedup("EmailEnviado", typeof(int));
            foreach (var x in list)
            {
                // Values are passed positionally as params arguments, so their order must match
                // the column order declared above.
                dt.Rows.Add(
                    x.CodEmpresa,
                    x.TipoOp,
                    x.IdDoc,
                    x.FechaEmision.HasValue ? (object)x.FechaEmision.Value : DBNull.Value,
                    x.Numdoc ?? "",
                    x.EstadoComprobante ?? "",
                    x.EmailEnviado);
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Calls the service directly instead of going through UpFirmaClaveAsync, with the same
        /// null-to-empty mapping.
        /// </summary>
        public void UpFirmaClave(string rutafirma, string clave, string logo, int codempresa)
        {
            ServiceLocator.Fe.UpFirmaClave(new FeUpFirmaClaveInputDto
            {
                rutafirma = rutafirma ?? "",
                clave = clave ?? "",
                logo = logo ?? "",
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Also calls the service directly, repeating the same DTO mapping as AgregarAsync.
        /// </summary>
        public void Agregar(string piDocto, int piTipoOp, string psClaveAcceso, string psComprobanteId, int piEmailEnviado,
            string psEstadoCom, string psMsg, string psNoAutorizacion, string psNoComprobante, string psFechaAutorizacion,
            int codempresa)
        {
            ServiceLocator.Fe.Agregar(new FeAgregarInputDto
            {
                piDocto = piDocto ?? "",
                piTipoOp = piTipoOp,
                psClaveAcceso = psClaveAcceso ?? "",
                psComprobanteId = psComprobanteId ?? "",
                piEmailEnviado = piEmailEnviado,
                psEstadoCom = psEstadoCom ?? "",
                psMsg = psMsg ?? "",
                psNoAutorizacion = psNoAutorizacion ?? "",
                psNoComprobante = psNoComprobante ?? "",
                psFechaAutorizacion = psFechaAutorizacion ?? "",
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        public void Eliminar(string piDocto, int piTipoOp, int codempresa)
        {
        }

        /// <summary>
        /// Blocks on ObtenerEstadoDocAsync and returns its string.
        /// </summary>
        public string ObtenerEstadoDoc(string clave)
        {
            return ObtenerEstadoDocAsync(clave).GetAwaiter().GetResult();
        }

        public void ActualizarEstadoEnvio(string clave, int resultado)
        {
            ActualizarEstadoEnvioLegacyAsync(clave, resultado).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the service task directly without awaiting, so no ConfigureAwait is applied and
        /// any exception surfaces when the caller awaits the task.
        /// </summary>
        public Task ActualizarEstadoEnvioAsync(string clave, int resultado) =>
            ServiceLocator.Fe.ActualizarEstadoEnvio(clave, resultado);

        public void ActualizarEstado(string clave, string resultado)
        {
            ActualizarEstadoLegacyAsync(clave, resultado).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Builds the same DTO as ActualizarEstadoLegacyAsync but returns the service task without
        /// awaiting it.
        /// </summary>
        public Task ActualizarEstadoAsync(string clave, string resultado) =>
            ServiceLocator.Fe.ActualizarEstado(
                new FeActualizarClaveInputDto { clave = clave ?? "", resultado = resultado ?? "" });

        public void ActualizarFechaAu(string clave, string resultado)
        {
            ActualizarFechaAuLegacyAsync(clave, resultado).GetAwaiter().GetResult();
        }

        public Task ActualizarFechaAuAsync(string clave, string resultado) =>
            ServiceLocator.Fe.ActualizarFechaAu(
                new FeActualizarClaveInputDto { clave = clave ?? "", resultado = resultado ?? "" });

        public void ActualizarFechaAu_Estado(string clave, string Estado, string resultado)
        {
            ActualizarFechaAu_EstadoAsync(clave, Estado, resultado).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same mapping as ActualizarFechaAu_EstadoAsync, taking estado in lower case and returning
        /// the task unawaited.
        /// </summary>
        public Task ActualizarFechaAuEstadoAsync(string clave, string estado, string resultado) =>
            ServiceLocator.Fe.ActualizarFechaAu_Estado(
                new FeActualizarFechaEstadoInputDto { clave = clave ?? "", Estado = estado ?? "", resultado = resultado ?? "" });

        public void MarcarSftpAutorizadoSubido(string clave)
        {
            MarcarSftpAutorizadoSubidoAsync(clave).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Short overload: fase, codigoSri and claveAcceso are sent as null, with severity "INFO"
        /// and origin "CLI".
        /// </summary>
        public void AgregarLog(int idDoc, int tipoOp, int codEmpresa, string logSRI)
        {
            AgregarLog(idDoc, tipoOp, codEmpresa, logSRI, null, "INFO", null, "CLI", null);
        }

        /// <summary>
        /// Because AgregarLogAsync discards failures, this blocking call returns normally even when
        /// the log write fails.
        /// </summary>
        public void AgregarLog(int idDoc, int tipoOp, int codEmpresa, string logSRI, string fase, string severidad,
            string codigoSri, string origen, string claveAcceso)
        {
            AgregarLogAsync(idDoc, tipoOp, codEmpresa, logSRI, fase, severidad, codigoSri, origen, claveAcceso)
                .GetAwaiter().GetResult();
        }

        public void Insertar(string clave, string logo, string firma, int codempresa)
        {
            InsertarAsync(clave, logo, firma, codempresa).GetAwaiter().GetResult();
        }

        public void EliminarDatosTrib(int codempresa)
        {
            EliminarDatosTribAsync(codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerInfo(int codempresa)
        {
            return ObtenerInfoAsync(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// A null dto yields an empty table with no columns. Every column is typed object, so each
        /// cell keeps whatever CLR type Unwrap returns.
        /// </summary>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null)
                return dt;
            // Column names come from the payload in order, so cell i of each row lands in column
            // i.
            foreach (var c in dto.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            foreach (var row in dto.Filas)
            {
                var dr = dt.NewRow();
                // The loop stops at the shorter of the row and the column list: extra cells are
                // dropped, and missing ones stay DBNull. For example, a 3-cell row in a 2-column
                // table fills only the first two cells.
                for (var i = 0; i < row.Count && i < dt.Columns.Count; i++)
                    dr[i] = Unwrap(row[i]) ?? DBNull.Value;
                dt.Rows.Add(dr);
            }

            return dt;
        }

        /// <summary>
        /// Converts a deserialized cell into a plain CLR value; values that are not JsonElement are
        /// returned as they are.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null)
                return null;
            if (v is JsonElement je)
            {
                // Objects, arrays and any other kind not listed fall out of the switch and are
                // returned as the JsonElement itself.
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        var s = je.GetString();
                        // Strings that TryGetDateTime accepts become DateTime; any other string is
                        // returned unchanged.
                        if (je.TryGetDateTime(out var dt))
                            return dt;
                        return s;
                    case JsonValueKind.Number:
                        // Integral numbers that fit in a long come back as long, so 42 gives 42L,
                        // while 3.5 fails this test and comes back as the double 3.5.
                        if (je.TryGetInt64(out var l))
                            return l;
                        if (je.TryGetDouble(out var d))
                            return d;
                        // When neither conversion succeeds, the number's raw JSON text is returned
                        // as a string.
                        return je.GetRawText();
                    case JsonValueKind.True:
                        return true;
                    case JsonValueKind.False:
                        return false;
                    case JsonValueKind.Null:
                        return null;
                }
            }
            return v;
        }
    }
}
