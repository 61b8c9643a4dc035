/*
 * Wraps the calls on ServiceLocator.TabuladorRislr as a client entity, giving each one an async
 * form and a blocking form. A single record is loaded through Top1, either by CreateAsync or by
 * the one-argument constructor. Both fill the three properties and fall back to empty strings when
 * nothing is found. List results are reshaped into a two-column DataTable of code and name.
 */
using System;
using System.Data;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    // ─────────────────────────────────────────────────────────────────────
    //  Entidad cliente — consume ServiceLocator.TabuladorRislr
    // ─────────────────────────────────────────────────────────────────────
    public class TabuladorRislr
    {
        /// <summary>
        /// The count and existence calls pass straight through. ConfigureAwait(false) keeps each
        /// continuation off any captured synchronization context.
        /// </summary>
        public async Task<int> CantRegAsync() => await ServiceLocator.TabuladorRislr.CantReg().ConfigureAwait(false);
        public async Task<bool> ExisteRegAsync(string codtabulador) => await ServiceLocator.TabuladorRislr.ExisteReg(codtabulador).ConfigureAwait(false);

        public async Task<DataTable> ObtenerTodosAsync()
        {
            // Copies the Codigo/Nombre pairs into a table of strings, turning null fields into
            // empty text.
            var items = await ServiceLocator.TabuladorRislr.ObtenerTodos().ConfigureAwait(false);

            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));

            foreach (var x in items)
            {
                // Values are positional: the first goes to Codigo and the second to Nombre, so the
                // argument order must follow the column order above.
                dt.Rows.Add(x.Codigo ?? "", x.Nombre ?? "");
            }

            // AcceptChanges marks every added row as Unchanged, so a later GetChanges on this
            // table reports only edits made after loading.
            dt.AcceptChanges();
            return dt;
        }

        // ── Carga el registro indicado desde la API ──────────────────────
        private async Task InitializeFromApiAsync(string codtabulador)
        {
            // Used by CreateAsync. A found record sets codtabulador to the requested code, not to
            // a value read from the response. A null result leaves all three properties as empty
            // strings rather than null.
            var item = await ServiceLocator.TabuladorRislr.Top1(codtabulador).ConfigureAwait(false);
            if (item != null)
            {
                this.codtabulador = codtabulador;
                this.descripcion = item.descripcion ?? "";
                this.codtipopersona = item.codtipopersona ?? "";
            }
            else
            {
                this.codtabulador = "";
                this.descripcion = "";
                this.codtipopersona = "";
            }
        }

        /// <summary>
        /// A constructor cannot await, so the instance is built empty and then filled by
        /// InitializeFromApiAsync before it is returned.
        /// </summary>
        public static async Task<Entidades.Client.TabuladorRislr> CreateAsync(string codtabulador)
        {
            var instance = new Entidades.Client.TabuladorRislr();
            await instance.InitializeFromApiAsync(codtabulador).ConfigureAwait(false);
            return instance;
        }

        // ── Propiedades públicas ─────────────────────────────────────────
        public string codtabulador { get; set; }
        public string descripcion { get; set; }
        public string codtipopersona { get; set; }

        // ── Constructores ────────────────────────────────────────────────
        public TabuladorRislr() { }

        /// <summary>
        /// Blocking counterpart of CreateAsync with the same found/not-found rules.
        /// GetAwaiter().GetResult() holds the calling thread until Top1 ends and rethrows its
        /// exception unwrapped. The parameterless constructor, by contrast, leaves all three
        /// properties null.
        /// </summary>
        public TabuladorRislr(string codtabulador)
        {
            var item = ServiceLocator.TabuladorRislr.Top1(codtabulador).GetAwaiter().GetResult();
            if (item != null)
            {
                this.codtabulador = codtabulador;
                this.descripcion = item.descripcion ?? "";
                this.codtipopersona = item.codtipopersona ?? "";
                return;
            }
            this.codtabulador = "";
            this.descripcion = "";
            this.codtipopersona = "";
        }

        // ── Métodos síncronos ────────────────────────────────────────────
        public int CantReg() => ServiceLocator.TabuladorRislr.CantReg().GetAwaiter().GetResult();
        /// <summary>
        /// Each synchronous method repeats its async twin but blocks on the call with
        /// GetAwaiter().GetResult().
        /// </summary>
        public bool ExisteReg(string codtabulador) => ServiceLocator.TabuladorRislr.ExisteReg(codtabulador).GetAwaiter().GetResult();

        public DataTable ObtenerTodos()
        {
            // Same table shape as ObtenerTodosAsync, so a change to the columns must be made in
            // both places.
            var items = ServiceLocator.TabuladorRislr.ObtenerTodos().GetAwaiter().GetResult();

            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));

            foreach (var x in items)
            {
                dt.Rows.Add(x.Codigo ?? "", x.Nombre ?? "");
            }

            dt.AcceptChanges();
            return dt;
        }
    }
}
