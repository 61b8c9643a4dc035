/*
 * Represents one tipodocccaso record (coddoc, descripcion) loaded through
 * ServiceLocator.Tipodocccaso, and lists all records as a DataTable. Loading happens either in the
 * string constructor, which blocks on Top1, or in CreateAsync, which awaits it. Neither path
 * checks for a blank code, so a request is always sent. The sync and async ObtenerTodos build the
 * same three-column table inline, so any column change must be made in both.
 */
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>API-backed Tipodocccaso.</summary>
    public class Tipodocccaso
    {
        public string coddoc { get; set; } = "";
        public string descripcion { get; set; } = "";

        public Tipodocccaso() { }

        public Tipodocccaso(string coddoc)
        {
            // There is no blank check, so null or empty codes are still sent, and the HTTP client
            // turns null into an empty query value.
            var dto = ServiceLocator.Tipodocccaso.Top1(coddoc).GetAwaiter().GetResult();
            // Only the two stored fields are copied. The DTO's descripcionTipodocccaso appears
            // only in the table.
            if (dto != null) { this.coddoc = dto.coddoc ?? ""; descripcion = dto.descripcion ?? ""; }
        }

        public System.Data.DataTable ObtenerTodos()
        {
            var lista = ServiceLocator.Tipodocccaso.ObtenerTodos().GetAwaiter().GetResult();
            var dt = new System.Data.DataTable();
            // Column order must match the positional values passed to Rows.Add below.
            dt.Columns.AddDedup("coddoc", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("descripcionTipodocccaso", typeof(string));
            // A null list gives a table that has its three columns and no rows.
            if (lista != null)
                foreach (var r in lista)
                    dt.Rows.Add(r.coddoc ?? "", r.descripcion ?? "", r.descripcionTipodocccaso ?? "");
            return dt;
        }

        public async Task<System.Data.DataTable> ObtenerTodosAsync()
        {
            // Builds the same table as ObtenerTodos, but awaits the list instead of blocking the
            // calling thread on it.
            var lista = await ServiceLocator.Tipodocccaso.ObtenerTodos().ConfigureAwait(false);
            var dt = new System.Data.DataTable();
            dt.Columns.AddDedup("coddoc", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("descripcionTipodocccaso", typeof(string));
            if (lista != null)
                foreach (var r in lista)
                    dt.Rows.Add(r.coddoc ?? "", r.descripcion ?? "", r.descripcionTipodocccaso ?? "");
            return dt;
        }

        /// <summary>
        /// Blocks on the service call, so any HTTP failure surfaces here as the original exception.
        /// </summary>
        public bool ExisteReg(string coddoc)
            => ServiceLocator.Tipodocccaso.ExisteReg(coddoc).GetAwaiter().GetResult();
        private async Task InitializeFromApiAsync1(string coddoc)
        {
            var dto = await ServiceLocator.Tipodocccaso.Top1(coddoc).ConfigureAwait(false);
            if (dto is not null) { this.coddoc = dto.coddoc ?? ""; descripcion = dto.descripcion ?? ""; }
        }
        /// <summary>
        /// Returns after the awaited lookup. If Top1 returns null, the instance keeps its
        /// empty-string defaults.
        /// </summary>
        public static async Task<Tipodocccaso> CreateAsync(string coddoc)
        {
            var instance = new Tipodocccaso();
            await instance.InitializeFromApiAsync1(coddoc).ConfigureAwait(false);
            return instance;
        }


        /// <summary>
        /// Non-blocking form of ExisteReg. It returns the same bool from the same service call.
        /// </summary>
        public async Task<bool> ExisteRegAsync(string coddoc)
            => await ServiceLocator.Tipodocccaso.ExisteReg(coddoc).ConfigureAwait(false);
    }
}
