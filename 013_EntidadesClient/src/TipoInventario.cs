/*
 * Read-only client object for inventory types, backed by ServiceLocator.TipoInventario. It holds
 * one record's codtipo and descripcion, loaded by the code constructor or CreateAsync. It also
 * exposes the full list as a DataTable and an existence check, each in a blocking and an awaited
 * form.
 */
#nullable disable
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    // Tabla GLOBAL (sin empresa). Solo lectura: codigo/descripcion/
    // descripciontipo + ExisteReg + ObtenerTodos. Sin escritura en el cliente.
    public class TipoInventario
    {
        /// <summary>
        /// Empty defaults mean an unmatched code leaves both properties blank instead of null.
        /// </summary>
        public string codtipo { get; set; } = "";
        public string descripcion { get; set; } = "";

        public TipoInventario() { }

        /// <summary>
        /// Blocks on Top1, and a null result leaves the empty defaults untouched.
        /// </summary>
        public TipoInventario(string codtipo)
        {
            var dto = ServiceLocator.TipoInventario.Top1(codtipo).GetAwaiter().GetResult();
            if (dto != null) { this.codtipo = dto.codtipo ?? ""; descripcion = dto.descripcion ?? ""; }
        }

        /// <summary>
        /// A null list gives an empty three-column table, and null fields become "".
        /// descripciontipo appears only in the table and is not kept on the object.
        /// </summary>
        public DataTable ObtenerTodos()
        {
            var lista = ServiceLocator.TipoInventario.ObtenerTodos().GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codtipo", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("descripciontipo", typeof(string));
            if (lista != null) foreach (var d in lista)
                dt.Rows.Add(d.codtipo ?? "", d.descripcion ?? "", d.descripciontipo ?? "");
            return dt;
        }

        public bool ExisteReg(string codtipo) => ServiceLocator.TipoInventario.ExisteReg(codtipo).GetAwaiter().GetResult();

        /// <summary>
        /// Same table as ObtenerTodos, built after awaiting the service instead of blocking.
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync()
        {
            var lista = await ServiceLocator.TipoInventario.ObtenerTodos().ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codtipo", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("descripciontipo", typeof(string));
            if (lista != null) foreach (var d in lista)
                dt.Rows.Add(d.codtipo ?? "", d.descripcion ?? "", d.descripciontipo ?? "");
            return dt;
        }

        public async Task<bool> ExisteRegAsync(string codtipo) =>
            await ServiceLocator.TipoInventario.ExisteReg(codtipo).ConfigureAwait(false);

        private async Task InitializeFromApiAsync1(string codtipo)
        {
            var dto = await ServiceLocator.TipoInventario.Top1(codtipo).ConfigureAwait(false);
            if (dto != null) { this.codtipo = dto.codtipo ?? ""; descripcion = dto.descripcion ?? ""; }
        }
        /// <summary>
        /// Async counterpart to the code constructor. It never returns null, only an instance that
        /// may be blank.
        /// </summary>
        public static async System.Threading.Tasks.Task<TipoInventario> CreateAsync(string codtipo)
        {
            var instance = new TipoInventario();
            await instance.InitializeFromApiAsync1(codtipo).ConfigureAwait(false);
            return instance;
        }
    }
}
