/*
 * Holds the fields of one LlegadaPesca record and reaches the server only through
 * ServiceLocator.LlegadaPesca. Read methods fetch DTO lists and reshape them into DataTables with
 * fixed column names and types, replacing null strings with empty ones. AgregarAsync and Agregar
 * copy the instance fields into a LlegadaPescaDto and send it. Each operation has an async form
 * and a synchronous form that blocks on GetAwaiter().GetResult(). Both forms build the same
 * result, so they must be changed together. Loading by key goes through Top1, and a null result
 * leaves the same defaults as the parameterless constructor.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// Entidad LlegadaPesca (Entidades.Client): estado + métodos vía API (ServiceLocator).
    /// Sin conexión SQL en este proyecto.
    /// </summary>
    public class LlegadaPesca
    {
        /// <summary>
        /// Devuelve las llegadas sin guía como DataTable.
        /// </summary>
        public async Task<DataTable> ObtenerTodosSinGuiaAsync(int codempresa)
        {
            // A null list from the service still returns a table with all four columns defined,
            // only with no rows.
            var rows = await ServiceLocator.LlegadaPesca.ObtenerTodosSinGuia(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            // Rows.Add below assigns values by position, so this column order must match its
            // argument order.
            dt.Columns.AddDedup("codllegada", typeof(int));
            dt.Columns.AddDedup("fecha",      typeof(DateTime));
            dt.Columns.AddDedup("codproveedor", typeof(string));
            dt.Columns.AddDedup("proveedor",    typeof(string));

            if (rows != null)
            {
                foreach (var r in rows)
                    dt.Rows.Add(r.codllegada, r.fecha, r.codproveedor ?? "", r.proveedor ?? "");
            }
            // Marks the filled rows Unchanged, so the returned table has no pending additions in
            // RowState or GetChanges.
            dt.AcceptChanges();
            return dt;
        }

        public async Task<DataTable> ObtenerTodos2Async(int codempresa)
        {
            var rows = await ServiceLocator.LlegadaPesca.ObtenerTodos2(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            // This table uses the names Llegada, Fecha and Proveedor, not the lowercase names of
            // ObtenerTodosSinGuiaAsync. Code that reads columns by name must use the set that
            // matches the method.
            dt.Columns.AddDedup("Llegada", typeof(int));
            dt.Columns.AddDedup("Fecha", typeof(DateTime));
            dt.Columns.AddDedup("Proveedor", typeof(string));
            if (rows != null)
                foreach (var r in rows)
                    dt.Rows.Add(r.Llegada, r.Fecha, r.Proveedor ?? "");

            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Inserta usando los datos de esta instancia.
        /// </summary>
        public async Task AgregarAsync()
        {
            // Sends whatever the fields hold at call time, and a null codproveedor is sent as an
            // empty string.
            await ServiceLocator.LlegadaPesca.Agregar(new LlegadaPescaDto
            {
                codllegada  = codllegada,
                fecha       = fecha,
                fechainc    = fechainc,
                codempresa  = codempresa,
                codproveedor = codproveedor ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Filled by the loading constructor or CreateAsync, and copied into the DTO by Agregar and
        /// AgregarAsync.
        /// </summary>
        public int    codllegada   { get; set; }
        public DateTime fecha     { get; set; }
        public DateTime fechainc  { get; set; }
        public int    codempresa  { get; set; }
        public string codproveedor { get; set; }

        public LlegadaPesca()
        {
            codllegada  = 0;
            // The same fixed default date is repeated in both not-found branches below, so all
            // three must change together.
            fecha       = new DateTime(2000, 1, 1);
            fechainc    = new DateTime(2000, 1, 1);
            codempresa  = 0;
            codproveedor = "";
        }

        public LlegadaPesca(int codllegada, int codempresa)
        {
            // Blocks the calling thread until Top1 returns. A null result takes the default
            // branch, and any exception from the service propagates out of the constructor.
            var dto = ServiceLocator.LlegadaPesca.Top1(codllegada, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codllegada = dto.codllegada;
                fecha            = dto.fecha;
                fechainc         = dto.fechainc;
                this.codempresa  = dto.codempresa;
                // Copied as received, so codproveedor can be null here although every other path
                // sets an empty string. Agregar and AgregarAsync send "" in that case.
                codproveedor     = dto.codproveedor;
            }
            else
            {
                this.codllegada   = 0;
                fecha             = new DateTime(2000, 1, 1);
                fechainc          = new DateTime(2000, 1, 1);
                this.codempresa   = 0;
                codproveedor      = "";
            }
        }

        /// <summary>
        /// Asincrónica: preferir esto desde WinForms/WPF si no se quiere usar GetAwaiter().GetResult().
        /// </summary>
        public static async Task<LlegadaPesca> CreateAsync(int codllegada, int codempresa)
        {
            // Starts from the parameterless constructor, so no blocking call is made, then fills
            // the fields asynchronously. The instance holds either the loaded record or the
            // defaults.
            var instance = new LlegadaPesca();
            await instance.InitializeFromApiAsync1(codllegada, codempresa).ConfigureAwait(false);
            return instance;
        }

        private async Task InitializeFromApiAsync1(int codllegada, int codempresa)
        {
            // Same copy and fallback logic as the loading constructor, so the two must be kept in
            // step.
            var dto = await ServiceLocator.LlegadaPesca.Top1(codllegada, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.codllegada   = dto.codllegada;
                fecha             = dto.fecha;
                fechainc          = dto.fechainc;
                this.codempresa   = dto.codempresa;
                codproveedor      = dto.codproveedor;
            }
            else
            {
                this.codllegada   = 0;
                fecha             = new DateTime(2000, 1, 1);
                fechainc          = new DateTime(2000, 1, 1);
                this.codempresa   = 0;
                codproveedor      = "";
            }
        }

        public DataTable ObtenerTodosSinGuia(int codempresa)
        {
            // Synchronous twin of ObtenerTodosSinGuiaAsync, with the same columns, null handling
            // and AcceptChanges, but it blocks until the list arrives.
            var rows = ServiceLocator.LlegadaPesca.ObtenerTodosSinGuia(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codllegada", typeof(int));
            dt.Columns.AddDedup("fecha",      typeof(DateTime));
            dt.Columns.AddDedup("codproveedor", typeof(string));
            dt.Columns.AddDedup("proveedor",    typeof(string));

            if (rows != null)
            {
                foreach (var r in rows)
                    dt.Rows.Add(r.codllegada, r.fecha, r.codproveedor ?? "", r.proveedor ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerTodos2(int codempresa)
        {
            // Synchronous twin of ObtenerTodos2Async, with the same three columns.
            var rows = ServiceLocator.LlegadaPesca.ObtenerTodos2(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Llegada", typeof(int));
            dt.Columns.AddDedup("Fecha", typeof(DateTime));
            dt.Columns.AddDedup("Proveedor", typeof(string));
            if (rows != null)
                foreach (var r in rows)
                    dt.Rows.Add(r.Llegada, r.Fecha, r.Proveedor ?? "");

            dt.AcceptChanges();
            return dt;
        }

        public void Agregar()
        {
            // Blocks until the insert finishes. GetAwaiter().GetResult() rethrows the service's
            // exception directly, not wrapped in AggregateException.
            ServiceLocator.LlegadaPesca.Agregar(new LlegadaPescaDto
            {
                codllegada   = codllegada,
                fecha        = fecha,
                fechainc     = fechainc,
                codempresa   = codempresa,
                codproveedor = codproveedor ?? ""
            }).GetAwaiter().GetResult();
        }
    }
}
