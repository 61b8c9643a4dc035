/*
 * Client-side reception record whose properties mirror RecepcionDto and whose methods forward to
 * ServiceLocator.Recepcion. Each operation comes both as an awaited async method and as a
 * synchronous one that blocks on GetAwaiter().GetResult(). Agregar and Modificar send the current
 * property values through ToDto, while CreateAsync or the two-argument constructor fill them from
 * Top1Async through Copy. Tabular replies become DataTable through ToDtTipado or ToDt, with JSON
 * values converted by Unwrap.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class Recepcion
    {
        public async Task<int> CantRegAsync(int codempresa) =>
            await ServiceLocator.Recepcion.CantRegAsync(codempresa).ConfigureAwait(false);
        public async Task<DataTable> ObtenerTodosAsync(int codempresa) =>
            ToDtTipado(await ServiceLocator.Recepcion.ObtenerTodosAsync(codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa) =>
            ToDtTipado(await ServiceLocator.Recepcion.ObtenerTodosCriterioAsync(criterio, codempresa).ConfigureAwait(false));
        public async Task<DataTable> ObtenerTodosCriterio2Async(string criterio, int codempresa) =>
            ToDtTipado(await ServiceLocator.Recepcion.ObtenerTodosCriterio2Async(criterio, codempresa).ConfigureAwait(false));
        public async Task<bool> ExisteOrdenRelacionadoAsync(int codorden, int codempresa) =>
            await ServiceLocator.Recepcion.ExisteOrdenRelacionadoAsync(codorden, codempresa).ConfigureAwait(false);
        public async Task<bool> ExisteRequisicionRelacionadoAsync(int codrequisicion, int codempresa) =>
            await ServiceLocator.Recepcion.ExisteRequisicionRelacionadoAsync(codrequisicion, codempresa).ConfigureAwait(false);
        public async Task<bool> ExisteRegAsync(int codrecepcion, int codempresa) =>
            await ServiceLocator.Recepcion.ExisteRegAsync(codrecepcion, codempresa).ConfigureAwait(false);
        public async Task AgregarAsync() =>
            await ServiceLocator.Recepcion.AgregarAsync(ToDto()).ConfigureAwait(false);
        public async Task<int> ObtenerNumeroAsync(int codempresa) =>
            await ServiceLocator.Recepcion.ObtenerNumeroAsync(codempresa).ConfigureAwait(false);
        public async Task ModificarAsync() =>
            await ServiceLocator.Recepcion.ModificarAsync(ToDto()).ConfigureAwait(false);
        public async Task EliminarAsync(int codrecepcion, int codempresa) =>
            await ServiceLocator.Recepcion.EliminarAsync(codrecepcion, codempresa).ConfigureAwait(false);
        public async Task AnularRecepcionAsync(int codrecepcion, int codempresa) =>
            await ServiceLocator.Recepcion.AnularRecepcionAsync(codrecepcion, codempresa).ConfigureAwait(false);
        /// <summary>
        /// If Top1Async returns null, the instance keeps its constructor defaults and no error is
        /// raised.
        /// </summary>
        private async Task InitializeFromApiAsync1(int codrecepcion, int codempresa)
        {
            var d = await ServiceLocator.Recepcion.Top1Async(codrecepcion, codempresa).ConfigureAwait(false);
            if (d != null) Copy(d);
        }

        /// <summary>
        /// Async counterpart of the two-argument constructor, loading the record without blocking.
        /// </summary>
        public static async Task<Recepcion> CreateAsync(int codrecepcion, int codempresa)
        {
            var instance = new Recepcion();
            await instance.InitializeFromApiAsync1(codrecepcion, codempresa).ConfigureAwait(false);
            return instance;
        }
        public int codrecepcion { get; set; }
        public string codproveedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public string nrodoc { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public double exento { get; set; }
        public string numeroplanillaimp { get; set; }

        /// <summary>
        /// Strings start empty and both dates start at 1 January 1901, so an instance that was
        /// never loaded has no null strings.
        /// </summary>
        public Recepcion()
        {
            codproveedor = "";
            fecemis = new DateTime(1901, 1, 1);
            fecvenc = new DateTime(1901, 1, 1);
            nrocontrol = "";
            descripcion = "";
            impuestostring = "";
            nrodoc = "";
            status = "";
            numeroplanillaimp = "";
        }

        /// <summary>
        /// Blocks the calling thread until Top1Async completes; a missing record leaves the
        /// defaults in place.
        /// </summary>
        public Recepcion(int codrecepcion, int codempresa) : this()
        {
            var d = ServiceLocator.Recepcion.Top1Async(codrecepcion, codempresa).GetAwaiter().GetResult();
            if (d != null) Copy(d);
        }

        /// <summary>
        /// Copies every field as received, so a null string in the DTO replaces the empty default.
        /// </summary>
        private void Copy(RecepcionDto d)
        {
            codrecepcion = d.codrecepcion; codproveedor = d.codproveedor; fecemis = d.fecemis;
            fecvenc = d.fecvenc; condpago = d.condpago; nrocontrol = d.nrocontrol;
            descripcion = d.descripcion; porcdescuento = d.porcdescuento; descuento = d.descuento;
            subtotal = d.subtotal; impuesto = d.impuesto; otro = d.otro; total = d.total;
            saldo = d.saldo; impuestostring = d.impuestostring; nrodoc = d.nrodoc;
            codempresa = d.codempresa; status = d.status; exento = d.exento;
            numeroplanillaimp = d.numeroplanillaimp;
        }

        public int CantReg(int codempresa) =>
            ServiceLocator.Recepcion.CantRegAsync(codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(int codempresa) =>
            ToDtTipado(ServiceLocator.Recepcion.ObtenerTodosAsync(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosCriterio(string criterio, int codempresa) =>
            ToDtTipado(ServiceLocator.Recepcion.ObtenerTodosCriterioAsync(criterio, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosCriterio2(string criterio, int codempresa) =>
            ToDtTipado(ServiceLocator.Recepcion.ObtenerTodosCriterio2Async(criterio, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            var dt = ToDtTipado(ServiceLocator.Recepcion
                .ObtenerTodosPaginadoAsync(codempresa, paginasolicitada, registrospagina)
                .GetAwaiter().GetResult());
            // El total de páginas se calcula con la cuenta total de filas.
            int reg = ServiceLocator.Recepcion.CantRegAsync(codempresa).GetAwaiter().GetResult();
            // Ceiling division over a separate CantRegAsync call: 25 rows at 10 per page give
            // (24/10)+1 = 3, while 0 rows give (-1/10)+1 = 1 because integer division truncates
            // toward zero; a page size of 0 or less gives 0.
            totalpaginas = registrospagina > 0 ? ((reg - 1) / registrospagina) + 1 : 0;
            return dt;
        }

        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa,
            int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            var r = ServiceLocator.Recepcion
                .ObtenerTodosPaginadoBusquedaAsync(strsql, strsql2, codempresa, paginasolicitada, registrospagina)
                .GetAwaiter().GetResult();
            // A null reply gives 0 pages and an empty table; this overload builds an untyped table
            // with ToDt.
            totalpaginas = r?.TotalPaginas ?? 0;
            return ToDt(r?.Tabla);
        }

        public bool ExisteOrdenRelacionado(int codorden, int codempresa) =>
            ServiceLocator.Recepcion.ExisteOrdenRelacionadoAsync(codorden, codempresa).GetAwaiter().GetResult();

        public bool ExisteRequisicionRelacionado(int codrequisicion, int codempresa) =>
            ServiceLocator.Recepcion.ExisteRequisicionRelacionadoAsync(codrequisicion, codempresa).GetAwaiter().GetResult();

        public bool ExisteReg(int codrecepcion, int codempresa) =>
            ServiceLocator.Recepcion.ExisteRegAsync(codrecepcion, codempresa).GetAwaiter().GetResult();

        public void Agregar() =>
            ServiceLocator.Recepcion.AgregarAsync(ToDto()).GetAwaiter().GetResult();

        public int ObtenerNumero(int codempresa) =>
            ServiceLocator.Recepcion.ObtenerNumeroAsync(codempresa).GetAwaiter().GetResult();

        public void ObtenerPosicion(int codrecepcion, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var r = ServiceLocator.Recepcion
                .ObtenerPosicionAsync(codrecepcion, codempresa, registrospagina
                ).GetAwaiter().GetResult();
            // A null reply yields page 0 and row 0.
            pagina = r?.Pagina ?? 0;
            fila = r?.Fila ?? 0;
        }

        public void Modificar() =>
            ServiceLocator.Recepcion.ModificarAsync(ToDto()).GetAwaiter().GetResult();

        public void Eliminar(int codrecepcion, int codempresa) =>
            ServiceLocator.Recepcion.EliminarAsync(codrecepcion, codempresa).GetAwaiter().GetResult();

        public void AnularRecepcion(int codrecepcion, int codempresa) =>
            ServiceLocator.Recepcion.AnularRecepcionAsync(codrecepcion, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Field-for-field inverse of Copy, so Agregar and Modificar send exactly the current
        /// property values.
        /// </summary>
        private RecepcionDto ToDto() => new RecepcionDto
        {
            codrecepcion = codrecepcion, codproveedor = codproveedor, fecemis = fecemis,
            fecvenc = fecvenc, condpago = condpago, nrocontrol = nrocontrol,
            descripcion = descripcion, porcdescuento = porcdescuento, descuento = descuento,
            subtotal = subtotal, impuesto = impuesto, otro = otro, total = total,
            saldo = saldo, impuestostring = impuestostring, nrodoc = nrodoc,
            codempresa = codempresa, status = status, exento = exento,
            numeroplanillaimp = numeroplanillaimp
        };

        /// <summary>
        /// Every column is typed object; cells beyond the column count are ignored, missing cells
        /// stay DBNull, and a null dto gives a table with no columns.
        /// </summary>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            foreach (var c in dto.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in dto.Filas)
            {
                var r = dt.NewRow();
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    r[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(r);
            }
            return dt;
        }

        /// <summary>
        /// Unwraps all rows first, then types each column from its first non-null value: string
        /// when that value is a string or the column is entirely null, otherwise object. For
        /// example, a column whose first non-null value is 42, unwrapped as a long, becomes object
        /// even if later values are strings. Short rows are padded with DBNull.
        /// </summary>
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            if (src == null) return dt;
            int n = src.Columnas.Count;
            var filas = new List<object[]>();
            foreach (var fila in src.Filas)
            {
                var vals = new object[n];
                for (int i = 0; i < n && i < fila.Count; i++) vals[i] = Unwrap(fila[i]);
                filas.Add(vals);
            }
            for (int i = 0; i < n; i++)
            {
                bool any = false, anyStr = false;
                foreach (var vals in filas)
                {
                    if (vals[i] == null) continue;
                    any = true; anyStr = vals[i] is string; break;
                }
                dt.Columns.AddDedup(src.Columnas[i], anyStr || !any ? typeof(string) : typeof(object));
            }
            foreach (var vals in filas)
            {
                var r = dt.NewRow();
                for (int i = 0; i < n; i++) r[i] = vals[i] ?? DBNull.Value;
                dt.Rows.Add(r);
            }
            // Marks the loaded rows as unchanged, so GetChanges does not report them as added.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Turns System.Text.Json elements into plain CLR values; any other value passes through
        /// unchanged.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            if (v is JsonElement e)
            {
                switch (e.ValueKind)
                {
                    case JsonValueKind.String:
                        string s = e.GetString();
                        // Strings that parse as a JSON date become DateTime, so date columns hold
                        // DateTime values and end up typed object in ToDtTipado.
                        if (e.TryGetDateTime(out var dtv)) return dtv;
                        return s;
                    case JsonValueKind.Number:
                        // Integral numbers become long and others double; if neither fits, the raw
                        // text is kept.
                        if (e.TryGetInt64(out var l)) return l;
                        if (e.TryGetDouble(out var dbl)) return dbl;
                        return e.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return null;
                    // Objects and arrays stay as their raw JSON text.
                    default: return e.GetRawText();
                }
            }
            return v;
        }
    }
}
