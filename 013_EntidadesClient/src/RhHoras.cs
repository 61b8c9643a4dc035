/*
 * Client-side record object for hours entries. It holds one record's seven fields and offers each
 * operation twice: as an async method and as a blocking wrapper that calls
 * GetAwaiter().GetResult() on the same ServiceLocator.RhHoras call. Typed row lists become
 * DataTables with a fixed seven-column schema. Server-shaped table DTOs become object-typed
 * DataTables through TablaToDataTable and Unwrap. Instances are filled by CreateAsync or the
 * loading constructors, and ToDto snapshots the current fields for Agregar and Modificar.
 */
using System;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class RhHoras
    {
        public async Task<int> CantRegAsync(int pCodEmpresa)
            => await ServiceLocator.RhHoras.CantReg(pCodEmpresa).ConfigureAwait(false);

        public async Task<bool> ExisteRegAsync(int pRegistro, int pCodEmpresa)
            => await ServiceLocator.RhHoras.ExisteReg(pRegistro, pCodEmpresa).ConfigureAwait(false);

        /// <summary>
        /// Builds a fixed schema from the typed rows, turning null codempleado and tipo into empty
        /// strings. With no rows, the result still has all seven columns.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int pCodEmpresa)
        {
            var rows = await ServiceLocator.RhHoras.ObtenerTodos(pCodEmpresa).ConfigureAwait(false);

            var dt = new DataTable();
            // Column order must match the value order passed to Rows.Add below, because Rows.Add
            // assigns values by position.
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("codempleado", typeof(string));
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("horas", typeof(decimal));
            dt.Columns.AddDedup("fecha", typeof(DateTime));
            dt.Columns.AddDedup("fechainc", typeof(DateTime));

            foreach (var r in rows)
                dt.Rows.Add(r.registro, r.codempresa, r.codempleado ?? "", r.tipo ?? "", r.horas, r.fecha, r.fechainc);

            // AcceptChanges marks every loaded row Unchanged, so later GetChanges calls report
            // only user edits.
            dt.AcceptChanges();
            return dt;
        }

        public async Task<DataTable> ObtenerTodos_GridAsync(int pCodEmpresa)
        {
            // Unlike ObtenerTodosAsync, the columns here come from the server, so the schema and
            // the column types depend on the response.
            var t = await ServiceLocator.RhHoras.ObtenerTodosGrid(pCodEmpresa).ConfigureAwait(false);
            return TablaToDataTable(t);
        }

        public async Task<DataTable> ObtenerPorEmpleadoAsync(int pCodEmpresa, string pCodEmpleado, DateTime fIni, DateTime fFin)
        {
            var rows = await ServiceLocator.RhHoras.ObtenerPorEmpleado(pCodEmpresa, pCodEmpleado, fIni, fFin).ConfigureAwait(false);

            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("codempleado", typeof(string));
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("horas", typeof(decimal));
            dt.Columns.AddDedup("fecha", typeof(DateTime));
            dt.Columns.AddDedup("fechainc", typeof(DateTime));

            foreach (var r in rows)
                dt.Rows.Add(r.registro, r.codempresa, r.codempleado ?? "", r.tipo ?? "", r.horas, r.fecha, r.fechainc);

            dt.AcceptChanges();
            return dt;
        }

        public async Task<decimal> SumarHorasEmpleadoAsync(int pCodEmpresa, string pCodEmpleado, DateTime fIni, DateTime fFin)
            => await ServiceLocator.RhHoras.SumarHorasEmpleado(pCodEmpresa, pCodEmpleado, fIni, fFin).ConfigureAwait(false);

        public async Task<int> SiguienteRegistroAsync(int pCodEmpresa)
            => await ServiceLocator.RhHoras.SiguienteRegistro(pCodEmpresa).ConfigureAwait(false);

        /// <summary>
        /// Sends a snapshot of the current fields plus usuario and pc, with null turned into an
        /// empty string. The instance's own fields are not updated from the returned table.
        /// </summary>
        public async Task<DataTable> AgregarAsync(string usuario, string pc)
        {
            var t = await ServiceLocator.RhHoras.Agregar(new RhHorasAgregarInputDto
            {
                Datos = ToDto(),
                usuario = usuario ?? "",
                pc = pc ?? ""
            }).ConfigureAwait(false);

            return TablaToDataTable(t);
        }

        public async Task ModificarAsync()
            => await ServiceLocator.RhHoras.Modificar(ToDto()).ConfigureAwait(false);

        /// <summary>
        /// Works on the parameters given, not on this instance's registro and codempresa.
        /// </summary>
        public async Task<DataTable> EliminarAsync(int pRegistro, int pCodEmpresa)
        {
            var t = await ServiceLocator.RhHoras.EliminarConResultado(pRegistro, pCodEmpresa).ConfigureAwait(false);
            return TablaToDataTable(t);
        }

        // ===================== Propiedades =====================

        public int registro { get; set; }
        /// <summary>
        /// These fields mirror RhHorasDto one to one; ToDto and the loaders copy all seven.
        /// </summary>
        public int codempresa { get; set; }
        public string codempleado { get; set; }
        public string tipo { get; set; }
        public decimal horas { get; set; }
        public DateTime fecha { get; set; }
        public DateTime fechainc { get; set; }

        /// <summary>
        /// When no record is found, these defaults remain in place. fechainc takes the local time
        /// at the moment of construction.
        /// </summary>
        public RhHoras()
        {
            registro = 0; codempresa = 0; codempleado = ""; tipo = ""; horas = 0m;
            fecha = new DateTime(2000, 1, 1); fechainc = DateTime.Now;
        }

        /// <summary>
        /// Copies fields only when the lookup returns a record; on a miss the instance keeps its
        /// defaults, for example registro 0. The this. prefix is required because the parameters
        /// tipo and fecha shadow the properties.
        /// </summary>
        private async Task InitializeFromApiAsync1(string empleado, string tipo, DateTime fecha, int pCodEmpresa)
        {
            var o = await ServiceLocator.RhHoras.Top1(empleado, tipo, fecha, pCodEmpresa).ConfigureAwait(false);
            if (o != null)
            {
                registro = o.registro;
                codempresa = o.codempresa;
                codempleado = o.codempleado ?? "";
                this.tipo = o.tipo ?? "";
                horas = o.horas;
                this.fecha = o.fecha;
                fechainc = o.fechainc;
            }
        }

        /// <summary>
        /// Does the same as the four-argument constructor but awaits the lookup instead of blocking
        /// the calling thread.
        /// </summary>
        public static async Task<RhHoras> CreateAsync(string empleado, string tipo, DateTime fecha, int pCodEmpresa)
        {
            var inst = new RhHoras();
            await inst.InitializeFromApiAsync1(empleado, tipo, fecha, pCodEmpresa).ConfigureAwait(false);
            return inst;
        }

        public RhHoras(string empleado, string tipo, DateTime fecha, int pCodEmpresa) : this()
        {
            // Blocks the calling thread until the service returns. GetResult rethrows the original
            // exception rather than wrapping it in an AggregateException.
            var o = ServiceLocator.RhHoras.Top1(empleado, tipo, fecha, pCodEmpresa).GetAwaiter().GetResult();
            if (o != null)
            {
                registro = o.registro;
                codempresa = o.codempresa;
                codempleado = o.codempleado ?? "";
                this.tipo = o.tipo ?? "";
                horas = o.horas;
                this.fecha = o.fecha;
                fechainc = o.fechainc;
            }
        }

        /// <summary>
        /// The this. prefix on registro is required because the parameter shares its name.
        /// </summary>
        private async Task InitializeFromApiAsync2(int registro, int pCodEmpresa)
        {
            var o = await ServiceLocator.RhHoras.Top1ByRegistro(registro, pCodEmpresa).ConfigureAwait(false);
            if (o != null)
            {
                this.registro = o.registro;
                codempresa = o.codempresa;
                codempleado = o.codempleado ?? "";
                tipo = o.tipo ?? "";
                horas = o.horas;
                fecha = o.fecha;
                fechainc = o.fechainc;
            }
        }

        /// <summary>
        /// The non-blocking counterpart of the two-argument constructor.
        /// </summary>
        public static async Task<RhHoras> CreateAsync(int registro, int pCodEmpresa)
        {
            var inst = new RhHoras();
            await inst.InitializeFromApiAsync2(registro, pCodEmpresa).ConfigureAwait(false);
            return inst;
        }

        public RhHoras(int registro, int pCodEmpresa) : this()
        {
            // Lookup by record number and company; a miss leaves the defaults set by this().
            var o = ServiceLocator.RhHoras.Top1ByRegistro(registro, pCodEmpresa).GetAwaiter().GetResult();
            if (o != null)
            {
                this.registro = o.registro;
                codempresa = o.codempresa;
                codempleado = o.codempleado ?? "";
                tipo = o.tipo ?? "";
                horas = o.horas;
                fecha = o.fecha;
                fechainc = o.fechainc;
            }
        }

        // ------------------ Métodos sync (wrappers) ------------------

        public int CantReg(int pCodEmpresa)
            => ServiceLocator.RhHoras.CantReg(pCodEmpresa).GetAwaiter().GetResult();

        public bool ExisteReg(int pRegistro, int pCodEmpresa)
            => ServiceLocator.RhHoras.ExisteReg(pRegistro, pCodEmpresa).GetAwaiter().GetResult();

        /// <summary>
        /// A blocking copy of ObtenerTodosAsync. Any schema change has to be made in all four
        /// copies of this column list.
        /// </summary>
        public DataTable ObtenerTodos(int pCodEmpresa)
        {
            var rows = ServiceLocator.RhHoras.ObtenerTodos(pCodEmpresa).GetAwaiter().GetResult();

            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("codempleado", typeof(string));
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("horas", typeof(decimal));
            dt.Columns.AddDedup("fecha", typeof(DateTime));
            dt.Columns.AddDedup("fechainc", typeof(DateTime));

            foreach (var r in rows)
                dt.Rows.Add(r.registro, r.codempresa, r.codempleado ?? "", r.tipo ?? "", r.horas, r.fecha, r.fechainc);

            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerTodos_Grid(int pCodEmpresa)
        {
            var t = ServiceLocator.RhHoras.ObtenerTodosGrid(pCodEmpresa).GetAwaiter().GetResult();
            return TablaToDataTable(t);
        }

        public DataTable ObtenerPorEmpleado(int pCodEmpresa, string pCodEmpleado, DateTime fIni, DateTime fFin)
        {
            var rows = ServiceLocator.RhHoras.ObtenerPorEmpleado(pCodEmpresa, pCodEmpleado, fIni, fFin).GetAwaiter().GetResult();

            var dt = new DataTable();
            dt.Columns.AddDedup("registro", typeof(int));
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("codempleado", typeof(string));
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("horas", typeof(decimal));
            dt.Columns.AddDedup("fecha", typeof(DateTime));
            dt.Columns.AddDedup("fechainc", typeof(DateTime));

            foreach (var r in rows)
                dt.Rows.Add(r.registro, r.codempresa, r.codempleado ?? "", r.tipo ?? "", r.horas, r.fecha, r.fechainc);

            dt.AcceptChanges();
            return dt;
        }

        public decimal SumarHorasEmpleado(int pCodEmpresa, string pCodEmpleado, DateTime fIni, DateTime fFin)
            => ServiceLocator.RhHoras.SumarHorasEmpleado(pCodEmpresa, pCodEmpleado, fIni, fFin).GetAwaiter().GetResult();

        public int SiguienteRegistro(int pCodEmpresa)
            => ServiceLocator.RhHoras.SiguienteRegistro(pCodEmpresa).GetAwaiter().GetResult();

        public DataTable Agregar(string usuario, string pc)
        {
            var t = ServiceLocator.RhHoras.Agregar(new RhHorasAgregarInputDto
            {
                Datos = ToDto(),
                usuario = usuario ?? "",
                pc = pc ?? ""
            }).GetAwaiter().GetResult();

            return TablaToDataTable(t);
        }

        /// <summary>
        /// Sends the current field snapshot; the server picks the record to update using the values
        /// in the DTO.
        /// </summary>
        public void Modificar()
            => ServiceLocator.RhHoras.Modificar(ToDto()).GetAwaiter().GetResult();

        public DataTable Eliminar(int pRegistro, int pCodEmpresa)
        {
            var t = ServiceLocator.RhHoras.EliminarConResultado(pRegistro, pCodEmpresa).GetAwaiter().GetResult();
            return TablaToDataTable(t);
        }

        // ------------------ Helpers ------------------

        private RhHorasDto ToDto() => new RhHorasDto
        {
            registro = registro,
            codempresa = codempresa,
            codempleado = codempleado ?? "",
            tipo = tipo ?? "",
            horas = horas,
            fecha = fecha,
            fechainc = fechainc
        };

        /// <summary>
        /// Turns a generic column/row DTO into a DataTable whose columns are all typed object, so
        /// that any unwrapped cell value fits.
        /// </summary>
        private static DataTable TablaToDataTable(RhHorasTablaDto t)
        {
            var dt = new DataTable();

            // When the DTO or its column list is null, the result is an empty table with no
            // columns.
            if (t == null || t.Columnas == null)
            {
                dt.AcceptChanges();
                return dt;
            }

            foreach (var c in t.Columnas)
                dt.Columns.AddDedup(c ?? "", typeof(object));

            // When Filas is null, the table keeps its columns and has no rows.
            if (t.Filas != null)
            {
                foreach (var row in t.Filas)
                {
                    // Each row is matched to the columns by position. Rows.Add throws if a row has
                    // more values than there are columns, and fills any missing trailing cells
                    // with default values.
                    var vals = new object[row.Length];
                    for (int i = 0; i < row.Length; i++)
                        vals[i] = Unwrap(row[i]);
                    dt.Rows.Add(vals);
                }
            }

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Maps a JSON cell to a DataTable-friendly value. null becomes DBNull. A string in ISO
        /// 8601 form becomes a DateTime, and other strings stay strings. 42 becomes long 42, and
        /// 1.5 fails TryGetInt64 and becomes decimal 1.5. A number out of decimal range, such as
        /// 1e400, makes GetDecimal throw. Arrays and objects become their raw JSON text.
        /// </summary>
        private static object Unwrap(object v)
        {
            if (v is JsonElement el)
            {
                switch (el.ValueKind)
                {
                    case JsonValueKind.Null: return DBNull.Value;
                    case JsonValueKind.String:
                        {
                            var s = el.GetString();
                            if (el.TryGetDateTime(out var dt)) return dt;
                            return (object)s ?? DBNull.Value;
                        }
                    case JsonValueKind.Number:
                        if (el.TryGetInt64(out var l)) return l;
                        return el.GetDecimal();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    default: return el.ToString();
                }
            }
            // Values that are already CLR objects pass through unchanged, and null becomes DBNull
            // to match DataTable conventions.
            return v ?? DBNull.Value;
        }
    }
}
