/*
 * Wraps the deposit-of-cheques record (coddepositocheq, codempresa and its header fields) in an
 * object whose public methods forward to the `ServiceLocator.DepositoCheq` service, either
 * blocking on the result or as awaitable `Async` twins. Record data travels two ways: instance
 * properties are packed into DTOs for `Agregar`/`Modificar`, and a single-record lookup (`Top1`)
 * fills the properties back in through the loading constructor or `CreateAsync`. List queries
 * return `List<Dictionary<string, object>>`, which `DicListToDtTipado` turns into a `DataTable`.
 * On the way, `Unwrap` converts `JsonElement` values into plain CLR values.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class DepositoCheq
    {
        #region PUBLIC

        public int coddepositocheq { get; set; }
        /// <summary>
        /// Starts at a 1901 sentinel instead of `DateTime.MinValue`, and the loading code maps a
        /// default date from the service back to this sentinel.
        /// </summary>
        public DateTime fecha { get; set; } = new DateTime(1901, 1, 1);
        public string tipodoc { get; set; } = "";
        public string tipo { get; set; } = "";
        public string descripcion { get; set; } = "";
        public double montototal { get; set; }
        public int codempresa { get; set; }
        public int anulado { get; set; }

        public DepositoCheq() { }

        /// <summary>
        /// Blocks on `Top1`; when it returns null the instance keeps its property defaults (empty
        /// strings, zeros, sentinel date), so callers cannot tell "not found" from an empty record.
        /// The same mapping is repeated in `InitializeFromApiAsync`; keep the two in step.
        /// </summary>
        public DepositoCheq(int coddepositocheq, int codempresa)
        {
            var dto = ServiceLocator.DepositoCheq.Top1(coddepositocheq, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.coddepositocheq = dto.coddepositocheq;
                this.tipodoc = dto.tipodoc ?? "";
                this.tipo = dto.tipo ?? "";
                // A `fecha` equal to `default(DateTime)` is replaced by the same sentinel the
                // property initializer uses, so an unset date looks the same whether it was never
                // loaded or came back empty.
                this.fecha = dto.fecha == default(DateTime) ? new DateTime(1901, 1, 1) : dto.fecha;
                this.descripcion = dto.descripcion ?? "";
                this.montototal = dto.montototal;
                this.codempresa = dto.codempresa;
                this.anulado = dto.anulado;
            }
        }

        /// <summary>
        /// `GetAwaiter().GetResult()` blocks the calling thread until the task finishes and
        /// rethrows the task's own exception instead of wrapping it in an `AggregateException`;
        /// every synchronous member below follows this pattern.
        /// </summary>
        public int CantReg(int codempresa) => ServiceLocator.DepositoCheq.CantReg(codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(int codempresa) => DicListToDtTipado(ServiceLocator.DepositoCheq.ObtenerTodos(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosPaginado(int codempresa) => DicListToDtTipado(ServiceLocator.DepositoCheq.ObtenerTodosPaginado(codempresa).GetAwaiter().GetResult());

        public bool ExisteReg(int coddepositocheq, int codempresa) => ServiceLocator.DepositoCheq.ExisteReg(coddepositocheq, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Sends all eight properties, including `tipodoc` and `anulado`, so set every property
        /// before calling.
        /// </summary>
        public void Agregar() =>
            ServiceLocator.DepositoCheq.Agregar(new DepositoCheqAgregarDto
            {
                coddepositocheq = this.coddepositocheq,
                tipodoc = this.tipodoc,
                tipo = this.tipo,
                fecha = this.fecha,
                descripcion = this.descripcion,
                montototal = this.montototal,
                codempresa = this.codempresa,
                anulado = this.anulado
            }).GetAwaiter().GetResult();

        public DepositoCheqAtomicoResultDto AgregarDepositoCheqAtomico(DepositoCheqAtomicoInputDto input)
            => ServiceLocator.DepositoCheq.AgregarDepositoCheqAtomicoAsync(input).GetAwaiter().GetResult();

        public DepositoCheqAtomicoResultDto AnularDepositoCheqAtomico(DepositoCheqAnularInputDto input)
            => ServiceLocator.DepositoCheq.AnularDepositoCheqAtomicoAsync(input).GetAwaiter().GetResult();

        /// <summary>
        /// Unlike the other members, this one builds a new `DepositoCheqApiClient` directly instead
        /// of going through `ServiceLocator`, and its call is already synchronous.
        /// </summary>
        public bool ConfirmarAplicacionDurable(string idempotencyKey)
            => new DepositoCheqApiClient().ConfirmarAplicacionDurable(idempotencyKey);

        public DepositoCheqAtomicoResultDto EliminarDepositoCheqAtomico(DepositoCheqEliminarInputDto input)
            => ServiceLocator.DepositoCheq.EliminarDepositoCheqAtomicoAsync(input).GetAwaiter().GetResult();

        public int ObtenerNumero(int codempresa) =>
            ServiceLocator.DepositoCheq.ObtenerNumero(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// When the service returns null, both `pagina` and `fila` come out as 0 instead of
        /// throwing.
        /// </summary>
        public void ObtenerPosicion(int coddepositocheq, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var result = ServiceLocator.DepositoCheq.ObtenerPosicion(coddepositocheq, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = result?.pagina ?? 0;
            fila = result?.fila ?? 0;
        }

        /// <summary>
        /// Only six fields are sent: `tipodoc` and `anulado` are left out of
        /// `DepositoCheqModificarDto`, so changing them on the instance has no effect through this
        /// call.
        /// </summary>
        public void Modificar() =>
            ServiceLocator.DepositoCheq.Modificar(new DepositoCheqModificarDto
            {
                coddepositocheq = this.coddepositocheq,
                tipo = this.tipo,
                fecha = this.fecha,
                descripcion = this.descripcion,
                montototal = this.montototal,
                codempresa = this.codempresa
            }).GetAwaiter().GetResult();

        /// <summary>
        /// Sends only `fecha`, identified by `codempresa` and `coddepositocheq`. The service takes
        /// the company code first, the reverse of the other members' parameter order.
        /// </summary>
        public void ModificarFecha() =>
            ServiceLocator.DepositoCheq.ModificarFecha(codempresa, coddepositocheq, fecha).GetAwaiter().GetResult();

        /// <summary>
        /// Same arguments as `ModificarFecha`, but it returns the `DepositoCheqAtomicoResultDto`
        /// from the atomic variant instead of nothing.
        /// </summary>
        public DepositoCheqAtomicoResultDto ModificarFechaAtomico()
            => ServiceLocator.DepositoCheq.ModificarFechaAtomicoAsync(codempresa, coddepositocheq, fecha).GetAwaiter().GetResult();

        public void Eliminar(int coddepositocheq, int codempresa) =>
            ServiceLocator.DepositoCheq.Eliminar(coddepositocheq, codempresa).GetAwaiter().GetResult();

        public void AnularCobro(int coddepositocheq, int codempresa) =>
            ServiceLocator.DepositoCheq.AnularCobro(coddepositocheq, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// A null reply from the service yields `resultado` = 0.
        /// </summary>
        public void ActivarCobro(int coddepositocheq, int codempresa, out int resultado)
        {
            var result = ServiceLocator.DepositoCheq.ActivarCobro(coddepositocheq, codempresa).GetAwaiter().GetResult();
            resultado = result?.resultado ?? 0;
        }

        public void ActualizarArqueo(int codarqueo, string origen, int depositocheq, int codempresa) =>
            ServiceLocator.DepositoCheq.ActualizarArqueo(codarqueo, origen, depositocheq, codempresa).GetAwaiter().GetResult();

        public double ObtenerMontoCobrado(string forma, int codfactura, int codempresa) =>
            ServiceLocator.DepositoCheq.ObtenerMontoCobrado(forma, codfactura, codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerChequePorDepositar(DateTime fechdeposito, string codbanco, int codempresa) =>
            DicListToDtTipado(ServiceLocator.DepositoCheq.ObtenerChequePorDepositar(fechdeposito, codbanco, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerChequePorDepositarTodos(DateTime fechdeposito, int codempresa) =>
            DicListToDtTipado(ServiceLocator.DepositoCheq.ObtenerChequePorDepositarTodos(fechdeposito, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerChequesDepositados(DateTime fechdeposito, int codempresa, int nrodeposito) =>
            DicListToDtTipado(ServiceLocator.DepositoCheq.ObtenerChequesDepositados(fechdeposito, codempresa, nrodeposito).GetAwaiter().GetResult());

        #endregion

        #region ASYNC

        /// <summary>
        /// The `Async` twins mirror the blocking members. `ConfigureAwait(false)` lets each
        /// continuation, including the `DataTable` conversion, run without returning to the
        /// caller's synchronization context.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa)
            => await ServiceLocator.DepositoCheq.CantReg(codempresa).ConfigureAwait(false);

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
            => DicListToDtTipado(await ServiceLocator.DepositoCheq.ObtenerTodos(codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosPaginadoAsync(int codempresa)
            => DicListToDtTipado(await ServiceLocator.DepositoCheq.ObtenerTodosPaginado(codempresa).ConfigureAwait(false));

        public async Task<bool> ExisteRegAsync(int coddepositocheq, int codempresa)
            => await ServiceLocator.DepositoCheq.ExisteReg(coddepositocheq, codempresa).ConfigureAwait(false);

        public async Task AgregarAsync() =>
            await ServiceLocator.DepositoCheq.Agregar(new DepositoCheqAgregarDto
            {
                coddepositocheq = this.coddepositocheq,
                tipodoc = this.tipodoc,
                tipo = this.tipo,
                fecha = this.fecha,
                descripcion = this.descripcion,
                montototal = this.montototal,
                codempresa = this.codempresa,
                anulado = this.anulado
            }).ConfigureAwait(false);

        public async Task<DepositoCheqAtomicoResultDto> AgregarDepositoCheqAtomicoAsync(DepositoCheqAtomicoInputDto input)
            => await ServiceLocator.DepositoCheq.AgregarDepositoCheqAtomicoAsync(input).ConfigureAwait(false);

        public async Task<DepositoCheqAtomicoResultDto> AnularDepositoCheqAtomicoAsync(DepositoCheqAnularInputDto input)
            => await ServiceLocator.DepositoCheq.AnularDepositoCheqAtomicoAsync(input).ConfigureAwait(false);

        public async Task<DepositoCheqAtomicoResultDto> EliminarDepositoCheqAtomicoAsync(DepositoCheqEliminarInputDto input)
            => await ServiceLocator.DepositoCheq.EliminarDepositoCheqAtomicoAsync(input).ConfigureAwait(false);

        public async Task<int> ObtenerNumeroAsync(int codempresa) =>
            await ServiceLocator.DepositoCheq.ObtenerNumero(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Builds the same six-field DTO as `Modificar`, so `tipodoc` and `anulado` are not sent
        /// here either.
        /// </summary>
        public async Task ModificarAsync() =>
            await ServiceLocator.DepositoCheq.Modificar(new DepositoCheqModificarDto
            {
                coddepositocheq = this.coddepositocheq,
                tipo = this.tipo,
                fecha = this.fecha,
                descripcion = this.descripcion,
                montototal = this.montototal,
                codempresa = this.codempresa
            }).ConfigureAwait(false);

        public async Task ModificarFechaAsync() =>
            await ServiceLocator.DepositoCheq.ModificarFecha(codempresa, coddepositocheq, fecha).ConfigureAwait(false);

        public async Task<DepositoCheqAtomicoResultDto> ModificarFechaAtomicoAsync()
            => await ServiceLocator.DepositoCheq.ModificarFechaAtomicoAsync(codempresa, coddepositocheq, fecha).ConfigureAwait(false);

        public async Task EliminarAsync(int coddepositocheq, int codempresa) =>
            await ServiceLocator.DepositoCheq.Eliminar(coddepositocheq, codempresa).ConfigureAwait(false);

        public async Task AnularCobroAsync(int coddepositocheq, int codempresa) =>
            await ServiceLocator.DepositoCheq.AnularCobro(coddepositocheq, codempresa).ConfigureAwait(false);

        public async Task ActualizarArqueoAsync(int codarqueo, string origen, int depositocheq, int codempresa) =>
            await ServiceLocator.DepositoCheq.ActualizarArqueo(codarqueo, origen, depositocheq, codempresa).ConfigureAwait(false);

        public async Task<double> ObtenerMontoCobradoAsync(string forma, int codfactura, int codempresa) =>
            await ServiceLocator.DepositoCheq.ObtenerMontoCobrado(forma, codfactura, codempresa).ConfigureAwait(false);

        public async Task<DataTable> ObtenerChequePorDepositarAsync(DateTime fechdeposito, string codbanco, int codempresa) =>
            DicListToDtTipado(await ServiceLocator.DepositoCheq.ObtenerChequePorDepositar(fechdeposito, codbanco, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerChequePorDepositarTodosAsync(DateTime fechdeposito, int codempresa) =>
            DicListToDtTipado(await ServiceLocator.DepositoCheq.ObtenerChequePorDepositarTodos(fechdeposito, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerChequesDepositadosAsync(DateTime fechdeposito, int codempresa, int nrodeposito) =>
            DicListToDtTipado(await ServiceLocator.DepositoCheq.ObtenerChequesDepositados(fechdeposito, codempresa, nrodeposito).ConfigureAwait(false));

        /// <summary>
        /// Non-blocking copy of the loading constructor's mapping, with the same null and
        /// default-date handling.
        /// </summary>
        private async Task InitializeFromApiAsync(int coddepositocheq, int codempresa)
        {
            var dto = await ServiceLocator.DepositoCheq.Top1(coddepositocheq, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.coddepositocheq = dto.coddepositocheq;
                this.tipodoc = dto.tipodoc ?? "";
                this.tipo = dto.tipo ?? "";
                this.fecha = dto.fecha == default(DateTime) ? new DateTime(1901, 1, 1) : dto.fecha;
                this.descripcion = dto.descripcion ?? "";
                this.montototal = dto.montototal;
                this.codempresa = dto.codempresa;
                this.anulado = dto.anulado;
            }
        }

        /// <summary>
        /// Constructors cannot await, so this factory creates an empty instance and then fills it.
        /// When the record is not found it still returns an instance holding the defaults, never
        /// null.
        /// </summary>
        public static async Task<DepositoCheq> CreateAsync(int coddepositocheq, int codempresa)
        {
            var instance = new DepositoCheq();
            await instance.InitializeFromApiAsync(coddepositocheq, codempresa).ConfigureAwait(false);
            return instance;
        }

        #endregion

        #region HELPERS

        /// <summary>
        /// Untyped conversion: column names come only from the first dictionary, and every column
        /// has type `object`. Keys that appear only in later rows fail the `Contains` check and are
        /// dropped; keys missing from a row leave that cell `DBNull`.
        /// </summary>
        private static DataTable DicListToDt(List<Dictionary<string, object>> lista)
        {
            var dt = new DataTable();
            // A null or empty list gives a `DataTable` with no columns and no rows, not null.
            if (lista == null || lista.Count == 0)
                return dt;

            foreach (var key in lista[0].Keys)
                dt.Columns.AddDedup(key, typeof(object));

            foreach (var dict in lista)
            {
                var row = dt.NewRow();
                foreach (var kv in dict)
                    if (dt.Columns.Contains(kv.Key))
                        row[kv.Key] = Unwrap(kv.Value) ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// Works in two passes: first each row is unwrapped into an object array aligned with the
        /// first dictionary's keys, then each column type is chosen from that buffered data before
        /// any row is added.
        /// </summary>
        private static DataTable DicListToDtTipado(List<Dictionary<string, object>> lista)
        {
            var dt = new DataTable();
            if (lista == null || lista.Count == 0)
                return dt;

            // Only the first dictionary's keys define the columns and their order. Later rows with
            // extra keys lose them, and missing keys become null and later `DBNull`.
            var cols = new List<string>(lista[0].Keys);
            int nCols = cols.Count;

            var filas = new List<object[]>();
            foreach (var dict in lista)
            {
                var fila = new object[nCols];
                for (int c = 0; c < nCols; c++)
                    fila[c] = dict.TryGetValue(cols[c], out var raw) ? Unwrap(raw) : null;
                filas.Add(fila);
            }

            // The type comes from the first non-null value in the column. Example: rows {a:1,
            // b:null} and {a:2, b:"x"} make column a `object` (the first value unwraps to long 1)
            // and column b `string` (its first non-null value, "x", is in the second row).
            for (int c = 0; c < nCols; c++)
            {
                bool hasData = false, allString = false;
                foreach (var fila in filas)
                    if (fila[c] != null)
                    {
                        hasData = true;
                        // Only the first non-null value is tested; the `break` stops the scan, so
                        // later values do not affect the type.
                        allString = fila[c] is string;
                        break;
                    }
                // A column with no values at all is typed `string`, so an all-null column still
                // gets a concrete type.
                Type tipo = (!hasData || allString) ? typeof(string) : typeof(object);
                dt.Columns.AddDedup(cols[c], tipo);
            }

            foreach (var fila in filas)
            {
                var row = dt.NewRow();
                for (int c = 0; c < nCols; c++)
                    row[c] = fila[c] ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// Values that are not `JsonElement`s come back unchanged. For `JsonElement`s, the
        /// `ValueKind` decides the CLR type, and arrays, objects and any other kinds not handled in
        /// the switch fall through and come back as the `JsonElement` itself.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        string s = je.GetString();
                        // `TryGetDateTime` accepts ISO 8601 text, so any string in that format
                        // comes back as a `DateTime` and other strings stay `string`. In
                        // `DicListToDtTipado`, such a value makes its column `object` if it is the
                        // column's first non-null value.
                        if (je.TryGetDateTime(out var dt))
                            return dt;
                        return s;
                    case JsonValueKind.Number:
                        // Integers are tried first: 42 returns long 42, while 3.5 fails
                        // `TryGetInt64` and returns double 3.5. A number outside double's range
                        // would return its raw JSON text.
                        if (je.TryGetInt64(out long l)) return l;
                        if (je.TryGetDouble(out double d)) return d;
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    // JSON null becomes CLR null, which the callers then store as `DBNull.Value`.
                    case JsonValueKind.Null: return null;
                }
            }
            return v;
        }

        #endregion
    }
}
