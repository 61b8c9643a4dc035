/*
 * Client-side record of an HR movement that forwards nearly every query and write to
 * ServiceLocator.RhMovimientos, in both awaitable and blocking forms. An instance is filled
 * through CreateAsync or the two-argument constructor, which fetch one DTO with Top1Async and copy
 * it into the properties; Agregar and Modificar send those properties back through ToInputDto.
 * Tabular results arrive as GalvefenTablaDto and are rebuilt into a DataTable by ToDtTipado, which
 * unwraps JsonElement cells. The durable methods look in a DurableHttpPostClient queue for a
 * pending payload of the same movement, batch or state change, return it only when its controls
 * match the caller's expectation and throw when they do not; ConfirmarAplicacionDurable
 * acknowledges a finished operation.
 */
using Entidades.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Entidad cliente para RhMovimientos, basada en RhMovimientos.cs + SPs.
    /// </summary>
    public class RhMovimientos
    {
        // Conteo / listado
        public async System.Threading.Tasks.Task<int> CantRegAsync(int codempresa)
        {
            // ConfigureAwait(false) lets the continuation run without returning to the caller's
            // captured context; the other async forwarders here do the same.
            return await ServiceLocator.RhMovimientos.CantRegAsync(codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            // A null table from the service becomes an empty DataTable with no columns, not null.
            return ToDtTipado(await ServiceLocator.RhMovimientos.ObtenerTodosAsync(codempresa).ConfigureAwait(false));
        }

        public async System.Threading.Tasks.Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await ServiceLocator.RhMovimientos.ObtenerNumeroAsync(codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosPaginadoAsync(int codempresa)
        {
            return ToDtTipado(await ServiceLocator.RhMovimientos.ObtenerTodosPaginadoAsync(codempresa).ConfigureAwait(false));
        }

        // Lectura / existencia
        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(int codmovimiento, int codempresa)
        {
            return await ServiceLocator.RhMovimientos.ExisteRegAsync(codmovimiento, codempresa).ConfigureAwait(false);
        }

        // Operaciones
        public async System.Threading.Tasks.Task AgregarAsync()
        {
            // Sends the instance's current property values, so they must be set (or loaded) before
            // the call; fechainc is not part of the payload.
            await ServiceLocator.RhMovimientos.AgregarAsync(ToInputDto()).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task ModificarAsync()
        {
            await ServiceLocator.RhMovimientos.ModificarAsync(ToInputDto()).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task AnularMOvAsync(int anulado, int codmovi, int codempresa)
        {
            await ServiceLocator.RhMovimientos.AnularMOvAsync(anulado, codmovi, codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task EliminarAsync(int codmovimiento, int codempresa)
        {
            await ServiceLocator.RhMovimientos.EliminarAsync(codmovimiento, codempresa).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task AnularMovimientoAsync(int codmovimiento, int codempresa)
        {
            await ServiceLocator.RhMovimientos.AnularMovimientoAsync(codmovimiento, codempresa).ConfigureAwait(false);
        }
        public async System.Threading.Tasks.Task<RhMovimientosGuardarAtomicoResultDto> GuardarAtomicoAsync(RhMovimientosGuardarAtomicoInputDto input)
		{
			// Uses only the given input, not this instance's properties; pending copies of the
			// same input are found with TryObtenerGuardadoDurablePendiente.
			return await ServiceLocator.RhMovimientos.GuardarAtomicoAsync(input).ConfigureAwait(false);
		}
        private async System.Threading.Tasks.Task InitializeFromApiAsync1(int codmovimiento, int codempresa)
        {
            // When no record is found the instance keeps the constructor defaults: empty strings,
            // 1901-01-01 dates and zero numbers.
            var dto = await ServiceLocator.RhMovimientos.Top1Async(codmovimiento, codempresa).ConfigureAwait(false);
            if (dto != null) Copy(dto);
        }
        /// <summary>
        /// Non-blocking counterpart of the two-argument constructor; both end in the same Copy
        /// step.
        /// </summary>
        public static async System.Threading.Tasks.Task<RhMovimientos> CreateAsync(int codmovimiento, int codempresa)
        {
            var instance = new RhMovimientos();
            await instance.InitializeFromApiAsync1(codmovimiento, codempresa).ConfigureAwait(false);
            return instance;
        }
        #region prop
        /// <summary>
        /// Each property is filled by Copy and, except fechainc, sent by ToInputDto.
        /// </summary>
        public int codmovimiento { get; set; }
        public int codigo { get; set; }
        public string descripcion { get; set; }
        public string codempleado { get; set; }
        public string equipo { get; set; }
        public DateTime fecha { get; set; }
        public DateTime fechainc { get; set; }
        public double valor { get; set; }
        public string usuario { get; set; }
        public int anulado { get; set; }
        public int descontado { get; set; }
        public int codempresa { get; set; }
        public string tipoMov { get; set; }
        public string codcuenta { get; set; }
        public string cajabco { get; set; }
        public string coddescuento { get; set; }
        #endregion prop
        /// <summary>
        /// Strings start empty and both dates start at the 1901-01-01 sentinel so a new record
        /// never carries null text or DateTime.MinValue; numeric fields stay 0.
        /// </summary>
        public RhMovimientos()
        {
            descripcion = "";
            codempleado = "";
            equipo = "";
            fecha = new DateTime(1901, 1, 1);
            fechainc = new DateTime(1901, 1, 1);
            usuario = "";
            tipoMov = "";
            codcuenta = "";
            cajabco = "";
            coddescuento = "";
        }
        public RhMovimientos(int codmovimiento, int codempresa) : this()
        {
            // Blocks the calling thread until Top1Async completes; GetResult rethrows the original
            // exception rather than an AggregateException.
            var dto = ServiceLocator.RhMovimientos.Top1Async(codmovimiento, codempresa).GetAwaiter().GetResult();
            if (dto != null) Copy(dto);
        }

        /// <summary>
        /// Overwrites every property with the DTO value as is, so a null string in the DTO replaces
        /// the empty default.
        /// </summary>
        private void Copy(RhMovimientosDto d)
        {
            this.codmovimiento = d.codmovimiento;
            this.codigo = d.codigo;
            this.descripcion = d.descripcion;
            this.codempleado = d.codempleado;
            this.equipo = d.equipo;
            this.fecha = d.fecha;
            this.fechainc = d.fechainc;
            this.valor = d.valor;
            this.usuario = d.usuario;
            this.anulado = d.anulado;
            this.descontado = d.descontado;
            this.tipoMov = d.tipoMov;
            this.codcuenta = d.codcuenta;
            this.cajabco = d.cajabco;
            this.codempresa = d.codempresa;
            this.coddescuento = d.coddescuento;
        }

        // sync wrappers of public methods

        // Conteo / listado
        public int CantReg(int codempresa)
        {
            // The blocking wrappers call the service's async methods directly and wait on them;
            // they do not go through this class's async methods.
            return ServiceLocator.RhMovimientos.CantRegAsync(codempresa).GetAwaiter().GetResult();
        }
        public DataTable ObtenerTodos(int codempresa)
        {
            // Same DataTable conversion as the async form, so both return identically typed
            // columns.
            return ToDtTipado(ServiceLocator.RhMovimientos.ObtenerTodosAsync(codempresa).GetAwaiter().GetResult());
        }
        public int ObtenerNumero(int codempresa)
        {
            return ServiceLocator.RhMovimientos.ObtenerNumeroAsync(codempresa).GetAwaiter().GetResult();
        }
        public DataTable ObtenerTodosPaginado(int codempresa)
        {
            return ToDtTipado(ServiceLocator.RhMovimientos.ObtenerTodosPaginadoAsync(codempresa).GetAwaiter().GetResult());
        }
        public void ObtenerPosicion(int codmovimiento, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var dto = ServiceLocator.RhMovimientos.ObtenerPosicionAsync(codmovimiento, codempresa, registrospagina).GetAwaiter().GetResult();
            // A null answer yields page 0 and row 0, which callers cannot tell apart from a real
            // zero position.
            pagina = dto?.Pagina ?? 0;
            fila = dto?.Fila ?? 0;
        }
        // Lectura / existencia
        public bool ExisteReg(int codmovimiento, int codempresa)
        {
            return ServiceLocator.RhMovimientos.ExisteRegAsync(codmovimiento, codempresa).GetAwaiter().GetResult();
        }
        public System.Threading.Tasks.Task<bool> ExistePagoRolEmpleadoExactoAsync(int codRol, string codempleado, double valorEsperado, int codempresa)
        {
            // Returns the service task without awaiting it, so no extra state machine is added.
            return ServiceLocator.RhMovimientos.ExistePagoRolEmpleadoExactoAsync(codRol, codempleado, valorEsperado, codempresa);
        }
        // Operaciones
        public void Agregar()
        {
            // Blocking form of AgregarAsync; it sends the same ToInputDto payload.
            ServiceLocator.RhMovimientos.AgregarAsync(ToInputDto()).GetAwaiter().GetResult();
        }
        public void Modificar()
        {
            ServiceLocator.RhMovimientos.ModificarAsync(ToInputDto()).GetAwaiter().GetResult();
        }
        public void AnularMOv(int anulado, int codmovi, int codempresa)
        {
            ServiceLocator.RhMovimientos.AnularMOvAsync(anulado, codmovi, codempresa).GetAwaiter().GetResult();
        }
        public void Eliminar(int codmovimiento, int codempresa)
        {
            ServiceLocator.RhMovimientos.EliminarAsync(codmovimiento, codempresa).GetAwaiter().GetResult();
        }
        #pragma warning disable CS0618
        public void AnularMovimiento(int codmovimiento, int codempresa)
        {
            ServiceLocator.RhMovimientos.AnularMovimientoAsync(codmovimiento, codempresa).GetAwaiter().GetResult();
        }

        public void ActivarMovimiento(int codmovimiento, int codempresa, out int resultado)
        {
            var dto = ServiceLocator.RhMovimientos.ActivarMovimientoAsync(codmovimiento, codempresa).GetAwaiter().GetResult();
            // A null answer sets resultado to 0.
            resultado = dto?.Resultado ?? 0;
        }
        #pragma warning restore CS0618
		
		public RhMovimientosGuardarAtomicoResultDto GuardarAtomico(RhMovimientosGuardarAtomicoInputDto input)
		{
			// Blocking form of GuardarAtomicoAsync.
			return ServiceLocator.RhMovimientos.GuardarAtomicoAsync(input).GetAwaiter().GetResult();
		}
        /// <summary>
        /// Anular, Activar and RevertirPagoRol each go to their own endpoint; their pending copies
        /// are looked up by TryObtenerCambioEstadoDurablePendiente with the matching flags.
        /// </summary>
        public System.Threading.Tasks.Task<RhMovimientoEstadoAtomicoResultDto> AnularAtomicoAsync(RhMovimientoEstadoAtomicoInputDto input)
        {
            return ServiceLocator.RhMovimientos.AnularAtomicoAsync(input);
        }

        public System.Threading.Tasks.Task<RhMovimientoEstadoAtomicoResultDto> ActivarAtomicoAsync(RhMovimientoEstadoAtomicoInputDto input)
        {
            return ServiceLocator.RhMovimientos.ActivarAtomicoAsync(input);
        }
        public System.Threading.Tasks.Task<RhMovimientoEstadoAtomicoResultDto> RevertirPagoRolAtomicoAsync(RhMovimientoEstadoAtomicoInputDto input)
        {
            return ServiceLocator.RhMovimientos.RevertirPagoRolAtomicoAsync(input);
        }
        /// <summary>
        /// Acuse durable agrupado: si cierra una aplicación pendiente, el reintento puede responder
        /// duplicado aunque el acuse individual de caja/bancos no haya llegado.
        /// </summary>
        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            // Only the API client keeps a durable HTTP queue, so its own confirmation result is
            // returned as is.
            if (ServiceLocator.RhMovimientos is RhMovimientosApiClient cliente)
                return cliente.ConfirmarAplicacionDurable(idempotencyKey);

            // En contenedores de prueba/implementaciones directas no existe cola HTTP durable.
            // La operación se aplicó de forma síncrona, por lo que la confirmación puede acusarse
            // inmediatamente para evitar dejar desfases archivados indefinidamente.
            DurableHttpOperationAcknowledger.MarkApplied(idempotencyKey);
            // Any other implementation applied the operation synchronously, so the key is marked
            // applied here and true is returned unconditionally.
            return true;
        }

        /// <summary>
        /// Recupera solo la operación RH pendiente del mismo movimiento y de los mismos datos funcionales
        /// (lote, devengado, documento, caja/banco, cuenta, providencia y asiento), para evitar que un
        /// cambio manual posterior se mezcle con un envío antiguo reanudado.
        /// </summary>
        public bool TryObtenerGuardadoDurablePendiente(RhMovimientosGuardarAtomicoInputDto esperado,
            out RhMovimientosGuardarAtomicoInputDto pendiente)
        {
            pendiente = null;
            // A null expectation means nothing to match, so no pending payload is reported.
            if (esperado == null) return false;

            // A new queue client is created on each call; this class holds no queue state between
            // calls.
            var cola = new DurableHttpPostClient();
            // The coarse filter keys on company, movement, employee ignoring case and calendar
            // day, so a pending save at 09:00 and a new one at 17:30 on the same day for the same
            // employee are treated as the same operation.
            if (!cola.TryGetResumablePayload<RhMovimientosGuardarAtomicoInputDto>("api/rh-movimientos/guardar-atomico",
                    candidate => candidate != null
                        && candidate.codempresa == esperado.codempresa
                        && candidate.codmovimiento == esperado.codmovimiento
                        && string.Equals(candidate.codempleado ?? "", esperado.codempleado ?? "", StringComparison.OrdinalIgnoreCase)
                        && candidate.fecha.Date == esperado.fecha.Date,
                    out var candidato))
                return false;

            // A candidate that passes the coarse filter but differs in detail throws instead of
            // returning false, so the caller cannot start a second save on top of the pending one.
            if (!MismoPayloadReanudable(candidato, esperado))
                throw new InvalidOperationException(
                    "Existe una operación pendiente para este movimiento, pero los controles ya no coinciden. " +
                    "Restaure los datos originales o concilie la operación antes de iniciar otra.");

            pendiente = candidato;
            return true;
        }

        /// <summary>
        /// Compares every control field of two save payloads plus their accounting lines; a null
        /// payload never matches.
        /// </summary>
        private static bool MismoPayloadReanudable(RhMovimientosGuardarAtomicoInputDto a, RhMovimientosGuardarAtomicoInputDto b)
        {
            if (a == null || b == null) return false;

            // Null strings count as empty; descripcion, documento and descripciongeneral must
            // match exactly, other codes ignore case; dates match to the rounded minute and
            // amounts to two decimals, so 10.004 and 10.001 both become 10.00 and compare equal.
            bool mismaCabecera =
                string.Equals(a.modo ?? "", b.modo ?? "", StringComparison.OrdinalIgnoreCase)
                && a.codempresa == b.codempresa
                && a.codmovimiento == b.codmovimiento
                && NormalizarSmallDateTime(a.fecha) == NormalizarSmallDateTime(b.fecha)
                && string.Equals(a.codempleado ?? "", b.codempleado ?? "", StringComparison.OrdinalIgnoreCase)
                && string.Equals(a.descripcion ?? "", b.descripcion ?? "", StringComparison.Ordinal)
                && Math.Round(a.valor, 2) == Math.Round(b.valor, 2)
                && string.Equals(a.coddescuento ?? "", b.coddescuento ?? "", StringComparison.OrdinalIgnoreCase)
                && string.Equals(a.formaPagoCodigo ?? "", b.formaPagoCodigo ?? "", StringComparison.OrdinalIgnoreCase)
                && string.Equals(a.formaPago ?? "", b.formaPago ?? "", StringComparison.OrdinalIgnoreCase)
                && a.origenExterno == b.origenExterno
                && a.codMovCajaExistente == b.codMovCajaExistente
                && string.Equals(a.codcaja ?? "", b.codcaja ?? "", StringComparison.OrdinalIgnoreCase)
                && string.Equals(a.cajaCodCuentaIngEgr ?? "", b.cajaCodCuentaIngEgr ?? "", StringComparison.OrdinalIgnoreCase)
                && string.Equals(a.documento ?? "", b.documento ?? "", StringComparison.Ordinal)
                && a.codMovBancoExistente == b.codMovBancoExistente
                && string.Equals(a.codcuentabancaria ?? "", b.codcuentabancaria ?? "", StringComparison.OrdinalIgnoreCase)
                && string.Equals(a.bancoCodtipo ?? "", b.bancoCodtipo ?? "", StringComparison.OrdinalIgnoreCase)
                && string.Equals(a.bancoCodCuentaIngEgr ?? "", b.bancoCodCuentaIngEgr ?? "", StringComparison.OrdinalIgnoreCase)
                && a.esAdelanto003 == b.esAdelanto003
                && string.Equals(a.formaDesc ?? "", b.formaDesc ?? "", StringComparison.OrdinalIgnoreCase)
                && NormalizarSmallDateTime(a.fechaDescuento) == NormalizarSmallDateTime(b.fechaDescuento)
                && a.cuotas == b.cuotas
                && string.Equals(a.comprobanteCodtipo ?? "", b.comprobanteCodtipo ?? "", StringComparison.OrdinalIgnoreCase)
                && string.Equals(a.comprobanteOrigen ?? "", b.comprobanteOrigen ?? "", StringComparison.OrdinalIgnoreCase)
                && string.Equals(a.descripciongeneral ?? "", b.descripciongeneral ?? "", StringComparison.Ordinal)
                && string.Equals(a.TipoMovEsperado ?? "", b.TipoMovEsperado ?? "", StringComparison.OrdinalIgnoreCase)
                && a.CodMovFisicoEsperado == b.CodMovFisicoEsperado
                && string.Equals(a.CodDescuentoEsperado ?? "", b.CodDescuentoEsperado ?? "", StringComparison.OrdinalIgnoreCase);
            if (!mismaCabecera)
                return false;

            // A null asiento list counts as zero lines, so null and empty lists match each other.
            int coincidencias = a.asiento == null ? 0 : a.asiento.Count;
            int otras = b.asiento == null ? 0 : b.asiento.Count;
            if (coincidencias != otras)
                return false;
            // Lines are compared by position, so the same entries in a different order do not
            // match; a null line compares as empty cuenta with zero amounts and registro.
            for (int i = 0; i < coincidencias; i++)
            {
                var x = a.asiento[i];
                var y = b.asiento[i];
                if (!string.Equals(x?.cuenta ?? "", y?.cuenta ?? "", StringComparison.OrdinalIgnoreCase)
                    || Math.Round(x?.debe ?? 0, 2) != Math.Round(y?.debe ?? 0, 2)
                    || Math.Round(x?.haber ?? 0, 2) != Math.Round(y?.haber ?? 0, 2)
                    || (x?.registro ?? 0) != (y?.registro ?? 0))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Rounds to the nearest minute: seconds 30 or more round up, fewer are dropped along with
        /// milliseconds. Example: 10:14:30 becomes 10:15:00, 10:14:29 becomes 10:14:00, and
        /// 23:59:45 rolls into the next day. DateTime default is returned unchanged.
        /// </summary>
        private static DateTime NormalizarSmallDateTime(DateTime value)
        {
            if (value == default(DateTime)) return value;
            var normalized = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, 0, value.Kind);
            return value.Second >= 30 ? normalized.AddMinutes(1) : normalized;
        }

        /// <summary>
        /// This overload is the non-pay-roll case; it passes pagoRol as false.
        /// </summary>
        public bool TryObtenerCambioEstadoDurablePendiente(bool anular, int codempresa, int codmovimiento,
            out RhMovimientoEstadoAtomicoInputDto pendiente)
            => TryObtenerCambioEstadoDurablePendiente(anular, false, codempresa, codmovimiento, out pendiente);

        public bool TryObtenerCambioEstadoDurablePendiente(bool anular, bool pagoRol, int codempresa, int codmovimiento,
            out RhMovimientoEstadoAtomicoInputDto pendiente)
        {
            // pagoRol takes precedence: when it is true the anular flag is ignored and the revert
            // endpoint is used.
            string endpoint = pagoRol
                ? "api/rh-movimientos/revertir-pago-rol-atomico"
                : (anular ? "api/rh-movimientos/anular-atomico" : "api/rh-movimientos/activar-atomico");
            var cola = new DurableHttpPostClient();
            // Unlike the save lookup, a state-change payload matches on company and movement alone
            // and is returned without further field checks.
            return cola.TryGetResumablePayload<RhMovimientoEstadoAtomicoInputDto>(endpoint,
                candidate => candidate != null && candidate.Codempresa == codempresa && candidate.Codmovimiento == codmovimiento,
                out pendiente);
        }

        #region helpers
        /// <summary>
        /// Builds the add/modify payload from the current properties; fechainc is not copied.
        /// </summary>
        private RhMovimientosAgregarInputDto ToInputDto()
        {
            return new RhMovimientosAgregarInputDto
            {
                codmovimiento = this.codmovimiento,
                codigo = this.codigo,
                descripcion = this.descripcion,
                codempleado = this.codempleado,
                equipo = this.equipo,
                fecha = this.fecha,
                valor = this.valor,
                usuario = this.usuario,
                anulado = this.anulado,
                descontado = this.descontado,
                codempresa = this.codempresa,
                tipoMov = this.tipoMov,
                codcuenta = this.codcuenta,
                cajabco = this.cajabco,
                coddescuento = this.coddescuento
            };
        }

        /// <summary>
        /// Builds an untyped table: every column has type object, extra cells beyond the column
        /// count are dropped and JSON null becomes DBNull.
        /// </summary>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var t = new DataTable();
            if (dto == null) return t;

            foreach (var col in dto.Columnas)
                t.Columns.AddDedup(col, typeof(object));

            foreach (var fila in dto.Filas)
            {
                var r = t.NewRow();
                for (int i = 0; i < fila.Count && i < t.Columns.Count; i++)
                    r[i] = Unwrap(fila[i]) ?? DBNull.Value;
                t.Rows.Add(r);
            }
            return t;
        }
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            if (src == null) return dt;

            // Rows shorter than the column list leave their trailing cells null; longer rows are
            // truncated.
            int cols = src.Columnas.Count;

            var valores = new List<object[]>();
            foreach (var fila in src.Filas)
            {
                var arr = new object[cols];
                for (int i = 0; i < cols && i < fila.Count; i++)
                    arr[i] = Unwrap(fila[i]);
                valores.Add(arr);
            }

            // Each column type is chosen from its first non-null value: a string, or no value at
            // all, gives a string column; anything else gives object. Example: [null, 12L, "x"]
            // gives object. Date-like strings were already turned into DateTime by Unwrap, so date
            // columns end up object.
            for (int c = 0; c < cols; c++)
            {
                bool saw = false;
                bool isString = false;
                foreach (var vals in valores)
                {
                    var v = vals[c];
                    if (v != null)
                    {
                        saw = true;
                        isString = v is string; // first non-null decides
                        break;
                    }
                }

                Type colType = (isString || !saw) ? typeof(string) : typeof(object);
                dt.Columns.AddDedup(src.Columnas[c], colType);
            }

            // Rellenar filas (sin NOT NULL)
            foreach (var vals in valores)
            {
                var r = dt.NewRow();
                // Nulls are stored as DBNull because DataRow cells do not hold CLR null.
                for (int c = 0; c < cols; c++) r[c] = vals[c] ?? DBNull.Value;
                dt.Rows.Add(r);
            }

            // AcceptChanges marks the rows Unchanged so the table is not seen as holding pending
            // additions.
            dt.AcceptChanges();
            return dt;
        }
        /// <summary>
        /// Converts a JsonElement cell into a plain CLR value; any other object passes through
        /// unchanged.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;

            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String:
                        {
                            var s = je.GetString();
                            // A string that parses as a DateTime, such as an ISO 8601 timestamp,
                            // is returned as DateTime; other strings stay text.
                            return je.TryGetDateTime(out var dt) ? (object)dt : s;
                        }
                    case System.Text.Json.JsonValueKind.Number:
                        // Integers come back as long, other numbers as double, and anything that
                        // fits neither as raw JSON text; "12" gives 12L and "12.5" gives 12.5.
                        return je.TryGetInt64(out var l) ? (object)l
                             : je.TryGetDouble(out var d) ? (object)d
                             : je.GetRawText();
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.Null: return null;
                    // Objects, arrays and undefined values come back as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
        public System.Threading.Tasks.Task<RhMovimientosGuardarLoteAtomicoResultDto> GuardarLoteAtomicoAsync(RhMovimientosGuardarLoteAtomicoInputDto input)
            => ServiceLocator.RhMovimientos.GuardarLoteAtomicoAsync(input);

        public bool TryObtenerLoteDurablePendiente(RhMovimientosGuardarLoteAtomicoInputDto esperado,
            out RhMovimientosGuardarLoteAtomicoInputDto pendiente)
        {
            pendiente = null;
            // No batch, or a batch without movements, reports nothing pending.
            if (esperado == null || esperado.movimientos == null) return false;
            // The keys are trimmed employee code plus day, compared ignoring case, so "e01 " and
            // "E01" on the same day collide.
            var clavesEsperadas = new System.Collections.Generic.HashSet<string>(
                esperado.movimientos.Select(ClaveEmpleadoFecha), StringComparer.OrdinalIgnoreCase);
            var cola = new DurableHttpPostClient();
            // A pending batch is a candidate if any one of its movements shares an employee and
            // day with the new batch, even when the rest differ.
            if (!cola.TryGetResumablePayload<RhMovimientosGuardarLoteAtomicoInputDto>(
                    "api/rh-movimientos/guardar-lote-atomico",
                    candidate => candidate != null
                        && candidate.codempresa == esperado.codempresa
                        && candidate.movimientos != null
                        && candidate.movimientos.Any(m => clavesEsperadas.Contains(ClaveEmpleadoFecha(m))),
                    out var candidato))
                return false;
            // An overlapping batch that is not identical throws, so two batches paying the same
            // employee on the same day cannot both be pending.
            if (!MismoLote(candidato, esperado))
                throw new InvalidOperationException(
                    "Existe un lote de pagos pendiente de confirmar que incluye a estos empleados en la misma fecha con otros datos. " +
                    "Reintente el lote original o concilie los movimientos antes de enviar otro.");
            pendiente = candidato;
            return true;
        }

        /// <summary>
        /// Batches are acknowledged through the same path as single saves.
        /// </summary>
        public bool ConfirmarLoteDurable(string idempotencyKey)
        {
            return ConfirmarAplicacionDurable(idempotencyKey);
        }

        /// <summary>
        /// A null movement produces the key "|", since both parts fall back to empty text.
        /// </summary>
        private static string ClaveEmpleadoFecha(RhMovimientosGuardarAtomicoInputDto m)
            => (m?.codempleado ?? "").Trim() + "|" + (m?.fecha.ToString("yyyyMMdd") ?? "");

        /// <summary>
        /// Both movement lists are non-null here: the candidate passed the queue filter and the
        /// expectation was checked before the call. Movements are compared by position on a subset
        /// of fields, with employee codes trimmed and dates compared by day only.
        /// </summary>
        private static bool MismoLote(RhMovimientosGuardarLoteAtomicoInputDto a, RhMovimientosGuardarLoteAtomicoInputDto b)
        {
            if (a.codempresa != b.codempresa || a.movimientos.Count != b.movimientos.Count) return false;
            for (int i = 0; i < a.movimientos.Count; i++)
            {
                var x = a.movimientos[i];
                var y = b.movimientos[i];
                if (!string.Equals((x.codempleado ?? "").Trim(), (y.codempleado ?? "").Trim(), StringComparison.OrdinalIgnoreCase)
                    || x.fecha.Date != y.fecha.Date
                    || Math.Round(x.valor, 2) != Math.Round(y.valor, 2)
                    || !string.Equals(x.coddescuento ?? "", y.coddescuento ?? "", StringComparison.OrdinalIgnoreCase)
                    || !string.Equals(x.formaPago ?? "", y.formaPago ?? "", StringComparison.OrdinalIgnoreCase)
                    || !string.Equals(x.codcaja ?? "", y.codcaja ?? "", StringComparison.OrdinalIgnoreCase)
                    || !string.Equals(x.codcuentabancaria ?? "", y.codcuentabancaria ?? "", StringComparison.OrdinalIgnoreCase)
                    || !string.Equals(x.documento ?? "", y.documento ?? "", StringComparison.Ordinal)
                    || x.origenExterno != y.origenExterno)
                    return false;
            }
            return true;
        }

        #endregion helpers
    }
}
