/*
 * Exposes one retention record and its related service calls as a plain object over an
 * IRetencioncService. Each call comes in two forms: an async form that awaits the service with
 * ConfigureAwait(false), and a sync form that blocks on the same task with
 * GetAwaiter().GetResult(). Table-shaped replies go through TablaToDt, which builds an untyped
 * DataTable and uses Unwrap to turn JsonElement cells into plain CLR values. The public properties
 * hold a single record. CreateAsync or the two-argument constructor load it through Top1, and
 * Agregar or Modificar send it back through ToAgregarDto or ToModificarDto. Every instance shares
 * the one static Api service.
 */
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Holds one record in its properties, and also serves as a gateway for calls that take their
    /// keys as arguments and ignore the loaded record.
    /// </summary>
    public class Retencionc
    {
        /// <summary>
        /// Backing store for Api. It stays null until Api is first read or assigned, and because it
        /// is static it is shared by every instance.
        /// </summary>
        private static IRetencioncService _api;
        public async Task<int> CantRegAsync(int codempresa) => await Api.CantReg(codempresa).ConfigureAwait(false);

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
            => TablaToDt(await Api.ObtenerTodos(codempresa).ConfigureAwait(false));

        /// <summary>
        /// A null clave is sent as an empty string, so the service never receives null here. The
        /// other string parameters in this class follow the same rule.
        /// </summary>
        public async Task<DataTable> ExisteRegistroAsync(string clave, int codempresa)
            => TablaToDt(await Api.ExisteRegistro(clave ?? "", codempresa).ConfigureAwait(false));

        /// <summary>
        /// Returns a fixed-schema table holding at most one row, which is built from the typed Top1
        /// reply rather than through TablaToDt.
        /// </summary>
        public async Task<DataTable> Top1Async(int retencion, int codempresa)
        {
            // The columns are declared before the call so callers get the same twelve typed
            // columns even when nothing is found. The schema has no fecha or codempresa column,
            // and its date column is filled from fechadoccliente.
            var dt = new DataTable();
            dt.Columns.AddDedup("codRetencion", typeof(int));
            dt.Columns.AddDedup("codcliente", typeof(string));
            dt.Columns.AddDedup("fechadoccliente", typeof(DateTime));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("nrodoccliente", typeof(string));
            dt.Columns.AddDedup("nroautorizacion", typeof(string));
            dt.Columns.AddDedup("tipodocaso", typeof(string));
            dt.Columns.AddDedup("numerodocaso", typeof(int));
            dt.Columns.AddDedup("total", typeof(double));
            dt.Columns.AddDedup("codcobro", typeof(int));
            dt.Columns.AddDedup("status", typeof(string));
            dt.Columns.AddDedup("codtipo", typeof(string));

            var d = await Api.Top1(retencion, codempresa).ConfigureAwait(false);
            // A null reply or Top1Found being false leaves the table with its columns but zero
            // rows, so callers must check Rows.Count.
            if (d != null && d.Top1Found)
            {
                // Rows.Add maps values by position, so this argument order must match the column
                // order above. Null strings are stored as empty strings.
                dt.Rows.Add(
                    d.codRetencion,
                    d.codcliente ?? "",
                    d.fechadoccliente,
                    d.descripcion ?? "",
                    d.nrodoccliente ?? "",
                    d.nroautorizacion ?? "",
                    d.tipodocaso ?? "",
                    d.numerodocaso,
                    d.total,
                    d.codcobro,
                    d.status ?? "",
                    d.codtipo ?? "");
            }

            // Marks the row as Unchanged, so change tracking on the returned table starts with
            // nothing pending.
            dt.AcceptChanges();
            return dt;
        }

        public async Task<DataTable> ObtenerTodosCriterioAsync(string criterio, int codempresa)
            => TablaToDt(await Api.ObtenerTodosCriterio(criterio ?? "", codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerTodosPaginadoAsync(int codempresa)
            => TablaToDt(await Api.ObtenerTodosPaginado(codempresa).ConfigureAwait(false));

        public async Task<bool> ExisteRegAsync(int codRetencion, int codempresa)
            => await Api.ExisteReg(codRetencion, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegPagoRelacionadoAsync(int codcobro, int codempresa)
            => await Api.ExisteRegPagoRelacionado(codcobro, codempresa).ConfigureAwait(false);

        public async Task<int> ObtenerNumeroAsync(string tipodoc, int codempresa)
            => await Api.ObtenerNumero(tipodoc ?? "", codempresa).ConfigureAwait(false);

        public async Task<DataTable> RetencionAsync(int codempresa, int codfactura)
            => TablaToDt(await Api.Retencion(codempresa, codfactura).ConfigureAwait(false));

        public async Task<DataTable> Retencion_ANUAsync(int codempresa, int codfactura)
            => TablaToDt(await Api.Retencion_ANU(codempresa, codfactura).ConfigureAwait(false));

        public async Task<int> RetencionEnCajaAsync(int codfactura, int codempresa)
            => await Api.RetencionEnCaja(codfactura, codempresa).ConfigureAwait(false);

        public async Task<int> RetencionEnCaja2Async(int codRetencion, int codempresa)
            => await Api.RetencionEnCaja2(codRetencion, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteDetalleCobroAsync(int codcobro, string tipodoc, int numero, int codempresa)
            => await Api.ExisteDetalleCobro(codcobro, tipodoc ?? "", numero, codempresa).ConfigureAwait(false);

        public async Task<int> ObtenerCantidadDetallesCobroAsync(int codcobro, int codempresa)
            => await Api.ObtenerCantidadDetallesCobro(codcobro, codempresa).ConfigureAwait(false);

        public async Task<int> ObtenerSiguienteRegistroDetalleCobroAsync(int codcobro, int codempresa)
            => await Api.ObtenerSiguienteRegistroDetalleCobro(codcobro, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Sends whatever the properties hold at call time, so they must be filled first. The
        /// status property is not part of the DTO and is not sent.
        /// </summary>
        public async Task AgregarAsync()
            => await Api.Agregar(ToAgregarDto()).ConfigureAwait(false);

        public async Task ModificarAsync()
            => await Api.Modificar(ToModificarDto()).ConfigureAwait(false);

        public async Task EliminarAsync(int codRetencion, int codempresa)
            => await Api.Eliminar(codRetencion, codempresa).ConfigureAwait(false);

        public async Task AnularRislrccAsync(int codRetencion, int codempresa)
            => await Api.AnularRislrcc(codRetencion, codempresa).ConfigureAwait(false);

        public async Task AnularRetencioncc_RevertirAsync(int codRetencion, int codempresa)
            => await Api.AnularRetencioncc_Revertir(codRetencion, codempresa).ConfigureAwait(false);

        public async Task AnularRetencionCcIntegradoAsync(int codRetencion, int codempresa)
            => await Api.AnularRetencionCcIntegrado(codRetencion, codempresa).ConfigureAwait(false);

        /// <summary>
        /// Fills this instance from Top1 for CreateAsync, the awaitable counterpart of the
        /// two-argument constructor, which repeats the same steps synchronously.
        /// </summary>
        private async Task InitializeFromApiAsync1(int codRetencion, int codempresa)
        {
            // A non-positive key skips the service call and leaves the construction defaults in
            // place, so fecha stays DateTime.MinValue rather than the sentinel set below.
            if (codRetencion <= 0 || codempresa <= 0) return;

            var d = await Api.Top1(codRetencion, codempresa).ConfigureAwait(false);
            if (d != null && d.Top1Found)
            {
                CopyFrom(d);
                return;
            }

            // On a miss, every field is reset, including codempresa, even though a nonzero value
            // was passed in. A failed load therefore shows codRetencion and codempresa both as 0.
            this.codRetencion = 0;
            this.codcliente = "";
            // The day and month are both 01, so the culture's day/month order does not change the
            // parsed value.
            this.fecha = Convert.ToDateTime("01/01/1901");
            this.descripcion = "";
            this.nroautorizacion = "";
            this.tipodocaso = "";
            this.numerodocaso = 0;
            this.codcobro = 0;
            this.codempresa = 0;
            this.total = 0;
            this.nrodoccliente = "";
            this.fechadoccliente = Convert.ToDateTime("01/01/1901");
            this.status = "";
            this.codtipo = "";
        }

        /// <summary>
        /// Constructors cannot await, so this factory creates an empty instance and then awaits the
        /// load before handing it out.
        /// </summary>
        public static async Task<Retencionc> CreateAsync(int codRetencion, int codempresa)
        {
            var instance = new Retencionc();
            await instance.InitializeFromApiAsync1(codRetencion, codempresa).ConfigureAwait(false);
            return instance;
        }

        /// <summary>
        /// Assigning this replaces the service for every instance and for both the sync and async
        /// forms of each call.
        /// </summary>
        public static IRetencioncService Api
        {
            // The first read creates a RetencioncApiClient. If null was assigned, the next read
            // creates a new one.
            get => _api ??= new RetencioncApiClient();
            set => _api = value;
        }
        public int codRetencion { get; set; }
        public string codcliente { get; set; } = "";
        /// <summary>
        /// fecha is loaded by CopyFrom and sent by both save DTOs, but the Top1 table does not
        /// expose it.
        /// </summary>
        public DateTime fecha { get; set; }
        public string descripcion { get; set; } = "";
        public string nroautorizacion { get; set; } = "";
        public string tipodocaso { get; set; } = "";
        public int numerodocaso { get; set; }
        public int codcobro { get; set; }
        public int codempresa { get; set; }
        public double total { get; set; }
        public string nrodoccliente { get; set; } = "";
        public DateTime fechadoccliente { get; set; }
        public string status { get; set; } = "";
        public string codtipo { get; set; } = "";

        public Retencionc() { }

        /// <summary>
        /// The blocking equivalent of CreateAsync. It follows the same order of steps: key check,
        /// Top1, then copy or reset.
        /// </summary>
        public Retencionc(int codRetencion, int codempresa)
        {
            if (codRetencion <= 0 || codempresa <= 0) return;
            // Blocks the calling thread until the service replies. GetResult rethrows the task's
            // exception directly rather than wrapping it in an AggregateException.
            var d = Api.Top1(codRetencion, codempresa).GetAwaiter().GetResult();
            if (d != null && d.Top1Found)
            {
                CopyFrom(d);
                return;
            }
            this.codRetencion = 0;
            this.codcliente = "";
            this.fecha = Convert.ToDateTime("01/01/1901");
            this.descripcion = "";
            this.nroautorizacion = "";
            this.tipodocaso = "";
            this.numerodocaso = 0;
            this.codcobro = 0;
            this.codempresa = 0;
            this.total = 0;
            this.nrodoccliente = "";
            this.fechadoccliente = Convert.ToDateTime("01/01/1901");
            this.status = "";
            this.codtipo = "";
        }

        /// <summary>
        /// Copies every field from the DTO, replacing null strings with empty strings, so the
        /// string properties are never null after a successful load.
        /// </summary>
        private void CopyFrom(RetencioncDto d)
        {
            this.codRetencion = d.codRetencion;
            this.codcliente = d.codcliente ?? "";
            this.fecha = d.fecha;
            this.descripcion = d.descripcion ?? "";
            this.nroautorizacion = d.nroautorizacion ?? "";
            this.tipodocaso = d.tipodocaso ?? "";
            this.numerodocaso = d.numerodocaso;
            this.codcobro = d.codcobro;
            this.codempresa = d.codempresa;
            this.total = d.total;
            this.nrodoccliente = d.nrodoccliente ?? "";
            this.fechadoccliente = d.fechadoccliente;
            this.status = d.status ?? "";
            this.codtipo = d.codtipo ?? "";
        }

        /// <summary>
        /// The synchronous members from here down mirror the async ones above, calling the same
        /// service methods but blocking on each task.
        /// </summary>
        public int CantReg(int codempresa) => Api.CantReg(codempresa).GetAwaiter().GetResult();

        public DataTable ObtenerTodos(int codempresa)
            => TablaToDt(Api.ObtenerTodos(codempresa).GetAwaiter().GetResult());

        public DataTable ExisteRegistro(string clave, int codempresa)
            => TablaToDt(Api.ExisteRegistro(clave ?? "", codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Builds the same twelve-column table as Top1Async, holding zero rows or one row. Any
        /// change to the columns or row order must be made in both methods.
        /// </summary>
        public DataTable Top1(int retencion, int codempresa)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codRetencion", typeof(int));
            dt.Columns.AddDedup("codcliente", typeof(string));
            dt.Columns.AddDedup("fechadoccliente", typeof(DateTime));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("nrodoccliente", typeof(string));
            dt.Columns.AddDedup("nroautorizacion", typeof(string));
            dt.Columns.AddDedup("tipodocaso", typeof(string));
            dt.Columns.AddDedup("numerodocaso", typeof(int));
            dt.Columns.AddDedup("total", typeof(double));
            dt.Columns.AddDedup("codcobro", typeof(int));
            dt.Columns.AddDedup("status", typeof(string));
            dt.Columns.AddDedup("codtipo", typeof(string));

            // A null reply or Top1Found being false leaves the table empty of rows but keeps its
            // columns.
            var d = Api.Top1(retencion, codempresa).GetAwaiter().GetResult();
            if (d != null && d.Top1Found)
            {
                dt.Rows.Add(
                    d.codRetencion,
                    d.codcliente ?? "",
                    d.fechadoccliente,
                    d.descripcion ?? "",
                    d.nrodoccliente ?? "",
                    d.nroautorizacion ?? "",
                    d.tipodocaso ?? "",
                    d.numerodocaso,
                    d.total,
                    d.codcobro,
                    d.status ?? "",
                    d.codtipo ?? "");
            }

            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerTodosCriterio(string criterio, int codempresa)
            => TablaToDt(Api.ObtenerTodosCriterio(criterio ?? "", codempresa).GetAwaiter().GetResult());

        public DataTable ObtenerTodosPaginado(int codempresa)
            => TablaToDt(Api.ObtenerTodosPaginado(codempresa).GetAwaiter().GetResult());

        public bool ExisteReg(int codRetencion, int codempresa)
            => Api.ExisteReg(codRetencion, codempresa).GetAwaiter().GetResult();

        public bool ExisteRegPagoRelacionado(int codcobro, int codempresa)
            => Api.ExisteRegPagoRelacionado(codcobro, codempresa).GetAwaiter().GetResult();

        public int ObtenerNumero(string tipodoc, int codempresa)
            => Api.ObtenerNumero(tipodoc ?? "", codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Returns its results through out parameters. A null reply sets both pagina and fila to 0,
        /// and registrospagina is passed to the service unchanged.
        /// </summary>
        public void ObtenerPosicion(int codfactura, int codempresa, int registrospagina, out int pagina, out int fila)
        {
            var p = Api.ObtenerPosicion(codfactura, codempresa, registrospagina).GetAwaiter().GetResult();
            pagina = p?.pagina ?? 0;
            fila = p?.fila ?? 0;
        }

        public DataTable Retencion(int codempresa, int codfactura)
            => TablaToDt(Api.Retencion(codempresa, codfactura).GetAwaiter().GetResult());

        public DataTable Retencion_ANU(int codempresa, int codfactura)
            => TablaToDt(Api.Retencion_ANU(codempresa, codfactura).GetAwaiter().GetResult());

        public int RetencionEnCaja(int codfactura, int codempresa)
            => Api.RetencionEnCaja(codfactura, codempresa).GetAwaiter().GetResult();

        public int RetencionEnCaja2(int codRetencion, int codempresa)
            => Api.RetencionEnCaja2(codRetencion, codempresa).GetAwaiter().GetResult();

        public bool ExisteDetalleCobro(int codcobro, string tipodoc, int numero, int codempresa)
            => Api.ExisteDetalleCobro(codcobro, tipodoc ?? "", numero, codempresa).GetAwaiter().GetResult();

        public int ObtenerCantidadDetallesCobro(int codcobro, int codempresa)
            => Api.ObtenerCantidadDetallesCobro(codcobro, codempresa).GetAwaiter().GetResult();

        public int ObtenerSiguienteRegistroDetalleCobro(int codcobro, int codempresa)
            => Api.ObtenerSiguienteRegistroDetalleCobro(codcobro, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Blocking counterpart of AgregarAsync. It sends the current property values, without
        /// status.
        /// </summary>
        public void Agregar() => Api.Agregar(ToAgregarDto()).GetAwaiter().GetResult();

        public void Modificar() => Api.Modificar(ToModificarDto()).GetAwaiter().GetResult();

        public void Eliminar(int codRetencion, int codempresa)
            => Api.Eliminar(codRetencion, codempresa).GetAwaiter().GetResult();

        public void AnularRislrcc(int codRetencion, int codempresa)
            => Api.AnularRislrcc(codRetencion, codempresa).GetAwaiter().GetResult();

        public void AnularRetencioncc_Revertir(int codRetencion, int codempresa)
            => Api.AnularRetencioncc_Revertir(codRetencion, codempresa).GetAwaiter().GetResult();

        public void AnularRetencionCcIntegrado(int codRetencion, int codempresa)
            => Api.AnularRetencionCcIntegrado(codRetencion, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// Maps the properties into the insert DTO, replacing null strings with empty ones. The
        /// status property is left out.
        /// </summary>
        private RetencioncAgregarInputDto ToAgregarDto()
        {
            return new RetencioncAgregarInputDto
            {
                codRetencion = codRetencion,
                codcliente = codcliente ?? "",
                fecha = fecha,
                descripcion = descripcion ?? "",
                nroautorizacion = nroautorizacion ?? "",
                tipodocaso = tipodocaso ?? "",
                numerodocaso = numerodocaso,
                codcobro = codcobro,
                codempresa = codempresa,
                total = total,
                nrodoccliente = nrodoccliente ?? "",
                fechadoccliente = fechadoccliente,
                codtipo = codtipo ?? ""
            };
        }

        /// <summary>
        /// Carries the same thirteen fields as ToAgregarDto, also leaving out status. A field added
        /// to one DTO mapping usually needs adding to the other.
        /// </summary>
        private RetencioncModificarInputDto ToModificarDto()
        {
            return new RetencioncModificarInputDto
            {
                codRetencion = codRetencion,
                codcliente = codcliente ?? "",
                fecha = fecha,
                descripcion = descripcion ?? "",
                nroautorizacion = nroautorizacion ?? "",
                tipodocaso = tipodocaso ?? "",
                numerodocaso = numerodocaso,
                codcobro = codcobro,
                codempresa = codempresa,
                total = total,
                nrodoccliente = nrodoccliente ?? "",
                fechadoccliente = fechadoccliente,
                codtipo = codtipo ?? ""
            };
        }

        /// <summary>
        /// Turns the service's column list and row lists into a DataTable whose columns are all of
        /// type object and whose cells hold the values produced by Unwrap.
        /// </summary>
        private static DataTable TablaToDt(RetencioncTablaDto t)
        {
            var dt = new DataTable();
            // A null reply produces an empty table with no columns, rather than null, so callers
            // can always read Rows.
            if (t == null) return dt;
            foreach (var c in t.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            foreach (var row in t.Filas)
            {
                var dr = dt.NewRow();
                // The loop is bounded by both the column count and the row length. With 3 columns,
                // a row of 2 values leaves the third cell as DBNull, and a row of 4 values drops
                // the fourth.
                for (int i = 0; i < t.Columnas.Count && i < row.Count; i++)
                    dr[i] = Unwrap(row[i]) ?? DBNull.Value;
                dt.Rows.Add(dr);
            }

            // Marks all rows Unchanged so the table is returned as freshly loaded data.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Cells deserialized into object arrive as JsonElement. This method maps them to bool,
        /// long, double, DateTime or string, and leaves any other value unchanged.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v is null) return null;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null:
                        return null;
                    case JsonValueKind.True:
                        return true;
                    case JsonValueKind.False:
                        return false;
                    case JsonValueKind.Number:
                        // Integers are tried first, so 42 becomes a long 42. A value such as 4.5
                        // fails the Int64 check and becomes a double 4.5. Raw text is the last
                        // fallback.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case JsonValueKind.String:
                        // TryGetDateTime accepts only ISO 8601 text, so a date-shaped string
                        // becomes a DateTime while any other string stays a string, even within
                        // the same column.
                        if (je.TryGetDateTime(out var dt)) return dt;
                        return je.GetString();
                    default:
                        // Arrays, objects and any other kinds are kept as their raw JSON text.
                        return je.GetRawText();
                }
            }

            // A value that is already a plain CLR object is returned as it is.
            return v;
        }
    }
}
