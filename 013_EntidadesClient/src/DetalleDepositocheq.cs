/*
 * Wraps a deposit-check detail record whose data lives behind ServiceLocator.DetalleDepositocheq,
 * with both async and blocking forms of each operation. An instance is loaded through CreateAsync
 * or the three-argument constructor, both of which use Top1Async and fall back to defaults when
 * nothing is found. The public properties hold the record state. ToDto copies that state for
 * Agregar and Modificar, and ModificarValor builds its own input from the key fields. The
 * synchronous members block on the same service calls. Table-returning queries arrive as
 * GalvefenTablaDto and are turned into DataTables by ToDtTipado. ToDtTipado relies on Unwrap to
 * convert JsonElement cells into CLR values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Compatibilidad con las firmas originales de DetalleDepositocheq; delega a ServiceLocator.DetalleDepositocheq (API),
    /// que devuelve GalvefenTablaDto. ObtenerTodos/ObtenerMovimientos* se convierten a DataTable tipado.
    /// </summary>
    public class DetalleDepositocheq
    {
        // ================== ASYNC NATIVO ==================

        /// <summary>Fabrica asincrona: crea la instancia y la carga desde la API.</summary>
        public static async Task<DetalleDepositocheq> CreateAsync(int registro, int coddepositocheq, int codempresa)
        {
            // The parameterless constructor runs first, so the string properties start empty
            // before the load. Unlike the three-argument constructor, this path does not block the
            // calling thread.
            var instance = new DetalleDepositocheq();
            await instance.InitializeFromApiAsync1(registro, coddepositocheq, codempresa).ConfigureAwait(false);
            return instance;
        }

        public async Task<int> CantRegAsync(int coddepositocheq, int codempresa)
        {
            // The async members forward to ServiceLocator.DetalleDepositocheq and change only the
            // shape of the result. The table queries pass through ToDtTipado.
            return await ServiceLocator.DetalleDepositocheq.CantRegAsync(coddepositocheq, codempresa).ConfigureAwait(false);
        }

        public async Task<DataTable> ObtenerTodosAsync(int coddepositocheq, int codempresa)
        {
            return ToDtTipado(await ServiceLocator.DetalleDepositocheq.ObtenerTodosAsync(coddepositocheq, codempresa).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerMovimientosBcoAsync(int nroorigen, int codempresa)
        {
            return ToDtTipado(await ServiceLocator.DetalleDepositocheq.ObtenerMovimientosBcoAsync(nroorigen, codempresa).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerMovimientosCjaAsync(int nroorigen, int codempresa)
        {
            return ToDtTipado(await ServiceLocator.DetalleDepositocheq.ObtenerMovimientosCjaAsync(nroorigen, codempresa).ConfigureAwait(false));
        }

        public async Task<bool> ExisteRegAsync(int registro, int coddepositocheq, int codempresa)
        {
            return await ServiceLocator.DetalleDepositocheq.ExisteRegAsync(registro, coddepositocheq, codempresa).ConfigureAwait(false);
        }

        public async Task AgregarAsync()
        {
            // The current property values are sent through ToDto, so set or load them before
            // calling.
            await ServiceLocator.DetalleDepositocheq.AgregarAsync(ToDto()).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.DetalleDepositocheq.ModificarAsync(ToDto()).ConfigureAwait(false);
        }

        public async Task ModificarValorAsync(decimal montoAnterior, int corregirMov_SI_NO)
        {
            // Only the keys plus the new and previous amounts are sent. monto is a double, and
            // casting it to decimal throws OverflowException for NaN, infinity or values outside
            // the decimal range.
            await ServiceLocator.DetalleDepositocheq.ModificarValorAsync(new DetalleDepositocheqModificarValorInputDto
            {
                codempresa = this.codempresa,
                coddepositocheq = this.coddepositocheq,
                registro = this.registro,
                monto = (decimal)this.monto,
                montoAnterior = montoAnterior,
                corregirMov = corregirMov_SI_NO
            }).ConfigureAwait(false);
        }

        public async Task EliminarAsync(int coddepositocheq, int codempresa)
        {
            await ServiceLocator.DetalleDepositocheq.EliminarAsync(coddepositocheq, codempresa).ConfigureAwait(false);
        }

        // ================== PROPIEDADES ==================

        public int registro { get; set; }
        public int coddepositocheq { get; set; }
        public string tipodoc { get; set; }
        public string nrodocumento { get; set; }
        public string nrotarjeta { get; set; }
        public int movimiento { get; set; }
        public string codcaja { get; set; }
        public string codcuenta { get; set; }
        /// <summary>
        /// Stored as a double, which Copy and ToDto pass through unchanged. Only ModificarValor
        /// converts it to decimal.
        /// </summary>
        public double monto { get; set; }
        public int codempresa { get; set; }
        public string lote { get; set; }

        public DetalleDepositocheq()
        {
            // Text properties start as empty strings rather than null, so a new instance has blank
            // text fields.
            tipodoc = ""; nrodocumento = ""; nrotarjeta = ""; codcaja = ""; codcuenta = ""; lote = "";
        }

        public DetalleDepositocheq(int registro, int coddepositocheq, int codempresa) : this()
        {
            // Blocks the calling thread until the load finishes. GetAwaiter().GetResult() rethrows
            // the original exception instead of wrapping it in AggregateException.
            var dto = ServiceLocator.DetalleDepositocheq.Top1Async(registro, coddepositocheq, codempresa).GetAwaiter().GetResult();
            // When the service returns null, the instance is reset by InicializarDefaults instead
            // of raising an error.
            if (dto != null) Copy(dto); else InicializarDefaults(registro, coddepositocheq, codempresa);
        }

        /// <summary>
        /// Overwrites every property from the DTO. Any null strings in the DTO replace the
        /// empty-string defaults.
        /// </summary>
        private void Copy(DetalleDepositocheqDto d)
        {
            registro = d.registro;
            coddepositocheq = d.coddepositocheq;
            tipodoc = d.tipodoc;
            nrodocumento = d.nrodocumento;
            nrotarjeta = d.nrotarjeta;
            movimiento = d.movimiento;
            codcaja = d.codcaja;
            codcuenta = d.codcuenta;
            monto = d.monto;
            codempresa = d.codempresa;
            lote = d.lote;
        }

        private async Task InitializeFromApiAsync1(int registro, int coddepositocheq, int codempresa)
        {
            // Does the same loading work as the three-argument constructor, but awaits the call
            // instead of blocking.
            var dto = await ServiceLocator.DetalleDepositocheq.Top1Async(registro, coddepositocheq, codempresa).ConfigureAwait(false);
            if (dto != null) Copy(dto); else InicializarDefaults(registro, coddepositocheq, codempresa);
        }

        private void InicializarDefaults(int registro, int coddepositocheq, int codempresa)
        {
            // registro and coddepositocheq are set to 0 whatever keys were requested, and only
            // codempresa is kept. For example, if registro 7 of deposit 40 in company 2 is not
            // found, the result is registro 0, coddepositocheq 0, codempresa 2.
            this.coddepositocheq = 0;
            this.registro = 0;
            tipodoc = ""; nrodocumento = ""; nrotarjeta = ""; codcaja = ""; codcuenta = "";
            monto = 0; movimiento = 0; this.codempresa = codempresa; lote = "";
        }

        // ================== COMPATIBILIDAD (firmas originales) ==================

        public int CantReg(int coddepositocheq, int codempresa) => ServiceLocator.DetalleDepositocheq.CantRegAsync(coddepositocheq, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking equivalent of ObtenerTodosAsync. It uses the same service call and the same
        /// ToDtTipado conversion.
        /// </summary>
        public DataTable ObtenerTodos(int coddepositocheq, int codempresa) => ToDtTipado(ServiceLocator.DetalleDepositocheq.ObtenerTodosAsync(coddepositocheq, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerMovimientosBco(int nroorigen, int codempresa) => ToDtTipado(ServiceLocator.DetalleDepositocheq.ObtenerMovimientosBcoAsync(nroorigen, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerMovimientosCja(int nroorigen, int codempresa) => ToDtTipado(ServiceLocator.DetalleDepositocheq.ObtenerMovimientosCjaAsync(nroorigen, codempresa).GetAwaiter().GetResult());

        public bool ExisteReg(int registro, int coddepositocheq, int codempresa) => ServiceLocator.DetalleDepositocheq.ExisteRegAsync(registro, coddepositocheq, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking form of AgregarAsync. Exceptions such as HttpRequestException propagate without
        /// being wrapped.
        /// </summary>
        public void Agregar() => ServiceLocator.DetalleDepositocheq.AgregarAsync(ToDto()).GetAwaiter().GetResult();

        public void Modificar() => ServiceLocator.DetalleDepositocheq.ModificarAsync(ToDto()).GetAwaiter().GetResult();

        public void ModificarValor(decimal montoAnterior, int corregirMov_SI_NO)
        {
            // Builds the same input as ModificarValorAsync, including the double-to-decimal cast
            // on monto.
            ServiceLocator.DetalleDepositocheq.ModificarValorAsync(new DetalleDepositocheqModificarValorInputDto
            {
                codempresa = this.codempresa,
                coddepositocheq = this.coddepositocheq,
                registro = this.registro,
                monto = (decimal)this.monto,
                montoAnterior = montoAnterior,
                corregirMov = corregirMov_SI_NO
            }).GetAwaiter().GetResult();
        }

        public void Eliminar(int coddepositocheq, int codempresa) => ServiceLocator.DetalleDepositocheq.EliminarAsync(coddepositocheq, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Maps each property one to one with no validation, so zero keys or empty strings are sent
        /// as they are.
        /// </summary>
        private DetalleDepositocheqDto ToDto() => new DetalleDepositocheqDto
        {
            registro = this.registro, coddepositocheq = this.coddepositocheq, tipodoc = this.tipodoc,
            nrodocumento = this.nrodocumento, nrotarjeta = this.nrotarjeta, movimiento = this.movimiento,
            codcaja = this.codcaja, codcuenta = this.codcuenta, monto = this.monto, codempresa = this.codempresa,
            lote = this.lote
        };

        // ============================================================= helpers

        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            // Every column is typed object, so each cell keeps whatever CLR type Unwrap produced.
            var dt = new DataTable();
            // A null source produces an empty DataTable with no columns, never null.
            if (dto == null) return dt;
            // Column names are added through AddDedup, an extension on the columns collection.
            foreach (var c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in dto.Filas)
            {
                var dr = dt.NewRow();
                // The loop is bounded by both row length and column count. Extra cells are
                // dropped, and missing cells stay DBNull.
                for (var i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    dr[i] = Unwrap(fila[i]) ?? (object)DBNull.Value;
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// Igual que ToDt pero el tipo de cada columna se infiere del primer valor no nulo:
        /// string si ese valor es texto o si la columna no tiene valores; object en otro caso.
        /// </summary>
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            // A null source produces an empty DataTable rather than null.
            if (src == null) return dt;
            // ncols drives every loop below. Each unwrapped array has exactly ncols slots, so
            // short rows leave trailing nulls and longer rows are cut off.
            var ncols = src.Columnas.Count;
            // 1) Desenvolver TODAS las filas una sola vez.
            var filasUnwrapped = new List<object[]>();
            // Cells are unwrapped once, so type inference and row loading use the same converted
            // values.
            foreach (var fila in src.Filas)
            {
                var u = new object[ncols];
                for (var i = 0; i < ncols && i < fila.Count; i++) u[i] = Unwrap(fila[i]);
                filasUnwrapped.Add(u);
            }
            // 2) Definir columnas escalares: string si la inferencia dice string o no hay valor alguno; sino object.
            for (var i = 0; i < ncols; i++)
            {
                // Only the first non-null value in a column decides its type. For example, null
                // followed by "ABC" makes the column string; null followed by 5 makes it object; a
                // column that is all null becomes string. A date string becomes DateTime in
                // Unwrap, so that column becomes object.
                var seen = false; var isString = false;
                foreach (var u in filasUnwrapped)
                {
                    if (u[i] == null) continue;
                    seen = true;
                    isString = u[i] is string;
                    break;
                }
                // AddDedup is used here as well, with the inferred type.
                dt.Columns.AddDedup(src.Columnas[i], (isString || !seen) ? typeof(string) : typeof(object));
            }
            // 3) Cargar filas.
            foreach (var u in filasUnwrapped)
            {
                var dr = dt.NewRow();
                // Null slots are stored as DBNull.Value, which is how a DataRow represents a
                // missing value.
                for (var i = 0; i < ncols; i++) dr[i] = u[i] ?? (object)DBNull.Value;
                dt.Rows.Add(dr);
            }
            // Marks the loaded rows as Unchanged, so RowState and GetChanges report only edits
            // made after loading.
            dt.AcceptChanges();
            return dt;
        }

        private static object Unwrap(object v)
        {
            if (v == null) return null;
            // System.Text.Json produces JsonElement for object-typed targets, and those are
            // converted here. Any other value is returned unchanged.
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    // A string that TryGetDateTime accepts in ISO 8601 form becomes a DateTime.
                    // Any other text stays a string.
                    case JsonValueKind.String: var s = je.GetString(); return je.TryGetDateTime(out var d) ? (object)d : s;
                    // An integer that fits in Int64 becomes a long, so 42 becomes 42L. A value
                    // like 12.5 becomes a double. If neither conversion succeeds, the raw JSON
                    // text is kept.
                    case JsonValueKind.Number: if (je.TryGetInt64(out var l)) return l; if (je.TryGetDouble(out var dbl)) return dbl; return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return null;
                    // Objects, arrays and Undefined are returned as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
