/*
 * Client-side model of a production order record. It forwards each query and change to
 * ServiceLocator.OrdenProduccion and turns the returned DTOs into either its own properties or
 * DataTables. Most operations come in pairs: an async method that awaits the service with
 * ConfigureAwait(false), and a synchronous twin that blocks on the same task with
 * GetAwaiter().GetResult(). Loading fills the properties through Copy, while the add and modify
 * calls send the current property values through ToDto, so the properties must be set before those
 * calls. List queries return a generic table DTO that ToDtTipado turns into a DataTable, with
 * Unwrap converting JSON elements into plain CLR values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class OrdenProduccion
    {
        public async Task<int> CantRegAsync(int codempresa)
        {
            // ConfigureAwait(false) lets the continuation run without returning to the caller's
            // synchronization context; the same pattern is used by every async wrapper here.
            return await ServiceLocator.OrdenProduccion.CantRegAsync(codempresa).ConfigureAwait(false);
        }
        /// <summary>
        /// Always returns a table with the same 21 object-typed columns, so callers can bind to it
        /// even when the record is missing; a null DTO from the service yields that schema with
        /// zero rows.
        /// </summary>
        public async Task<DataTable> Top1Async(int codOrdenProduccion, int codempresa)
        {
            var dto = await ServiceLocator.OrdenProduccion.Top1Async(codOrdenProduccion, codempresa).ConfigureAwait(false);

            var dt = new DataTable();
            // Column names use the DTO spelling (codtipoajuste...), not the property spelling
            // codtiopoajuste... used on this class.
            foreach (var c in new[] {
                "codOrdenProduccion","fecemis","descripcion","codempresa","codtipoajusteentrada",
                "codtipoajustesalida","codajuste","status","pedido","lote","elaboracion",
                "vencimiento","codalmacen","codcliente","precio","rentabilidad","codarticulo",
                "cantidadprod","costouni","costototal","sinformula"})
                dt.Columns.AddDedup(c, typeof(object));
            if (dto != null)
            {
                var row = dt.NewRow();
                row["codOrdenProduccion"] = dto.codOrdenProduccion;
                row["fecemis"] = dto.fecemis;
                // Null strings from the DTO are stored as "", so readers of this row get empty
                // text instead of a missing value; numeric and date fields are copied unchanged.
                row["descripcion"] = dto.descripcion ?? "";
                row["codempresa"] = dto.codempresa;
                row["codtipoajusteentrada"] = dto.codtipoajusteentrada ?? "";
                row["codtipoajustesalida"] = dto.codtipoajustesalida ?? "";
                row["codajuste"] = dto.codajuste;
                row["status"] = dto.status ?? "";
                row["pedido"] = dto.pedido ?? "";
                row["lote"] = dto.lote ?? "";
                row["elaboracion"] = dto.elaboracion;
                row["vencimiento"] = dto.vencimiento;
                row["codalmacen"] = dto.codalmacen ?? "";
                row["codcliente"] = dto.codcliente ?? "";
                row["precio"] = dto.precio;
                row["rentabilidad"] = dto.rentabilidad;
                row["codarticulo"] = dto.codarticulo ?? "";
                row["cantidadprod"] = dto.cantidadprod;
                row["costouni"] = dto.costouni;
                row["costototal"] = dto.costototal;
                row["sinformula"] = dto.sinformula;
                dt.Rows.Add(row);
            }
            return dt;
        }
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var dto = await ServiceLocator.OrdenProduccion.ObtenerTodosAsync(codempresa).ConfigureAwait(false);
            // The shared converter returns an empty table with no columns when the service gives
            // back null.
            return ToDtTipado(dto);
        }
        public async Task<DataTable> ObtenerOPpendienteAsync(int codempresa, string status)
        {
            var dto = await ServiceLocator.OrdenProduccion.ObtenerOPpendienteAsync(codempresa, status).ConfigureAwait(false);
            return ToDtTipado(dto);
        }
        public async Task<DataTable> ObtenerTodosPaginadoAsync(int codempresa)
        {
            var dto = await ServiceLocator.OrdenProduccion.ObtenerTodosPaginadoAsync(codempresa).ConfigureAwait(false);
            return ToDtTipado(dto);
        }
        public async Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa)
        {
            var dto = await ServiceLocator.OrdenProduccion.ObtenerTodosCriterioAsync(criterio, codempresa).ConfigureAwait(false);
            return ToDtTipado(dto);
        }
        public async Task<bool> ExisteRegAsync(int codOrdenProduccion, int codempresa)
        {
            return await ServiceLocator.OrdenProduccion.ExisteRegAsync(codOrdenProduccion, codempresa).ConfigureAwait(false);
        }
        public async Task<bool> ExisteRegAjusteAsync(int codajuste, int codempresa)
        {
            return await ServiceLocator.OrdenProduccion.ExisteRegAjusteAsync(codajuste, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends a snapshot of this instance's current properties, so they must be filled before
        /// the call; ModificarAsync works the same way.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.OrdenProduccion.AgregarAsync(ToDto()).ConfigureAwait(false);
        }
        public async Task<int> ObtenerNumeroAsync(int codempresa)
        {
            return await ServiceLocator.OrdenProduccion.ObtenerNumeroAsync(codempresa).ConfigureAwait(false);
        }
        public async Task ModificarAsync()
        {
            await ServiceLocator.OrdenProduccion.ModificarAsync(ToDto()).ConfigureAwait(false);
        }
        public async Task EliminarAsync(int codOrdenProduccion, int codempresa)
        {
            await ServiceLocator.OrdenProduccion.EliminarAsync(codOrdenProduccion, codempresa).ConfigureAwait(false);
        }
        public async Task CrearAjustePorOrdenProduccionAsync(int codOrdenProduccion, int codempresa)
        {
            await ServiceLocator.OrdenProduccion.CrearAjustePorOrdenProduccionAsync(codOrdenProduccion, codempresa).ConfigureAwait(false);
        }
        public async Task AnularOrdenProduccionAsync(int codOrdenProduccion, string status, int codempresa)
        {
            await ServiceLocator.OrdenProduccion.AnularOrdenProduccionAsync(codOrdenProduccion, status, codempresa).ConfigureAwait(false);
        }
        public async Task<string> ObtenerLoteAsync(string codcliente, string codarticulo, int codempresa)
        {
            return await ServiceLocator.OrdenProduccion.ObtenerLoteAsync(codcliente, codarticulo, codempresa).ConfigureAwait(false);
        }
        public async Task ActualizaHojaProcesadaAsync(string codcliente, string codarticulo, int codempresa)
        {
            await ServiceLocator.OrdenProduccion.ActualizaHojaProcesadaAsync(codcliente, codarticulo, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Leaves the constructor defaults untouched when the service finds no record, so a missing
        /// order looks like a blank instance rather than an error.
        /// </summary>
        async Task InitializeFromApiAsync1(int codOrdenProduccion, int codempresa)
        {
            var d = await ServiceLocator.OrdenProduccion.Top1Async(codOrdenProduccion, codempresa).ConfigureAwait(false);
            if (d != null)
            {
                Copy(d);
            }
        }

        /// <summary>
        /// Async alternative to the (int, int) constructor: it builds a blank instance and then
        /// loads it without blocking the calling thread.
        /// </summary>
        public static async Task<OrdenProduccion> CreateAsync(int codOrdenProduccion, int codempresa)
        {
            var instance = new OrdenProduccion();
            await instance.InitializeFromApiAsync1(codOrdenProduccion, codempresa).ConfigureAwait(false);
            return instance;
        }

        public int codOrdenProduccion { get; set; }
        public DateTime fecemis { get; set; }
        public String descripcion { get; set; }
        public int codempresa { get; set; }
        /// <summary>
        /// The property name differs from the DTO's codtipoajusteentrada; Copy and ToDto map
        /// between the two spellings, and the same holds for codtiopoajustesalida.
        /// </summary>
        public String codtiopoajusteentrada { get; set; }
        public String codtiopoajustesalida { get; set; }
        public int codajuste { get; set; }
        public String status { get; set; }
        public String pedido { get; set; }
        public String lote { get; set; }
        public DateTime elaboracion { get; set; }
        public DateTime vencimiento { get; set; }
        public String codalmacen { get; set; }
        public String codcliente { get; set; }
        public double precio { get; set; }
        public double rentabilidad { get; set; }
        public String codarticulo { get; set; }
        public double cantidadprod { get; set; }
        public double costouni { get; set; }
        public double costototal { get; set; }
        public int sinformula { get; set; }

        /// <summary>
        /// Sets all three dates to 1 Jan 1901 and every string to "", so a new or not-found
        /// instance never holds null strings or DateTime.MinValue.
        /// </summary>
        public OrdenProduccion()
        {
            fecemis = new DateTime(1901, 1, 1);
            elaboracion = new DateTime(1901, 1, 1);
            vencimiento = new DateTime(1901, 1, 1);
            descripcion = ""; codtiopoajusteentrada = ""; codtiopoajustesalida = "";
            status = ""; pedido = ""; lote = ""; codalmacen = ""; codcliente = ""; codarticulo = "";
        }

        /// <summary>
        /// Blocks on the service call during construction; if no record comes back, the values set
        /// by this() remain.
        /// </summary>
        public OrdenProduccion(int codOrdenProduccion, int codempresa) : this()
        {
            var d = ServiceLocator.OrdenProduccion.Top1Async(codOrdenProduccion, codempresa).GetAwaiter().GetResult();
            if (d != null) Copy(d);
        }
        /// <summary>
        /// Strings are copied as they arrive, without the "" coalescing used in Top1, so a null in
        /// the DTO replaces the empty-string default.
        /// </summary>
        private void Copy(OrdenProduccionDto d)
        {
            this.codOrdenProduccion = d.codOrdenProduccion;
            this.fecemis = d.fecemis;
            this.descripcion = d.descripcion;
            this.codempresa = d.codempresa;
            this.codtiopoajusteentrada = d.codtipoajusteentrada;
            this.codtiopoajustesalida = d.codtipoajustesalida;
            this.codajuste = d.codajuste;
            this.status = d.status;
            this.pedido = d.pedido;
            this.lote = d.lote;
            this.elaboracion = d.elaboracion;
            this.vencimiento = d.vencimiento;
            this.codalmacen = d.codalmacen;
            this.codcliente = d.codcliente;
            this.precio = d.precio;
            this.rentabilidad = d.rentabilidad;
            this.codarticulo = d.codarticulo;
            this.cantidadprod = d.cantidadprod;
            this.costouni = d.costouni;
            this.costototal = d.costototal;
            this.sinformula = d.sinformula;
        }

        public int CantReg(int codempresa) => ServiceLocator.OrdenProduccion.CantRegAsync(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking twin of Top1Async with the same 21-column schema and zero-or-one row result.
        /// </summary>
        public DataTable Top1(int codOrdenProduccion, int codempresa)
        {
            var d = ServiceLocator.OrdenProduccion.Top1Async(codOrdenProduccion, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            foreach (var c in new[] {
                "codOrdenProduccion","fecemis","descripcion","codempresa","codtipoajusteentrada",
                "codtipoajustesalida","codajuste","status","pedido","lote","elaboracion",
                "vencimiento","codalmacen","codcliente","precio","rentabilidad","codarticulo",
                "cantidadprod","costouni","costototal","sinformula"})
                dt.Columns.AddDedup(c, typeof(object));
            if (d != null)
            {
                var row = dt.NewRow();
                row["codOrdenProduccion"] = d.codOrdenProduccion;
                row["fecemis"] = d.fecemis;
                row["descripcion"] = d.descripcion ?? "";
                row["codempresa"] = d.codempresa;
                row["codtipoajusteentrada"] = d.codtipoajusteentrada ?? "";
                row["codtipoajustesalida"] = d.codtipoajustesalida ?? "";
                row["codajuste"] = d.codajuste;
                row["status"] = d.status ?? "";
                row["pedido"] = d.pedido ?? "";
                row["lote"] = d.lote ?? "";
                row["elaboracion"] = d.elaboracion;
                row["vencimiento"] = d.vencimiento;
                row["codalmacen"] = d.codalmacen ?? "";
                row["codcliente"] = d.codcliente ?? "";
                row["precio"] = d.precio;
                row["rentabilidad"] = d.rentabilidad;
                row["codarticulo"] = d.codarticulo ?? "";
                row["cantidadprod"] = d.cantidadprod;
                row["costouni"] = d.costouni;
                row["costototal"] = d.costototal;
                row["sinformula"] = d.sinformula;
                dt.Rows.Add(row);
            }
            return dt;
        }
        public DataTable ObtenerTodos(int codempresa)
            => ToDtTipado(ServiceLocator.OrdenProduccion.ObtenerTodosAsync(codempresa).GetAwaiter().GetResult());
        public DataTable ObtenerOPpendiente(int codempresa, string status)
            => ToDtTipado(ServiceLocator.OrdenProduccion.ObtenerOPpendienteAsync(codempresa, status).GetAwaiter().GetResult());
        public DataTable ObtenerTodosPaginado(int codempresa)
            => ToDtTipado(ServiceLocator.OrdenProduccion.ObtenerTodosPaginadoAsync(codempresa).GetAwaiter().GetResult());
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
            => ToDtTipado(ServiceLocator.OrdenProduccion.ObtenerTodosCriterioAsync(criterio, codempresa).GetAwaiter().GetResult());
        /// <summary>
        /// Returns its results through out parameters. The page and row come from the service,
        /// which is given the page size registrospagina.
        /// </summary>
        public void ObtenerPosicion(int codOrdenProduccion, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var pos = ServiceLocator.OrdenProduccion.ObtenerPosicionAsync(codOrdenProduccion, codempresa, registrospagina).GetAwaiter().GetResult();
            // When the service returns null, both outputs fall back to 0 instead of throwing.
            pagina = pos?.Pagina ?? 0; fila = pos?.Fila ?? 0;
        }
        public bool ExisteReg(int codOrdenProduccion, int codempresa)
            => ServiceLocator.OrdenProduccion.ExisteRegAsync(codOrdenProduccion, codempresa).GetAwaiter().GetResult();
        public bool ExisteRegAjuste(int codajuste, int codempresa)
            => ServiceLocator.OrdenProduccion.ExisteRegAjusteAsync(codajuste, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Like Modificar below, it blocks until the service finishes, and any exception from the
        /// task is rethrown directly rather than wrapped in an AggregateException.
        /// </summary>
        public void Agregar() => ServiceLocator.OrdenProduccion.AgregarAsync(ToDto()).GetAwaiter().GetResult();
        public int ObtenerNumero(int codempresa) => ServiceLocator.OrdenProduccion.ObtenerNumeroAsync(codempresa).GetAwaiter().GetResult();
        public void Modificar() => ServiceLocator.OrdenProduccion.ModificarAsync(ToDto()).GetAwaiter().GetResult();
        public void Eliminar(int codOrdenProduccion, int codempresa)
            => ServiceLocator.OrdenProduccion.EliminarAsync(codOrdenProduccion, codempresa).GetAwaiter().GetResult();
        public void CrearAjustePorOrdenProduccion(int codOrdenProduccion, int codempresa)
            => ServiceLocator.OrdenProduccion.CrearAjustePorOrdenProduccionAsync(codOrdenProduccion, codempresa).GetAwaiter().GetResult();
        public void AnularOrdenProduccion(int codOrdenProduccion, string status, int codempresa)
            => ServiceLocator.OrdenProduccion.AnularOrdenProduccionAsync(codOrdenProduccion, status, codempresa).GetAwaiter().GetResult();
        public string ObtenerLote(string codcliente, string codarticulo, int codempresa)
            => ServiceLocator.OrdenProduccion.ObtenerLoteAsync(codcliente, codarticulo, codempresa).GetAwaiter().GetResult();
        public void ActualizaHojaProcesada(string codcliente, string codarticulo, int codempresa)
            => ServiceLocator.OrdenProduccion.ActualizaHojaProcesadaAsync(codcliente, codarticulo, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Builds the DTO sent by the add and modify calls, mapping the codtiopoajuste...
        /// properties back to the DTO's codtipoajuste... names.
        /// </summary>
        OrdenProduccionDto ToDto() => new OrdenProduccionDto
        {
            codOrdenProduccion = this.codOrdenProduccion,
            fecemis = this.fecemis,
            descripcion = this.descripcion,
            codempresa = this.codempresa,
            codtipoajusteentrada = this.codtiopoajusteentrada,
            codtipoajustesalida = this.codtiopoajustesalida,
            codajuste = this.codajuste,
            status = this.status,
            pedido = this.pedido,
            lote = this.lote,
            elaboracion = this.elaboracion,
            vencimiento = this.vencimiento,
            codalmacen = this.codalmacen,
            codcliente = this.codcliente,
            precio = this.precio,
            rentabilidad = this.rentabilidad,
            codarticulo = this.codarticulo,
            cantidadprod = this.cantidadprod,
            costouni = this.costouni,
            costototal = this.costototal,
            sinformula = this.sinformula,
        };
        /// <summary>
        /// Untyped conversion: every column is typed object, whatever the values are.
        /// </summary>
        static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            // Columns are added in the order of dto.Columnas, so cell i of each row lines up with
            // column i.
            foreach (var c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in dto.Filas)
            {
                var row = dt.NewRow();
                // Only min(fila.Count, column count) cells are written. For example, a 5-cell row
                // in a 3-column table keeps cells 0 to 2 and drops the rest, and a shorter row
                // leaves its trailing cells at the column default.
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// Typed conversion: it first unwraps every cell, then picks each column's type from the
        /// data, then fills the rows and clears the change state.
        /// </summary>
        static DataTable ToDtTipado(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            // The width comes from Columnas, so the unwrapped rows and the table share that column
            // count regardless of individual row lengths.
            int ncol = dto.Columnas.Count;
            var datos = new List<object[]>();
            foreach (var fila in dto.Filas)
            {
                var arr = new object[ncol];
                // Each row array has exactly ncol slots; a short row leaves nulls in its missing
                // slots, which later become DBNull, and extra cells are ignored.
                for (int i = 0; i < ncol && i < fila.Count; i++) arr[i] = Unwrap(fila[i]);
                datos.Add(arr);
            }
            for (int i = 0; i < ncol; i++)
            {
                // Only the first non-null value in the column decides its type. For example,
                // [null, "A1", 7] gives a string column, [null, 7L, "A1"] gives an object column,
                // and a column that is all null gives a string column.
                bool hayNoNull = false, hayString = false;
                foreach (var arr in datos)
                    if (arr[i] != null) { hayNoNull = true; hayString = arr[i] is string; break; }
                dt.Columns.AddDedup(dto.Columnas[i], (hayString || !hayNoNull) ? typeof(string) : typeof(object));
            }
            foreach (var arr in datos)
            {
                var row = dt.NewRow();
                // Null cells, whether from JSON null or from a short row, are stored as
                // DBNull.Value, which is how DataTable represents a missing value.
                for (int i = 0; i < ncol; i++) row[i] = arr[i] ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            // Marks every added row as Unchanged, so the returned table starts with no pending
            // changes and later edits can be told apart from the loaded data.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Turns a cell deserialized as JsonElement into a plain CLR value; a value of any other
        /// type, including an already converted one, is returned unchanged.
        /// </summary>
        static object Unwrap(object v)
        {
            if (v == null) return null;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        var s = je.GetString();
                        // A JSON string that parses as an ISO 8601 date becomes a DateTime; any
                        // other string stays text.
                        return je.TryGetDateTime(out var dt) ? (object)dt : s;
                    case JsonValueKind.Number:
                        // Integers are tried first, so 42 becomes long 42, while 4.5 fails that
                        // test and becomes double 4.5.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        // If neither numeric conversion succeeds, the number's raw JSON text is
                        // kept as a string.
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return null;
                    // Objects, arrays and any other kind are returned as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
