/*
 * Wraps ServiceLocator.TipoMovimientoCaja for callers that work with DataTable, turning each
 * returned DTO list into a table of string columns. Unlike the bank counterpart, every query
 * builds its table inline, so the blocking and Async versions of a query repeat the same column
 * layout and must be changed together. Three layouts appear:
 * codtipo/nombre/operacion/descripciontipo, CodCta/Nombre/Operacion, and Codigo/Nombre/Operacion.
 * Blocking methods wait with GetAwaiter().GetResult(), and Async methods await with
 * ConfigureAwait(false). An instance can also be loaded with the fields of a single record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using static Entidades.Client.DataColumnDedupExtensions;

namespace Entidades.Client
{
    public class TipoMovimientoCaja
    {
        /// <summary>
        /// Builds the CodCta/Nombre/Operacion layout from TipoMovimientoCajaCboDto items, the same
        /// columns that ObtenerTodos2 produces. A null list yields the columns with no rows.
        /// </summary>
        internal static DataTable MovBancoCatalogo_ToDataTable(List<TipoMovimientoCajaCboDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("CodCta", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Operacion", typeof(string));
            if (lista != null) foreach (var d in lista) dt.Rows.Add(d.CodCta ?? "", d.Nombre ?? "", d.Operacion ?? "");
            return dt;
        }

        /// <summary>
        /// These default to empty strings, so they stay non-null when the lookup returns nothing.
        /// </summary>
        public string codtipo { get; set; } = "";
        public string nombre { get; set; } = "";
        public string operacion { get; set; } = "";

        public TipoMovimientoCaja() { }

        /// <summary>
        /// Blocks until Top1 completes. A null result leaves every field at its empty default.
        /// </summary>
        public TipoMovimientoCaja(string codtipo)
        {
            var dto = ServiceLocator.TipoMovimientoCaja.Top1(codtipo).GetAwaiter().GetResult();
            if (dto != null) { this.codtipo = dto.codtipo ?? ""; this.nombre = dto.nombre ?? ""; this.operacion = dto.operacion ?? ""; }
        }

        /// <summary>
        /// Rows.Add takes its values by position, so they must stay in column order. Each null
        /// field is replaced with an empty string before it is stored.
        /// </summary>
        public DataTable ObtenerTodos()
        {
            var lista = ServiceLocator.TipoMovimientoCaja.ObtenerTodos().GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codtipo", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("operacion", typeof(string));
            dt.Columns.AddDedup("descripciontipo", typeof(string));
            if (lista != null) foreach (var d in lista) dt.Rows.Add(d.codtipo ?? "", d.nombre ?? "", d.operacion ?? "", d.descripciontipo ?? "");
            return dt;
        }

        /// <summary>
        /// Uses the CodCta layout. ObtenerTodos2Async repeats these columns and must be kept
        /// identical to this method.
        /// </summary>
        public DataTable ObtenerTodos2()
        {
            var lista = ServiceLocator.TipoMovimientoCaja.ObtenerTodos2().GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("CodCta", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Operacion", typeof(string));
            if (lista != null) foreach (var d in lista) dt.Rows.Add(d.CodCta ?? "", d.Nombre ?? "", d.Operacion ?? "");
            return dt;
        }

        /// <summary>
        /// The code column here is named Codigo, not codtipo or CodCta, so code that reads it must
        /// use that name.
        /// </summary>
        public DataTable CboMovimiento()
        {
            var lista = ServiceLocator.TipoMovimientoCaja.CboMovimiento().GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Operacion", typeof(string));
            if (lista != null) foreach (var d in lista) dt.Rows.Add(d.Codigo ?? "", d.Nombre ?? "", d.Operacion ?? "");
            return dt;
        }

        /// <summary>
        /// Blocks the calling thread until the service answers.
        /// </summary>
        public bool ExisteReg(string codtipo) =>
            ServiceLocator.TipoMovimientoCaja.ExisteReg(codtipo).GetAwaiter().GetResult();

        /// <summary>
        /// Builds the same table as ObtenerTodos, and a change to either method's columns must be
        /// made in both. ConfigureAwait(false) lets the table be built off the caller's context.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync()
        {
            var lista = await ServiceLocator.TipoMovimientoCaja.ObtenerTodos().ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codtipo", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("operacion", typeof(string));
            dt.Columns.AddDedup("descripciontipo", typeof(string));
            if (lista != null) foreach (var d in lista) dt.Rows.Add(d.codtipo ?? "", d.nombre ?? "", d.operacion ?? "", d.descripciontipo ?? "");
            return dt;
        }

        public async Task<DataTable> ObtenerTodos2Async()
        {
            var lista = await ServiceLocator.TipoMovimientoCaja.ObtenerTodos2().ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("CodCta", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Operacion", typeof(string));
            if (lista != null) foreach (var d in lista) dt.Rows.Add(d.CodCta ?? "", d.Nombre ?? "", d.Operacion ?? "");
            return dt;
        }

        /// <summary>
        /// Async twin of CboMovimiento, with the same Codigo/Nombre/Operacion columns and the same
        /// null handling.
        /// </summary>
        public async Task<DataTable> CboMovimientoAsync()
        {
            var lista = await ServiceLocator.TipoMovimientoCaja.CboMovimiento().ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            dt.Columns.AddDedup("Operacion", typeof(string));
            if (lista != null) foreach (var d in lista) dt.Rows.Add(d.Codigo ?? "", d.Nombre ?? "", d.Operacion ?? "");
            return dt;
        }

        public async Task<bool> ExisteRegAsync(string codtipo) =>
            await ServiceLocator.TipoMovimientoCaja.ExisteReg(codtipo).ConfigureAwait(false);

        /// <summary>
        /// Follows the blocking constructor's null handling and is called only from CreateAsync.
        /// </summary>
        private async Task InitializeFromApiAsync1(string codtipo)
        {
            var dto = await ServiceLocator.TipoMovimientoCaja.Top1(codtipo).ConfigureAwait(false);
            if (dto != null) { this.codtipo = dto.codtipo ?? ""; this.nombre = dto.nombre ?? ""; this.operacion = dto.operacion ?? ""; }
        }

        /// <summary>
        /// A constructor cannot await, so this creates an empty instance and fills it
        /// asynchronously. If Top1 returns null, the instance still comes back with empty fields.
        /// </summary>
        public static async Task<TipoMovimientoCaja> CreateAsync(string codtipo)
        {
            var instance = new TipoMovimientoCaja();
            await instance.InitializeFromApiAsync1(codtipo).ConfigureAwait(false);
            return instance;
        }
    }
}
