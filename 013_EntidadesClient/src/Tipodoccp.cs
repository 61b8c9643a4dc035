/*
 * Holds one tipodoccp record (coddoc, descripcion) fetched through ServiceLocator.Tipodoccp, and
 * returns its lists as two-column Codigo/Nombre DataTables. The record is loaded by the blocking
 * string constructor or by the awaited CreateAsync, and both copy fields only when Top1's DTO is
 * not null. The list methods call either ObtenerTodos or ObtenerTodosOrdendeCompra and pass the
 * TipodoccpCboDto items to Build, so every table here has the same shape.
 */
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>API-backed Tipodoccp (CBO-shaped: codigo/nombre).</summary>
    public class Tipodoccp
    {
        public string coddoc { get; set; } = "";
        public string descripcion { get; set; } = "";

        public Tipodoccp() { }

        public Tipodoccp(string coddoc)
        {
            // There is no blank-code check, so Top1 is requested for any input, including null.
            var dto = ServiceLocator.Tipodoccp.Top1(coddoc).GetAwaiter().GetResult();
            // If the DTO is null, both fields keep their empty-string defaults.
            if (dto != null) { this.coddoc = dto.coddoc ?? ""; descripcion = dto.descripcion ?? ""; }
        }

        public System.Data.DataTable ObtenerTodos()
            => Build(ServiceLocator.Tipodoccp.ObtenerTodos().GetAwaiter().GetResult());

        public async Task<System.Data.DataTable> ObtenerTodosAsync()
            => Build(await ServiceLocator.Tipodoccp.ObtenerTodos().ConfigureAwait(false));

        /// <summary>
        /// Calls the same service method and builds the same table as ObtenerTodosAsync.
        /// </summary>
        public async Task<System.Data.DataTable> ObtenerTodosLegacyAsync()
            => Build(await ServiceLocator.Tipodoccp.ObtenerTodos().ConfigureAwait(false));

        /// <summary>
        /// Uses the service's orden-compra list, which has the same Codigo/Nombre item type and so
        /// gives the same table shape.
        /// </summary>
        public System.Data.DataTable ObtenerTodosOrdendeCOmpra()
            => Build(ServiceLocator.Tipodoccp.ObtenerTodosOrdendeCompra().GetAwaiter().GetResult());

        public async Task<System.Data.DataTable> ObtenerTodosOrdendeCOmpraAsync()
            => Build(await ServiceLocator.Tipodoccp.ObtenerTodosOrdendeCompra().ConfigureAwait(false));

        public bool ExisteReg(string coddoc)
            => ServiceLocator.Tipodoccp.ExisteReg(coddoc).GetAwaiter().GetResult();

        public async Task<bool> ExisteRegAsync(string coddoc)
            => await ServiceLocator.Tipodoccp.ExisteReg(coddoc).ConfigureAwait(false);

        private static System.Data.DataTable Build(System.Collections.Generic.List<TipodoccpCboDto> lista)
        {
            var dt = new System.Data.DataTable();
            // Column order must match the positional values passed to Rows.Add below.
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            // A null list gives an empty two-column table. A null field becomes "", so
            // {Codigo="OC", Nombre=null} becomes the row ("OC", "").
            if (lista != null)
                foreach (var r in lista)
                    dt.Rows.Add(r.Codigo ?? "", r.Nombre ?? "");
            return dt;
        }
        private async Task InitializeFromApiAsync1(string coddoc)
        {
            var dto = await ServiceLocator.Tipodoccp.Top1(coddoc).ConfigureAwait(false);
            if (dto is not null) { this.coddoc = dto.coddoc ?? ""; descripcion = dto.descripcion ?? ""; }
        }
        /// <summary>
        /// Async factory that returns the instance only after Top1 has completed and its fields, if
        /// any, have been copied.
        /// </summary>
        public static async Task<Tipodoccp> CreateAsync(string coddoc)
        {
            var instance = new Tipodoccp();
            await instance.InitializeFromApiAsync1(coddoc).ConfigureAwait(false);
            return instance;
        }
    }
}
