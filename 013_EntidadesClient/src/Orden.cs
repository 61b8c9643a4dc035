/*
 * Holds one order record as flat properties and forwards all persistence and queries to
 * ServiceLocator.Orden. Most operations come in two forms: an async one that awaits the service,
 * and a blocking one that waits with GetAwaiter().GetResult(). Records come in through Copy from
 * an OrdenDto and go out through ToDto. Tabular results arrive as GalvefenTablaDto and become
 * DataTable through ToDt, which makes every column object-typed, or ToDtTipado, which picks string
 * or object per column. Both rely on Unwrap to turn JsonElement cells into CLR values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class Orden
    {
        /// <summary>
        /// These properties mirror OrdenDto one to one. Adding or renaming one means updating both
        /// Copy and ToDto, or the value will not travel in that direction.
        /// </summary>
        public int codorden { get; set; }
        public string codproveedor { get; set; }
        public DateTime fecemis { get; set; }
        public DateTime fecvenc { get; set; }
        public DateTime fecharegistro { get; set; }
        public int condpago { get; set; }
        public string nrocontrol { get; set; }
        public string descripcion { get; set; }
        public double porcdescuento { get; set; }
        public double descuento { get; set; }
        public double subtotal { get; set; }
        public double impuesto { get; set; }
        public double impuesto5 { get; set; }
        public double otro { get; set; }
        public double total { get; set; }
        public double saldo { get; set; }
        public string impuestostring { get; set; }
        public string serie { get; set; }
        public string nrodoc { get; set; }
        public int codempresa { get; set; }
        public string status { get; set; }
        public double exento { get; set; }
        public double tarifaiva { get; set; }
        public double tarifaiva5 { get; set; }
        public double ice { get; set; }
        public double irbp { get; set; }
        public string numeroplanillaimp { get; set; }
        public string codsustento { get; set; }
        public string tipodoc { get; set; }
        public string formadepago1 { get; set; }
        public int retencion { get; set; }
        public int GALVEFEN { get; set; }

        public async Task<int> CantRegAsync(int codempresa)
            => await ServiceLocator.Orden.CantRegAsync(codempresa).ConfigureAwait(false);

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
            => ToDtTipado(await ServiceLocator.Orden.ObtenerTodosAsync(codempresa).ConfigureAwait(false));

        /// <summary>
        /// Top2 and IniciaOrden go through ToDt, so every column is object-typed. The listing
        /// methods use ToDtTipado instead.
        /// </summary>
        public async Task<DataTable> Top2Async(int codcompra, int codempresa)
            => ToDt(await ServiceLocator.Orden.Top2Async(codcompra, codempresa).ConfigureAwait(false));

        public async Task<DataTable> IniciaOrdenAsync(int codempresa)
            => ToDt(await ServiceLocator.Orden.IniciaOrdenAsync(codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosGridAsync(int codempresa)
            => ToDtTipado(await ServiceLocator.Orden.ObtenerTodosGridAsync(codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa)
            => ToDtTipado(await ServiceLocator.Orden.ObtenerTodosCriterioAsync(criterio, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosCriterioProvisionAsync(string criterio, int codempresa)
            => ToDtTipado(await ServiceLocator.Orden.ObtenerTodosCriterioProvisionAsync(criterio, codempresa).ConfigureAwait(false));

        public async Task<bool> ExisteRegAsync(int codorden, int codempresa)
            => await ServiceLocator.Orden.ExisteRegAsync(codorden, codempresa).ConfigureAwait(false);

        /// <summary>
        /// ToDto takes a snapshot of the property values at call time; changes made to this
        /// instance afterwards are not sent.
        /// </summary>
        public async Task AgregarAsync()
            => await ServiceLocator.Orden.AgregarAsync(ToDto()).ConfigureAwait(false);

        public async Task ModificarAsync()
            => await ServiceLocator.Orden.ModificarAsync(ToDto()).ConfigureAwait(false);

        public async Task<int> ObtenerNumeroAsync(int codempresa)
            => await ServiceLocator.Orden.ObtenerNumeroAsync(codempresa).ConfigureAwait(false);

        /// <summary>
        /// Calls the same service method as CambiarEstadoOCAsync below, but awaits it here instead
        /// of returning the task.
        /// </summary>
        public async Task CambiarEstadoOCLegacyAsync(string estado, int oc, int codempresa)
            => await ServiceLocator.Orden.CambiarEstadoOCAsync(estado, oc, codempresa).ConfigureAwait(false);

        public async Task EliminarAsync(int codorden, int codempresa)
            => await ServiceLocator.Orden.EliminarAsync(codorden, codempresa).ConfigureAwait(false);

        public async Task AnularOrdenAsync(int codorden, int codempresa)
            => await ServiceLocator.Orden.AnularOrdenAsync(codorden, codempresa).ConfigureAwait(false);

        public async Task ActivarOrdenAsync(int codorden, int codempresa)
            => await ServiceLocator.Orden.ActivarOrdenAsync(codorden, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRequisicionRelacionadoAsync(int codrequisicion, int codempresa)
            => await ServiceLocator.Orden.ExisteRequisicionRelacionadoAsync(codrequisicion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// If the service returns null for the order, the constructor defaults stay in place and
        /// codorden remains 0.
        /// </summary>
        private async Task InitializeFromApiAsync(int codorden, int codempresa)
        {
            var dto = await ServiceLocator.Orden.Top1Async(codorden, codempresa).ConfigureAwait(false);
            if (dto != null) Copy(dto);
        }

        /// <summary>
        /// A constructor cannot await, so loading runs after construction; the result matches
        /// ObtenerAsync.
        /// </summary>
        public static async Task<Orden> CreateAsync(int codorden, int codempresa)
        {
            var instance = new Orden();
            await instance.InitializeFromApiAsync(codorden, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Gives every string property an empty value and every date 1901-01-01. An instance that
        /// was never loaded, or whose lookup found nothing, therefore has no null strings.
        /// </summary>
        public Orden()
        {
            codproveedor = "";
            fecemis = new DateTime(1901, 1, 1);
            fecvenc = new DateTime(1901, 1, 1);
            fecharegistro = new DateTime(1901, 1, 1);
            nrocontrol = "";
            descripcion = "";
            impuestostring = "";
            serie = "";
            nrodoc = "";
            status = "";
            numeroplanillaimp = "";
            codsustento = "";
            tipodoc = "";
            formadepago1 = "";
        }

        public Orden(int codorden, int codempresa) : this()
        {
            // Loads by blocking the calling thread until Top1Async completes. CreateAsync and
            // ObtenerAsync give the same result without blocking.
            var dto = ServiceLocator.Orden.Top1Async(codorden, codempresa).GetAwaiter().GetResult();
            if (dto != null) Copy(dto);
        }

        public static async Task<Orden> ObtenerAsync(int codorden, int codempresa)
        {
            var resultado = new Orden();
            var dto = await ServiceLocator.Orden.Top1Async(codorden, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                resultado.Copy(dto);
            }

            return resultado;
        }

        /// <summary>
        /// Assigns values straight from the DTO with no null checks. A null string in the DTO
        /// replaces the empty-string default set by the constructor.
        /// </summary>
        private void Copy(OrdenDto d)
        {
            codorden = d.codorden;
            codproveedor = d.codproveedor;
            fecemis = d.fecemis;
            fecvenc = d.fecvenc;
            fecharegistro = d.fecharegistro;
            condpago = d.condpago;
            nrocontrol = d.nrocontrol;
            descripcion = d.descripcion;
            porcdescuento = d.porcdescuento;
            descuento = d.descuento;
            subtotal = d.subtotal;
            impuesto = d.impuesto;
            impuesto5 = d.impuesto5;
            otro = d.otro;
            total = d.total;
            saldo = d.saldo;
            impuestostring = d.impuestostring;
            serie = d.serie;
            nrodoc = d.nrodoc;
            codempresa = d.codempresa;
            status = d.status;
            exento = d.exento;
            tarifaiva = d.tarifaiva;
            tarifaiva5 = d.tarifaiva5;
            ice = d.ice;
            irbp = d.irbp;
            numeroplanillaimp = d.numeroplanillaimp;
            codsustento = d.codsustento;
            tipodoc = d.tipodoc;
            formadepago1 = d.formadepago1;
            retencion = d.retencion;
            GALVEFEN = d.GALVEFEN;
        }

        /// <summary>
        /// The blocking methods from here on call the same service methods as the async ones above
        /// and convert the results the same way.
        /// </summary>
        public int CantReg(int codempresa)
            => ServiceLocator.Orden.CantRegAsync(codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(int codempresa)
            => ToDtTipado(ServiceLocator.Orden.ObtenerTodosAsync(codempresa).GetAwaiter().GetResult());

        public DataTable Top2(int codcompra, int codempresa)
            => ToDt(ServiceLocator.Orden.Top2Async(codcompra, codempresa).GetAwaiter().GetResult());

        public DataTable IniciaOrden(int codempresa)
            => ToDt(ServiceLocator.Orden.IniciaOrdenAsync(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosPaginado(int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            // Makes two service calls: one for the requested page and one for the full record
            // count. The page count therefore comes from CantRegAsync, not from the page data.
            var resultado = ServiceLocator.Orden.ObtenerTodosPaginadoAsync(codempresa, paginasolicitada, registrospagina).GetAwaiter().GetResult();
            var dt = ToDtTipado(resultado);
            var total = ServiceLocator.Orden.CantRegAsync(codempresa).GetAwaiter().GetResult();
            // Ceiling division: 25 records at 10 per page gives (25 - 1) / 10 + 1 = 3, and 20
            // records gives 19 / 10 + 1 = 2. With 0 records, -1 / 10 truncates toward zero to 0,
            // so the result is 1. A registrospagina of 0 or less gives 0 and avoids dividing by
            // zero.
            totalpaginas = registrospagina > 0 ? (total - 1) / registrospagina + 1 : 0;
            return dt;
        }

        public DataTable ObtenerTodosPaginado(string strsql, string strsql2, int codempresa, int paginasolicitada, int registrospagina, out int totalpaginas)
        {
            // Passes the caller's two SQL fragments to ObtenerPaginadaLegacy, together with the
            // fixed table name "orden" and the column names "codorden" and "fecemis". totalpaginas
            // is set by that call.
            var api = new BusquedaSeguraApiClient(null);
            var dt = api.ObtenerPaginadaLegacy("orden", strsql, strsql2, "codorden", "fecemis", codempresa, paginasolicitada, registrospagina, out totalpaginas);
            return dt;
        }

        private static DataTable BuildPaginadoBusquedaDt()
        {
            // Columns are matched by position. AppendPaginadoBusqueda supplies values in exactly
            // this order, so adding, removing or reordering a column needs the same change there.
            var dt = new DataTable();
            dt.Columns.AddDedup("codorden", typeof(int));
            dt.Columns.AddDedup("codproveedor", typeof(string));
            dt.Columns.AddDedup("fecemis", typeof(DateTime));
            dt.Columns.AddDedup("fecvenc", typeof(DateTime));
            dt.Columns.AddDedup("condpago", typeof(int));
            dt.Columns.AddDedup("nrocontrol", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("porcdescuento", typeof(double));
            dt.Columns.AddDedup("descuento", typeof(double));
            dt.Columns.AddDedup("subtotal", typeof(double));
            dt.Columns.AddDedup("impuesto", typeof(double));
            dt.Columns.AddDedup("otro", typeof(double));
            dt.Columns.AddDedup("total", typeof(double));
            dt.Columns.AddDedup("saldo", typeof(double));
            dt.Columns.AddDedup("impuestostring", typeof(string));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("nrodoc", typeof(string));
            dt.Columns.AddDedup("status", typeof(string));
            dt.Columns.AddDedup("numeroplanillaimp", typeof(string));
            return dt;
        }

        private static void AppendPaginadoBusqueda(DataTable dt, OrdenDto d)
        {
            // Null strings become "" so the string cells never end up as DBNull. Numbers and dates
            // are passed as they are.
            dt.Rows.Add(
                d.codorden,
                d.codproveedor ?? "",
                d.fecemis,
                d.fecvenc,
                d.condpago,
                d.nrocontrol ?? "",
                d.descripcion ?? "",
                d.porcdescuento,
                d.descuento,
                d.subtotal,
                d.impuesto,
                d.otro,
                d.total,
                d.saldo,
                d.impuestostring ?? "",
                d.codempresa,
                d.nrodoc ?? "",
                d.status ?? "",
                d.numeroplanillaimp ?? "");
        }

        public DataTable ObtenerTodosGrid(int codempresa)
            => ToDtTipado(ServiceLocator.Orden.ObtenerTodosGridAsync(codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
            => ToDtTipado(ServiceLocator.Orden.ObtenerTodosCriterioAsync(criterio, codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosCriterioProvision(string criterio, int codempresa)
            => ToDtTipado(ServiceLocator.Orden.ObtenerTodosCriterioProvisionAsync(criterio, codempresa).GetAwaiter().GetResult());

        public bool ExisteReg(int codorden, int codempresa)
            => ServiceLocator.Orden.ExisteRegAsync(codorden, codempresa).GetAwaiter().GetResult();

        public void Agregar() => ServiceLocator.Orden.AgregarAsync(ToDto()).GetAwaiter().GetResult();

        public void Modificar() => ServiceLocator.Orden.ModificarAsync(ToDto()).GetAwaiter().GetResult();

        public int ObtenerNumero(int codempresa)
            => ServiceLocator.Orden.ObtenerNumeroAsync(codempresa).GetAwaiter().GetResult();

        public void ObtenerPosicion(int codorden, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            // If the service returns null, both pagina and fila come out as 0.
            var r = ServiceLocator.Orden.ObtenerPosicionAsync(codorden, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = r?.Pagina ?? 0;
            fila = r?.Fila ?? 0;
        }

        public void CambiarEstadoOC(string estado, int oc, int codempresa)
            => ServiceLocator.Orden.CambiarEstadoOCAsync(estado, oc, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Returns the service task directly, with no async state machine and no ConfigureAwait.
        /// </summary>
        public System.Threading.Tasks.Task CambiarEstadoOCAsync(string estado, int oc, int codempresa)
            => ServiceLocator.Orden.CambiarEstadoOCAsync(estado, oc, codempresa);

        public void Eliminar(int codorden, int codempresa)
            => ServiceLocator.Orden.EliminarAsync(codorden, codempresa).GetAwaiter().GetResult();

        public void AnularOrden(int codorden, int codempresa)
            => ServiceLocator.Orden.AnularOrdenAsync(codorden, codempresa).GetAwaiter().GetResult();

        public void ActivarOrden(int codorden, int codempresa)
            => ServiceLocator.Orden.ActivarOrdenAsync(codorden, codempresa).GetAwaiter().GetResult();

        public bool ExisteRequisicionRelacionado(int codrequisicion, int codempresa)
            => ServiceLocator.Orden.ExisteRequisicionRelacionadoAsync(codrequisicion, codempresa).GetAwaiter().GetResult();

        private OrdenDto ToDto()
        {
            return new OrdenDto
            {
                codorden = codorden,
                codproveedor = codproveedor,
                fecemis = fecemis,
                fecvenc = fecvenc,
                fecharegistro = fecharegistro,
                condpago = condpago,
                nrocontrol = nrocontrol,
                descripcion = descripcion,
                porcdescuento = porcdescuento,
                descuento = descuento,
                subtotal = subtotal,
                impuesto = impuesto,
                impuesto5 = impuesto5,
                otro = otro,
                total = total,
                saldo = saldo,
                impuestostring = impuestostring,
                serie = serie,
                nrodoc = nrodoc,
                codempresa = codempresa,
                status = status,
                exento = exento,
                tarifaiva = tarifaiva,
                tarifaiva5 = tarifaiva5,
                ice = ice,
                irbp = irbp,
                numeroplanillaimp = numeroplanillaimp,
                codsustento = codsustento,
                tipodoc = tipodoc,
                formadepago1 = formadepago1,
                retencion = retencion,
                GALVEFEN = GALVEFEN
            };
        }

        /// <summary>
        /// A null DTO gives an empty table with no columns. Every column is object-typed, so each
        /// cell keeps the CLR type Unwrap produced. Unlike ToDtTipado, this method never calls
        /// AcceptChanges, so the rows stay in the Added state.
        /// </summary>
        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null)
            {
                return dt;
            }

            foreach (var c in dto.Columnas)
            {
                dt.Columns.AddDedup(c, typeof(object));
            }

            foreach (var fila in dto.Filas)
            {
                var row = dt.NewRow();
                // Copies by position, up to the shorter of the row length and the column count.
                // Extra cells are dropped, and cells a short row lacks keep the column default of
                // DBNull.
                for (var i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                {
                    row[i] = Unwrap(fila[i]) ?? DBNull.Value;
                }

                dt.Rows.Add(row);
            }

            return dt;
        }

        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            // Works in two passes. First it unwraps every row into an array sized to the column
            // count; short rows are padded with null and extra cells are dropped. Then it picks
            // each column's type from the first non-null value found scanning down the rows. A
            // null source gives an empty table.
            var dt = new DataTable();
            if (src == null) return dt;
            int n = src.Columnas.Count;
            var filas = new List<object[]>();
            foreach (var f in src.Filas)
            {
                var arr = new object[n];
                for (int i = 0; i < n && i < f.Count; i++) arr[i] = Unwrap(f[i]);
                filas.Add(arr);
            }
            for (int c = 0; c < n; c++)
            {
                bool hasValue = false, isStr = false;
                foreach (var r in filas)
                {
                    // Only the first non-null value decides the type; later rows in the same
                    // column are not checked.
                    if (r[c] != null)
                    {
                        hasValue = true;
                        isStr = r[c] is string;
                        break;
                    }
                }

                // A column is string when its first value is a string or when it holds no values
                // at all; otherwise it is object. For example, [null, "A1"] gives string, [null,
                // 42L] gives object and [null, null] gives string. Unwrap turns date-like strings
                // into DateTime, so a date column becomes object.
                dt.Columns.AddDedup(src.Columnas[c], isStr || !hasValue ? typeof(string) : typeof(object));
            }
            foreach (var arr in filas)
            {
                var row = dt.NewRow();
                for (int c = 0; c < n; c++) row[c] = arr[c] ?? DBNull.Value;
                dt.Rows.Add(row);
            }

            // Marks every row Unchanged, so the returned table has no pending changes.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Only JsonElement values are converted; any other value, including null, is returned as
        /// it is.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v == null) return null;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        var s = je.GetString();
                        // A string that TryGetDateTime accepts, in ISO 8601 form, becomes a
                        // DateTime; any other string is kept as text.
                        return je.TryGetDateTime(out var d) ? (object)d : s;
                    case JsonValueKind.Number:
                        // Integers that fit in Int64 become long, so 42 gives 42L. Other numbers,
                        // such as 3.5, become double. A number that neither method accepts falls
                        // back to its raw JSON text.
                        return je.TryGetInt64(out var l) ? (object)l : (je.TryGetDouble(out var db) ? (object)db : je.GetRawText());
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return null;
                    // Objects, arrays and any other kinds are returned as their raw JSON text.
                    default: return je.GetRawText();
                }
            }

            return v;
        }


    }
}
