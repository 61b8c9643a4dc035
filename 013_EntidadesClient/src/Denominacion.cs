/*
 * Client-side entity for a denominacion record. Its five properties are filled from a remote
 * service and sent back as a DenominacionDto on add or modify. Every call goes through
 * ServiceLocator.Denominacion, and each async method has a sync twin that blocks on the same task
 * with GetAwaiter().GetResult(). Table results become DataTables: ObtenerTodos passes the generic
 * column/row DTO through ToDtTipado, which unwraps JsonElement cells with Unwrap, while Buscar
 * builds a fixed five-column table from typed search results. Set the properties before calling
 * Agregar or Modificar, since both read the instance state.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Linq;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// A new instance holds empty strings and zeros; CreateAsync or the two-argument constructor
    /// load one record by code and company.
    /// </summary>
    public class Denominacion
    {
        // ======================================================
        //   CONSULTAS (no bloqueantes)
        // ======================================================

        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.Denominacion.CantRegAsync(codempresa).ConfigureAwait(false);
        }

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            // The service returns a generic column/row DTO and ToDtTipado converts it, so the
            // columns come out typed as string or object, never as int or double.
            return ToDtTipado(await ServiceLocator.Denominacion
                                    .ObtenerTodosAsync(codempresa)
                                    .ConfigureAwait(false));
        }

        public async Task<bool> ExisteRegAsync(string coddenominacion, int codempresa)
        {
            return await ServiceLocator.Denominacion
                .ExisteRegAsync(coddenominacion, codempresa)
                .ConfigureAwait(false);
        }

        // ======================================================
        //   AGREGAR / MODIFICAR / ELIMINAR (async)
        // ======================================================

        public async Task AgregarAsync()
        {
            // Sends a snapshot of the current property values; nothing on the instance is updated
            // from the response.
            await ServiceLocator.Denominacion.AgregarAsync(new DenominacionDto
            {
                coddenominacion = this.coddenominacion,
                nombre = this.nombre,
                tipo = this.tipo,
                valor = this.valor,
                codempresa = this.codempresa
            }).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            await ServiceLocator.Denominacion.ModificarAsync(new DenominacionDto
            {
                coddenominacion = this.coddenominacion,
                nombre = this.nombre,
                tipo = this.tipo,
                valor = this.valor,
                codempresa = this.codempresa
            }).ConfigureAwait(false);
        }

        public async Task EliminarAsync(string coddenominacion, int codempresa)
        {
            // Uses the given keys, not this instance's properties, so a record can be deleted
            // without loading it first.
            await ServiceLocator.Denominacion
                .EliminarAsync(coddenominacion, codempresa)
                .ConfigureAwait(false);
        }

        // ======================================================
        //   BUSCAR (async, DTO a DataTable)
        // ======================================================

        public async Task<DataTable> BuscarAsync(int codempresa, string termino)
        {
            var list = await ServiceLocator.Denominacion
                .Buscar(new DenominacionBuscarInputDto
                {
                    codempresa = codempresa,
                    termino = termino
                })
                .ConfigureAwait(false);

            // Columns get fixed types, so callers see a double valor column even when the search
            // returns no rows.
            var dt = new DataTable();

            dt.Columns.AddDedup("coddenominacion", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("valor", typeof(double));
            dt.Columns.AddDedup("descripciondenominacion", typeof(string));

            foreach (var x in list)
            {
                // Values are positional and must follow the column order above; null strings
                // become "" so these string columns hold no DBNull.
                dt.Rows.Add(
                    x.coddenominacion ?? "",
                    x.nombre ?? "",
                    x.tipo ?? "",
                    x.valor,
                    x.descripciondenominacion ?? ""
                );
            }

            // Marks the rows Unchanged, so a later GetChanges on this table reports only edits
            // made by the caller.
            dt.AcceptChanges();
            return dt;
        }

        // ======================================================
        //   INICIALIZACIÓN ASYNC (from DTO)
        // ======================================================

        private async Task InitializeFromApiAsync(string coddenominacion, int codempresa)
        {
            var dto = await ServiceLocator.Denominacion
                .Top1Async(coddenominacion, codempresa)
                .ConfigureAwait(false);

            // When no record comes back, the instance keeps the constructor defaults: empty
            // strings, valor 0 and codempresa 0. Values are copied as they are, so a null nombre
            // in the DTO replaces the empty-string default.
            if (dto != null)
            {
                this.coddenominacion = dto.coddenominacion;
                this.nombre = dto.nombre;
                this.tipo = dto.tipo;
                this.valor = dto.valor;
                this.codempresa = dto.codempresa;
            }
        }

        /// <summary>
        /// Async factory, because a constructor cannot await: it runs the parameterless constructor
        /// first and then loads the record.
        /// </summary>
        public static async Task<Denominacion> CreateAsync(string coddenominacion, int codempresa)
        {
            var instance = new Denominacion();
            await instance.InitializeFromApiAsync(coddenominacion, codempresa).ConfigureAwait(false);
            return instance;
        }

        // ====== Propiedades ======
        public string coddenominacion { get; set; }
        public string nombre { get; set; }
        public string tipo { get; set; }
        public double valor { get; set; }
        public int codempresa { get; set; }

        /// <summary>
        /// Strings start as "" rather than null; valor and codempresa keep their default of 0.
        /// </summary>
        public Denominacion()
        {
            coddenominacion = "";
            nombre = "";
            tipo = "";
        }

        /// <summary>
        /// Blocking twin of CreateAsync that repeats the copy logic of InitializeFromApiAsync, so a
        /// property added to one copy needs adding to the other.
        /// </summary>
        public Denominacion(string coddenominacion, int codempresa)
            : this()
        {
            // sync wrapper
            var dto = ServiceLocator.Denominacion.Top1Async(coddenominacion, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.coddenominacion = dto.coddenominacion;
                this.nombre = dto.nombre;
                this.tipo = dto.tipo;
                this.valor = dto.valor;
                this.codempresa = dto.codempresa;
            }
        }

        // ======================================================
        //   CONSULTAS (sync wrappers)
        // ======================================================

        public int CantReg(int codempresa)
        {
            // Blocks the calling thread until the task ends; GetResult rethrows the task's own
            // exception rather than wrapping it in an AggregateException.
            return ServiceLocator.Denominacion
                .CantRegAsync(codempresa)
                .GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            return ToDtTipado(ServiceLocator.Denominacion.ObtenerTodosAsync(codempresa).GetAwaiter().GetResult());
        }

        public bool ExisteReg(string coddenominacion, int codempresa)
        {
            return ServiceLocator.Denominacion
                .ExisteRegAsync(coddenominacion, codempresa)
                .GetAwaiter().GetResult();
        }

        // ======================================================
        //   AGREGAR / MODIFICAR / ELIMINAR
        // ======================================================

        public void Agregar()
        {
            // Maps the same five properties as AgregarAsync; keep the two mappings in step.
            ServiceLocator.Denominacion.AgregarAsync(new DenominacionDto
            {
                coddenominacion = this.coddenominacion,
                nombre = this.nombre,
                tipo = this.tipo,
                valor = this.valor,
                codempresa = this.codempresa
            }).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            // Maps the same five properties as ModificarAsync; keep the two mappings in step.
            ServiceLocator.Denominacion.ModificarAsync(new DenominacionDto
            {
                coddenominacion = this.coddenominacion,
                nombre = this.nombre,
                tipo = this.tipo,
                valor = this.valor,
                codempresa = this.codempresa
            }).GetAwaiter().GetResult();
        }

        public void Eliminar(string coddenominacion, int codempresa)
        {
            ServiceLocator.Denominacion
                .EliminarAsync(coddenominacion, codempresa)
                .GetAwaiter().GetResult();
        }

        // ======================================================
        //   BUSCAR
        // ======================================================

        public DataTable Buscar(int codempresa, string termino)
        {
            // Builds the same table shape as BuscarAsync; a column change here should be mirrored
            // there so both paths give callers one schema.
            var list = ServiceLocator.Denominacion.Buscar(new DenominacionBuscarInputDto
            {
                codempresa = codempresa,
                termino = termino
            }).GetAwaiter().GetResult();

            // DenominacionBuscarDto: coddenominacion, nombre, tipo, valor, descripciondenominacion
            var dt = new DataTable();

            dt.Columns.AddDedup("coddenominacion", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("tipo", typeof(string));
            dt.Columns.AddDedup("valor", typeof(double));
            dt.Columns.AddDedup("descripciondenominacion", typeof(string));

            foreach (var x in list)
            {
                dt.Rows.Add(
                    x.coddenominacion ?? "",
                    x.nombre ?? "",
                    x.tipo ?? "",
                    x.valor,
                    x.descripciondenominacion ?? ""
                );
            }

            dt.AcceptChanges();
            return dt;
        }

        // ======================================================
        //   HELPERS
        // ======================================================

        static DataTable ToDt(GalvefenTablaDto dto)
        {
            var dt = new DataTable();
            // A null DTO yields an empty table with no columns, not null.
            if (dto == null) return dt;
            // Every column is typed object, so each cell keeps whatever type Unwrap produced.
            foreach (var c in dto.Columnas)
                dt.Columns.AddDedup(c, typeof(object));
            foreach (var fila in dto.Filas)
            {
                var row = dt.NewRow();
                // The bound on both counts drops extra cells in long rows; trailing cells missing
                // from short rows stay DBNull, the default for a new row.
                for (int i = 0; i < fila.Count && i < dt.Columns.Count; i++)
                    row[i] = Unwrap(fila[i]) ?? DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        // ToDt + tipado por columna: si el primer valor no nulo es string,
        // o la columna no tiene valores -> string; si no -> object.
        static DataTable ToDtTipado(GalvefenTablaDto src)
        {
            var dt = new DataTable();
            if (src == null) return dt;

            int n = src.Columnas.Count;
            // Rows are unwrapped into arrays first because each column's type is chosen from its
            // values before any column is added.
            var desenv = new List<object[]>();
            foreach (var fila in src.Filas)
            {
                var arr = new object[n];
                // Each array is n long; cells missing from a short row stay null and extra cells
                // are ignored.
                for (int i = 0; i < n && i < fila.Count; i++) arr[i] = Unwrap(fila[i]);
                desenv.Add(arr);
            }

            for (int i = 0; i < n; i++)
            {
                bool allSet = false, anyStr = false;
                foreach (var a in desenv)
                {
                    // Only the first non-null value decides the type. For example, cells null then
                    // 42 give long 42, so the column is object; null then "abc" gives string; a
                    // JSON date string unwraps to DateTime, so that column is object too; an
                    // all-null column becomes string.
                    if (a[i] != null) { allSet = true; anyStr = a[i] is string; break; }
                }
                dt.Columns.AddDedup(src.Columnas[i], (anyStr || !allSet) ? typeof(string) : typeof(object));
            }

            foreach (var a in desenv)
            {
                var row = dt.NewRow();
                // The cast to object lets ?? combine a cell value with DBNull.Value; null cells
                // are stored as DBNull.
                for (int i = 0; i < n; i++) row[i] = a[i] ?? (object)DBNull.Value;
                dt.Rows.Add(row);
            }
            dt.AcceptChanges();
            return dt;
        }

        static object Unwrap(object v)
        {
            // Only JsonElement values are converted; anything else, including null, is returned
            // unchanged.
            if (v is JsonElement je)
            {
                switch (je.ValueKind)
                {
                    case JsonValueKind.String:
                        {
                            var s = je.GetString();
                            // A string that TryGetDateTime accepts comes back as DateTime rather
                            // than text, which also changes how ToDtTipado types its column.
                            if (je.TryGetDateTime(out var dt2)) return dt2;
                            return s;
                        }
                    case JsonValueKind.Number:
                        // Integers that fit in Int64 come back as long (7 gives 7L); 2.5 fails
                        // that and returns as double; anything neither accepts is returned as raw
                        // JSON text.
                        if (je.TryGetInt64(out var l)) return l;
                        if (je.TryGetDouble(out var d)) return d;
                        return je.GetRawText();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    case JsonValueKind.Null: return null;
                    // Objects, arrays and other kinds come back as their raw JSON text.
                    default: return je.GetRawText();
                }
            }
            return v;
        }
    }
}
