/*
 * Wraps the remote requisition-detail service behind a client class, forwarding each operation to
 * ServiceLocator.DetalleRequisicion. List queries come back as typed DTO rows that are copied into
 * DataTables with fixed column schemas. The replenishment query instead returns its own column
 * names and rows of JSON values, which Unwrap turns into plain CLR values. The instance properties
 * hold one detail line: CreateAsync or the three-key constructor fill them from the service, and
 * Agregar or Modificar send them back. Every operation has an async form and a blocking twin with
 * the same behaviour.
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
    /// Holds one requisition detail line in its properties and also offers stateless list and
    /// lookup calls that take their keys as arguments instead of using those properties.
    /// </summary>
    public class DetalleRequisicion
    {
        /// <summary>
        /// Passes the arguments straight through and returns the service's count unchanged;
        /// ConfigureAwait(false) keeps the continuation off any captured synchronization context.
        /// </summary>
        public async Task<int> CantRegAsync(int codrequisicion, int codempresa) =>
            await ServiceLocator.DetalleRequisicion.CantRegAsync(codrequisicion, codempresa).ConfigureAwait(false);

        public async Task<DataTable> ObtenerTodosAsync(int codrequisicion, int codempresa)
        {
            var rows = await ServiceLocator.DetalleRequisicion.ObtenerTodosAsync(codrequisicion, codempresa).ConfigureAwait(false);
            // The schema is built before the null check, so callers always get the same sixteen
            // columns even when no rows come back.
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("costo", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("tipoorigen", typeof(string));
            dt.Columns.AddDedup("nroorigen", typeof(int));
            dt.Columns.AddDedup("renglonorigen", typeof(int));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("costoiva", typeof(decimal));
            dt.Columns.AddDedup("totaliva", typeof(decimal));
            if (rows == null) rows = new List<DetalleRequisicionListaDto>();
            // Rows.Add maps values by position, so this argument order must match the AddDedup
            // calls above; moving a column in one place without the other puts values under the
            // wrong column or fails type conversion.
            foreach (var r in rows)
                dt.Rows.Add(r.codarticulo, r.nombrearticulo, r.codalmacen, r.codimp, (decimal)r.porcdescuento, r.codmedida,
                    (decimal)r.cantidad, (decimal)r.costo, (decimal)r.total, r.tipoorigen, r.nroorigen, r.renglonorigen, (decimal)r.pendiente, r.registro,
                    (decimal)r.costoiva, (decimal)r.totaliva);
            return dt;
        }

        /// <summary>
        /// Same pattern as ObtenerTodosAsync but with the second list shape, which carries stock
        /// figures and supplier data instead of origin fields.
        /// </summary>
        public async Task<DataTable> ObtenerTodos2Async(int codrequisicion, int codempresa)
        {
            var rows = await ServiceLocator.DetalleRequisicion.ObtenerTodos2Async(codrequisicion, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("estado", typeof(string));
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("costo1", typeof(decimal));
            dt.Columns.AddDedup("stockactual", typeof(decimal));
            dt.Columns.AddDedup("stockventa", typeof(decimal));
            dt.Columns.AddDedup("stockcompra", typeof(decimal));
            dt.Columns.AddDedup("Factor", typeof(decimal));
            dt.Columns.AddDedup("Standard", typeof(decimal));
            dt.Columns.AddDedup("stockcomprome", typeof(decimal));
            dt.Columns.AddDedup("codigopedido", typeof(string));
            dt.Columns.AddDedup("proveedor_", typeof(string));
            // A null response becomes an empty list, so the method returns an empty table with the
            // full fifteen-column schema rather than throwing.
            if (rows == null) rows = new List<DetalleRequisicionLista2Dto>();
            foreach (var r in rows)
                dt.Rows.Add(r.estado, r.codarticulo, r.nombre, r.codmedida, (decimal)r.cantidad, r.codimp, (decimal)r.costo1, (decimal)r.stockactual,
                    (decimal)r.stockventa, (decimal)r.stockcompra, (decimal)r.Factor, (decimal)r.Standard, (decimal)r.stockcomprome, r.codigopedido, r.proveedor_);
            return dt;
        }

        /// <summary>
        /// Unlike the other list methods, the columns are not fixed here: the table takes whatever
        /// names arrive in result.Columnas and fills each row positionally.
        /// </summary>
        public async Task<DataTable> ObtenerReposiscionAsync(int codempresa, string codproveedor, int tipodecosto)
        {
            var result = await ServiceLocator.DetalleRequisicion
                .ObtenerReposicionAsync(codempresa, codproveedor, tipodecosto).ConfigureAwait(false);
            var dt = new DataTable();
            // A null response gives a table with no columns at all, not an empty table with a
            // schema, so callers must not assume any column exists.
            if (result == null) return dt;
            foreach (var col in result.Columnas) dt.Columns.Add(col);
            foreach (var row in result.Filas)
            {
                // Each row array is sized to the column count so Rows.Add always gets one slot per
                // column.
                var arr = new object[result.Columnas.Count];
                // Copies only as many cells as both the row and the column list allow. With 3
                // columns, a row of 2 leaves the third slot null, and a row of 5 has its last 2
                // cells dropped.
                for (int i = 0; i < arr.Length && i < row.Count; i++) arr[i] = Unwrap(row[i]);
                dt.Rows.Add(arr);
            }
            return dt;
        }

        /// <summary>
        /// Converts one cell from the replenishment response into a value a DataRow can hold. The
        /// cells may arrive as JsonElement when deserialized into object, and these would otherwise
        /// be stored as opaque wrapper objects.
        /// </summary>
        private static object Unwrap(object v)
        {
            // A missing cell is stored as DBNull so the DataRow reads as a database null.
            if (v == null) return DBNull.Value;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        var s = je.GetString();
                        // Date parsing is tried first, so a string in ISO 8601 form becomes a
                        // DateTime and any other text stays a string. A null string falls back to
                        // DBNull.
                        return je.TryGetDateTime(out var dt) ? (object)dt : s ?? (object)DBNull.Value;
                    case JsonValueKind.Number:
                        // Whole numbers that fit in 64 bits become long: 12 gives 12L, while 12.5
                        // fails here and becomes the double 12.5 on the next line.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        // Only reached when the number fits neither long nor double, so the
                        // literal JSON text is kept rather than losing the value.
                        return je.GetRawText();
                    case JsonValueKind.True:  return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null:  return DBNull.Value;
                    // Objects, arrays and any other kind are kept as their raw JSON text.
                    default:                  return je.GetRawText();
                }
            }
            // Values that are not JsonElement pass through unchanged.
            return v;
        }

        /// <summary>
        /// Returns the twelve-column lookup view of the lines of one requisition, with registro
        /// first and a numeric seleccion column.
        /// </summary>
        public async Task<DataTable> ObtenerTodosParaBuscarAsync(int codrequisicion, int codempresa)
        {
            var rows = await ServiceLocator.DetalleRequisicion.ObtenerTodosParaBuscarAsync(codrequisicion, codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("seleccion", typeof(decimal));
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("costo", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            if (rows == null) rows = new List<DetalleRequisicionParaBuscarDto>();
            foreach (var r in rows)
                dt.Rows.Add(r.registro, (decimal)r.seleccion, r.codarticulo, r.nombrearticulo, r.codalmacen, r.codimp,
                    (decimal)r.porcdescuento, r.codmedida, (decimal)r.cantidad, (decimal)r.costo, (decimal)r.total, (decimal)r.pendiente);
            return dt;
        }

        public async Task<bool> ExisteRegAsync(int registro, string codrequisicion, int codempresa)
        {
            // The requisition key comes in as text. Empty, null or non-numeric input such as "abc"
            // silently becomes 0 and is still sent, rather than raising an error.
            if (!int.TryParse(codrequisicion, out var cod)) cod = 0;
            return await ServiceLocator.DetalleRequisicion.ExisteRegAsync(registro, cod, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the insert payload entirely from the current property values, so all properties,
        /// including the three keys, must be set before calling.
        /// </summary>
        public async Task AgregarAsync()
        {
            var dto = new DetalleRequisicionAgregarInputDto
            {
                codarticulo = codarticulo,
                cantidad = cantidad,
                costo = costo,
                total = total,
                registro = registro,
                codrequisicion = codrequisicion,
                codempresa = codempresa,
                codalmacen = codalmacen,
                codmedida = codmedida,
                codimp = codimp,
                porcdescuento = porcdescuento,
                tipoorigen = tipoorigen,
                nroorigen = nroorigen,
                renglonorigen = renglonorigen,
                pendiente = pendiente,
                costoiva = costoiva,
                totaliva = totaliva,
            };
            await ServiceLocator.DetalleRequisicion.AgregarAsync(dto).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends exactly the same payload shape as AgregarAsync, built from the same properties;
        /// only the service call differs.
        /// </summary>
        public async Task ModificarAsync()
        {
            var dto = new DetalleRequisicionAgregarInputDto
            {
                codarticulo = codarticulo,
                cantidad = cantidad,
                costo = costo,
                total = total,
                registro = registro,
                codrequisicion = codrequisicion,
                codempresa = codempresa,
                codalmacen = codalmacen,
                codmedida = codmedida,
                codimp = codimp,
                porcdescuento = porcdescuento,
                tipoorigen = tipoorigen,
                nroorigen = nroorigen,
                renglonorigen = renglonorigen,
                pendiente = pendiente,
                costoiva = costoiva,
                totaliva = totaliva,
            };
            await ServiceLocator.DetalleRequisicion.ModificarAsync(dto).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses only its arguments, not the instance properties, so it can be called on any
        /// instance.
        /// </summary>
        public async Task EliminarAsync(int codrequisicion, int codempresa) =>
            await ServiceLocator.DetalleRequisicion.EliminarAsync(codrequisicion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Loads one line by its three keys into this instance. On a hit, the keys are copied from
        /// the arguments rather than from the returned DTO.
        /// </summary>
        private async Task InitializeFromApiAsync1(int registro, int codrequisicion, int codempresa)
        {
            var dto = await ServiceLocator.DetalleRequisicion.Top1Async(registro, codrequisicion, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                codarticulo = dto.codarticulo;
                cantidad = dto.cantidad;
                costo = dto.costo;
                total = dto.total;
                porcdescuento = dto.porcdescuento;
                this.registro = registro;
                this.codempresa = codempresa;
                this.codrequisicion = codrequisicion;
                codmedida = dto.codmedida;
                codalmacen = dto.codalmacen;
                codimp = dto.codimp;
                tipoorigen = dto.tipoorigen;
                nroorigen = dto.nroorigen;
                renglonorigen = dto.renglonorigen;
                pendiente = dto.pendiente;
                costoiva = dto.costoiva;
                totaliva = dto.totaliva;
            }
            else
            {
                // On a miss, strings become empty and numbers zero, including the three keys, so a
                // later Agregar or Modificar on this instance would send zero keys. costoiva and
                // totaliva are not touched in this branch.
                codarticulo = "";
                cantidad = 0;
                costo = 0;
                total = 0;
                porcdescuento = 0;
                this.registro = 0;
                this.codempresa = 0;
                this.codrequisicion = 0;
                codmedida = "";
                codalmacen = "";
                codimp = "";
                tipoorigen = "";
                nroorigen = 0;
                renglonorigen = 0;
                pendiente = 0;
            }
        }

        /// <summary>
        /// Async factory used because a constructor cannot await; it returns the instance after the
        /// lookup completes, whether or not the line was found.
        /// </summary>
        public static async Task<DetalleRequisicion> CreateAsync(int registro, int codrequisicion, int codempresa)
        {
            var instance = new DetalleRequisicion();
            await instance.InitializeFromApiAsync1(registro, codrequisicion, codempresa).ConfigureAwait(false);
            return instance;
        }

        public string codarticulo { get; set; }
        public double cantidad { get; set; }
        public double costo { get; set; }
        public double total { get; set; }
        public int registro { get; set; }
        public int codrequisicion { get; set; }
        public string codmedida { get; set; }
        public string codalmacen { get; set; }
        public string codimp { get; set; }
        public double porcdescuento { get; set; }
        public int codempresa { get; set; }
        public string tipoorigen { get; set; }
        public int nroorigen { get; set; }
        public int renglonorigen { get; set; }
        public double pendiente { get; set; }
        public double costoiva { get; set; }
        public double totaliva { get; set; }

        /// <summary>
        /// Leaves every property at its default (null strings, zero numbers) for callers that fill
        /// the line by hand before Agregar.
        /// </summary>
        public DetalleRequisicion()
        {
        }

        /// <summary>
        /// Blocking counterpart of CreateAsync that waits on Top1Async inside the constructor.
        /// GetAwaiter().GetResult() rethrows the service's own exception rather than wrapping it in
        /// an AggregateException.
        /// </summary>
        public DetalleRequisicion(int registro, int codrequisicion, int codempresa)
        {
            var dto = ServiceLocator.DetalleRequisicion.Top1Async(registro, codrequisicion, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                codarticulo = dto.codarticulo;
                cantidad = dto.cantidad;
                costo = dto.costo;
                total = dto.total;
                porcdescuento = dto.porcdescuento;
                this.registro = registro;
                this.codempresa = codempresa;
                this.codrequisicion = codrequisicion;
                codmedida = dto.codmedida;
                codalmacen = dto.codalmacen;
                codimp = dto.codimp;
                tipoorigen = dto.tipoorigen;
                nroorigen = dto.nroorigen;
                renglonorigen = dto.renglonorigen;
                pendiente = dto.pendiente;
                costoiva = dto.costoiva;
                totaliva = dto.totaliva;
                // The early return skips the reset block below, which applies only when no line
                // was found.
                return;
            }
            // Same miss handling as InitializeFromApiAsync1: keys reset to 0, and costoiva and
            // totaliva left at their defaults.
            codarticulo = "";
            cantidad = 0;
            costo = 0;
            total = 0;
            porcdescuento = 0;
            this.registro = 0;
            this.codempresa = 0;
            this.codrequisicion = 0;
            codmedida = "";
            codalmacen = "";
            codimp = "";
            tipoorigen = "";
            nroorigen = 0;
            renglonorigen = 0;
            pendiente = 0;
        }

        /// <summary>
        /// Blocking form of CantRegAsync; it holds the calling thread until the service answers.
        /// </summary>
        public int CantReg(int codrequisicion, int codempresa) =>
            ServiceLocator.DetalleRequisicion.CantRegAsync(codrequisicion, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking form of ObtenerTodosAsync, with the same sixteen columns in the same order.
        /// </summary>
        public DataTable ObtenerTodos(int codrequisicion, int codempresa)
        {
            var rows = ServiceLocator.DetalleRequisicion.ObtenerTodosAsync(codrequisicion, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("costo", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("tipoorigen", typeof(string));
            dt.Columns.AddDedup("nroorigen", typeof(int));
            dt.Columns.AddDedup("renglonorigen", typeof(int));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("costoiva", typeof(decimal));
            dt.Columns.AddDedup("totaliva", typeof(decimal));
            if (rows == null) rows = new List<DetalleRequisicionListaDto>();
            foreach (var r in rows)
                dt.Rows.Add(r.codarticulo, r.nombrearticulo, r.codalmacen, r.codimp, (decimal)r.porcdescuento, r.codmedida,
                    (decimal)r.cantidad, (decimal)r.costo, (decimal)r.total, r.tipoorigen, r.nroorigen, r.renglonorigen, (decimal)r.pendiente, r.registro,
                    (decimal)r.costoiva, (decimal)r.totaliva);
            return dt;
        }

        /// <summary>
        /// Blocking form of ObtenerTodos2Async; the column order must stay aligned with the
        /// Rows.Add arguments below.
        /// </summary>
        public DataTable ObtenerTodos2(int codrequisicion, int codempresa)
        {
            var rows = ServiceLocator.DetalleRequisicion.ObtenerTodos2Async(codrequisicion, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("estado", typeof(string));
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("costo1", typeof(decimal));
            dt.Columns.AddDedup("stockactual", typeof(decimal));
            dt.Columns.AddDedup("stockventa", typeof(decimal));
            dt.Columns.AddDedup("stockcompra", typeof(decimal));
            dt.Columns.AddDedup("Factor", typeof(decimal));
            dt.Columns.AddDedup("Standard", typeof(decimal));
            dt.Columns.AddDedup("stockcomprome", typeof(decimal));
            dt.Columns.AddDedup("codigopedido", typeof(string));
            dt.Columns.AddDedup("proveedor_", typeof(string));
            if (rows == null) rows = new List<DetalleRequisicionLista2Dto>();
            foreach (var r in rows)
                dt.Rows.Add(r.estado, r.codarticulo, r.nombre, r.codmedida, (decimal)r.cantidad, r.codimp, (decimal)r.costo1, (decimal)r.stockactual,
                    (decimal)r.stockventa, (decimal)r.stockcompra, (decimal)r.Factor, (decimal)r.Standard, (decimal)r.stockcomprome, r.codigopedido, r.proveedor_);
            return dt;
        }

        /// <summary>
        /// Blocking form of ObtenerReposiscionAsync. It shares Unwrap, so cells convert the same
        /// way in both forms.
        /// </summary>
        public DataTable ObtenerReposiscion(int codempresa, string codproveedor, int tipodecosto)
        {
            var result = ServiceLocator.DetalleRequisicion
                .ObtenerReposicionAsync(codempresa, codproveedor, tipodecosto).GetAwaiter().GetResult();
            var dt = new DataTable();
            // As in the async form, a null result yields a table with no columns.
            if (result == null) return dt;
            foreach (var col in result.Columnas) dt.Columns.Add(col);
            foreach (var row in result.Filas)
            {
                var arr = new object[result.Columnas.Count];
                for (int i = 0; i < arr.Length && i < row.Count; i++) arr[i] = Unwrap(row[i]);
                dt.Rows.Add(arr);
            }
            return dt;
        }

        /// <summary>
        /// Blocking form of ObtenerTodosParaBuscarAsync; it returns an empty twelve-column table
        /// when the service returns null.
        /// </summary>
        public DataTable ObtenerTodosParaBuscar(int codrequisicion, int codempresa)
        {
            var rows = ServiceLocator.DetalleRequisicion.ObtenerTodosParaBuscarAsync(codrequisicion, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("seleccion", typeof(decimal));
            dt.Columns.AddDedup("codarticulo", typeof(string));
            dt.Columns.AddDedup("nombrearticulo", typeof(string));
            dt.Columns.AddDedup("codalmacen", typeof(string));
            dt.Columns.AddDedup("codimp", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(decimal));
            dt.Columns.AddDedup("codmedida", typeof(string));
            dt.Columns.AddDedup("cantidad", typeof(decimal));
            dt.Columns.AddDedup("costo", typeof(decimal));
            dt.Columns.AddDedup("total", typeof(decimal));
            dt.Columns.AddDedup("pendiente", typeof(decimal));
            if (rows == null) rows = new List<DetalleRequisicionParaBuscarDto>();
            foreach (var r in rows)
                dt.Rows.Add(r.registro, (decimal)r.seleccion, r.codarticulo, r.nombrearticulo, r.codalmacen, r.codimp,
                    (decimal)r.porcdescuento, r.codmedida, (decimal)r.cantidad, (decimal)r.costo, (decimal)r.total, (decimal)r.pendiente);
            return dt;
        }

        /// <summary>
        /// Blocking form of ExisteRegAsync, returning the service's answer unchanged.
        /// </summary>
        public bool ExisteReg(int registro, string codrequisicion, int codempresa)
        {
            // As in the async form, unparseable text becomes 0 instead of throwing.
            if (!int.TryParse(codrequisicion, out var cod)) cod = 0;
            return ServiceLocator.DetalleRequisicion.ExisteRegAsync(registro, cod, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking insert from the current properties, with the same payload as AgregarAsync.
        /// </summary>
        public void Agregar()
        {
            var dto = new DetalleRequisicionAgregarInputDto
            {
                codarticulo = codarticulo,
                cantidad = cantidad,
                costo = costo,
                total = total,
                registro = registro,
                codrequisicion = codrequisicion,
                codempresa = codempresa,
                codalmacen = codalmacen,
                codmedida = codmedida,
                codimp = codimp,
                porcdescuento = porcdescuento,
                tipoorigen = tipoorigen,
                nroorigen = nroorigen,
                renglonorigen = renglonorigen,
                pendiente = pendiente,
                costoiva = costoiva,
                totaliva = totaliva,
            };
            ServiceLocator.DetalleRequisicion.AgregarAsync(dto).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking update whose payload is identical to Agregar's, so the same keys must already
        /// be set.
        /// </summary>
        public void Modificar()
        {
            var dto = new DetalleRequisicionAgregarInputDto
            {
                codarticulo = codarticulo,
                cantidad = cantidad,
                costo = costo,
                total = total,
                registro = registro,
                codrequisicion = codrequisicion,
                codempresa = codempresa,
                codalmacen = codalmacen,
                codmedida = codmedida,
                codimp = codimp,
                porcdescuento = porcdescuento,
                tipoorigen = tipoorigen,
                nroorigen = nroorigen,
                renglonorigen = renglonorigen,
                pendiente = pendiente,
                costoiva = costoiva,
                totaliva = totaliva,
            };
            ServiceLocator.DetalleRequisicion.ModificarAsync(dto).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking form of EliminarAsync; it takes its keys from the arguments, not from the
        /// instance.
        /// </summary>
        public void Eliminar(int codrequisicion, int codempresa) =>
            ServiceLocator.DetalleRequisicion.EliminarAsync(codrequisicion, codempresa).GetAwaiter().GetResult();
    }
}
