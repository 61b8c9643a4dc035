/*
 * Wraps ServiceLocator.Tipodoccc as a mutable record with coddoc, descripcion and operacion, and
 * adds helpers that return the service's lists as DataTables. A record is loaded either by the
 * string constructor, which blocks on Top1, or by CreateAsync, which builds an empty instance and
 * then awaits the same lookup. Both paths skip blank codes and copy fields through CopyFrom. The
 * sync and async list methods all pass their results to Build, so every table has the same
 * three-column shape.
 */
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>API-backed Tipodoccc.</summary>
    public class Tipodoccc
    {
        /// <summary>
        /// Defaults are empty strings, so a skipped or unsuccessful lookup leaves "" rather than
        /// null.
        /// </summary>
        public string coddoc { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string operacion { get; set; } = "";

        public Tipodoccc() { }

        public Tipodoccc(string coddoc)
        {
            // A null, empty or whitespace code sends no request and keeps the defaults.
            if (string.IsNullOrWhiteSpace(coddoc)) return;
            // GetAwaiter().GetResult() blocks the calling thread until the request ends and
            // rethrows its exception directly, not wrapped in an AggregateException.
            var dto = ServiceLocator.Tipodoccc.Top1(coddoc).GetAwaiter().GetResult();
            // A null DTO, which the HTTP client returns for 404 or 400, leaves the instance at its
            // defaults.
            if (dto != null) CopyFrom(dto);
        }

        public System.Data.DataTable ObtenerTodos()
            => Build(ServiceLocator.Tipodoccc.ObtenerTodos().GetAwaiter().GetResult());

        public System.Data.DataTable ObtenerTodos2()
            => Build(ServiceLocator.Tipodoccc.ObtenerTodos2().GetAwaiter().GetResult());

        public async Task<System.Data.DataTable> ObtenerTodosAsync()
            => Build(await ServiceLocator.Tipodoccc.ObtenerTodos().ConfigureAwait(false));

        public async Task<System.Data.DataTable> ObtenerTodos2Async()
            => Build(await ServiceLocator.Tipodoccc.ObtenerTodos2().ConfigureAwait(false));

        public bool ExisteReg(string coddoc)
            => ServiceLocator.Tipodoccc.ExisteReg(coddoc).GetAwaiter().GetResult();

        public async Task<bool> ExisteRegAsync(string coddoc)
            => await ServiceLocator.Tipodoccc.ExisteReg(coddoc).ConfigureAwait(false);

        private static System.Data.DataTable Build(System.Collections.Generic.List<TipodocccDto> lista)
        {
            var dt = new System.Data.DataTable();
            // Rows.Add below fills columns by position, so the value order there must match this
            // column order.
            dt.Columns.AddDedup("coddoc", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("descripciontipodoccc", typeof(string));
            // A null list gives a table with only the three columns. Null strings become "", so
            // {coddoc="F1", descripcion=null, descripciontipodoccc="X"} becomes the row ("F1", "",
            // "X").
            if (lista != null)
                foreach (var r in lista)
                    dt.Rows.Add(r.coddoc ?? "", r.descripcion ?? "", r.descripciontipodoccc ?? "");
            return dt;
        }

        /// <summary>
        /// operacion is only ever filled here, from Top1. The table from Build has no operacion
        /// column.
        /// </summary>
        private void CopyFrom(TipodocccDto d)
        {
            coddoc = d.coddoc ?? "";
            descripcion = d.descripcion ?? "";
            operacion = d.operacion ?? "";
        }
        private async Task InitializeFromApiAsync1(string coddoc)
        {
            // Same blank-code guard as the string constructor, so both loading paths behave alike.
            if (string.IsNullOrWhiteSpace(coddoc))
                return;

            var dto = await ServiceLocator.Tipodoccc.Top1(coddoc).ConfigureAwait(false);
            if (dto is not null) CopyFrom(dto);
        }
        /// <summary>
        /// Async counterpart of the string constructor. It returns only after the lookup finishes,
        /// with defaults kept if the code is blank or not found.
        /// </summary>
        public static async Task<Tipodoccc> CreateAsync(string coddoc)
        {
            var instance = new Tipodoccc();
            await instance.InitializeFromApiAsync1(coddoc).ConfigureAwait(false);
            return instance;
        }
    }
}
