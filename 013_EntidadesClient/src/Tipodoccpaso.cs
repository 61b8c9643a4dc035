/*
 * Represents one tipodoccpaso record (coddoc, descripcion) loaded through
 * ServiceLocator.Tipodoccpaso, and lists all records as a DataTable. The string constructor blocks
 * on Top1, while CreateAsync awaits it. Neither checks for a blank code before calling. The sync
 * and async ObtenerTodos build the same three-column table inline, so a column change must be made
 * in both to keep them consistent.
 */
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>API-backed Tipodoccpaso.</summary>
    public class Tipodoccpaso
    {
        public string coddoc { get; set; } = "";
        public string descripcion { get; set; } = "";

        public Tipodoccpaso() { }

        public Tipodoccpaso(string coddoc)
        {
            // A request is sent even for a null or blank code, and the HTTP client turns null into
            // an empty query value.
            var dto = ServiceLocator.Tipodoccpaso.Top1(coddoc).GetAwaiter().GetResult();
            // Only the two stored fields are copied. descripcionTipodoccpaso is used only in the
            // table.
            if (dto != null) { this.coddoc = dto.coddoc ?? ""; descripcion = dto.descripcion ?? ""; }
        }

        public System.Data.DataTable ObtenerTodos()
        {
            var lista = ServiceLocator.Tipodoccpaso.ObtenerTodos().GetAwaiter().GetResult();
            var dt = new System.Data.DataTable();
            // Rows.Add fills columns by position, so these three must stay in the same order as
            // its arguments.
            dt.Columns.AddDedup("coddoc", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("descripcionTipodoccpaso", typeof(string));
            // A null list leaves a table with columns and no rows. {coddoc="P1", descripcion=null,
            // descripcionTipodoccpaso="Z"} becomes ("P1", "", "Z").
            if (lista != null)
                foreach (var r in lista)
                    dt.Rows.Add(r.coddoc ?? "", r.descripcion ?? "", r.descripcionTipodoccpaso ?? "");
            return dt;
        }

        public async Task<System.Data.DataTable> ObtenerTodosAsync()
        {
            // Builds the same table as ObtenerTodos, but the list is awaited rather than blocked
            // on.
            var lista = await ServiceLocator.Tipodoccpaso.ObtenerTodos().ConfigureAwait(false);
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("coddoc", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("descripcionTipodoccpaso", typeof(string));
            if (lista != null)
                foreach (var r in lista)
                    dt.Rows.Add(r.coddoc ?? "", r.descripcion ?? "", r.descripcionTipodoccpaso ?? "");
            return dt;
        }

        /// <summary>
        /// Blocking wrapper, so any HTTP exception from the service call propagates here.
        /// </summary>
        public bool ExisteReg(string coddoc)
            => ServiceLocator.Tipodoccpaso.ExisteReg(coddoc).GetAwaiter().GetResult();
        private async Task InitializeFromApiAsync1(string coddoc)
        {
            var dto = await ServiceLocator.Tipodoccpaso.Top1(coddoc).ConfigureAwait(false);
            if (dto is not null) { this.coddoc = dto.coddoc ?? ""; descripcion = dto.descripcion ?? ""; }
        }
        /// <summary>
        /// Returns after the awaited lookup. If Top1 returns null, the fields stay "".
        /// </summary>
        public static async Task<Tipodoccpaso> CreateAsync(string coddoc)
        {
            var instance = new Tipodoccpaso();
            await instance.InitializeFromApiAsync1(coddoc).ConfigureAwait(false);
            return instance;
        }


        /// <summary>
        /// Awaited form of ExisteReg. It calls the same service method.
        /// </summary>
        public async Task<bool> ExisteRegAsync(string coddoc)
            => await ServiceLocator.Tipodoccpaso.ExisteReg(coddoc).ConfigureAwait(false);
    }
}
