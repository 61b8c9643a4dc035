/*
 * Client-side requisition entity. Its properties hold one record, and each operation goes to
 * ServiceLocator.Requisicion; most operations exist both as an async method and as a blocking
 * method that waits on the same service task. Records are loaded by code or by nrocontrol through
 * the constructors or CreateAsync, which copy the returned DTO into the properties via Copy.
 * Agregar and Modificar go the other way and send a ToDto snapshot of the current properties.
 * Methods that return tables receive a GalvefenTablaDto and turn it into a DataTable through
 * ToDtTipado, which runs every cell through Unwrap so JSON elements become CLR values before
 * column types are chosen.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http.Json;
using System.Text.Json;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class Requisicion
    {
        /// <summary>
        /// The async members pass their arguments straight to the service and use
        /// ConfigureAwait(false), so they do not resume on the caller's synchronization context;
        /// results come back exactly as the service returns them.
        /// </summary>
        public async System.Threading.Tasks.Task<int> CantRegAsync(int codempresa)
            => await ServiceLocator.Requisicion.CantRegAsync(codempresa).ConfigureAwait(false);
        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosAsync(int codempresa)
            => ToDtTipado(await ServiceLocator.Requisicion.ObtenerTodosAsync(codempresa).ConfigureAwait(false));
        public async System.Threading.Tasks.Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa)
            => ToDtTipado(await ServiceLocator.Requisicion.ObtenerTodosCriterioAsync(criterio, codempresa).ConfigureAwait(false));
        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(int codrequisicion, int codempresa)
            => await ServiceLocator.Requisicion.ExisteRegAsync(codrequisicion, codempresa).ConfigureAwait(false);
        /// <summary>
        /// Overload keyed by nrocontrol; it maps to ExisteRegByNrocontrolAsync rather than
        /// ExisteRegAsync.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> ExisteRegAsync(string nrocontrol, int codempresa)
            => await ServiceLocator.Requisicion.ExisteRegByNrocontrolAsync(nrocontrol, codempresa).ConfigureAwait(false);
        /// <summary>
        /// ToDto runs before the first await, so the DTO sent reflects the properties at the moment
        /// of the call; changes made to this instance afterwards are not included.
        /// </summary>
        public async System.Threading.Tasks.Task AgregarAsync()
            => await ServiceLocator.Requisicion.AgregarAsync(ToDto()).ConfigureAwait(false);
        public async System.Threading.Tasks.Task<int> ObtenerNumeroAsync(int codempresa)
            => await ServiceLocator.Requisicion.ObtenerNumeroAsync(codempresa).ConfigureAwait(false);
        public async System.Threading.Tasks.Task ModificarAsync()
            => await ServiceLocator.Requisicion.ModificarAsync(ToDto()).ConfigureAwait(false);
        public async System.Threading.Tasks.Task EliminarAsync(int codrequisicion, int codempresa)
            => await ServiceLocator.Requisicion.EliminarAsync(codrequisicion, codempresa).ConfigureAwait(false);
        public async System.Threading.Tasks.Task AnularRequisicionAsync(int codrequisicion, int codempresa)
            => await ServiceLocator.Requisicion.AnularRequisicionAsync(codrequisicion, codempresa).ConfigureAwait(false);
        public async System.Threading.Tasks.Task ProcesarRequisicionAsync(int codrequisicion, int codempresa)
            => await ServiceLocator.Requisicion.ProcesarRequisicionAsync(codrequisicion, codempresa).ConfigureAwait(false);
        public async System.Threading.Tasks.Task<bool> ExisteCompraRelacionadoAsync(int codcompra, int codempresa)
            => await ServiceLocator.Requisicion.ExisteCompraRelacionadoAsync(codcompra, codempresa).ConfigureAwait(false);
        public async System.Threading.Tasks.Task<bool> ExisteOrdenRelacionadoAsync(int codorden, int codempresa)
            => await ServiceLocator.Requisicion.ExisteOrdenRelacionadoAsync(codorden, codempresa).ConfigureAwait(false);
        public async System.Threading.Tasks.Task<int> ObtenerUltimoNumeroAsync(int codempresa)
            => await ServiceLocator.Requisicion.ObtenerUltimoNumeroAsync(codempresa).ConfigureAwait(false);
        /// <summary>
        /// A null result leaves the constructor defaults in place, so an unknown code produces an
        /// instance with codrequisicion 0 and empty strings rather than failing here.
        /// </summary>
        private async System.Threading.Tasks.Task InitializeFromApiAsync1(int codrequisicion, int codempresa)
        {
            var res = await ServiceLocator.Requisicion.Top1ByCodigoAsync(codrequisicion, codempresa).ConfigureAwait(false);
            if (res != null) Copy(res);
        }
        /// <summary>
        /// Async counterpart of the (codrequisicion, codempresa) constructor. A constructor cannot
        /// await, so this builds the default instance first and then fills it.
        /// </summary>
        public static async System.Threading.Tasks.Task<Requisicion> CreateAsync(int codrequisicion, int codempresa)
        {
            var inst = new Requisicion();
            await inst.InitializeFromApiAsync1(codrequisicion, codempresa).ConfigureAwait(false);
            return inst;
        }
        private async System.Threading.Tasks.Task InitializeFromApiAsync2(string nrocontrol, int codempresa)
        {
            var res = await ServiceLocator.Requisicion.Top1ByNrocontrolAsync(nrocontrol, codempresa).ConfigureAwait(false);
            if (res != null) Copy(res);
        }
        /// <summary>
        /// Same pattern as the code-based CreateAsync, but the lookup is by nrocontrol through
        /// Top1ByNrocontrolAsync.
        /// </summary>
        public static async System.Threading.Tasks.Task<Requisicion> CreateAsync(string nrocontrol, int codempresa)
        {
            var inst = new Requisicion();
            await inst.InitializeFromApiAsync2(nrocontrol, codempresa).ConfigureAwait(false);
            return inst;
        }
        /// <summary>
        /// These properties mirror RequisicionDto one to one. Copy and ToDto each list them by
        /// hand, so a new field must be added in both places or it is lost in one direction.
        /// </summary>
        public int codrequisicion { get; set; }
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
        public double tarifaiva { get; set; }
        public string numeroplanillaimp { get; set; }
        /// <summary>
        /// Starting values for every record are empty strings, dates at 1901-01-01 and zero for the
        /// numeric properties; these are what callers see when a lookup returns nothing.
        /// </summary>
        public Requisicion()
        {
            codproveedor = ""; fecemis = new DateTime(1901,1,1); fecvenc = new DateTime(1901,1,1);
            nrocontrol = ""; descripcion = ""; impuestostring = ""; nrodoc = "";
            status = ""; numeroplanillaimp = "";
        }
        /// <summary>
        /// Blocking load by code. It chains to the parameterless constructor first so the defaults
        /// exist if the service returns null, then waits with GetAwaiter().GetResult(), which
        /// rethrows the service's own exception rather than an AggregateException.
        /// </summary>
        public Requisicion(int codrequisicion, int codempresa) : this()
        {
            var res = ServiceLocator.Requisicion.Top1ByCodigoAsync(codrequisicion, codempresa).GetAwaiter().GetResult();
            if (res != null) Copy(res);
        }
        public Requisicion(string nrocontrol, int codempresa) : this()
        {
            var res = ServiceLocator.Requisicion.Top1ByNrocontrolAsync(nrocontrol, codempresa).GetAwaiter().GetResult();
            if (res != null) Copy(res);
        }
        /// <summary>
        /// Overwrites all 21 properties from the DTO, codempresa included. Strings are taken as
        /// they come, so a null in the DTO replaces the empty default.
        /// </summary>
        private void Copy(RequisicionDto d)
        {
            this.codrequisicion = d.codrequisicion;
            this.codproveedor = d.codproveedor;
            this.fecemis = d.fecemis;
            this.fecvenc = d.fecvenc;
            this.condpago = d.condpago;
            this.nrocontrol = d.nrocontrol;
            this.descripcion = d.descripcion;
            this.porcdescuento = d.porcdescuento;
            this.descuento = d.descuento;
            this.subtotal = d.subtotal;
            this.impuesto = d.impuesto;
            this.otro = d.otro;
            this.total = d.total;
            this.saldo = d.saldo;
            this.impuestostring = d.impuestostring;
            this.nrodoc = d.nrodoc;
            this.codempresa = d.codempresa;
            this.status = d.status;
            this.exento = d.exento;
            this.tarifaiva = d.tarifaiva;
            this.numeroplanillaimp = d.numeroplanillaimp;
        }
        /// <summary>
        /// Blocking wrappers wait on the same service task as their async twins, holding the
        /// calling thread until it completes.
        /// </summary>
        public int CantReg(int codempresa)
            => ServiceLocator.Requisicion.CantRegAsync(codempresa).GetAwaiter().GetResult();
        public DataTable ObtenerTodos(int codempresa)
            => ToDtTipado(ServiceLocator.Requisicion.ObtenerTodosAsync(codempresa).GetAwaiter().GetResult());
        /// <summary>
        /// Fetches the requested page and the total record count in two separate service calls,
        /// then derives the page count locally.
        /// </summary>
        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            var dt    = ToDtTipado(ServiceLocator.Requisicion.ObtenerTodosPaginadoAsync(codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult());
            var count = ServiceLocator.Requisicion.CantRegAsync(codempresa).GetAwaiter().GetResult();
            // Ceiling division: 25 records at 10 per page gives ((25 - 1) / 10) + 1 = 3. Integer
            // division truncates toward zero, so 0 records gives 1 page, and a page size of zero
            // or less gives 0 pages.
            totalpaginas = registrospagina > 0 ? ((count - 1) / registrospagina) + 1 : 0;
            return dt;
        }
        /// <summary>
        /// Search overload: the service returns the page together with its page count, so no
        /// separate count call is made here.
        /// </summary>
        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            var res = ServiceLocator.Requisicion.ObtenerTodosPaginadoBusquedaAsync(strsql, strsql2, codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult();
            // A null result yields 0 pages and, through ToDtTipado, an empty table with no
            // columns.
            totalpaginas = res?.TotalPaginas ?? 0;
            return ToDtTipado(res?.Tabla);
        }
        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
            => ToDtTipado(ServiceLocator.Requisicion.ObtenerTodosCriterioAsync(criterio, codempresa).GetAwaiter().GetResult());
        public bool ExisteReg(int codrequisicion, int codempresa)
            => ServiceLocator.Requisicion.ExisteRegAsync(codrequisicion, codempresa).GetAwaiter().GetResult();
        public bool ExisteReg(string nrocontrol, int codempresa)
            => ServiceLocator.Requisicion.ExisteRegByNrocontrolAsync(nrocontrol, codempresa).GetAwaiter().GetResult();
        public void Agregar()
            => ServiceLocator.Requisicion.AgregarAsync(ToDto()).GetAwaiter().GetResult();
        public int ObtenerNumero(int codempresa)
            => ServiceLocator.Requisicion.ObtenerNumeroAsync(codempresa).GetAwaiter().GetResult();
        /// <summary>
        /// Asks the service where a record falls for the given page size; a null answer gives page
        /// 0 and row 0.
        /// </summary>
        public void ObtenerPosicion(int codrequisicion, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var res = ServiceLocator.Requisicion.ObtenerPosicionAsync(codrequisicion, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = res?.Pagina ?? 0;
            fila   = res?.Fila ?? 0;
        }
        public void Modificar()
            => ServiceLocator.Requisicion.ModificarAsync(ToDto()).GetAwaiter().GetResult();
        public void Eliminar(int codrequisicion, int codempresa)
            => ServiceLocator.Requisicion.EliminarAsync(codrequisicion, codempresa).GetAwaiter().GetResult();
        public void AnularRequisicion(int codrequisicion, int codempresa)
            => ServiceLocator.Requisicion.AnularRequisicionAsync(codrequisicion, codempresa).GetAwaiter().GetResult();
        public void ProcesarRequisicion(int codrequisicion, int codempresa)
            => ServiceLocator.Requisicion.ProcesarRequisicionAsync(codrequisicion, codempresa).GetAwaiter().GetResult();
        public bool ExisteCompraRelacionado(int codcompra, int codempresa)
            => ServiceLocator.Requisicion.ExisteCompraRelacionadoAsync(codcompra, codempresa).GetAwaiter().GetResult();
        public bool ExisteOrdenRelacionado(int codorden, int codempresa)
            => ServiceLocator.Requisicion.ExisteOrdenRelacionadoAsync(codorden, codempresa).GetAwaiter().GetResult();
        public int ObtenerUltimoNumero(int codempresa)
            => ServiceLocator.Requisicion.ObtenerUltimoNumeroAsync(codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Builds the DTO sent by Agregar and Modificar; values are copied as they stand, null
        /// strings included.
        /// </summary>
        private RequisicionDto ToDto() => new RequisicionDto
        {
            codrequisicion = codrequisicion, codproveedor = codproveedor, fecemis = fecemis,
            fecvenc = fecvenc, condpago = condpago, nrocontrol = nrocontrol, descripcion = descripcion,
            porcdescuento = porcdescuento, descuento = descuento, subtotal = subtotal, impuesto = impuesto,
            otro = otro, total = total, saldo = saldo, impuestostring = impuestostring, nrodoc = nrodoc,
            codempresa = codempresa, status = status, exento = exento, tarifaiva = tarifaiva,
            numeroplanillaimp = numeroplanillaimp
        };

        // Convierte el GalvefenTablaDto a DataTable sin tipado por columna.
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            // A null table gives an empty DataTable with no columns.
            if (dto == null) return dt;
            foreach (var c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in dto.Filas)
            {
                var nr = dt.NewRow();
                // The index is bounded by both the row length and the column count, so short rows
                // leave trailing cells unset and extra values are dropped.
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    nr[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(nr);
            }
            return dt;
        }

        // Convierte el GalvefenTablaDto a DataTable. Cada columna queda como string
        // si su primer valor no nulo es texto o si no tiene valores; en otro
        // caso queda como object.
        private static DataTable ToDtTipado(Contracts.Dtos.GalvefenTablaDto src)
        {
            var dt = new DataTable();
            if (src == null) return dt;

            // The column count comes from Columnas, so values beyond it in a row are dropped and a
            // short row leaves its trailing slots null.
            int ncols = src.Columnas.Count;
            // Rows are unwrapped and buffered first because a column's type must be fixed before
            // the column is added, and choosing it can require looking past several rows.
            var rows = new List<object[]>();
            foreach (var fila in src.Filas)
            {
                var vals = new object[ncols];
                for (int i = 0; i < ncols && i < fila.Count; i++) vals[i] = Unwrap(fila[i]);
                rows.Add(vals);
            }

            // Inferencia de tipo por columna
            for (int c = 0; c < ncols; c++)
            {
                bool encontro = false;
                bool esString = false;
                // Only the first non-null value decides. A column [null, 5, "x"] first hits a long
                // and becomes object; [null, "x", 5] becomes string.
                foreach (var vals in rows)
                {
                    var v = vals[c];
                    if (v == null) continue;
                    encontro = true;
                    esString = v is string;
                    break;
                }
                // Because Unwrap turns ISO dates into DateTime, a date column ends up typed
                // object, not string.
                Type t = esString || !encontro ? typeof(string) : typeof(object);
                dt.Columns.AddDedup(src.Columnas[c], t);
            }

            foreach (var vals in rows)
            {
                var nr = dt.NewRow();
                for (int c = 0; c < ncols; c++)
                    nr[c] = vals[c] ?? (object)DBNull.Value;
                dt.Rows.Add(nr);
            }
            // AcceptChanges moves the new rows from Added to Unchanged, so the table starts with
            // no pending changes.
            dt.AcceptChanges();
            return dt;
        }

        // Destapa un JsonElement (devuelto por el API como `object`) al tipo nativo.
        private static object Unwrap(object v)
        {
            // Null stays null; both callers turn it into DBNull afterwards.
            if (v == null) return null;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    // Date detection follows the ISO 8601 forms TryGetDateTime accepts, so any
                    // other text, a control number for instance, stays a string.
                    case JsonValueKind.String:
                        var s = je.GetString();
                        // Si es una fecha la devolvemos como DateTime
                        if (je.TryGetDateTime(out var dt)) return dt;
                        return s;
                    case JsonValueKind.Number:
                        // Integers come back as long, so 5 stays 5 rather than 5.0. A value of
                        // 12.5 fails TryGetInt64 and returns as the double 12.5; when neither
                        // fits, the raw JSON text is returned.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case JsonValueKind.True:  return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null:  return null;
                    // Arrays, objects and any other kind come back as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            // Values that are not a JsonElement are returned unchanged.
            return v;
        }
    }
}
