/*
 * Holds one line with codcuenta, descripcion, debe and haber amounts plus the keys registro,
 * numerocomprobante, mes, año, ejercicio and codempresa, and exchanges it with the service at
 * ServiceLocator.DetalleComprobante. Query methods return GalvefenTablaDto grids that ToDtTipado
 * converts into DataTables, with Unwrap turning JSON cells into long, double, bool, DateTime or
 * string values. Writes send a DTO built by ToDto from the current properties, and Copy maps a
 * fetched DTO back; the year field is anio on the DTO and año here. Most operations come as
 * blocking and awaitable pairs that call the same service method.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DetalleComprobante
    {
        /// <summary>
        /// Selects lines by numerocomprobante, mes, año, ejercicio and codempresa.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
            => ToDtTipado(await ServiceLocator.DetalleComprobante.ObtenerTodosAsync(numerocomprobante, mes, año, ejercicio, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Overload chosen by argument types: a number, a string origen and codempresa route to
        /// ObtenerTodosPorOrigenAsync instead.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int numero, string origen, int codempresa)
            => ToDtTipado(await ServiceLocator.DetalleComprobante.ObtenerTodosPorOrigenAsync(numero, origen, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosPaginadoAsync(int numerocomprobante, int codempresa)
            => ToDtTipado(await ServiceLocator.DetalleComprobante.ObtenerTodosPaginadoAsync(numerocomprobante, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Differs from ObtenerTodosPaginadoAsync only in the service method called; both take the
        /// same two keys and convert the same way.
        /// </summary>
        public async Task<DataTable> ObtenerTodosPaginadoLimpioAsync(int numerocomprobante, int codempresa)
            => ToDtTipado(await ServiceLocator.DetalleComprobante.ObtenerTodosPaginadoLimpioAsync(numerocomprobante, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerDetalleContabilizacionAsync(string origen, int nroorigen, int codempresa)
            => ToDtTipado(await ServiceLocator.DetalleComprobante.ObtenerDetalleContabilizacionAsync(origen, nroorigen, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Same service call and conversion as ObtenerDebeAsync and ObtenerDebe, so all three
        /// return the same table.
        /// </summary>
        public async Task<DataTable> ObtenerDebeLegacyAsync(int numerocomprobante, int codempresa)
            => ToDtTipado(await ServiceLocator.DetalleComprobante.ObtenerDebeAsync(numerocomprobante, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Same service call and conversion as ObtenerHaberAsync and ObtenerHaber.
        /// </summary>
        public async Task<DataTable> ObtenerHaberLegacyAsync(int numerocomprobante, int codempresa)
            => ToDtTipado(await ServiceLocator.DetalleComprobante.ObtenerHaberAsync(numerocomprobante, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Awaits the same send as AgregarAsync. Both build the DTO at the moment of the call, so
        /// property changes made afterwards never reach the service.
        /// </summary>
        public async Task AgregarLegacyAsync()
            => await ServiceLocator.DetalleComprobante.AgregarAsync(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// The key properties travel in the same DTO as the new values; ToDto is the only mapping
        /// used.
        /// </summary>
        public async Task ModificarAsync()
            => await ServiceLocator.DetalleComprobante.ModificarAsync(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Same request as EliminarAsync and Eliminar.
        /// </summary>
        public async Task EliminarLegacyAsync(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
            => await ServiceLocator.DetalleComprobante.EliminarAsync(numerocomprobante, mes, año, ejercicio, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Selects by codtipo plus the period keys, in place of numerocomprobante.
        /// </summary>
        public async Task EliminarTipoAsync(string codtipo, int mes, int año, int ejercicio, int codempresa)
            => await ServiceLocator.DetalleComprobante.EliminarTipoAsync(codtipo, mes, año, ejercicio, codempresa).ConfigureAwait(false);



        // ---------------------------------------------------------------------
        // INSTANCE PROPERTIES
        // ---------------------------------------------------------------------
        public string codcuenta { get; set; }
        public string descripcion { get; set; }
        public double debe { get; set; }
        public double haber { get; set; }
        public int registro { get; set; }
        public int numerocomprobante { get; set; }
        public int mes { get; set; }
        public int año { get; set; }
        public int ejercicio { get; set; }
        public int codempresa { get; set; }
        public string auxiliard { get; set; }
        public string codcentrocostos { get; set; }

        // ---------------------------------------------------------------------
        // CONSTRUCTORES
        // ---------------------------------------------------------------------
        public DetalleComprobante()
        {
            // Text fields start empty rather than null; amounts and keys start at zero.
            codcuenta = "";
            descripcion = "";
            auxiliard = "";
            codcentrocostos = "";
        }

        /// <summary>
        /// Blocks until Top1Async completes. A found DTO overwrites every property, keys included,
        /// through Copy.
        /// </summary>
        public DetalleComprobante(
                int registro,
                int numerocomprobante,
                int mes,
                int año,
                int ejercicio,
                int codempresa) : this()
        {
            var d = ServiceLocator.DetalleComprobante.Top1Async(registro, numerocomprobante, mes, año, ejercicio, codempresa)
                .GetAwaiter().GetResult();
            if (d != null) { Copy(d); return; }

            // On a miss every field is set to zero or empty, which is the state the parameterless
            // constructor already left. The instance therefore looks like a blank line with all
            // keys zero, not the keys passed in.
            this.registro = 0; this.numerocomprobante = 0; this.mes = 0; this.año = 0; this.ejercicio = 0; this.codempresa = 0;
            codcuenta = ""; debe = 0; haber = 0; descripcion = ""; auxiliard = ""; codcentrocostos = "";
        }

        /// <summary>
        /// Keys are taken from the DTO, so they reflect what the service returned, and d.anio feeds
        /// año. Text fields are copied as they come, so a null from the service replaces the
        /// empty-string default.
        /// </summary>
        private void Copy(DetalleComprobanteDto d)
        {
            codcuenta = d.codcuenta;
            descripcion = d.descripcion;
            debe = d.debe;
            haber = d.haber;
            registro = d.registro;
            numerocomprobante = d.numerocomprobante;
            mes = d.mes;
            año = d.anio;
            ejercicio = d.ejercicio;
            codempresa = d.codempresa;
            auxiliard = d.auxiliard;
            codcentrocostos = d.codcentrocostos;
        }

        /// <summary>
        /// Awaitable twin of the keyed constructor, with identical found and not-found results. It
        /// is reached only through CreateAsync.
        /// </summary>
        private async Task InitializeFromApiAsync(
            int registro,
            int numerocomprobante,
            int mes,
            int año,
            int ejercicio,
            int codempresa)
        {
            var d = await ServiceLocator.DetalleComprobante.Top1Async(registro, numerocomprobante, mes, año, ejercicio, codempresa).ConfigureAwait(false);
            if (d != null) { Copy(d); return; }

            this.registro = 0;
            this.numerocomprobante = 0;
            this.mes = 0;
            this.año = 0;
            this.ejercicio = 0;
            this.codempresa = 0;
            codcuenta = "";
            debe = 0;
            haber = 0;
            descripcion = "";
            auxiliard = "";
            codcentrocostos = "";
        }

        /// <summary>
        /// Builds a blank instance first, so the empty-string defaults are in place before the
        /// awaited load runs.
        /// </summary>
        public static async Task<DetalleComprobante> CreateAsync(int registro, int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
        {
            var instance = new DetalleComprobante();
            await instance.InitializeFromApiAsync(registro, numerocomprobante, mes, año, ejercicio, codempresa).ConfigureAwait(false);
            return instance;
        }

        // ---------------------------------------------------------------------
        // MÉTODOS
        // ---------------------------------------------------------------------
        public DataTable ObtenerTodos(int numerocomprobante, int mes, int año, int ejercicio, int codempresa)
            => ToDtTipado(ServiceLocator.DetalleComprobante.ObtenerTodosAsync(numerocomprobante, mes, año, ejercicio, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Blocking counterpart of the origen overload of ObtenerTodosAsync.
        /// </summary>
        public DataTable ObtenerTodos(int numero, string origen, int codempresa)
            => ToDtTipado(ServiceLocator.DetalleComprobante.ObtenerTodosPorOrigenAsync(numero, origen, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosPaginado(int numerocomprobante, int codempresa)
            => ToDtTipado(ServiceLocator.DetalleComprobante.ObtenerTodosPaginadoAsync(numerocomprobante, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosPaginadoLimpio(int numerocomprobante, int codempresa)
            => ToDtTipado(ServiceLocator.DetalleComprobante.ObtenerTodosPaginadoLimpioAsync(numerocomprobante, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerDetalleContabilizacion(string origen, int nroorigen, int codempresa)
            => ToDtTipado(ServiceLocator.DetalleComprobante.ObtenerDetalleContabilizacionAsync(origen, nroorigen, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerDebe(int numerocomprobante, int codempresa)
            => ToDtTipado(ServiceLocator.DetalleComprobante.ObtenerDebeAsync(numerocomprobante, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Identical result to ObtenerDebeLegacyAsync.
        /// </summary>
        public async Task<DataTable> ObtenerDebeAsync(int numerocomprobante, int codempresa)
            => ToDtTipado(await ServiceLocator.DetalleComprobante.ObtenerDebeAsync(numerocomprobante, codempresa).ConfigureAwait(false));

        public DataTable ObtenerHaber(int numerocomprobante, int codempresa)
            => ToDtTipado(ServiceLocator.DetalleComprobante.ObtenerHaberAsync(numerocomprobante, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Identical result to ObtenerHaberLegacyAsync.
        /// </summary>
        public async Task<DataTable> ObtenerHaberAsync(int numerocomprobante, int codempresa)
            => ToDtTipado(await ServiceLocator.DetalleComprobante.ObtenerHaberAsync(numerocomprobante, codempresa).ConfigureAwait(false));

        public void Agregar() =>
            ServiceLocator.DetalleComprobante.AgregarAsync(ToDto()).GetAwaiter().GetResult();

        /// <summary>
        /// ToDto runs immediately and the service task is handed back unawaited, so the caller's
        /// await observes that task directly.
        /// </summary>
        public Task AgregarAsync() => ServiceLocator.DetalleComprobante.AgregarAsync(ToDto());

        /// <summary>
        /// Blocking update. GetAwaiter().GetResult() rethrows the service's exception unwrapped.
        /// </summary>
        public void Modificar() =>
            ServiceLocator.DetalleComprobante.ModificarAsync(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(int numerocomprobante, int mes, int año, int ejercicio, int codempresa) =>
            ServiceLocator.DetalleComprobante.EliminarAsync(numerocomprobante, mes, año, ejercicio, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Returns the service task directly, whereas EliminarLegacyAsync awaits it with
        /// ConfigureAwait(false).
        /// </summary>
        public Task EliminarAsync(int numerocomprobante, int mes, int año, int ejercicio, int codempresa) =>
            ServiceLocator.DetalleComprobante.EliminarAsync(numerocomprobante, mes, año, ejercicio, codempresa);

        public void EliminarTipo(string codtipo, int mes, int año, int ejercicio, int codempresa) =>
            ServiceLocator.DetalleComprobante.EliminarTipoAsync(codtipo, mes, año, ejercicio, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// The single mapping used by every write: año goes out as anio, the reverse of what Copy
        /// does.
        /// </summary>
        private DetalleComprobanteDto ToDto() => new DetalleComprobanteDto
        {
            codcuenta = codcuenta, descripcion = descripcion, debe = debe, haber = haber,
            registro = registro, numerocomprobante = numerocomprobante, mes = mes, anio = año,
            ejercicio = ejercicio, codempresa = codempresa, auxiliard = auxiliard, codcentrocostos = codcentrocostos
        };

        // ---------------------------------------------------------------------
        // HELPERS
        // ---------------------------------------------------------------------
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            // Every column is typed object here, and rows are never accepted, so they stay in the
            // Added state.
            var dt = new DataTable();
            if (dto == null) return dt;
            foreach (var c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var row in dto.Filas)
            {
                var r = dt.NewRow();
                // Row length is clamped to the column count. A 4-cell row in a 3-column table
                // loses its fourth cell, and a 2-cell row keeps DBNull in the third column.
                var n = Math.Min(row.Count, dt.Columns.Count);
                for (var i = 0; i < n; i++) r[i] = Unwrap(row[i]) ?? DBNull.Value;
                dt.Rows.Add(r);
            }
            return dt;
        }

        /// <summary>
        /// Infiere tipo por columna desde los datos (primera celda no nula).
        /// </summary>
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            // Returns a table with no columns at all when the grid is null.
            var dt = new DataTable();
            if (src == null) return dt;

            var nCols = src.Columnas.Count;
            var filas = new List<object[]>();
            // Cells are unwrapped once into arrays sized to the header count, so the typing pass
            // and the fill pass read the same converted values. A short row leaves nulls in its
            // tail, which become DBNull.Value.
            foreach (var row in src.Filas)
            {
                var vals = new object[nCols];
                for (var i = 0; i < nCols && i < row.Count; i++)
                    vals[i] = Unwrap(row[i]);
                filas.Add(vals);
            }

            // Column type comes from the first non-null cell in row order. Cells null, "x", 3 give
            // string; 3, "x" give object; no values at all give string. A long, double, bool or
            // DateTime first value leads to object.
            for (var i = 0; i < nCols; i++)
            {
                var hasValue = false;
                var isString = false;
                foreach (var vals in filas)
                {
                    if (vals[i] == null) continue;
                    hasValue = true;
                    isString = vals[i] is string;
                    break;
                }
                dt.Columns.AddDedup(src.Columnas[i], (isString || !hasValue) ? typeof(string) : typeof(object));
            }

            foreach (var vals in filas)
            {
                var r = dt.NewRow();
                for (var i = 0; i < nCols; i++)
                    r[i] = vals[i] ?? DBNull.Value;
                dt.Rows.Add(r);
            }

            // Rows end in the Unchanged state, so a later GetChanges reports only edits made after
            // loading.
            dt.AcceptChanges();
            return dt;
        }

        private static object Unwrap(object v)
        {
            // Any value that is not a JsonElement is returned as it is.
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String:
                        var s = je.GetString();
                        // TryGetDateTime accepts only ISO 8601-style text, so a date written in
                        // another layout remains a string. A column whose first value parses as a
                        // date becomes object.
                        return je.TryGetDateTime(out var dt) ? (object)dt : s;
                    case System.Text.Json.JsonValueKind.Number:
                        // Integers are tried first, so 7 becomes long 7 while 7.25 falls through
                        // to double. If neither conversion succeeds, the raw number text is kept.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    // JSON null maps to null, so ToDt and ToDtTipado can store DBNull.Value and
                    // skip the cell when choosing column types.
                    case System.Text.Json.JsonValueKind.Null: return null;
                    // Objects, arrays and any other kind become their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
