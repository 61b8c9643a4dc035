/*
 * Client-side access to bank reconciliation records. Every operation forwards to the service
 * object in ServiceLocator.ConciliacionBancaria in two forms: an async one that awaits with
 * ConfigureAwait(false), and a synchronous one that blocks on the same call with
 * GetAwaiter().GetResult(). An instance also holds one reconciliation's fields. They are filled
 * from Top1 by the loading constructor or CreateAsync, and sent back by Agregar or Modificar
 * through ToDto. Service results that arrive as DTO lists or generic column/row tables become
 * DataTable or DataSet objects through ToDataTable and ToTable, and Unwrap turns JSON cells into
 * plain values.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class ConciliacionBancaria
    {
        public async Task<bool> ExisteRegAsync(int codconciliacion, int codempresa) => await ServiceLocator.ConciliacionBancaria.ExisteReg(codconciliacion, codempresa).ConfigureAwait(false);
        public async Task<int> CantRegAsync(int codempresa) => await ServiceLocator.ConciliacionBancaria.CantReg(codempresa).ConfigureAwait(false);
        /// <summary>
        /// The returned DataSet always has two tables, "Detalle" then "Resumen", so callers can
        /// reach them by name or by position 0 and 1.
        /// </summary>
        public async Task<DataSet> ReporteConciliacionFechasAsync(int codempresa, string codcuenta, int mes, int año)
        {
            var r = await ServiceLocator.ConciliacionBancaria.ReporteConciliacionFechas(codempresa, codcuenta, mes, año).ConfigureAwait(false);
            return new DataSet { Tables = { ToTable(r.Detalle, "Detalle"), ToTable(r.Resumen, "Resumen") } };
        }
        /// <summary>
        /// Tables are named by their position in the service result, starting at zero because of
        /// the post-increment. A result with three tables becomes "Tabla0", "Tabla1" and "Tabla2".
        /// </summary>
        public async Task<DataSet> ObtenerHuerfanosConciliacionAsync(int codempresa, string codcuenta, int mes, int año)
        {
            var r = await ServiceLocator.ConciliacionBancaria.ObtenerHuerfanosConciliacion(codempresa, codcuenta, mes, año).ConfigureAwait(false);
            var ds = new DataSet(); int i = 0; foreach (var t in r.Tablas) ds.Tables.Add(ToTable(t, "Tabla" + (i++))); return ds;
        }
        /// <summary>
        /// Null usuario, detalle or pc values become empty strings before the input DTO is built. A
        /// response with Success false is turned into an exception naming the failed step, or
        /// "desconocido" when none is given. A null response is reported as a new success result,
        /// so callers never receive a result with Success false.
        /// </summary>
        public async Task<ConcSimpleResultDto> VincularAsientoAtomicoAsync(int nroComprobante, int codmovimiento, int codempresa, string nuevoOrigen, DateTime nuevaFecha, string usuario = "", string detalle = "", string pc = "")
        {
            var r = await ServiceLocator.ConciliacionBancaria.VincularAsientoAMovimiento(new ConciliacionBancariaVincularInputDto { nroComprobante = nroComprobante, codmovimiento = codmovimiento, codempresa = codempresa, nuevoOrigen = nuevoOrigen, nuevaFecha = nuevaFecha, usuario = usuario ?? "", detalle = detalle ?? "", pc = pc ?? "" }).ConfigureAwait(false);
            if (r != null && !r.Success) throw new Exception($"No se pudo vincular el asiento (paso: {r.PasoQueFallo ?? "desconocido"}).");
            return r ?? new ConcSimpleResultDto { Success = true };
        }
        /// <summary>
        /// Follows the same pattern as VincularAsientoAtomicoAsync, but the exception message also
        /// carries the voucher number. For example, a failure on voucher 120 reads "No se pudo
        /// anular el asiento 120 (paso: ...)".
        /// </summary>
        public async Task<ConcSimpleResultDto> AnularAsientoAtomicoAsync(int nroComprobante, int codempresa, string usuario = "", string detalle = "", string pc = "")
        {
            var r = await ServiceLocator.ConciliacionBancaria.AnularAsiento(new ConciliacionBancariaAnularInputDto { nroComprobante = nroComprobante, codempresa = codempresa, usuario = usuario ?? "", detalle = detalle ?? "", pc = pc ?? "" }).ConfigureAwait(false);
            if (r != null && !r.Success) throw new Exception($"No se pudo anular el asiento {nroComprobante} (paso: {r.PasoQueFallo ?? "desconocido"}).");
            return r ?? new ConcSimpleResultDto { Success = true };
        }
        /// <summary>
        /// Unlike the link and cancel calls, this returns the service result without checking
        /// Success, so the caller must inspect it.
        /// </summary>
        public async Task<ConciliacionGuardarResultDto> GuardarConciliacionAtomicoAsync(ConciliacionGuardarInputDto input) => await ServiceLocator.ConciliacionBancaria.GuardarConciliacionAtomicoAsync(input).ConfigureAwait(false);
        public async Task<ConciliacionEstadoResultDto> RegistrarEvidenciaPdfAsync(ConciliacionEvidenciaPdfInputDto input) => await ServiceLocator.ConciliacionBancaria.RegistrarEvidenciaPdfAsync(input).ConfigureAwait(false);
        public async Task<ConciliacionEvidenciaPdfDto> ObtenerEvidenciaPdfVigenteAsync(int codempresa, int codconciliacion) => await ServiceLocator.ConciliacionBancaria.ObtenerEvidenciaPdfVigenteAsync(codempresa, codconciliacion).ConfigureAwait(false);
        public async Task<ConciliacionEstadoResultDto> CambiarEstadoAsync(ConciliacionEstadoInputDto input) => await ServiceLocator.ConciliacionBancaria.CambiarEstadoAsync(input).ConfigureAwait(false);
        public async Task<ConcSimpleResultDto> CorregirFechasFilaAtomicoAsync(ConcFechasFilaInputDto input) => await ServiceLocator.ConciliacionBancaria.CorregirFechasFilaAtomicoAsync(input).ConfigureAwait(false);
        public async Task<string> ObtenerCuentaActivoAsync(string codcuenta, int codempresa) => await ServiceLocator.ConciliacionBancaria.ObtenerCuentaActivo(codcuenta, codempresa).ConfigureAwait(false);
        public async Task CorregirFechaMovimientoBancoAsync(int codmovimiento, DateTime fecha, int codempresa) => await ServiceLocator.ConciliacionBancaria.CorregirFechaMovimientoBanco(codmovimiento, fecha, codempresa).ConfigureAwait(false);
        /// <summary>
        /// This is the only date correction here that returns a value: the int the service gives
        /// back.
        /// </summary>
        public async Task<int> CorregirFechaMovimientoCajaAsync(string origen, int nroorigen, DateTime fecha, int codempresa) => await ServiceLocator.ConciliacionBancaria.CorregirFechaMovimientoCaja(origen, nroorigen, fecha, codempresa).ConfigureAwait(false);
        public async Task CorregirFechaCobroAsync(int codcobro, DateTime fecha, int codempresa) => await ServiceLocator.ConciliacionBancaria.CorregirFechaCobro(codcobro, fecha, codempresa).ConfigureAwait(false);
        public async Task CorregirFechaPagoAsync(int codpago, DateTime fecha, int codempresa) => await ServiceLocator.ConciliacionBancaria.CorregirFechaPago(codpago, fecha, codempresa).ConfigureAwait(false);
        public async Task CorregirFechaDepositoAsync(int codpago, DateTime fecha, int codempresa) => await ServiceLocator.ConciliacionBancaria.CorregirFechaDeposito(codpago, fecha, codempresa).ConfigureAwait(false);
        public async Task CorregirFechaDocumcpAsync(int numero, DateTime fecha, int codempresa) => await ServiceLocator.ConciliacionBancaria.CorregirFechaDocumcp(numero, fecha, codempresa).ConfigureAwait(false);
        /// <summary>
        /// The month and year arguments are copied into the DTO's mesActual and anioActual; the DTO
        /// spells the year property without the ñ.
        /// </summary>
        public async Task CorregirFechaComprobanteAsync(int nroComprobante, int mesActual, int añoActual, DateTime nuevaFecha, int codempresa) => await ServiceLocator.ConciliacionBancaria.CorregirFechaComprobante(new ConciliacionBancariaCorregirFechaComprobanteInputDto { nroComprobante = nroComprobante, mesActual = mesActual, anioActual = añoActual, nuevaFecha = nuevaFecha, codempresa = codempresa }).ConfigureAwait(false);
        public async Task CorregirCuentaComprobanteAsync(int nroComprobante, string cuentaOrigen, string cuentaDestino, int codempresa) => await ServiceLocator.ConciliacionBancaria.CorregirCuentaComprobante(new ConciliacionBancariaCorregirCuentaComprobanteInputDto { nroComprobante = nroComprobante, cuentaOrigen = cuentaOrigen, cuentaDestino = cuentaDestino, codempresa = codempresa }).ConfigureAwait(false);
        /// <summary>
        /// The service list is reshaped into the fixed six-column table built by ToDataTable.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa) => ToDataTable(await ServiceLocator.ConciliacionBancaria.ObtenerTodos(codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodosCtaAsync(int codempresa, string codctabco) => ToDataTable(await ServiceLocator.ConciliacionBancaria.ObtenerTodosCta(codempresa, codctabco).ConfigureAwait(false));
        /// <summary>
        /// The current property values are sent as a snapshot built by ToDto.
        /// </summary>
        public async Task AgregarAsync() => await ServiceLocator.ConciliacionBancaria.Agregar(ToDto()).ConfigureAwait(false);
        public async Task ModificarAsync() => await ServiceLocator.ConciliacionBancaria.Modificar(ToDto()).ConfigureAwait(false);
        public async Task EliminarAsync(int codconciliacion, int codempresa) => await ServiceLocator.ConciliacionBancaria.Eliminar(codconciliacion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// These properties hold one reconciliation. They are filled by the loading constructor or
        /// CreateAsync, and read by ToDto when saving.
        /// </summary>
        public int codconciliacion { get; set; }
        public string codctabco { get; set; }
        public double saldoConciliado { get; set; }
        public DateTime fecha { get; set; }
        public int codempresa { get; set; }
        public double saldoBancos { get; set; }
        public double saldoMayor { get; set; }
        public double extractoBco { get; set; }
        public int estado { get; set; }
        public int version { get; set; }
        public int? codlote { get; set; }

        /// <summary>
        /// The defaults use 1901-01-01 as an unset date. estado, version and codlote are not
        /// assigned here, so they keep 0, 0 and null.
        /// </summary>
        public ConciliacionBancaria() { codconciliacion = 0; codctabco = ""; saldoConciliado = 0; fecha = new DateTime(1901, 1, 1); codempresa = 0; saldoBancos = 0; saldoMayor = 0; extractoBco = 0; }
        /// <summary>
        /// Blocks the calling thread until Top1 answers. When Top1 returns null, no field is
        /// copied, so the instance keeps the defaults from this(): codconciliacion and codempresa
        /// stay 0 rather than taking the requested values.
        /// </summary>
        public ConciliacionBancaria(int codconciliacion, int codempresa) : this()
        {
            var d = ServiceLocator.ConciliacionBancaria.Top1(codconciliacion, codempresa).GetAwaiter().GetResult();
            if (d != null)
            {
                this.codconciliacion = d.codconciliacion; codctabco = d.codctabco ?? ""; saldoConciliado = d.saldoConciliado; fecha = d.fecha; this.codempresa = d.codempresa;
                saldoBancos = d.saldoBancos; saldoMayor = d.saldoMayor; extractoBco = d.extractoBco; estado = d.estado; version = d.version; codlote = d.codlote;
            }
        }
        /// <summary>
        /// Performs the same field-by-field copy as the loading constructor, but awaited. If a
        /// field is added, both copies have to change together.
        /// </summary>
        private async Task InitializeFromApiAsync(int codconciliacion, int codempresa)
        {
            var d = await ServiceLocator.ConciliacionBancaria.Top1(codconciliacion, codempresa).ConfigureAwait(false);
            if (d != null)
            {
                this.codconciliacion = d.codconciliacion; codctabco = d.codctabco ?? ""; saldoConciliado = d.saldoConciliado; fecha = d.fecha; this.codempresa = d.codempresa;
                saldoBancos = d.saldoBancos; saldoMayor = d.saldoMayor; extractoBco = d.extractoBco; estado = d.estado; version = d.version; codlote = d.codlote;
            }
        }
        /// <summary>
        /// This is the non-blocking counterpart of the loading constructor. When no record is
        /// found, it still returns an instance holding the defaults.
        /// </summary>
        public static async Task<ConciliacionBancaria> CreateAsync(int codconciliacion, int codempresa) { var instance = new ConciliacionBancaria(); await instance.InitializeFromApiAsync(codconciliacion, codempresa).ConfigureAwait(false); return instance; }

        /// <summary>
        /// From here on, the synchronous members mirror the async ones above by blocking on the
        /// same service calls.
        /// </summary>
        public bool ExisteReg(int codconciliacion, int codempresa) => ServiceLocator.ConciliacionBancaria.ExisteReg(codconciliacion, codempresa).GetAwaiter().GetResult();
        public int CantReg(int codempresa) => ServiceLocator.ConciliacionBancaria.CantReg(codempresa).GetAwaiter().GetResult();
        public DataSet ReporteConciliacionFechas(int codempresa, string codcuenta, int mes, int año)
        {
            var r = ServiceLocator.ConciliacionBancaria.ReporteConciliacionFechas(codempresa, codcuenta, mes, año).GetAwaiter().GetResult();
            return new DataSet { Tables = { ToTable(r.Detalle, "Detalle"), ToTable(r.Resumen, "Resumen") } };
        }
        public DataSet ObtenerHuerfanosConciliacion(int codempresa, string codcuenta, int mes, int año)
        {
            var r = ServiceLocator.ConciliacionBancaria.ObtenerHuerfanosConciliacion(codempresa, codcuenta, mes, año).GetAwaiter().GetResult();
            var ds = new DataSet(); int i = 0; foreach (var t in r.Tablas) ds.Tables.Add(ToTable(t, "Tabla" + (i++))); return ds;
        }
        /// <summary>
        /// Discards the result object. A failure still reaches the caller, because the async method
        /// throws and GetResult rethrows that exception.
        /// </summary>
        public void VincularAsientoAMovimiento(int nroComprobante, int codmovimiento, int codempresa, string nuevoOrigen, DateTime nuevaFecha) => VincularAsientoAtomico(nroComprobante, codmovimiento, codempresa, nuevoOrigen, nuevaFecha);
        /// <summary>
        /// Blocks on VincularAsientoAtomicoAsync, so the null-to-success rule and the exception on
        /// failure apply here unchanged.
        /// </summary>
        public ConcSimpleResultDto VincularAsientoAtomico(int nroComprobante, int codmovimiento, int codempresa, string nuevoOrigen, DateTime nuevaFecha, string usuario = "", string detalle = "", string pc = "") => VincularAsientoAtomicoAsync(nroComprobante, codmovimiento, codempresa, nuevoOrigen, nuevaFecha, usuario, detalle, pc).GetAwaiter().GetResult();
        public void AnularAsiento(int nroComprobante, int codempresa) => AnularAsientoAtomico(nroComprobante, codempresa);
        public ConcSimpleResultDto AnularAsientoAtomico(int nroComprobante, int codempresa, string usuario = "", string detalle = "", string pc = "") => AnularAsientoAtomicoAsync(nroComprobante, codempresa, usuario, detalle, pc).GetAwaiter().GetResult();
        /// <summary>
        /// Calls the service directly rather than going through GuardarConciliacionAtomicoAsync;
        /// the result is again returned unchecked.
        /// </summary>
        public ConciliacionGuardarResultDto GuardarConciliacionAtomico(ConciliacionGuardarInputDto input) => ServiceLocator.ConciliacionBancaria.GuardarConciliacionAtomicoAsync(input).GetAwaiter().GetResult();
        /// <summary>
        /// When the service object is a ConciliacionBancariaApiClient, confirmation is delegated to
        /// it and its answer is returned. Otherwise the key is marked applied through
        /// DurableHttpOperationAcknowledger and the method reports true without any further check.
        /// </summary>
        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            if (ServiceLocator.ConciliacionBancaria is ConciliacionBancariaApiClient apiClient) return apiClient.ConfirmarAplicacionDurable(idempotencyKey);
            DurableHttpOperationAcknowledger.MarkApplied(idempotencyKey);
            return true;
        }
        /// <summary>
        /// A new DurableHttpPostClient is asked for a resumable payload stored for the
        /// "guardar-atomico" route. A candidate matches only if it is non-null, has the same
        /// company and has the same account code ignoring case, with null treated as "". Its fecha
        /// must also fall on the same calendar day, since time of day is dropped: 10:00 and 18:30
        /// on one day match. The out value is whatever the durable client supplies.
        /// </summary>
        public bool TryObtenerGuardadoDurablePendiente(int codempresa, string codctabco, DateTime fecha, out ConciliacionGuardarInputDto pendiente)
        {
            var client = new DurableHttpPostClient();
            return client.TryGetResumablePayload("api/conciliacion-bancaria/guardar-atomico", (ConciliacionGuardarInputDto candidate) => candidate != null && candidate.codempresa == codempresa && string.Equals(candidate.codctabco ?? "", codctabco ?? "", StringComparison.OrdinalIgnoreCase) && candidate.fecha.Date == fecha.Date, out pendiente);
        }
        public ConciliacionEstadoResultDto RegistrarEvidenciaPdf(ConciliacionEvidenciaPdfInputDto input) => ServiceLocator.ConciliacionBancaria.RegistrarEvidenciaPdfAsync(input).GetAwaiter().GetResult();
        /// <summary>
        /// Matching here is exact on company, reconciliation number and version, so a pending PDF
        /// evidence post saved for version 3 is not returned when version 4 is requested.
        /// </summary>
        public bool TryObtenerEvidenciaPdfDurablePendiente(int codempresa, int codconciliacion, int version, out ConciliacionEvidenciaPdfInputDto pendiente)
        {
            var client = new DurableHttpPostClient();
            return client.TryGetResumablePayload("api/conciliacion-bancaria/registrar-evidencia-pdf", (ConciliacionEvidenciaPdfInputDto candidate) => candidate != null && candidate.codempresa == codempresa && candidate.codconciliacion == codconciliacion && candidate.version == version, out pendiente);
        }
        public ConciliacionEstadoResultDto CambiarEstado(ConciliacionEstadoInputDto input) => ServiceLocator.ConciliacionBancaria.CambiarEstadoAsync(input).GetAwaiter().GetResult();
        public ConcSimpleResultDto CorregirFechasFilaAtomico(ConcFechasFilaInputDto input) => ServiceLocator.ConciliacionBancaria.CorregirFechasFilaAtomicoAsync(input).GetAwaiter().GetResult();
        public string ObtenerCuentaActivo(string codcuenta, int codempresa) => ServiceLocator.ConciliacionBancaria.ObtenerCuentaActivo(codcuenta, codempresa).GetAwaiter().GetResult();
        public void CorregirFechaMovimientoBanco(int codmovimiento, DateTime fecha, int codempresa) => ServiceLocator.ConciliacionBancaria.CorregirFechaMovimientoBanco(codmovimiento, fecha, codempresa).GetAwaiter().GetResult();
        /// <summary>
        /// Passes back the int returned by the service, like the async form.
        /// </summary>
        public int CorregirFechaMovimientoCaja(string origen, int nroorigen, DateTime fecha, int codempresa) => ServiceLocator.ConciliacionBancaria.CorregirFechaMovimientoCaja(origen, nroorigen, fecha, codempresa).GetAwaiter().GetResult();
        public void CorregirFechaCobro(int codcobro, DateTime fecha, int codempresa) => ServiceLocator.ConciliacionBancaria.CorregirFechaCobro(codcobro, fecha, codempresa).GetAwaiter().GetResult();
        public void CorregirFechaPago(int codpago, DateTime fecha, int codempresa) => ServiceLocator.ConciliacionBancaria.CorregirFechaPago(codpago, fecha, codempresa).GetAwaiter().GetResult();
        public void CorregirFechaDeposito(int codpago, DateTime fecha, int codempresa) => ServiceLocator.ConciliacionBancaria.CorregirFechaDeposito(codpago, fecha, codempresa).GetAwaiter().GetResult();
        public void CorregirFechaDocumcp(int numero, DateTime fecha, int codempresa) => ServiceLocator.ConciliacionBancaria.CorregirFechaDocumcp(numero, fecha, codempresa).GetAwaiter().GetResult();
        /// <summary>
        /// Builds the same input DTO as CorregirFechaComprobanteAsync; keep the two mappings in
        /// step.
        /// </summary>
        public void CorregirFechaComprobante(int nroComprobante, int mesActual, int añoActual, DateTime nuevaFecha, int codempresa) => ServiceLocator.ConciliacionBancaria.CorregirFechaComprobante(new ConciliacionBancariaCorregirFechaComprobanteInputDto { nroComprobante = nroComprobante, mesActual = mesActual, anioActual = añoActual, nuevaFecha = nuevaFecha, codempresa = codempresa }).GetAwaiter().GetResult();
        public void CorregirCuentaComprobante(int nroComprobante, string cuentaOrigen, string cuentaDestino, int codempresa) => ServiceLocator.ConciliacionBancaria.CorregirCuentaComprobante(new ConciliacionBancariaCorregirCuentaComprobanteInputDto { nroComprobante = nroComprobante, cuentaOrigen = cuentaOrigen, cuentaDestino = cuentaDestino, codempresa = codempresa }).GetAwaiter().GetResult();
        /// <summary>
        /// Shares ToDataTable with the async form, so both return the same column layout.
        /// </summary>
        public DataTable ObtenerTodos(int codempresa) => ToDataTable(ServiceLocator.ConciliacionBancaria.ObtenerTodos(codempresa).GetAwaiter().GetResult());
        public DataTable ObtenerTodosCta(int codempresa, string codctabco) => ToDataTable(ServiceLocator.ConciliacionBancaria.ObtenerTodosCta(codempresa, codctabco).GetAwaiter().GetResult());
        public void Agregar() => ServiceLocator.ConciliacionBancaria.Agregar(ToDto()).GetAwaiter().GetResult();
        public void Modificar() => ServiceLocator.ConciliacionBancaria.Modificar(ToDto()).GetAwaiter().GetResult();
        public void Eliminar(int codconciliacion, int codempresa) => ServiceLocator.ConciliacionBancaria.Eliminar(codconciliacion, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Only eight fields are sent; estado, version and codlote are not part of this DTO. A null
        /// codctabco is sent as an empty string.
        /// </summary>
        private ConciliacionBancariaDto ToDto() => new ConciliacionBancariaDto { codconciliacion = codconciliacion, codctabco = codctabco ?? "", saldoConciliado = saldoConciliado, fecha = fecha, codempresa = codempresa, saldoBancos = saldoBancos, saldoMayor = saldoMayor, extractoBco = extractoBco };
        /// <summary>
        /// Columns are created in a fixed order and rows are added by position, so the value order
        /// in Rows.Add must match the column order. A null list gives a table with columns and no
        /// rows.
        /// </summary>
        private static DataTable ToDataTable(List<ConciliacionBancariaListaDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codconciliacion", typeof(int)); dt.Columns.AddDedup("codctabco", typeof(string)); dt.Columns.AddDedup("fecha", typeof(DateTime)); dt.Columns.AddDedup("saldoConciliado", typeof(double)); dt.Columns.AddDedup("saldoBancos", typeof(double)); dt.Columns.AddDedup("saldoMayor", typeof(double));
            if (list != null) foreach (var o in list) dt.Rows.Add(o.codconciliacion, o.codctabco ?? "", o.fecha, o.saldoConciliado, o.saldoBancos, o.saldoMayor);
            // AcceptChanges marks the loaded rows as Unchanged, so the table does not report them
            // as newly added.
            dt.AcceptChanges(); return dt;
        }
        /// <summary>
        /// Turns a generic column/row result into an untyped table with the given name. A null
        /// input gives an empty named table with no columns. Every column is typed object, so cell
        /// types come from Unwrap.
        /// </summary>
        private static DataTable ToTable(GalvefenTablaDto t, string name)
        {
            var dt = new DataTable(name);
            if (t == null) return dt;
            foreach (var c in t.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in t.Filas)
            {
                // The row array is sized by the column count, not the row length. With three
                // columns, a two-value row leaves the third cell null, and a four-value row drops
                // its fourth value.
                var row = new object[t.Columnas.Count];
                for (int i = 0; i < row.Length && i < fila.Count; i++) row[i] = Unwrap(fila[i]);
                dt.Rows.Add(row);
            }
            dt.AcceptChanges(); return dt;
        }
        /// <summary>
        /// Converts one cell to a value a DataTable can hold. null and JSON null become
        /// DBNull.Value, and JSON strings and booleans become string and bool. Objects and arrays
        /// come back as their raw JSON text. Values that are not JsonElement pass through
        /// unchanged.
        /// </summary>
        private static object Unwrap(object o)
        {
            if (o == null) return DBNull.Value;
            if (o is JsonElement e)
            {
                switch (e.ValueKind)
                {
                    case JsonValueKind.String: return e.GetString();
                    // Numbers are returned in the narrowest type that reads them. 42 becomes int,
                    // 5000000000 is too large for int and becomes long, and 3.5 becomes double.
                    // Anything not read by these attempts is returned as its raw text.
                    case JsonValueKind.Number: if (e.TryGetInt32(out var i)) return i; if (e.TryGetInt64(out var l)) return l; if (e.TryGetDouble(out var d)) return d; return e.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return DBNull.Value;
                    default: return e.GetRawText();
                }
            }
            return o;
        }
    }
}
