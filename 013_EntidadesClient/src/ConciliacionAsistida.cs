/*
 * Exposes the assisted bank-reconciliation service as matching async and blocking methods for
 * callers that work with DataTables and plain result objects. Each method fills an input DTO,
 * turning null strings into "" and adding the company code, then awaits or blocks on the
 * ServiceLocator service. Action replies go through Map into Resultado, tabular replies go through
 * ToTable into DataTables with object-typed columns, and summary replies are copied into
 * ResultadoMatch or SaldoExtracto. The overloads that take no motivo or soporte refuse manual and
 * group links before any service call.
 */
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    // Fachada sobre el servicio de conciliacion asistida (ServiceLocator). El codempresa
    // viene de ExtractoContext.CodEmpresa.
    public class ConciliacionAsistida
    {
        /// <summary>
        /// Row-state codes exposed as plain ints. Resultado.resolucion and IgnorarFila's resolucion
        /// argument are also plain ints, and nothing in this class checks that a value is one of
        /// these codes.
        /// </summary>
        public const int ESTADO_PENDIENTE = 0;
        public const int ESTADO_SUGERIDO = 1;
        public const int ESTADO_CONFIRMADO = 2;
        public const int ESTADO_SIN_MATCH = 3;
        public const int ESTADO_IGNORADO = 4;
        /// <summary>Resolución agrupada 1:N: N movimientos de extracto confirmados contra 1 asiento.</summary>
        public const int ESTADO_CONFIRMADO_MULTI = 5;

        /// <summary>
        /// The property is read on every call, so a change to the context's company between calls
        /// applies to the next request without creating a new instance.
        /// </summary>
        private static int Emp => ExtractoContext.CodEmpresa;

        // ---- async ----

        public async Task<ResultadoMatch> EjecutarMatchAsync(string codctabco, int mes, int anio,
            int toleranciaDias, decimal toleranciaMonto, bool autoConfirmarExactos, string usuario)
        {
            // Tolerances pass through unchanged. Null codctabco or usuario is sent as "", and
            // autoConfirmarExactos is forwarded for the service to act on.
            var d = await ServiceLocator.ConciliacionAsistida.EjecutarMatch(new EjecutarMatchInputDto
            {
                codempresa = Emp, codctabco = codctabco ?? "", mes = mes, anio = anio,
                toleranciaDias = toleranciaDias, toleranciaMonto = toleranciaMonto,
                autoConfirmarExactos = autoConfirmarExactos, usuario = usuario ?? ""
            }).ConfigureAwait(false);
            // The seven counters are copied one to one. ResultadoMatch.ToString joins them into a
            // single summary line.
            return new ResultadoMatch
            {
                exactos = d.exactos, porFecha = d.porFecha, grupos = d.grupos,
                autoConfirmados = d.autoConfirmados, sinMatch = d.sinMatch,
                ambiguos = d.ambiguos, yaResueltos = d.yaResueltos,
            };
        }

        public async Task<DataTable> ObtenerSugerenciasAsync(string codctabco, int mes, int anio,
            int toleranciaDias, decimal toleranciaMonto)
        {
            var t = await ServiceLocator.ConciliacionAsistida.ObtenerSugerencias(
                Emp, codctabco ?? "", mes, anio, toleranciaDias, toleranciaMonto).ConfigureAwait(false);
            // "Sugerencias" becomes the DataTable's TableName. A null reply gives an empty table
            // with that name and no columns.
            return ToTable(t, "Sugerencias");
        }

        public async Task<DataTable> ObtenerMovimientosPendientesAsync(string codctabco,
            int mes, int anio, int toleranciaDias)
        {
            var t = await ServiceLocator.ConciliacionAsistida.ObtenerMovimientosPendientes(
                Emp, codctabco ?? "", mes, anio, toleranciaDias).ConfigureAwait(false);
            // Uses the same conversion as the suggestions table, under the name "MovPendientes".
            // Only the day tolerance is sent here, no amount tolerance.
            return ToTable(t, "MovPendientes");
        }

        public async Task<Resultado> ConfirmarMatchAsync(int coditem, int codmovbanco, bool manual,
            string motivo, string soporte, string usuario)
        {
            var d = await ServiceLocator.ConciliacionAsistida.ConfirmarMatch(new ConfirmarMatchInputDto
            {
                codempresa = Emp, coditem = coditem, codmovbanco = codmovbanco, manual = manual,
                motivo = motivo ?? "", soporte = soporte ?? "", usuario = usuario ?? ""
            }).ConfigureAwait(false);
            // Map turns a null reply into ok=false with an empty message, so callers can test ok
            // without a null check.
            return Map(d);
        }

        // Compat API vieja: manual=false nunca lleva motivo/soporte. El manual
        // exige motivo y soporte; el caller debe usar la sobrecarga explicita.
        public async Task<Resultado> ConfirmarMatchAsync(int coditem, int codmovbanco, bool manual, string usuario)
        {
            if (manual) throw new InvalidOperationException("Un vínculo manual requiere motivo y soporte.");
            // Forwards to the full overload with manual fixed to false and empty motivo and
            // soporte. The manual case has already thrown above.
            return await ConfirmarMatchAsync(coditem, codmovbanco, false, "", "", usuario).ConfigureAwait(false);
        }

        public async Task<Resultado> ConfirmarMatchGrupoAsync(int coditem, int codmovbancoAncla, string motivo, string soporte, string usuario)
        {
            // codmovbancoAncla is the single bank movement sent for the whole group. motivo and
            // soporte become "" when null, with no local check that they are filled.
            var d = await ServiceLocator.ConciliacionAsistida.ConfirmarMatchGrupo(new ConfirmarMatchGrupoInputDto
            { codempresa = Emp, coditem = coditem, codmovbancoAncla = codmovbancoAncla, motivo = motivo ?? "", soporte = soporte ?? "", usuario = usuario ?? "" }).ConfigureAwait(false);
            return Map(d);
        }
        /// <summary>
        /// This overload never reaches the service. It is not async, so the
        /// InvalidOperationException is thrown at the moment of the call, not stored in a faulted
        /// Task that the caller awaits later.
        /// </summary>
        public Task<Resultado> ConfirmarMatchGrupoAsync(int coditem, int codmovbancoAncla, string usuario)
            => throw new InvalidOperationException("Un vínculo grupal requiere motivo y soporte.");

        public async Task<Resultado> DesmatchAsync(int coditem, string usuario)
        {
            // Only the item, the user and the company are sent. The service decides which state
            // the row returns to.
            var d = await ServiceLocator.ConciliacionAsistida.Desmatch(new DesmatchInputDto
            { codempresa = Emp, coditem = coditem, usuario = usuario ?? "" }).ConfigureAwait(false);
            return Map(d);
        }

        public async Task<Resultado> IgnorarFilaAsync(int coditem, int resolucion, string categoria,
            string motivo, string soporte, string usuario)
        {
            // resolucion is forwarded as given. categoria, motivo and soporte are normalised like
            // the other strings but are not validated here.
            var d = await ServiceLocator.ConciliacionAsistida.IgnorarFila(new IgnorarFilaInputDto
            {
                codempresa = Emp, coditem = coditem, resolucion = resolucion,
                categoria = categoria ?? "", motivo = motivo ?? "", soporte = soporte ?? "", usuario = usuario ?? ""
            }).ConfigureAwait(false);
            return Map(d);
        }

        /// <summary>
        /// The service DTO is returned as is, without mapping. If the service replies null, the
        /// caller gets null, unlike the Resultado-based methods.
        /// </summary>
        public async Task<CatalogoAjusteExtractoDto> ObtenerCatalogoAjusteAsync(string codctabco, string operacion)
            => await ServiceLocator.ConciliacionAsistida.ObtenerCatalogoAjuste(Emp, codctabco ?? "", operacion ?? "")
                .ConfigureAwait(false);

        public async Task<Resultado> ContabilizarAjusteDesdeExtractoAsync(int coditem, string codctabco,
            string codtipo, string codcuentacontrapartida, string codcentrocostos, string codproyecto,
            string descripcion, string usuario, string pc, string idempotencyKey)
        {
            // No idempotency key is generated here. Whatever the caller passes, or "" for null, is
            // sent, so reusing the same key across retries is up to the caller.
            var d = await ServiceLocator.ConciliacionAsistida.ContabilizarAjusteDesdeExtracto(
                new ContabilizarAjusteExtractoInputDto
                {
                    codempresa = Emp, coditem = coditem, codctabco = codctabco ?? "", codtipo = codtipo ?? "",
                    codcuentacontrapartida = codcuentacontrapartida ?? "", codcentrocostos = codcentrocostos ?? "",
                    codproyecto = codproyecto ?? "", descripcion = descripcion ?? "", usuario = usuario ?? "",
                    pc = pc ?? "", IdempotencyKey = idempotencyKey ?? ""
                }).ConfigureAwait(false);
            return Map(d);
        }

        public async Task<Resultado> CrearMovimientoDesdeExtractoAsync(int coditem, string codctabco,
            string codtipo, string codcuentaingresoegreso, string descripcion, string usuario)
        {
            // This takes one income or expense account, whereas ContabilizarAjusteDesdeExtracto
            // takes a counter-account, a cost centre and a project.
            var d = await ServiceLocator.ConciliacionAsistida.CrearMovimientoDesdeExtracto(
                new CrearMovDesdeExtractoInputDto
                {
                    codempresa = Emp, coditem = coditem, codctabco = codctabco ?? "", codtipo = codtipo ?? "",
                    codcuentaingresoegreso = codcuentaingresoegreso ?? "", descripcion = descripcion ?? "",
                    usuario = usuario ?? ""
                }).ConfigureAwait(false);
            return Map(d);
        }

        public async Task<SaldoExtracto> ObtenerSaldoFinalExtractoAsync(string codctabco, int mes, int anio)
        {
            var d = await ServiceLocator.ConciliacionAsistida.ObtenerSaldoFinalExtracto(
                Emp, codctabco ?? "", mes, anio).ConfigureAwait(false);
            // Only nombrearchivo gets a "" fallback. fechamov, codlote and saldo are copied as
            // received, even when encontrado is false.
            return new SaldoExtracto { encontrado = d.encontrado, saldo = d.saldo, fechamov = d.fechamov, codlote = d.codlote, nombrearchivo = d.nombrearchivo ?? "" };
        }

        // ---- sync ----

        public ResultadoMatch EjecutarMatch(string codctabco, int mes, int anio, int toleranciaDias,
            decimal toleranciaMonto, bool autoConfirmarExactos, string usuario)
        {
            // Same mapping as EjecutarMatchAsync, but GetAwaiter().GetResult() blocks the calling
            // thread until the service finishes. It rethrows the original exception rather than an
            // AggregateException.
            var d = ServiceLocator.ConciliacionAsistida.EjecutarMatch(new EjecutarMatchInputDto
            {
                codempresa = Emp, codctabco = codctabco ?? "", mes = mes, anio = anio,
                toleranciaDias = toleranciaDias, toleranciaMonto = toleranciaMonto,
                autoConfirmarExactos = autoConfirmarExactos, usuario = usuario ?? ""
            }).GetAwaiter().GetResult();
            return new ResultadoMatch
            {
                exactos = d.exactos, porFecha = d.porFecha, grupos = d.grupos,
                autoConfirmados = d.autoConfirmados, sinMatch = d.sinMatch,
                ambiguos = d.ambiguos, yaResueltos = d.yaResueltos,
            };
        }

        /// <summary>
        /// Blocks the same way, then goes through the same ToTable conversion, so a null reply
        /// again yields an empty "Sugerencias" table.
        /// </summary>
        public DataTable ObtenerSugerencias(string codctabco, int mes, int anio, int toleranciaDias,
            decimal toleranciaMonto)
            => ToTable(ServiceLocator.ConciliacionAsistida.ObtenerSugerencias(
                Emp, codctabco ?? "", mes, anio, toleranciaDias, toleranciaMonto).GetAwaiter().GetResult(), "Sugerencias");

        public DataTable ObtenerMovimientosPendientes(string codctabco, int mes, int anio, int toleranciaDias)
            => ToTable(ServiceLocator.ConciliacionAsistida.ObtenerMovimientosPendientes(
                Emp, codctabco ?? "", mes, anio, toleranciaDias).GetAwaiter().GetResult(), "MovPendientes");

        /// <summary>
        /// Blocking twin of the six-argument ConfirmarMatchAsync. Map makes the result non-null
        /// even when the service replies null.
        /// </summary>
        public Resultado ConfirmarMatch(int coditem, int codmovbanco, bool manual, string motivo,
            string soporte, string usuario)
            => Map(ServiceLocator.ConciliacionAsistida.ConfirmarMatch(new ConfirmarMatchInputDto
            {
                codempresa = Emp, coditem = coditem, codmovbanco = codmovbanco, manual = manual,
                motivo = motivo ?? "", soporte = soporte ?? "", usuario = usuario ?? ""
            }).GetAwaiter().GetResult());

        // Compat API vieja: manual=false nunca lleva motivo/soporte. El manual
        // exige motivo y soporte; el caller debe usar la sobrecarga explicita.
        public Resultado ConfirmarMatch(int coditem, int codmovbanco, bool manual, string usuario)
        {
            if (manual) throw new InvalidOperationException("Un vínculo manual requiere motivo y soporte.");
            // Calls the blocking full overload, not the async one, with manual forced to false.
            return ConfirmarMatch(coditem, codmovbanco, false, "", "", usuario);
        }

        public Resultado ConfirmarMatchGrupo(int coditem, int codmovbancoAncla, string motivo, string soporte, string usuario)
            => Map(ServiceLocator.ConciliacionAsistida.ConfirmarMatchGrupo(new ConfirmarMatchGrupoInputDto
            { codempresa = Emp, coditem = coditem, codmovbancoAncla = codmovbancoAncla, motivo = motivo ?? "", soporte = soporte ?? "", usuario = usuario ?? "" }).GetAwaiter().GetResult());
        /// <summary>
        /// Like its async twin, this throws on every call and never contacts the service.
        /// </summary>
        public Resultado ConfirmarMatchGrupo(int coditem, int codmovbancoAncla, string usuario)
            => throw new InvalidOperationException("Un vínculo grupal requiere motivo y soporte.");

        public Resultado Desmatch(int coditem, string usuario)
            => Map(ServiceLocator.ConciliacionAsistida.Desmatch(new DesmatchInputDto
            { codempresa = Emp, coditem = coditem, usuario = usuario ?? "" }).GetAwaiter().GetResult());

        public Resultado IgnorarFila(int coditem, int resolucion, string categoria, string motivo,
            string soporte, string usuario)
            => Map(ServiceLocator.ConciliacionAsistida.IgnorarFila(new IgnorarFilaInputDto
            {
                codempresa = Emp, coditem = coditem, resolucion = resolucion,
                categoria = categoria ?? "", motivo = motivo ?? "", soporte = soporte ?? "", usuario = usuario ?? ""
            }).GetAwaiter().GetResult());

        /// <summary>
        /// Returns the service DTO unmapped, so a null reply reaches the caller as null.
        /// </summary>
        public CatalogoAjusteExtractoDto ObtenerCatalogoAjuste(string codctabco, string operacion)
            => ServiceLocator.ConciliacionAsistida
                .ObtenerCatalogoAjuste(Emp, codctabco ?? "", operacion ?? "").GetAwaiter().GetResult();

        /// <summary>
        /// Sends the same DTO as the async version, including IdempotencyKey, so a key the caller
        /// reuses across the two APIs is sent unchanged.
        /// </summary>
        public Resultado ContabilizarAjusteDesdeExtracto(int coditem, string codctabco, string codtipo,
            string codcuentacontrapartida, string codcentrocostos, string codproyecto, string descripcion,
            string usuario, string pc, string idempotencyKey)
            => Map(ServiceLocator.ConciliacionAsistida.ContabilizarAjusteDesdeExtracto(
                new ContabilizarAjusteExtractoInputDto
                {
                    codempresa = Emp, coditem = coditem, codctabco = codctabco ?? "", codtipo = codtipo ?? "",
                    codcuentacontrapartida = codcuentacontrapartida ?? "", codcentrocostos = codcentrocostos ?? "",
                    codproyecto = codproyecto ?? "", descripcion = descripcion ?? "", usuario = usuario ?? "",
                    pc = pc ?? "", IdempotencyKey = idempotencyKey ?? ""
                }).GetAwaiter().GetResult());

        public Resultado CrearMovimientoDesdeExtracto(int coditem, string codctabco, string codtipo,
            string codcuentaingresoegreso, string descripcion, string usuario)
            => Map(ServiceLocator.ConciliacionAsistida.CrearMovimientoDesdeExtracto(
                new CrearMovDesdeExtractoInputDto
                {
                    codempresa = Emp, coditem = coditem, codctabco = codctabco ?? "", codtipo = codtipo ?? "",
                    codcuentaingresoegreso = codcuentaingresoegreso ?? "", descripcion = descripcion ?? "",
                    usuario = usuario ?? ""
                }).GetAwaiter().GetResult());

        public SaldoExtracto ObtenerSaldoFinalExtracto(string codctabco, int mes, int anio)
        {
            // Blocks for the balance reply and then copies it exactly as the async version does.
            var d = ServiceLocator.ConciliacionAsistida
                .ObtenerSaldoFinalExtracto(Emp, codctabco ?? "", mes, anio).GetAwaiter().GetResult();
            return new SaldoExtracto { encontrado = d.encontrado, saldo = d.saldo, fechamov = d.fechamov, codlote = d.codlote, nombrearchivo = d.nombrearchivo ?? "" };
        }

        /// <summary>
        /// Converts a service reply into Resultado and treats a null reply as a failure. ok is true
        /// only when d exists and d.ok is true, and every other field falls back to 0, 0m or "".
        /// For example, a null d gives ok=false, mensaje "", monto 0 and resolucion 0.
        /// </summary>
        private static Resultado Map(ConciliacionAsistidaResultDto d) => new Resultado
        {
            ok = d != null && d.ok, mensaje = d?.mensaje ?? "", codmovimiento = d?.codmovimiento ?? 0,
            numerocomprobante = d?.numerocomprobante ?? 0, resolucion = d?.resolucion ?? 0,
            operacion = d?.operacion ?? "", monto = d?.monto ?? 0m,
            cuentaDebe = d?.cuentaDebe ?? "", cuentaHaber = d?.cuentaHaber ?? "",
        };

        // Tabla serializable -> DataTable. Los valores que llegan como JsonElement
        // se desenvuelven tipados.
        private static DataTable ToTable(ConciliacionAsistidaTablaDto t, string name)
        {
            // The name argument becomes TableName, so the sync and async paths produce tables with
            // the same name.
            var dt = new DataTable(name);
            // A null table gives an empty DataTable with the requested name and no columns or
            // rows.
            if (t == null) return dt;
            // Every column is typed object, so one column can hold a mix of int, long, decimal,
            // DateTime and string values from Unwrap. Column creation goes through AddDedup.
            foreach (var col in t.Columnas) dt.Columns.AddDedup(col, typeof(object));
            foreach (var fila in t.Filas)
            {
                // The array is sized to the column count. Cells of a short row are left unset, and
                // values beyond the column count are ignored instead of making Rows.Add fail.
                var vals = new object[t.Columnas.Count];
                for (int i = 0; i < vals.Length && i < fila.Count; i++) vals[i] = Unwrap(fila[i]);
                dt.Rows.Add(vals);
            }
            // AcceptChanges marks every added row Unchanged, so the new table reports no pending
            // changes to GetChanges or RowState checks.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Plain CLR values pass through untouched. A null, or a JsonElement holding JSON null,
        /// becomes DBNull.Value, which is the null that DataTable consumers expect.
        /// </summary>
        private static object Unwrap(object o)
        {
            if (o == null) return DBNull.Value;
            if (o is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    // A string that TryGetDateTime accepts in ISO 8601 form becomes a DateTime. A
                    // text column whose values look like dates therefore comes back as DateTime,
                    // not string.
                    case JsonValueKind.String: return je.TryGetDateTime(out var s) ? (object)s : je.GetString();
                    // Numbers are tried from the narrowest type upward. 42 gives int; 3000000000
                    // exceeds Int32.MaxValue (2147483647) and gives long; 12.5 gives decimal; 1e30
                    // is beyond decimal's range of about 7.9e28 and gives double.
                    case JsonValueKind.Number:
                        if (je.TryGetInt32(out var i)) return i;
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDecimal(out var d)) return d;
                        if (je.TryGetDouble(out var db)) return db;
                        // If no numeric type accepts the value, the raw JSON text is kept, so no
                        // number is silently lost.
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return DBNull.Value;
                    // Objects, arrays and undefined values are kept as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return o;
        }

        // ---- payloads ----

        public class ResultadoMatch
        {
            /// <summary>
            /// Public counters filled from the match reply. No total is derived from them here.
            /// </summary>
            public int exactos, porFecha, grupos, autoConfirmados, sinMatch, ambiguos, yaResueltos;
            public override string ToString()
                => "Exactos: " + exactos + "   Por fecha: " + porFecha + "   Grupos 1:N: " + grupos
                 + "   Auto-confirmados: " + autoConfirmados + "   Sin match: " + sinMatch
                 + "   Ambiguos: " + ambiguos + "   Ya resueltos: " + yaResueltos;
        }

        /// <summary>
        /// The string fields start as "", so a Resultado built without Map has no null strings.
        /// </summary>
        public class Resultado
        {
            public bool ok;
            public string mensaje = "";
            public int codmovimiento;
            public int numerocomprobante;
            public int resolucion;
            public string operacion = "";
            public decimal monto;
            public string cuentaDebe = "";
            public string cuentaHaber = "";
        }

        /// <summary>
        /// When encontrado is false, the other fields keep whatever the service sent, since nothing
        /// here clears them.
        /// </summary>
        public class SaldoExtracto
        {
            public bool encontrado;
            public decimal saldo;
            public System.DateTime fechamov;
            public int codlote;
            public string nombrearchivo = "";
        }
    }
}
