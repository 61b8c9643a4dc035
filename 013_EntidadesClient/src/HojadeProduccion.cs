/*
 * Client-side production sheet entity that passes its operations to
 * ServiceLocator.HojadeProduccion and adapts the replies for callers that work with DataTable.
 * Most remote calls come as an async method and as a blocking twin that waits with
 * GetAwaiter().GetResult(). Instance properties hold one sheet: a constructor or CreateAsync fills
 * them from Top1Async through Copy, and Agregar or Modificar send them back through ToDto, so the
 * properties must be set before those calls. List results arrive as a generic column-and-row table
 * and go through ToDtTipado, which unwraps JSON cells with Unwrap and then picks each column's
 * type.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class HojadeProduccion
    {
        /// <summary>
        /// Returns the count the service reports for the company. ConfigureAwait(false), used on
        /// every await in this class, resumes without returning to the caller's synchronization
        /// context.
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa)
            => await ServiceLocator.HojadeProduccion
                .CantRegAsync(codempresa)
                .ConfigureAwait(false);

        /// <summary>
        /// Builds a fixed table of 22 columns, all typed object, so callers get the same schema
        /// whether or not the sheet exists. When the service returns null, the table keeps its
        /// columns and has zero rows.
        /// </summary>
        public async Task<DataTable> Top1Async(int codHojadeProduccion, int codempresa)
        {
            var d = await ServiceLocator.HojadeProduccion
                .Top1Async(codHojadeProduccion, codempresa)
                .ConfigureAwait(false);

            var dt = new DataTable();
            foreach (var c in new[]
            {
                "codHojadeProduccion","fecemis","descripcion","codempresa",
                "codtipoajusteentrada","codtipoajustesalida","codajuste",
                "status","pedido","lote","elaboracion","vencimiento",
                "codalmacen","codcliente","precio","rentabilidad",
                "codarticulo","cantidadprod","costouni","costototal",
                "sinformula","codop"
            })
                dt.Columns.AddDedup(c, typeof(object));

            // Null text fields become empty strings so cells show blanks instead of DBNull.
            // Numeric and date fields are copied as they are.
            if (d != null)
            {
                var r = dt.NewRow();
                r["codHojadeProduccion"] = d.codHojadeProduccion;
                r["fecemis"] = d.fecemis;
                r["descripcion"] = d.descripcion ?? "";
                r["codempresa"] = d.codempresa;
                r["codtipoajusteentrada"] = d.codtipoajusteentrada ?? "";
                r["codtipoajustesalida"] = d.codtipoajustesalida ?? "";
                r["codajuste"] = d.codajuste;
                r["status"] = d.status ?? "";
                r["pedido"] = d.pedido ?? "";
                r["lote"] = d.lote ?? "";
                r["elaboracion"] = d.elaboracion;
                r["vencimiento"] = d.vencimiento;
                r["codalmacen"] = d.codalmacen ?? "";
                r["codcliente"] = d.codcliente ?? "";
                r["precio"] = d.precio;
                r["rentabilidad"] = d.rentabilidad;
                r["codarticulo"] = d.codarticulo ?? "";
                r["cantidadprod"] = d.cantidadprod;
                r["costouni"] = d.costouni;
                r["costototal"] = d.costototal;
                r["sinformula"] = d.sinformula;
                r["codop"] = d.codop;
                dt.Rows.Add(r);
            }

            return dt;
        }

        /// <summary>
        /// List reads go through ToDtTipado rather than the fixed layout of Top1Async, so the
        /// columns are whatever the service sends.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
            => ToDtTipado(await ServiceLocator.HojadeProduccion
                .ObtenerTodosAsync(codempresa)
                .ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosPaginadoAsync(int codempresa)
            => ToDtTipado(await ServiceLocator.HojadeProduccion
                .ObtenerTodosPaginadoAsync(codempresa)
                .ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa)
            => ToDtTipado(await ServiceLocator.HojadeProduccion
                .ObtenerTodosCriterioAsync(criterio, codempresa)
                .ConfigureAwait(false));

        public async Task<bool> ExisteRegAsync(int codHojadeProduccion, int codempresa)
            => await ServiceLocator.HojadeProduccion
                .ExisteRegAsync(codHojadeProduccion, codempresa)
                .ConfigureAwait(false);

        public async Task<bool> ExisteRegAjusteAsync(int codajuste, int codempresa)
            => await ServiceLocator.HojadeProduccion
                .ExisteRegAjusteAsync(codajuste, codempresa)
                .ConfigureAwait(false);

        /// <summary>
        /// Sends the current property values built by ToDto, so every field to be stored must be
        /// set on this instance first. Nothing is read back, so codHojadeProduccion is not updated
        /// from the reply.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.HojadeProduccion
                .AgregarAsync(ToDto())
                .ConfigureAwait(false);
        }

        public async Task<int> ObtenerNumeroAsync(int codempresa)
            => await ServiceLocator.HojadeProduccion
                .ObtenerNumeroAsync(codempresa)
                .ConfigureAwait(false);

        /// <summary>
        /// Like AgregarAsync, the whole instance goes into the DTO, including codHojadeProduccion
        /// and codempresa.
        /// </summary>
        public async Task ModificarAsync()
        {
            await ServiceLocator.HojadeProduccion
                .ModificarAsync(ToDto())
                .ConfigureAwait(false);
        }

        public async Task EliminarAsync(int codHojadeProduccion, int codempresa)
        {
            await ServiceLocator.HojadeProduccion
                .EliminarAsync(codHojadeProduccion, codempresa)
                .ConfigureAwait(false);
        }

        public async Task CrearAjustePorHojadeProduccionAsync(int codHojadeProduccion, int codempresa)
        {
            await ServiceLocator.HojadeProduccion
                .CrearAjustePorHojadeProduccionAsync(codHojadeProduccion, codempresa)
                .ConfigureAwait(false);
        }

        public async Task AnularHojadeProduccionAsync(int codHojadeProduccion, string status, int codempresa)
        {
            await ServiceLocator.HojadeProduccion
                .AnularHojadeProduccionAsync(codHojadeProduccion, status, codempresa)
                .ConfigureAwait(false);
        }

        public async Task<string> ObtenerLoteAsync(string codcliente, string codarticulo, int codempresa)
            => await ServiceLocator.HojadeProduccion
                .ObtenerLoteAsync(codcliente, codarticulo, codempresa)
                .ConfigureAwait(false);

        public async Task ActualizaHojaProcesadaAsync(string codcliente, string codarticulo, int codempresa)
        {
            await ServiceLocator.HojadeProduccion
                .ActualizaHojaProcesadaAsync(codcliente, codarticulo, codempresa)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Takes and returns DTOs directly instead of using instance properties, and has no
        /// blocking twin in this class.
        /// </summary>
        public async Task<HojaProduccionEstadoAtomicoResultDto> CambiarEstadoAtomicoAsync(HojaProduccionEstadoAtomicoInputDto input)
            => await ServiceLocator.HojadeProduccion
                .CambiarEstadoAtomicoAsync(input)
                .ConfigureAwait(false);

        /// <summary>
        /// Loads one sheet into this instance. When the service returns null, the defaults set by
        /// the constructor stay in place.
        /// </summary>
        private async Task InitializeFromApiAsync1(int codHojadeProduccion, int codempresa)
        {
            var d = await ServiceLocator.HojadeProduccion
                .Top1Async(codHojadeProduccion, codempresa)
                .ConfigureAwait(false);
            if (d != null) Copy(d);
        }

        /// <summary>
        /// Async counterpart of the two-argument constructor. A constructor cannot await, so the
        /// instance is first created with defaults and then filled.
        /// </summary>
        public static async Task<HojadeProduccion> CreateAsync(int codHojadeProduccion, int codempresa)
        {
            var instance = new HojadeProduccion();
            await instance.InitializeFromApiAsync1(codHojadeProduccion, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Property names mirror the DTO except codtiopoajusteentrada and codtiopoajustesalida,
        /// which Copy and ToDto map to the DTO's codtipoajusteentrada and codtipoajustesalida.
        /// </summary>
        public int codHojadeProduccion { get; set; }
        public DateTime fecemis { get; set; }
        public string descripcion { get; set; }
        public int codempresa { get; set; }
        public string codtiopoajusteentrada { get; set; }
        public string codtiopoajustesalida { get; set; }
        public int codajuste { get; set; }
        public string status { get; set; }
        public string pedido { get; set; }
        public string lote { get; set; }
        public DateTime elaboracion { get; set; }
        public DateTime vencimiento { get; set; }
        public string codalmacen { get; set; }
        public string codcliente { get; set; }
        public double precio { get; set; }
        public double rentabilidad { get; set; }
        public string codarticulo { get; set; }
        public double cantidadprod { get; set; }
        public double costouni { get; set; }
        public double costototal { get; set; }
        public int sinformula { get; set; }
        public int codop { get; set; }

        /// <summary>
        /// Gives the three dates a fixed early default and the text fields empty strings. A fresh
        /// instance sent through ToDto therefore carries no null strings and no DateTime.MinValue.
        /// </summary>
        public HojadeProduccion()
        {
            fecemis = elaboracion = vencimiento = new DateTime(1901, 1, 1);
            descripcion = codtiopoajusteentrada = codtiopoajustesalida = status = pedido = lote = codalmacen = codcliente = codarticulo = "";
        }

        /// <summary>
        /// Blocking load: this() runs the parameterless constructor first, then the call waits on
        /// Top1Async. A null reply leaves those defaults untouched.
        /// </summary>
        public HojadeProduccion(int codHojadeProduccion, int codempresa) : this()
        {
            var d = ServiceLocator.HojadeProduccion.Top1Async(codHojadeProduccion, codempresa).GetAwaiter().GetResult();
            if (d != null) Copy(d);
        }

        /// <summary>
        /// Copies every DTO field without null checks, so a null string from the service replaces
        /// the empty-string default.
        /// </summary>
        private void Copy(HojadeProduccionDto d)
        {
            codHojadeProduccion = d.codHojadeProduccion; fecemis = d.fecemis; descripcion = d.descripcion; codempresa = d.codempresa;
            codtiopoajusteentrada = d.codtipoajusteentrada; codtiopoajustesalida = d.codtipoajustesalida; codajuste = d.codajuste;
            status = d.status; pedido = d.pedido; lote = d.lote; elaboracion = d.elaboracion; vencimiento = d.vencimiento;
            codalmacen = d.codalmacen; codcliente = d.codcliente; precio = d.precio; rentabilidad = d.rentabilidad; codarticulo = d.codarticulo;
            cantidadprod = d.cantidadprod; costouni = d.costouni; costototal = d.costototal; sinformula = d.sinformula; codop = d.codop;
        }

        /// <summary>
        /// The members from here to ActualizaHojaProcesada are blocking versions of the async
        /// methods above. GetAwaiter().GetResult() rethrows the task's exception directly rather
        /// than wrapping it in an AggregateException.
        /// </summary>
        public int CantReg(int codempresa)
            => ServiceLocator.HojadeProduccion.CantRegAsync(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Uses the same fixed 22-column layout and the same null-to-empty rules as Top1Async.
        /// </summary>
        public DataTable Top1(int codHojadeProduccion, int codempresa)
        {
            var d = ServiceLocator.HojadeProduccion.Top1Async(codHojadeProduccion, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            foreach (var c in new[] { "codHojadeProduccion", "fecemis", "descripcion", "codempresa", "codtipoajusteentrada", "codtipoajustesalida", "codajuste", "status", "pedido", "lote", "elaboracion", "vencimiento", "codalmacen", "codcliente", "precio", "rentabilidad", "codarticulo", "cantidadprod", "costouni", "costototal", "sinformula", "codop" })
                dt.Columns.AddDedup(c, typeof(object));
            if (d != null)
            {
                var r = dt.NewRow();
                r["codHojadeProduccion"] = d.codHojadeProduccion; r["fecemis"] = d.fecemis;
                r["descripcion"] = d.descripcion ?? ""; r["codempresa"] = d.codempresa;
                r["codtipoajusteentrada"] = d.codtipoajusteentrada ?? ""; r["codtipoajustesalida"] = d.codtipoajustesalida ?? "";
                r["codajuste"] = d.codajuste; r["status"] = d.status ?? ""; r["pedido"] = d.pedido ?? ""; r["lote"] = d.lote ?? "";
                r["elaboracion"] = d.elaboracion; r["vencimiento"] = d.vencimiento; r["codalmacen"] = d.codalmacen ?? "";
                r["codcliente"] = d.codcliente ?? ""; r["precio"] = d.precio; r["rentabilidad"] = d.rentabilidad;
                r["codarticulo"] = d.codarticulo ?? ""; r["cantidadprod"] = d.cantidadprod; r["costouni"] = d.costouni;
                r["costototal"] = d.costototal; r["sinformula"] = d.sinformula; r["codop"] = d.codop;
                dt.Rows.Add(r);
            }

            return dt;
        }

        public DataTable ObtenerTodos(int codempresa) => ToDtTipado(ServiceLocator.HojadeProduccion.ObtenerTodosAsync(codempresa).GetAwaiter().GetResult());
        public DataTable ObtenerTodosPaginado(int codempresa) => ToDtTipado(ServiceLocator.HojadeProduccion.ObtenerTodosPaginadoAsync(codempresa).GetAwaiter().GetResult());
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa) => ToDtTipado(ServiceLocator.HojadeProduccion.ObtenerTodosCriterioAsync(criterio, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Exists only as a blocking method. A null reply from the service yields 0 for both pagina
        /// and fila.
        /// </summary>
        public void ObtenerPosicion(int codHojadeProduccion, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var d = ServiceLocator.HojadeProduccion.ObtenerPosicionAsync(codHojadeProduccion, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = d?.Pagina ?? 0; fila = d?.Fila ?? 0;
        }

        public bool ExisteReg(int codHojadeProduccion, int codempresa) => ServiceLocator.HojadeProduccion.ExisteRegAsync(codHojadeProduccion, codempresa).GetAwaiter().GetResult();
        public bool ExisteRegAjuste(int codajuste, int codempresa) => ServiceLocator.HojadeProduccion.ExisteRegAjusteAsync(codajuste, codempresa).GetAwaiter().GetResult();
        public void Agregar() => ServiceLocator.HojadeProduccion.AgregarAsync(ToDto()).GetAwaiter().GetResult();
        public int ObtenerNumero(int codempresa) => ServiceLocator.HojadeProduccion.ObtenerNumeroAsync(codempresa).GetAwaiter().GetResult();
        public void Modificar() => ServiceLocator.HojadeProduccion.ModificarAsync(ToDto()).GetAwaiter().GetResult();
        public void Eliminar(int codHojadeProduccion, int codempresa) => ServiceLocator.HojadeProduccion.EliminarAsync(codHojadeProduccion, codempresa).GetAwaiter().GetResult();
        public void CrearAjustePorHojadeProduccion(int codHojadeProduccion, int codempresa) => ServiceLocator.HojadeProduccion.CrearAjustePorHojadeProduccionAsync(codHojadeProduccion, codempresa).GetAwaiter().GetResult();
        public void AnularHojadeProduccion(int codHojadeProduccion, string status, int codempresa) => ServiceLocator.HojadeProduccion.AnularHojadeProduccionAsync(codHojadeProduccion, status, codempresa).GetAwaiter().GetResult();
        public string ObtenerLote(string codcliente, string codarticulo, int codempresa) => ServiceLocator.HojadeProduccion.ObtenerLoteAsync(codcliente, codarticulo, codempresa).GetAwaiter().GetResult();
        public void ActualizaHojaProcesada(string codcliente, string codarticulo, int codempresa) => ServiceLocator.HojadeProduccion.ActualizaHojaProcesadaAsync(codcliente, codarticulo, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Snapshot of the current properties for the add and modify calls. The codtiopoajuste
        /// fields map to the DTO's codtipoajuste names.
        /// </summary>
        private HojadeProduccionDto ToDto()
            => new HojadeProduccionDto
            {
                codHojadeProduccion = codHojadeProduccion,
                fecemis = fecemis,
                descripcion = descripcion,
                codempresa = codempresa,
                codtipoajusteentrada = codtiopoajusteentrada,
                codtipoajustesalida = codtiopoajustesalida,
                codajuste = codajuste,
                status = status,
                pedido = pedido,
                lote = lote,
                elaboracion = elaboracion,
                vencimiento = vencimiento,
                codalmacen = codalmacen,
                codcliente = codcliente,
                precio = precio,
                rentabilidad = rentabilidad,
                codarticulo = codarticulo,
                cantidadprod = cantidadprod,
                costouni = costouni,
                costototal = costototal,
                sinformula = sinformula,
                codop = codop
            };

        /// <summary>
        /// Untyped conversion: every column is typed object, and each cell is unwrapped with null
        /// stored as DBNull. A row longer than the column list is cut at the last column, and a
        /// shorter row leaves its remaining cells DBNull. Rows stay in the Added state because
        /// AcceptChanges is not called.
        /// </summary>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            foreach (var c in dto.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            foreach (var row in dto.Filas)
            {
                var r = dt.NewRow();
                for (var i = 0; i < row.Count && i < dt.Columns.Count; i++)
                    r[i] = Unwrap(row[i]) ?? (object)DBNull.Value;
                dt.Rows.Add(r);
            }
            return dt;
        }

        /// <summary>
        /// Typed conversion in three passes: unwrap all rows into arrays sized to the column count,
        /// choose a type for each column, then fill the table. The rows are buffered first because
        /// a column's type must be fixed before any row is added.
        /// </summary>
        private static DataTable ToDtTipado(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;

            var n = dto.Columnas.Count;
            var lista = new System.Collections.Generic.List<object[]>();

            foreach (var row in dto.Filas)
            {
                // Rows shorter than the header leave their trailing slots null, and cells beyond n
                // are dropped.
                var arr = new object[n];
                for (var i = 0; i < n && i < row.Count; i++)
                    arr[i] = Unwrap(row[i]);
                lista.Add(arr);
            }

            // Type rule: the first non-null value in a column decides. A string gives
            // typeof(string) and anything else leaves object, while a column with no values, or a
            // table with no rows, becomes string. Example: null then 7L gives object, null then
            // "x" gives string, and all nulls give string.
            for (var i = 0; i < n; i++)
            {
                var tipo = typeof(object);
                var tieneValor = false;
                foreach (var arr in lista)
                {
                    if (arr[i] != null)
                    {
                        tieneValor = true;
                        if (arr[i] is string) tipo = typeof(string);
                        break;
                    }
                }
                if (!tieneValor) tipo = typeof(string);
                dt.Columns.AddDedup(dto.Columnas[i], tipo);
            }

            // Missing values are stored as DBNull.Value, the DataTable marker for an empty cell.
            foreach (var arr in lista)
            {
                var r = dt.NewRow();
                for (var i = 0; i < n; i++)
                    r[i] = arr[i] ?? (object)DBNull.Value;
                dt.Rows.Add(r);
            }

            // Marks every row Unchanged so the table reads as freshly loaded, and later edits show
            // as Modified rather than Added.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Turns System.Text.Json JsonElement cells into plain CLR values. Any value that is not a
        /// JsonElement passes through unchanged, and null stays null.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String:
                        var s = je.GetString();
                        // Text that parses as a DateTime is returned as a DateTime, so a column of
                        // date text gets type object in ToDtTipado. Other text, such as "abc",
                        // stays a string.
                        if (je.TryGetDateTime(out var d)) return d;
                        return s;
                    case System.Text.Json.JsonValueKind.Number:
                        // Integers come back as long before double is tried. For example, 42 gives
                        // 42L, while 3.5 fails TryGetInt64 and gives the double 3.5. Only a number
                        // that neither accepts falls back to its raw text.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var dbl)) return dbl;
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.Null: return null;
                    // Objects, arrays and any other kind become their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
