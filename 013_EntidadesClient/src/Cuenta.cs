/*
 * Turns account-mapping calls on ServiceLocator.Cuenta, each scoped to one company code, into
 * DataTables or into updates that the caller waits on. Reads take one of two paths. Typed DTO
 * lists are copied into fixed string columns, with nulls turned into empty strings. Generic table
 * DTOs go through GalvefenToDtTipado, which unwraps each cell with GalvefenUnwrap and picks each
 * column's type from the data. Writes only pack their arguments into a request DTO. Each operation
 * comes as an async method that awaits with ConfigureAwait(false) and a sync twin that blocks on
 * the same service call; the class has no fields, so no state links calls and they may run in any
 * order.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>Cuentas contables y configuración de cuentas por defecto.
    /// Fachada cliente: las consultas y actualizaciones de cuentas se resuelven
    /// contra el backend vía <c>ServiceLocator.Cuenta</c>. El resultado de cada
    /// endpoint se devuelve como DataTable.</summary>
    public class Cuenta
    {
        // ---------------------------------------------------------------------
        // Adaptador mínimo de transporte API->DataTable (no es DataTables de negocio).
        // ---------------------------------------------------------------------

        /// <summary>Convierte las filas tabulares genéricas (GALVEFEN) a DataTable SIN perder
        /// el dedupe: reutiliza DataColumnDedupExtensions.AddDedup.</summary>
        private static DataTable GalvefenToDt(GalvefenTablaDto t)
        {
            var dt = new DataTable();
            if (t == null) return dt;
            foreach (var c in t.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in t.Filas)
            {
                var o = new object[t.Columnas.Count];
                for (int i = 0; i < t.Columnas.Count && i < fila.Count; i++)
                    o[i] = GalvefenUnwrap(fila[i]);
                dt.Rows.Add(o);
            }
            dt.AcceptChanges();
            return dt;
        }
        /// <summary>Convierte la fila tabular (GALVEFEN) a DataTable con TIPOS (string+NULL
        /// preservado). Cada columna adopta el tipo del primer valor no-NULL: si es
        /// string => string; si numérica/bool/fecha => object; si todo es NULL => string.
        /// Preserva filas/orden.</summary>
        private static DataTable GalvefenToDtTipado(GalvefenTablaDto t)
        {
            // A null table DTO yields a table with no columns and no rows, not an empty table with
            // the expected schema.
            var dt = new DataTable();
            if (t == null) return dt;
            // ncol comes from the header list, not from the rows: a row shorter than the header
            // leaves its missing cells null (written later as DBNull), and cells past ncol are
            // dropped. Example: header [a, b, c] with row [1, "x"] becomes {1L, "x", null}.
            int ncol = t.Columnas.Count;
            // Rows are buffered first because a column's type can only be chosen after the rows
            // are unwrapped, and the DataTable needs its columns before any row is added.
            var filas = new List<object[]>();
            foreach (var fila in t.Filas)
            {
                var o = new object[ncol];
                for (int i = 0; i < ncol && i < fila.Count; i++)
                {
                    var v = GalvefenUnwrap(fila[i]);
                    // DBNull is mapped back to null so the type scan below can skip empty cells
                    // with a plain null test; the cell turns into DBNull again when the row is
                    // written.
                    o[i] = v is DBNull ? null : v;
                }
                filas.Add(o);
            }
            // Inferir tipo por columna: primer valor no-null.
            for (int ci = 0; ci < ncol; ci++)
            {
                // esString reflects only the first non-null cell of the column and later cells are
                // not inspected. Example: a column holding null, "A", 7 is typed string because
                // "A" comes first, while 7, "A" gives object.
                bool vistoNoNull = false; bool esString = false;
                foreach (var fila in filas)
                {
                    if (fila[ci] == null) continue;
                    vistoNoNull = true;
                    esString = fila[ci] is string;
                    break;
                }
                // A column whose cells are all null, or any column of a table with no rows, is
                // typed string. Date-like strings were already turned into DateTime by
                // GalvefenUnwrap, so such a column is typed object, not string.
                dt.Columns.AddDedup(t.Columnas[ci], esString || !vistoNoNull ? typeof(string) : typeof(object));
            }
            foreach (var fila in filas)
            {
                // Cells are assigned by index, so position, not column name, ties each value to
                // its column.
                var r = dt.NewRow();
                for (int ci = 0; ci < ncol; ci++)
                    r[ci] = fila[ci] ?? (object)DBNull.Value;
                dt.Rows.Add(r);
            }
            // AcceptChanges marks every row Unchanged, so GetChanges or RowState checks by the
            // caller see a freshly loaded table rather than pending inserts.
            dt.AcceptChanges();
            return dt;
        }
        /// <summary>
        /// Maps one incoming cell to a value a DataRow can hold: null becomes DBNull.Value,
        /// JsonElement cells are translated by their kind, and values of any other type pass
        /// through unchanged.
        /// </summary>
        private static object GalvefenUnwrap(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is System.Text.Json.JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case System.Text.Json.JsonValueKind.Null: return DBNull.Value;
                    case System.Text.Json.JsonValueKind.True: return true;
                    case System.Text.Json.JsonValueKind.False: return false;
                    case System.Text.Json.JsonValueKind.Number:
                        // Integers that fit in 64 bits come back as long and all other numbers as
                        // double: 42 gives 42L, while 1.5 or 1e20 give a double, so one column can
                        // hold both longs and doubles.
                        if (je.TryGetInt64(out var l)) return l;
                        return je.GetDouble();
                    case System.Text.Json.JsonValueKind.String:
                        // Any string that TryGetDateTime accepts as an ISO 8601 date is returned
                        // as DateTime, so a text value shaped like a date does not stay text;
                        // other strings are returned as they are, with a null result replaced by
                        // "".
                        if (je.TryGetDateTime(out var dtm)) return dtm;
                        return je.GetString() ?? "";
                    // Objects, arrays and other kinds are kept as their raw JSON text, so nested
                    // data arrives as one string and is not expanded into columns.
                    default: return je.GetRawText() ?? "";
                }
            }
            return v;
        }

        /// <summary>Cuentas por tipo de artículo => 4 columnas.</summary>
        private static DataTable TipoArticuloCuentaToDataTable(List<CuentaTipoArticuloCuentaDto> lista)
        {
            // Schema shared by ObtenerTipoArticuloCuenta and ObtenerTipoArticuloCuentaCompra, sync
            // and async, so all four return the same four string columns in this order.
            var dt = new DataTable();
            dt.Columns.AddDedup("codigo", typeof(string));
            dt.Columns.AddDedup("tipoarticulo", typeof(string));
            dt.Columns.AddDedup("cuenta", typeof(string));
            dt.Columns.AddDedup("NombreCuenta", typeof(string));
            // A null list yields the four-column schema with no rows. Each null field is stored as
            // "", so no cell here is DBNull, and the rows are not accepted, so they keep the Added
            // state.
            if (lista != null)
            {
                foreach (var d in lista)
                    dt.Rows.Add(d.codigo ?? "", d.tipoarticulo ?? "", d.cuenta ?? "", d.NombreCuenta ?? "");
            }
            return dt;
        }

        // ---------------------------------------------------------------------
        // Async
        // ---------------------------------------------------------------------

        public async Task<DataTable> ObtenerTipoArticuloAsync(int codempresa)
        {
            // ConfigureAwait(false) lets the table below be built on whatever thread completes the
            // service call instead of a captured synchronization context.
            var l = await ServiceLocator.Cuenta.ObtenerTipoArticulo(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codigo", typeof(string));
            dt.Columns.AddDedup("tipoarticulo", typeof(string));
            // The DTO properties CtaVta and CtaCompra are exposed under the spaced names "Cta Vta"
            // and "Cta Compra", so code reading this table must use those names;
            // ObtenerTipoArticulo builds the same schema synchronously.
            dt.Columns.AddDedup("Cta Vta", typeof(string));
            dt.Columns.AddDedup("Cta Compra", typeof(string));
            // Rows keep list order, null strings become "", and a null list leaves the four
            // columns with no rows.
            if (l != null) foreach (var d in l) dt.Rows.Add(d.codigo ?? "", d.tipoarticulo ?? "", d.CtaVta ?? "", d.CtaCompra ?? "");
            return dt;
        }
        public async Task<DataTable> ObtenerTipoArticulo_MPAsync(int codempresa)
        {
            // Same pattern as ObtenerTipoArticuloAsync with three columns, a single cuenta column
            // taking the place of the two Cta columns.
            var l = await ServiceLocator.Cuenta.ObtenerTipoArticulo_MP(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codigo", typeof(string));
            dt.Columns.AddDedup("tipoarticulo", typeof(string));
            dt.Columns.AddDedup("cuenta", typeof(string));
            if (l != null) foreach (var d in l) dt.Rows.Add(d.codigo ?? "", d.tipoarticulo ?? "", d.cuenta ?? "");
            return dt;
        }
        public async Task<DataTable> ObtenerTipoArticuloCuentaAsync(int codempresa)
        {
            var l = await ServiceLocator.Cuenta.ObtenerTipoArticuloCuenta(codempresa).ConfigureAwait(false);
            return TipoArticuloCuentaToDataTable(l);
        }
        public async Task<DataTable> ObtenerTipoArticuloCuentaCompraAsync(int codempresa)
        {
            var l = await ServiceLocator.Cuenta.ObtenerTipoArticuloCuentaCompra(codempresa).ConfigureAwait(false);
            return TipoArticuloCuentaToDataTable(l);
        }
        public async Task<DataTable> CuentasAuxiliaresLegacyAsync(int codempresa)
        {
            var l = await ServiceLocator.Cuenta.CuentasAuxiliares(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            // CuentasAuxiliaresLegacyAsync, CuentasAuxiliaresAsync and CuentasAuxiliares build
            // identical three-column tables from the same service call. codempresa is typed int
            // and filled from each DTO, not from the argument, so it shows what the service
            // returned.
            dt.Columns.AddDedup("codAuxiliar", typeof(string));
            dt.Columns.AddDedup("cuenta", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            if (l != null) foreach (var d in l) dt.Rows.Add(d.codAuxiliar ?? "", d.cuenta ?? "", d.codempresa);
            return dt;
        }
        /// <summary>
        /// Each generic read goes through GalvefenToDtTipado, so its column names and types come
        /// from the response and not from this class; a column is string only under that method's
        /// first-value rule.
        /// </summary>
        public async Task<DataTable> ObtenerTodosCuentaBancariaCuentaAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Cuenta.ObtenerTodosCuentaBancariaCuenta(codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodosCajaCuentaAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Cuenta.ObtenerTodosCajaCuenta(codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodosClienteCuentaAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Cuenta.ObtenerTodosClienteCuenta(codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodosDocumentoCuentaAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Cuenta.ObtenerTodosDocumentoCuenta(codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodosConceptosRetencionesCuentaAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Cuenta.ObtenerTodosConceptosRetencionesCuenta(codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodosImpuestoCuentaAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Cuenta.ObtenerTodosImpuestoCuenta(codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodosProveedorCuentaAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Cuenta.ObtenerTodosProveedorCuenta(codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodosTipoAjusteCuentaAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Cuenta.ObtenerTodosTipoAjusteCuenta(codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodosTipoArticuloCuentaAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Cuenta.ObtenerTodosTipoArticuloCuenta(codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerCuentasGeneralesAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Cuenta.ObtenerCuentasGenerales(codempresa).ConfigureAwait(false));
        public async Task<DataTable> CuentasExportacionImportacionAsync(int codempresa)
            => GalvefenToDtTipado(await ServiceLocator.Cuenta.CuentasExportacionImportacion(codempresa).ConfigureAwait(false));
        /// <summary>
        /// Updates copy their arguments into the DTO unchanged, with no null-to-empty conversion or
        /// checks here. The task ends when the service call ends, and any exception it raises
        /// reaches the caller.
        /// </summary>
        public async Task ActualizarBancoCuentaAsync(string codcuenta, string codcuentaactivo1, int codempresa)
            => await ServiceLocator.Cuenta.ActualizarBancoCuenta(new CuentaActualizarBancoDto
            { codcuenta = codcuenta, codcuentaactivo1 = codcuentaactivo1, codempresa = codempresa }).ConfigureAwait(false);
        public async Task ActualizarCajaCuentaAsync(string codcaja, string codcuentaactivo1, int codempresa)
            => await ServiceLocator.Cuenta.ActualizarCajaCuenta(new CuentaActualizarCajaDto
            { codcaja = codcaja, codcuentaactivo1 = codcuentaactivo1, codempresa = codempresa }).ConfigureAwait(false);
        public async Task ActualizarClienteCuentaAsync(string codcliente, string codcuentaactivo1, int codempresa)
            => await ServiceLocator.Cuenta.ActualizarClienteCuenta(new CuentaActualizarClienteDto
            { codcliente = codcliente, codcuentaactivo1 = codcuentaactivo1, codempresa = codempresa }).ConfigureAwait(false);
        /// <summary>
        /// Document types, and retention concepts in the next method, carry four numbered accounts,
        /// codcuenta1 to codcuenta4, each copied into the DTO field of the same name.
        /// </summary>
        public async Task ActualizarDocumentoCuentaAsync(string tipodoc, string codcuenta1, string codcuenta2, string codcuenta3, string codcuenta4, int codempresa)
            => await ServiceLocator.Cuenta.ActualizarDocumentoCuenta(new CuentaActualizarDocumentoDto
            { tipodoc = tipodoc, codcuenta1 = codcuenta1, codcuenta2 = codcuenta2, codcuenta3 = codcuenta3, codcuenta4 = codcuenta4, codempresa = codempresa }).ConfigureAwait(false);
        public async Task ActualizarConceptoRetencionesCuentaAsync(string codconcepto, string codcuenta1, string codcuenta2, string codcuenta3, string codcuenta4, int codempresa)
            => await ServiceLocator.Cuenta.ActualizarConceptoRetencionesCuenta(new CuentaActualizarConceptoDto
            { codconcepto = codconcepto, codcuenta1 = codcuenta1, codcuenta2 = codcuenta2, codcuenta3 = codcuenta3, codcuenta4 = codcuenta4, codempresa = codempresa }).ConfigureAwait(false);
        public async Task ActualizarImpuestoCuentaAsync(string codimp, string codcuentaactivo1, string codcuentapasivo1, int codempresa)
            => await ServiceLocator.Cuenta.ActualizarImpuestoCuenta(new CuentaActualizarImpuestoDto
            { codimp = codimp, codcuentaactivo1 = codcuentaactivo1, codcuentapasivo1 = codcuentapasivo1, codempresa = codempresa }).ConfigureAwait(false);
        /// <summary>
        /// Parameter order here is codcuentapasivo1 before codcuentaactivo1 and codcuentaactivo2,
        /// while ActualizarImpuestoCuentaAsync puts the activo account first, so positional callers
        /// must follow each signature.
        /// </summary>
        public async Task ActualizarProveedorCuentaAsync(string codproveedor, string codcuentapasivo1, string codcuentaactivo1, string codcuentaactivo2, int codempresa)
            => await ServiceLocator.Cuenta.ActualizarProveedorCuenta(new CuentaActualizarProveedorDto
            { codproveedor = codproveedor, codcuentapasivo1 = codcuentapasivo1, codcuentaactivo1 = codcuentaactivo1, codcuentaactivo2 = codcuentaactivo2, codempresa = codempresa }).ConfigureAwait(false);
        public async Task ActualizarTipoAjusteCuentaAsync(string codtipoajuste, string codcuenta1, string codcuenta2, int codempresa)
            => await ServiceLocator.Cuenta.ActualizarTipoAjusteCuenta(new CuentaActualizarTipoAjusteDto
            { codtipoajuste = codtipoajuste, codcuenta1 = codcuenta1, codcuenta2 = codcuenta2, codempresa = codempresa }).ConfigureAwait(false);
        public async Task ActualizarTipoArticuloAsync(string codigo, string tipoarticulo, string codcuentaingreso1, string codcuentainventario, string codcuentacosto, int codempresa)
            => await ServiceLocator.Cuenta.ActualizarTipoArticulo(new CuentaActualizarTipoArticuloDto
            { codigo = codigo, tipoarticulo = tipoarticulo, codcuentaingreso1 = codcuentaingreso1, codcuentainventario = codcuentainventario, codcuentacosto = codcuentacosto, codempresa = codempresa }).ConfigureAwait(false);
        /// <summary>
        /// All ten account strings travel together with codempresa in one DTO, so every call must
        /// supply all of them; a null argument is placed in the DTO as null.
        /// </summary>
        public async Task ActualizarGeneralesAsync(string clientes, string proveedores, string tarjetas, string cheques, string caja, string retir, string retiva, string proveedorExt, string ImportacionTrans, string clientes9, int codempresa)
            => await ServiceLocator.Cuenta.ActualizarGenerales(new CuentaActualizarGeneralesDto
            { clientes = clientes, proveedores = proveedores, tarjetas = tarjetas, cheques = cheques, caja = caja, retir = retir, retiva = retiva, proveedorExt = proveedorExt, ImportacionTrans = ImportacionTrans, clientes9 = clientes9, codempresa = codempresa }).ConfigureAwait(false);

        // ---------------------------
        // Sync wrappers
        // ---------------------------

        public DataTable ObtenerTipoArticulo(int codempresa)
        {
            // The sync reads block the calling thread with GetAwaiter().GetResult() until the
            // service task finishes. Unlike Task.Result, this rethrows a failure as the original
            // exception, not wrapped in an AggregateException.
            var l = ServiceLocator.Cuenta.ObtenerTipoArticulo(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codigo", typeof(string));
            dt.Columns.AddDedup("tipoarticulo", typeof(string));
            // Same spaced column names as ObtenerTipoArticuloAsync, so sync and async callers read
            // one schema.
            dt.Columns.AddDedup("Cta Vta", typeof(string));
            dt.Columns.AddDedup("Cta Compra", typeof(string));
            if (l != null) foreach (var d in l) dt.Rows.Add(d.codigo ?? "", d.tipoarticulo ?? "", d.CtaVta ?? "", d.CtaCompra ?? "");
            return dt;
        }
        public DataTable ObtenerTipoArticulo_MP(int codempresa)
        {
            var l = ServiceLocator.Cuenta.ObtenerTipoArticulo_MP(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codigo", typeof(string));
            dt.Columns.AddDedup("tipoarticulo", typeof(string));
            dt.Columns.AddDedup("cuenta", typeof(string));
            if (l != null) foreach (var d in l) dt.Rows.Add(d.codigo ?? "", d.tipoarticulo ?? "", d.cuenta ?? "");
            return dt;
        }
        public DataTable ObtenerTipoArticuloCuenta(int codempresa)
        {
            var l = ServiceLocator.Cuenta.ObtenerTipoArticuloCuenta(codempresa).GetAwaiter().GetResult();
            return TipoArticuloCuentaToDataTable(l);
        }
        public DataTable ObtenerTipoArticuloCuentaCompra(int codempresa)
        {
            var l = ServiceLocator.Cuenta.ObtenerTipoArticuloCuentaCompra(codempresa).GetAwaiter().GetResult();
            return TipoArticuloCuentaToDataTable(l);
        }
        public DataTable CuentasAuxiliares(int codempresa)
        {
            // Blocking twin of CuentasAuxiliaresAsync, with the same columns and the same per-row
            // codempresa taken from the DTO.
            var l = ServiceLocator.Cuenta.CuentasAuxiliares(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codAuxiliar", typeof(string));
            dt.Columns.AddDedup("cuenta", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            if (l != null) foreach (var d in l) dt.Rows.Add(d.codAuxiliar ?? "", d.cuenta ?? "", d.codempresa);
            return dt;
        }
        public async Task<DataTable> CuentasAuxiliaresAsync(int codempresa)
        {
            var l = await ServiceLocator.Cuenta.CuentasAuxiliares(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codAuxiliar", typeof(string));
            dt.Columns.AddDedup("cuenta", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            if (l != null) foreach (var d in l) dt.Rows.Add(d.codAuxiliar ?? "", d.cuenta ?? "", d.codempresa);
            return dt;
        }

        /// <summary>
        /// Each blocking generic read applies the same GalvefenToDtTipado conversion as its Async
        /// twin, so both return tables of the same shape.
        /// </summary>
        public DataTable ObtenerTodosCuentaBancariaCuenta(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Cuenta.ObtenerTodosCuentaBancariaCuenta(codempresa).GetAwaiter().GetResult());
        public DataTable ObtenerTodosCajaCuenta(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Cuenta.ObtenerTodosCajaCuenta(codempresa).GetAwaiter().GetResult());
        public DataTable ObtenerTodosClienteCuenta(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Cuenta.ObtenerTodosClienteCuenta(codempresa).GetAwaiter().GetResult());
        public DataTable ObtenerTodosDocumentoCuenta(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Cuenta.ObtenerTodosDocumentoCuenta(codempresa).GetAwaiter().GetResult());
        public DataTable ObtenerTodosConceptosRetencionesCuenta(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Cuenta.ObtenerTodosConceptosRetencionesCuenta(codempresa).GetAwaiter().GetResult());
        public DataTable ObtenerTodosImpuestoCuenta(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Cuenta.ObtenerTodosImpuestoCuenta(codempresa).GetAwaiter().GetResult());
        public DataTable ObtenerTodosProveedorCuenta(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Cuenta.ObtenerTodosProveedorCuenta(codempresa).GetAwaiter().GetResult());
        public DataTable ObtenerTodosTipoAjusteCuenta(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Cuenta.ObtenerTodosTipoAjusteCuenta(codempresa).GetAwaiter().GetResult());
        public DataTable ObtenerTodosTipoArticuloCuenta(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Cuenta.ObtenerTodosTipoArticuloCuenta(codempresa).GetAwaiter().GetResult());
        public DataTable ObtenerCuentasGenerales(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Cuenta.ObtenerCuentasGenerales(codempresa).GetAwaiter().GetResult());
        public DataTable CuentasExportacionImportacion(int codempresa)
            => GalvefenToDtTipado(ServiceLocator.Cuenta.CuentasExportacionImportacion(codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// The sync updates block until the service call ends and return nothing, and any exception
        /// from the service comes out here directly.
        /// </summary>
        public void ActualizarBancoCuenta(string codcuenta, string codcuentaactivo1, int codempresa)
            => ServiceLocator.Cuenta.ActualizarBancoCuenta(new CuentaActualizarBancoDto
            { codcuenta = codcuenta, codcuentaactivo1 = codcuentaactivo1, codempresa = codempresa }).GetAwaiter().GetResult();
        public void ActualizarCajaCuenta(string codcaja, string codcuentaactivo1, int codempresa)
            => ServiceLocator.Cuenta.ActualizarCajaCuenta(new CuentaActualizarCajaDto
            { codcaja = codcaja, codcuentaactivo1 = codcuentaactivo1, codempresa = codempresa }).GetAwaiter().GetResult();
        public void ActualizarClienteCuenta(string codcliente, string codcuentaactivo1, int codempresa)
            => ServiceLocator.Cuenta.ActualizarClienteCuenta(new CuentaActualizarClienteDto
            { codcliente = codcliente, codcuentaactivo1 = codcuentaactivo1, codempresa = codempresa }).GetAwaiter().GetResult();
        public void ActualizarDocumentoCuenta(string tipodoc, string codcuenta1, string codcuenta2, string codcuenta3, string codcuenta4, int codempresa)
            => ServiceLocator.Cuenta.ActualizarDocumentoCuenta(new CuentaActualizarDocumentoDto
            { tipodoc = tipodoc, codcuenta1 = codcuenta1, codcuenta2 = codcuenta2, codcuenta3 = codcuenta3, codcuenta4 = codcuenta4, codempresa = codempresa }).GetAwaiter().GetResult();
        public void ActualizarConceptoRetencionesCuenta(string codconcepto, string codcuenta1, string codcuenta2, string codcuenta3, string codcuenta4, int codempresa)
            => ServiceLocator.Cuenta.ActualizarConceptoRetencionesCuenta(new CuentaActualizarConceptoDto
            { codconcepto = codconcepto, codcuenta1 = codcuenta1, codcuenta2 = codcuenta2, codcuenta3 = codcuenta3, codcuenta4 = codcuenta4, codempresa = codempresa }).GetAwaiter().GetResult();
        public void ActualizarImpuestoCuenta(string codimp, string codcuentaactivo1, string codcuentapasivo1, int codempresa)
            => ServiceLocator.Cuenta.ActualizarImpuestoCuenta(new CuentaActualizarImpuestoDto
            { codimp = codimp, codcuentaactivo1 = codcuentaactivo1, codcuentapasivo1 = codcuentapasivo1, codempresa = codempresa }).GetAwaiter().GetResult();
        /// <summary>
        /// Same argument order as the async version: the pasivo account first, then the two activo
        /// accounts.
        /// </summary>
        public void ActualizarProveedorCuenta(string codproveedor, string codcuentapasivo1, string codcuentaactivo1, string codcuentaactivo2, int codempresa)
            => ServiceLocator.Cuenta.ActualizarProveedorCuenta(new CuentaActualizarProveedorDto
            { codproveedor = codproveedor, codcuentapasivo1 = codcuentapasivo1, codcuentaactivo1 = codcuentaactivo1, codcuentaactivo2 = codcuentaactivo2, codempresa = codempresa }).GetAwaiter().GetResult();
        public void ActualizarTipoAjusteCuenta(string codtipoajuste, string codcuenta1, string codcuenta2, int codempresa)
            => ServiceLocator.Cuenta.ActualizarTipoAjusteCuenta(new CuentaActualizarTipoAjusteDto
            { codtipoajuste = codtipoajuste, codcuenta1 = codcuenta1, codcuenta2 = codcuenta2, codempresa = codempresa }).GetAwaiter().GetResult();
        /// <summary>
        /// Unlike the other updates, this one sends both codigo and tipoarticulo, along with the
        /// ingreso, inventario and costo account codes.
        /// </summary>
        public void ActualizarTipoArticulo(string codigo, string tipoarticulo, string codcuentaingreso1, string codcuentainventario, string codcuentacosto, int codempresa)
            => ServiceLocator.Cuenta.ActualizarTipoArticulo(new CuentaActualizarTipoArticuloDto
            { codigo = codigo, tipoarticulo = tipoarticulo, codcuentaingreso1 = codcuentaingreso1, codcuentainventario = codcuentainventario, codcuentacosto = codcuentacosto, codempresa = codempresa }).GetAwaiter().GetResult();
        /// <summary>
        /// Blocking twin of ActualizarGeneralesAsync: the ten string parameters map one-to-one onto
        /// DTO fields of the same name, so the argument order must match the signature exactly.
        /// </summary>
        public void ActualizarGenerales(string clientes, string proveedores, string tarjetas, string cheques, string caja, string retir, string retiva, string proveedorExt, string ImportacionTrans, string clientes9, int codempresa)
            => ServiceLocator.Cuenta.ActualizarGenerales(new CuentaActualizarGeneralesDto
            { clientes = clientes, proveedores = proveedores, tarjetas = tarjetas, cheques = cheques, caja = caja, retir = retir, retiva = retiva, proveedorExt = proveedorExt, ImportacionTrans = ImportacionTrans, clientes9 = clientes9, codempresa = codempresa }).GetAwaiter().GetResult();
    }
}
