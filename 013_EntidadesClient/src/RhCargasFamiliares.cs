/*
 * Client-side record for a family dependant of an employee, keyed by employee code, record number
 * and company, whose operations all delegate to ServiceLocator.RhCargasFamiliares. A record is
 * loaded either by the blocking three-key constructor or by CreateAsync. Both fill the public
 * properties from the DTO that Top1Async returns, and both keep the constructor defaults when
 * nothing is found. Agregar and Modificar send the current properties through ToDto, while
 * Eliminar and the query methods take their keys as arguments instead of reading the instance.
 * Query results arrive as column/row DTOs and are rebuilt into DataTables by ToDtTipado, which
 * converts JSON cells through Unwrap. Each operation comes in a blocking form that waits on the
 * task and in an Async form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class RhCargasFamiliares
    {
        #region PROPIEDADES

        public string codempleado { get; set; }
        public int numreg { get; set; }
        public string nombres { get; set; }
        public string ci { get; set; }
        public string parentesco { get; set; }
        public DateTime fechaNacimiento { get; set; }
        public string sexo { get; set; }
        public bool discapacidad { get; set; }
        public double porcDiscapacidad { get; set; }
        public bool enfermedadCatastrofica { get; set; }
        public bool estudia { get; set; }
        public DateTime fechaIngreso { get; set; }
        public DateTime fechaBaja { get; set; }
        public bool activo { get; set; }
        public string observacion { get; set; }
        public int codempresa { get; set; }
        public string usr_agr { get; set; }
        public string usr_cor { get; set; }
        public DateTime fec_agr { get; set; }
        public DateTime fec_cor { get; set; }

        #endregion

        #region CONSTRUCTORES

        /// <summary>
        /// Gives every string an empty value and every date the same fixed minimum, so an unloaded
        /// record has no null strings and its dates all compare equal to that minimum; new records
        /// start active.
        /// </summary>
        public RhCargasFamiliares()
        {
            var dtmin = new DateTime(1901, 1, 1);
            codempleado = ""; nombres = ""; ci = ""; parentesco = "";
            sexo = ""; observacion = ""; usr_agr = ""; usr_cor = "";
            fechaNacimiento = fechaIngreso = fechaBaja = fec_agr = fec_cor = dtmin;
            activo = true;
        }

        /// <summary>
        /// Runs the parameterless constructor first, so when Top1Async yields null (the API client
        /// returns null on 404 or 400) the instance keeps those defaults rather than partial data.
        /// The caller is blocked until the request finishes, and a failed request throws from here.
        /// </summary>
        public RhCargasFamiliares(string codempleado, int numreg, int codempresa) : this()
        {
            var d = ServiceLocator.RhCargasFamiliares
                        .Top1Async(codempleado, numreg, codempresa).GetAwaiter().GetResult();
            if (d != null)
            {
                // The same field-by-field mapping is repeated in InitializeFromApiAsync and, in
                // reverse, in ToDto; a new property has to be added in all three places.
                this.codempleado = d.codempleado; this.numreg = d.numreg;
                nombres = d.nombres; ci = d.ci; parentesco = d.parentesco;
                fechaNacimiento = d.fechaNacimiento; sexo = d.sexo;
                discapacidad = d.discapacidad; porcDiscapacidad = d.porcDiscapacidad;
                enfermedadCatastrofica = d.enfermedadCatastrofica; estudia = d.estudia;
                fechaIngreso = d.fechaIngreso; fechaBaja = d.fechaBaja;
                activo = d.activo; observacion = d.observacion;
                this.codempresa = d.codempresa; usr_agr = d.usr_agr;
                usr_cor = d.usr_cor; fec_agr = d.fec_agr; fec_cor = d.fec_cor;
            }
        }

        /// <summary>
        /// Non-blocking counterpart of the loading constructor: it builds a default instance and
        /// then awaits the load, so the result is never null even when no record matches.
        /// </summary>
        public static async Task<RhCargasFamiliares> CreateAsync(string codempleado, int numreg, int codempresa)
        {
            var i = new RhCargasFamiliares();
            await i.InitializeFromApiAsync(codempleado, numreg, codempresa).ConfigureAwait(false);
            return i;
        }

        /// <summary>
        /// A null DTO leaves the values set by the parameterless constructor untouched.
        /// </summary>
        private async Task InitializeFromApiAsync(string codempleado, int numreg, int codempresa)
        {
            var d = await ServiceLocator.RhCargasFamiliares
                        .Top1Async(codempleado, numreg, codempresa).ConfigureAwait(false);
            if (d != null)
            {
                this.codempleado = d.codempleado; this.numreg = d.numreg;
                nombres = d.nombres; ci = d.ci; parentesco = d.parentesco;
                fechaNacimiento = d.fechaNacimiento; sexo = d.sexo;
                discapacidad = d.discapacidad; porcDiscapacidad = d.porcDiscapacidad;
                enfermedadCatastrofica = d.enfermedadCatastrofica; estudia = d.estudia;
                fechaIngreso = d.fechaIngreso; fechaBaja = d.fechaBaja;
                activo = d.activo; observacion = d.observacion;
                this.codempresa = d.codempresa; usr_agr = d.usr_agr;
                usr_cor = d.usr_cor; fec_agr = d.fec_agr; fec_cor = d.fec_cor;
            }
        }

        #endregion

        #region METODOS

        /// <summary>
        /// The blocking wrappers wait with GetAwaiter().GetResult(), which rethrows the service's
        /// own exception rather than wrapping it in an AggregateException.
        /// </summary>
        public bool ExisteReg(string codempleado, int numreg, int codempresa)
            => ServiceLocator.RhCargasFamiliares.ExisteRegAsync(codempleado, numreg, codempresa).GetAwaiter().GetResult();

        public bool ExisteCI(string ci, int codempresa, string codempleadoExcluir)
            => ServiceLocator.RhCargasFamiliares.ExisteCIAsync(ci, codempresa, codempleadoExcluir).GetAwaiter().GetResult();

        public int SiguienteNumreg(string codempleado, int codempresa)
            => ServiceLocator.RhCargasFamiliares.SiguienteNumregAsync(codempleado, codempresa).GetAwaiter().GetResult();

        /// <summary>
        /// The table comes from ToDtTipado, so each column's type depends on the first non-null
        /// value in that column.
        /// </summary>
        public System.Data.DataTable ObtenerPorEmpleado(string codempleado, int codempresa)
            => ToDtTipado(ServiceLocator.RhCargasFamiliares.ObtenerPorEmpleadoAsync(codempleado, codempresa).GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerActivosPorEmpleado(string codempleado, int codempresa)
            => ToDtTipado(ServiceLocator.RhCargasFamiliares.ObtenerActivosPorEmpleadoAsync(codempleado, codempresa).GetAwaiter().GetResult());

        public int ContarActivosPorEmpleado(string codempleado, int codempresa)
            => ServiceLocator.RhCargasFamiliares.ContarActivosPorEmpleadoAsync(codempleado, codempresa).GetAwaiter().GetResult();

        public System.Data.DataTable ObtenerTodos(int codempresa)
            => ToDtTipado(ServiceLocator.RhCargasFamiliares.ObtenerTodosAsync(codempresa).GetAwaiter().GetResult());

        /// <summary>
        /// Sends every current property as set, including numreg and the audit users and dates;
        /// nothing in this method assigns numreg or fills the audit fields.
        /// </summary>
        public void Agregar()
            => ServiceLocator.RhCargasFamiliares.AgregarAsync(ToDto()).GetAwaiter().GetResult();

        public void Modificar()
            => ServiceLocator.RhCargasFamiliares.ModificarAsync(ToDto()).GetAwaiter().GetResult();

        /// <summary>
        /// Deletes by the given keys, not by this instance's properties, so the instance need not
        /// be loaded first.
        /// </summary>
        public void Eliminar(string codempleado, int numreg, int codempresa)
            => ServiceLocator.RhCargasFamiliares.EliminarAsync(codempleado, numreg, codempresa).GetAwaiter().GetResult();

        #endregion

        #region PROGRAMACION

        public async Task<bool> ExisteRegAsync(string codempleado, int numreg, int codempresa)
            => await ServiceLocator.RhCargasFamiliares.ExisteRegAsync(codempleado, numreg, codempresa).ConfigureAwait(false);

        public async Task<bool> ExisteCIAsync(string ci, int codempresa, string codempleadoExcluir)
            => await ServiceLocator.RhCargasFamiliares.ExisteCIAsync(ci, codempresa, codempleadoExcluir).ConfigureAwait(false);

        public async Task<int> SiguienteNumregAsync(string codempleado, int codempresa)
            => await ServiceLocator.RhCargasFamiliares.SiguienteNumregAsync(codempleado, codempresa).ConfigureAwait(false);

        public async Task<DataTable> ObtenerPorEmpleadoAsync(string codempleado, int codempresa)
            => ToDtTipado(await ServiceLocator.RhCargasFamiliares.ObtenerPorEmpleadoAsync(codempleado, codempresa).ConfigureAwait(false));

        public async Task<DataTable> ObtenerActivosPorEmpleadoAsync(string codempleado, int codempresa)
            => ToDtTipado(await ServiceLocator.RhCargasFamiliares.ObtenerActivosPorEmpleadoAsync(codempleado, codempresa).ConfigureAwait(false));

        public async Task<int> ContarActivosPorEmpleadoAsync(string codempleado, int codempresa)
            => await ServiceLocator.RhCargasFamiliares.ContarActivosPorEmpleadoAsync(codempleado, codempresa).ConfigureAwait(false);

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
            => ToDtTipado(await ServiceLocator.RhCargasFamiliares.ObtenerTodosAsync(codempresa).ConfigureAwait(false));

        /// <summary>
        /// ToDto runs before the await, so the DTO reflects the properties at the moment of the
        /// call.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.RhCargasFamiliares.AgregarAsync(ToDto()).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.RhCargasFamiliares.ModificarAsync(ToDto()).ConfigureAwait(false);
        }

        public async Task EliminarAsync(string codempleado, int numreg, int codempresa)
            => await ServiceLocator.RhCargasFamiliares.EliminarAsync(codempleado, numreg, codempresa).ConfigureAwait(false);

        #endregion

        #region HELPERS

        /// <summary>
        /// Field-for-field projection of the current state; it must mirror the assignments in the
        /// loading constructor and in InitializeFromApiAsync.
        /// </summary>
        private RhCargasFamiliaresDto ToDto() => new RhCargasFamiliaresDto
        {
            codempleado = codempleado, numreg = numreg, nombres = nombres, ci = ci,
            parentesco = parentesco, fechaNacimiento = fechaNacimiento, sexo = sexo,
            discapacidad = discapacidad, porcDiscapacidad = porcDiscapacidad,
            enfermedadCatastrofica = enfermedadCatastrofica, estudia = estudia,
            fechaIngreso = fechaIngreso, fechaBaja = fechaBaja,
            activo = activo, observacion = observacion,
            codempresa = codempresa, usr_agr = usr_agr, usr_cor = usr_cor,
            fec_agr = fec_agr, fec_cor = fec_cor
        };

        private static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            if (dto == null) return dt;
            foreach (var c in dto.Columnas) dt.Columns.AddDedup(c, typeof(object));
            foreach (var row in (List<List<object>>)dto.Filas)
            {
                var r = dt.NewRow();
                for (int i = 0; i < row.Count && i < dt.Columns.Count; i++)
                    r[i] = Unwrap(row[i]) ?? (object)DBNull.Value;
                dt.Rows.Add(r);
            }
            return dt;
        }

        // Construye el DataTable: una columna es de tipo string si su primer valor no nulo es texto
        // o si no tiene valores; en otro caso queda como object.
        private static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            if (src == null) return dt;
            // Every cell is first unwrapped into an array of the header width n, so column types
            // can be chosen from the data before any column is created. Cells missing from a short
            // row stay null, and cells beyond n are ignored.
            int n = src.Columnas.Count;
            var rows = new List<object[]>();
            // Filas must hold a List<List<object>> at run time, or this cast throws
            // InvalidCastException.
            foreach (var fila in (List<List<object>>)src.Filas)
            {
                var cells = new object[n];
                for (int i = 0; i < n && i < fila.Count; i++)
                    cells[i] = Unwrap(fila[i]);
                rows.Add(cells);
            }
            for (int i = 0; i < n; i++)
            {
                Type t = typeof(object);
                bool haySample = false;
                bool nonNullIsString = false;
                // Only the first non-null cell decides the type. A column holding null, "abc", 5
                // becomes string, one holding null, 5 stays object, and one whose first value
                // Unwrap turned into a DateTime also stays object.
                foreach (var cells in rows)
                {
                    if (cells[i] == null) continue;
                    haySample = true;
                    nonNullIsString = cells[i] is string;
                    break;
                }
                // A column with no non-null value is typed string, and that includes every column
                // when there are no rows.
                if (nonNullIsString || !haySample) t = typeof(string);
                dt.Columns.AddDedup(src.Columnas[i], t);
            }
            foreach (var cells in rows)
            {
                var r = dt.NewRow();
                // Null cells become DBNull.Value, which is how a DataTable represents a missing
                // value.
                for (int i = 0; i < n; i++) r[i] = cells[i] ?? (object)DBNull.Value;
                dt.Rows.Add(r);
            }
            // Marks the freshly added rows as Unchanged, so callers that check RowState or
            // GetChanges see no pending inserts.
            dt.AcceptChanges();
            return dt;
        }

        private static object Unwrap(object v)
        {
            // Values that are not JsonElement, including null, pass through unchanged; only cells
            // that came from JSON deserialization are converted.
            if (v is not JsonElement e) return v;
            switch (e.ValueKind)
            {
                case JsonValueKind.String:
                    var s = e.GetString();
                    // TryGetDateTime accepts ISO 8601 text, so such strings become DateTime while
                    // any other string stays text.
                    return e.TryGetDateTime(out var dt) ? (object)dt : s;
                case JsonValueKind.Number:
                    // Integers that fit in 64 bits become long, so 5 yields 5L rather than an int.
                    // Fractional values such as 2.5 become double, and a number neither call
                    // accepts falls back to its raw JSON text.
                    if (e.TryGetInt64(out var l)) return l;
                    if (e.TryGetDouble(out var d)) return d;
                    return e.GetRawText();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                // JSON null becomes a C# null here, which ToDtTipado then stores as DBNull.Value.
                case JsonValueKind.Null: return null;
                // JSON objects and arrays are kept as their raw JSON text.
                default: return e.GetRawText();
            }
        }

        #endregion
    }
}
