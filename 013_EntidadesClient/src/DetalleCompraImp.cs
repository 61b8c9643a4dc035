/*
 * Holds the fields of one detail line keyed by registro, codcompra and codempresa, and moves them
 * to and from the service reached through ServiceLocator.DetalleCompraImp. Reads come back as a
 * GalvefenTablaDto grid of JSON cells. ToDtTipado turns that grid into a DataTable after Unwrap
 * has converted each JsonElement into a plain .NET value. Writes copy the instance properties into
 * a DetalleCompraImpDto at the moment of the call, so properties must be set before Agregar or
 * AgregarAsync. Each operation exists as an awaitable method and as a blocking one that waits on
 * the same service task with GetAwaiter().GetResult().
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class DetalleCompraImp
    {
        /// <summary>
        /// Fetches the lines for a codcompra and codempresa and types them through ToDtTipado. A
        /// null reply from the service yields an empty DataTable with no columns.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codcompra, int codempresa)
            => ToDtTipado(await ServiceLocator.DetalleCompraImp.ObtenerTodosAsync(codcompra, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosPorDUIAsync(string dui, int codempresa)
            => ToDtTipado(await ServiceLocator.DetalleCompraImp.ObtenerTodosPorDUIAsync(dui, codempresa).ConfigureAwait(false));

        /// <summary>
        /// Takes a snapshot of every property when called. tipoBaseGalvefen is sent as an empty
        /// string when null, while the other string properties are passed as they are.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.DetalleCompraImp.AgregarAsync(new DetalleCompraImpDto
            {
                codarticulo = codarticulo, cantidad = cantidad, costo = costo, costo2 = costo2, total = total,
                registro = registro, codcompra = codcompra, codempresa = codempresa, codalmacen = codalmacen,
                codmedida = codmedida, codimp = codimp, porcdescuento = porcdescuento,
                tipoorigen = tipoorigen, nroorigen = nroorigen, renglonorigen = renglonorigen,
                pendiente = pendiente, tipoBaseGalvefen = tipoBaseGalvefen ?? "", montoIceGalvefen = montoIceGalvefen
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends only the codcompra and codempresa arguments; this instance's properties, registro
        /// included, play no part.
        /// </summary>
        public async Task EliminarAsync(int codcompra, int codempresa) =>
            await ServiceLocator.DetalleCompraImp.EliminarAsync(codcompra, codempresa).ConfigureAwait(false);


        // ---------------------------------------------------------------------
        // INSTANCE PROPERTIES
        // ---------------------------------------------------------------------
        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double costo { get; set; }
        public double costo2 { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int codcompra { get; set; }
        public string codmedida { get; set; }
        public string codalmacen { get; set; }
        public string codimp { get; set; }
        public double porcdescuento { get; set; }
        public int codempresa { get; set; }
        public string tipoorigen { get; set; }
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; }
        public double pendiente { get; set; }



        /// <summary>
        /// DTOs built by this class never carry null here, because both the load and the send paths
        /// coalesce it to an empty string.
        /// </summary>
        public string tipoBaseGalvefen { get; set; }

        public double montoIceGalvefen { get; set; }

        // ---------------------------------------------------------------------
        // CONSTRUCTORES
        // ---------------------------------------------------------------------
        public DetalleCompraImp()
        {
            // Text fields start as empty strings rather than null; numeric fields and keys keep
            // their default of zero.
            codarticulo = "";
            codmedida = "";
            codalmacen = "";
            codimp = "";
            tipoorigen = "";
            tipoBaseGalvefen = "";
        }

        /// <summary>
        /// Blocks until Top1Async completes. If the service finds nothing, the instance keeps the
        /// blank values from the parameterless constructor, so registro, codcompra and codempresa
        /// stay zero rather than taking the arguments.
        /// </summary>
        public DetalleCompraImp(
                int registro,
                int codcompra,
                int codempresa) : this()
        {
            var r = ServiceLocator.DetalleCompraImp.Top1Async(registro, codcompra, codempresa).GetAwaiter().GetResult();
            if (r == null) return;

            codarticulo = r.codarticulo;
            cantidad = r.cantidad;
            costo = r.costo;
            costo2 = r.costo2;
            total = r.total;

            // On a hit, the keys come from the arguments, not from the returned DTO, so the
            // instance holds exactly the keys it was asked for.
            this.registro = registro;
            this.codempresa = codempresa;
            this.codcompra = codcompra;

            codmedida = r.codmedida;
            codalmacen = r.codalmacen;
            codimp = r.codimp;
            porcdescuento = r.porcdescuento;
            tipoorigen = r.tipoorigen;
            nroorigen = r.nroorigen;
            renglonorigen = r.renglonorigen;
            pendiente = r.pendiente;
            tipoBaseGalvefen = r.tipoBaseGalvefen ?? "";
            montoIceGalvefen = r.montoIceGalvefen;
        }

        /// <summary>
        /// Non-blocking twin of the keyed constructor, with the same copy steps and the same
        /// not-found result. Only CreateAsync calls it, after the parameterless constructor has set
        /// the empty-string defaults.
        /// </summary>
        private async Task InitializeFromApiAsync(
            int registro,
            int codcompra,
            int codempresa)
        {
            var r = await ServiceLocator.DetalleCompraImp.Top1Async(registro, codcompra, codempresa).ConfigureAwait(false);
            if (r == null) return;

            codarticulo = r.codarticulo;
            cantidad = r.cantidad;
            costo = r.costo;
            costo2 = r.costo2;
            total = r.total;
            this.registro = registro;
            this.codempresa = codempresa;
            this.codcompra = codcompra;
            codmedida = r.codmedida;
            codalmacen = r.codalmacen;
            codimp = r.codimp;
            porcdescuento = r.porcdescuento;
            tipoorigen = r.tipoorigen;
            nroorigen = r.nroorigen;
            renglonorigen = r.renglonorigen;
            pendiente = r.pendiente;
            tipoBaseGalvefen = r.tipoBaseGalvefen ?? "";
            montoIceGalvefen = r.montoIceGalvefen;
        }

        /// <summary>
        /// Awaitable replacement for the keyed constructor. It returns an instance whether or not a
        /// row was found, and a miss shows as a blank instance with codcompra zero.
        /// </summary>
        public static async Task<DetalleCompraImp> CreateAsync(int registro, int codcompra, int codempresa)
        {
            var instance = new DetalleCompraImp();
            await instance.InitializeFromApiAsync(registro, codcompra, codempresa).ConfigureAwait(false);
            return instance;
        }

        // ---------------------------------------------------------------------
        // MÉTODOS DE INSTANCIA
        // ---------------------------------------------------------------------
        public DataTable ObtenerTodos(int codcompra, int codempresa)
            => ToDtTipado(ServiceLocator.DetalleCompraImp.ObtenerTodosAsync(codcompra, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosPorDUI(string dui, int codempresa)
            => ToDtTipado(ServiceLocator.DetalleCompraImp.ObtenerTodosPorDUIAsync(dui, codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Blocking form of AgregarAsync with the same DTO mapping. GetAwaiter().GetResult()
        /// rethrows the service's original exception rather than an AggregateException.
        /// </summary>
        public void Agregar()
        {
            ServiceLocator.DetalleCompraImp.AgregarAsync(new DetalleCompraImpDto
            {
                codarticulo = codarticulo, cantidad = cantidad, costo = costo, costo2 = costo2, total = total,
                registro = registro, codcompra = codcompra, codempresa = codempresa, codalmacen = codalmacen,
                codmedida = codmedida, codimp = codimp, porcdescuento = porcdescuento,
                tipoorigen = tipoorigen, nroorigen = nroorigen, renglonorigen = renglonorigen,
                pendiente = pendiente, tipoBaseGalvefen = tipoBaseGalvefen ?? "", montoIceGalvefen = montoIceGalvefen
            }).GetAwaiter().GetResult();
        }

        public void Eliminar(int codcompra, int codempresa) =>
            ServiceLocator.DetalleCompraImp.EliminarAsync(codcompra, codempresa).GetAwaiter().GetResult();

        // ---------------------------------------------------------------------
        // HELPERS
        // ---------------------------------------------------------------------
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            // Untyped conversion: every column is object, each cell goes through Unwrap, and null
            // becomes DBNull.Value. The rows are left in the Added state.
            var dt = new DataTable();
            if (dto == null) return dt;
            foreach (var c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var row in dto.Filas)
            {
                var r = dt.NewRow();
                // Row length is clamped to the column count. A 4-cell row in a 3-column table
                // loses its fourth cell, and a 2-cell row leaves the third column at DBNull.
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
            // A null grid gives a table with zero columns, a shape callers must allow for.
            var dt = new DataTable();
            if (src == null) return dt;

            var nCols = src.Columnas.Count;
            var filas = new List<object[]>();
            foreach (var row in src.Filas)
            {
                // Each row is padded or cut to exactly nCols cells. With 3 columns, a 2-cell row
                // leaves vals[2] null and a 4-cell row drops its last cell.
                var vals = new object[nCols];
                for (var i = 0; i < nCols && i < row.Count; i++)
                    vals[i] = Unwrap(row[i]);
                filas.Add(vals);
            }

            for (var i = 0; i < nCols; i++)
            {
                // Only the first non-null cell in row order decides the type. Cells null, "abc", 5
                // give string; 5, "abc" give object; all null give string. A DateTime from Unwrap
                // is not a string, so date columns become object.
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

            // Marks every loaded row Unchanged, so GetChanges on the result returns nothing until
            // a caller edits it.
            dt.AcceptChanges();
            return dt;
        }

        private static object Unwrap(object v)
        {
            // Values that are not a JsonElement pass through untouched.
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.String:
                        var s = je.GetString();
                        // Text in the ISO 8601 form accepted by TryGetDateTime becomes DateTime;
                        // any other text stays a string.
                        return je.TryGetDateTime(out var dt) ? (object)dt : s;
                    case System.Text.Json.JsonValueKind.Number:
                        // Whole numbers become long, e.g. 42. A value like 1.5 fails TryGetInt64
                        // and becomes double. If neither conversion succeeds, the raw number text
                        // is kept.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    // JSON null becomes null, which the table builders store as DBNull.Value.
                    case System.Text.Json.JsonValueKind.Null: return null;
                    // Objects, arrays and any other kind come back as their JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
