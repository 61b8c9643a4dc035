/*
 * Holds one employee shift assignment as mutable properties and sends it to the shift service
 * obtained from `ServiceLocator`. Each operation exists as an async method and as a blocking
 * method that waits with `GetAwaiter().GetResult()`. Insert and update build the DTO from the
 * property values at call time, so the properties must be set first. `Guardar` chooses update or
 * insert from `id`. Listing converts the service's tabular DTO, which holds column names and rows
 * of JSON values, into an untyped `DataTable`.
 */
using System;
using System.Threading.Tasks;
using System.Data;
using System.Text.Json;
using Entidades.Client;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// CRUD de turnos de empleado vía API.
    /// </summary>
    public class RhEmpleadoTurno
    {
        public async Task<DataTable> ObtenerTodosAsync(int pCodEmpresa)
        {
            var dto = await ServiceLocator.RhEmpleadoTurno.ObtenerTodos(new RhEmpleadoTurnoEmpresaInputDto { Codempresa = pCodEmpresa }).ConfigureAwait(false);
            return ToDt(dto);
        }

        public async Task AgregarAsync() => await ServiceLocator.RhEmpleadoTurno.Agregar(BuildDto()).ConfigureAwait(false);
        public async Task ModificarAsync() => await ServiceLocator.RhEmpleadoTurno.Modificar(BuildDto()).ConfigureAwait(false);
        /// <summary>
        /// Takes the id as a parameter but the company from the instance's `codempresa`, so
        /// `codempresa` must be set before calling.
        /// </summary>
        public async Task EliminarAsync(int pId) => await ServiceLocator.RhEmpleadoTurno.Eliminar(new RhEmpleadoTurnoEliminarInputDto { Id = pId, Codempresa = codempresa }).ConfigureAwait(false);

        // -----   PROPIEDADES ----- 
        public int id { get; set; }
        public int codempresa { get; set; }
        public string codempleado { get; set; }
        public string codArea { get; set; }
        public string codTurno { get; set; }
        public DateTime fechaDesde { get; set; }
        public DateTime? fechaHasta { get; set; }
        public int activo { get; set; }
        public string usuario { get; set; }

        // -----   CONSTRUCTORES  ----- 
        public RhEmpleadoTurno()
        {
            // `id` 0 makes `Guardar` insert. New records start active (1), start today and have no
            // end date.
            id = 0; codempresa = 0; codempleado = "";
            codArea = ""; codTurno = "";
            fechaDesde = DateTime.Today; fechaHasta = null; activo = 1; usuario = "";
        }

        // -----   METODOS ----- 
        public DataTable ObtenerTodos(int pCodEmpresa)
        {
            // Blocks the calling thread until the service call completes. Exceptions from the call
            // are rethrown here.
            var dto = ServiceLocator.RhEmpleadoTurno.ObtenerTodos(new RhEmpleadoTurnoEmpresaInputDto { Codempresa = pCodEmpresa }).GetAwaiter().GetResult();
            return ToDt(dto);
        }

        public void Agregar() => ServiceLocator.RhEmpleadoTurno.Agregar(BuildDto()).GetAwaiter().GetResult();
        public void Modificar() => ServiceLocator.RhEmpleadoTurno.Modificar(BuildDto()).GetAwaiter().GetResult();
        public void Eliminar(int pId) => ServiceLocator.RhEmpleadoTurno.Eliminar(new RhEmpleadoTurnoEliminarInputDto { Id = pId, Codempresa = codempresa }).GetAwaiter().GetResult();
        public void Guardar()
        {
            // With `id` 7, `Guardar` calls `Modificar`. With `id` 0, or any negative id, it calls
            // `Agregar`.
            if (id > 0) Modificar(); else Agregar();
        }

        private RhEmpleadoTurnoDto BuildDto() => new RhEmpleadoTurnoDto
        {
            Id = id,
            Codempresa = codempresa,
            Codempleado = codempleado,
            CodArea = codArea,
            CodTurno = codTurno,
            FechaDesde = fechaDesde,
            FechaHasta = fechaHasta,
            Activo = activo,
            Usuario = usuario
        };

        // Reconstruye un DataTable desde el DTO tabular (JsonElement -> clr).
        private static DataTable ToDt(RhEmpleadoTurnoTablaDto? src)
        {
            var dt = new DataTable();
            // A null source or null column list gives an empty table with no columns.
            if (src == null || src.Columnas == null) return dt;
            // Every column is typed object, so each cell keeps the CLR type that `Unwrap`
            // produced.
            foreach (var c in src.Columnas) dt.Columns.AddDedup(c, typeof(object));
            // Columns with no rows still return the schema.
            if (src.Filas == null) { dt.AcceptChanges(); return dt; }
            foreach (var fila in src.Filas)
            {
                var row = new object[dt.Columns.Count];
                // Extra values in a row are ignored. When a row is shorter than the columns, the
                // trailing array entries stay null.
                for (int i = 0; i < dt.Columns.Count && i < fila.Count; i++)
                    row[i] = Unwrap(fila[i]);
                dt.Rows.Add(row);
            }
            // Marks the loaded rows as unchanged, so the table does not report them as newly
            // added.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Maps JSON values to CLR values. For example, 42 becomes long 42, 3.5 becomes double 3.5,
        /// and true becomes bool. Null becomes `DBNull`, and objects and arrays become their raw
        /// JSON text. A value that is not a `JsonElement` is returned as is.
        /// </summary>
        private static object Unwrap(object? v)
        {
            if (v == null) return DBNull.Value;
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.Null: return DBNull.Value;
                    case JsonValueKind.String: return je.GetString() ?? "";
                    case JsonValueKind.Number:
                        // Integers are tried first so whole numbers stay exact instead of turning
                        // into doubles.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
