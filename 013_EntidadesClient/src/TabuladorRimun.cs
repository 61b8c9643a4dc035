/*
 * Exposes one tabulator record as three string properties and forwards lookups, counts, edits and
 * searches to ServiceLocator.TabuladorRimun, in blocking and async forms. Loading by code, through
 * the constructor or CreateAsync, copies the result into the properties, with empty strings for
 * anything missing. Agregar and Modificar send the current property values through BuildDto, so
 * the properties must be set before calling them. Eliminar and ExisteReg take the code as an
 * argument instead. List results become a DataTable with five string columns, built by GridToDt or
 * inline in the two search methods.
 */
namespace Entidades.Client
{
    using System;
    using System.Data;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using Entidades.Contracts.Dtos;

    /// <summary>
    /// Wrapper de cliente para TabuladorRimun que llama al endpoint
    /// /api/tabulador-rimun. Propiedades: codtabulador, descripcion, codtipopersona.
    /// Buscar devuelve un DataTable con las columnas:
    ///   codtabulador, descripcion, codtipopersona, descripciontipopersona, descripciontabulador.
    /// Métodos síncronos hacen .GetAwaiter().GetResult() para preservar firmas síncronas.
    /// </summary>
    public class TabuladorRimun
    {

        #region propiedades
        /// <summary>
        /// These default to empty strings, so a fresh instance sends empty values, not null,
        /// through BuildDto.
        /// </summary>
        public string codtabulador { get; set; } = "";
        public string descripcion { get; set; } = "";
        public string codtipopersona { get; set; } = "";
        #endregion

        #region ctors
        public TabuladorRimun() { }

        public TabuladorRimun(string codtabulador)
        {
            // Blocks the calling thread until the service answers; CreateAsync is the non-blocking
            // way to load.
            var dto = ServiceLocator.TabuladorRimun.Top1(codtabulador).GetAwaiter().GetResult();
            // A null result leaves all three properties as empty strings.
            this.codtabulador = dto?.codtabulador ?? "";
            this.descripcion = dto?.descripcion ?? "";
            this.codtipopersona = dto?.codtipopersona ?? "";
        }
        #endregion

        #region métodos sync
        public int CantReg() => ServiceLocator.TabuladorRimun.CantReg().GetAwaiter().GetResult();

        public DataTable ObtenerTodos()
        {
            var lista = ServiceLocator.TabuladorRimun.ObtenerTodos().GetAwaiter().GetResult();
            return GridToDt(lista);
        }

        public bool ExisteReg(string codtabulador) =>
            ServiceLocator.TabuladorRimun.ExisteReg(codtabulador).GetAwaiter().GetResult();

        public void Agregar() =>
            ServiceLocator.TabuladorRimun.Agregar(BuildDto()).GetAwaiter().GetResult();

        public void Modificar() =>
            ServiceLocator.TabuladorRimun.Modificar(BuildDto()).GetAwaiter().GetResult();

        /// <summary>
        /// Deletes by the argument, not by this instance's codtabulador.
        /// </summary>
        public void Eliminar(string codtabulador) =>
            ServiceLocator.TabuladorRimun.Eliminar(codtabulador).GetAwaiter().GetResult();

        /// <summary>
        /// The criteria are sent as given, nulls included, and descripcionContiene is passed
        /// through unchanged.
        /// </summary>
        public DataTable Buscar(string codigo, string nombre, bool descripcionContiene)
        {
            var lista = ServiceLocator.TabuladorRimun
                .Buscar(new TabuladorRimunBuscarInputDto
                {
                    codigo = codigo,
                    nombre = nombre,
                    descripcionContiene = descripcionContiene,
                }).GetAwaiter().GetResult();
            // These are the same five columns as GridToDt; keep the two search methods and
            // GridToDt in step when changing the schema.
            var dt = new DataTable();
            dt.Columns.AddDedup("codtabulador", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("codtipopersona", typeof(string));
            dt.Columns.AddDedup("descripciontipopersona", typeof(string));
            dt.Columns.AddDedup("descripciontabulador", typeof(string));
            foreach (var item in lista)
            {
                // Null fields become empty strings, so every cell is a string and none is DBNull.
                dt.Rows.Add(
                    item.codtabulador ?? "",
                    item.descripcion ?? "",
                    item.codtipopersona ?? "",
                    item.descripciontipopersona ?? "",
                    item.descripciontabulador ?? ""
                );
            }
            // Marks the rows Unchanged, whereas ObtenerTodos leaves its rows Added, which matters
            // to code that reads RowState or calls GetChanges.
            dt.AcceptChanges();
            return dt;
        }
        #endregion

        #region métodos asíncronos
        /// <summary>
        /// Same null handling as the string constructor.
        /// </summary>
        private async Task InitializeFromApiAsync1(string codtabulador)
        {
            var dto = await ServiceLocator.TabuladorRimun.Top1(codtabulador).ConfigureAwait(false);
            this.codtabulador = dto?.codtabulador ?? "";
            this.descripcion = dto?.descripcion ?? "";
            this.codtipopersona = dto?.codtipopersona ?? "";
        }

        /// <summary>
        /// Factory async — construye una instancia de TabuladorRimun con los campos cargados desde el endpoint.
        /// </summary>
        public static async Task<TabuladorRimun> CreateAsync(string codtabulador)
        {
            var instance = new TabuladorRimun();
            await instance.InitializeFromApiAsync1(codtabulador).ConfigureAwait(false);
            return instance;
        }

        public async Task<int> CantRegAsync() => await ServiceLocator.TabuladorRimun.CantReg().ConfigureAwait(false);

        public async Task<DataTable> ObtenerTodosAsync()
        {
            var lista = await ServiceLocator.TabuladorRimun.ObtenerTodos().ConfigureAwait(false);
            return GridToDt(lista);
        }

        public async Task<bool> ExisteRegAsync(string codtabulador) =>
            await ServiceLocator.TabuladorRimun.ExisteReg(codtabulador).ConfigureAwait(false);

        public async Task AgregarAsync() =>
            await ServiceLocator.TabuladorRimun.Agregar(BuildDto()).ConfigureAwait(false);

        public async Task ModificarAsync() =>
            await ServiceLocator.TabuladorRimun.Modificar(BuildDto()).ConfigureAwait(false);

        public async Task EliminarAsync(string codtabulador) =>
            await ServiceLocator.TabuladorRimun.Eliminar(codtabulador).ConfigureAwait(false);

        /// <summary>
        /// Async copy of Buscar, with the same columns, the same empty-string substitution and the
        /// same AcceptChanges.
        /// </summary>
        public async Task<DataTable> BuscarAsync(string codigo, string nombre, bool descripcionContiene)
        {
            var lista = await ServiceLocator.TabuladorRimun
                .Buscar(new TabuladorRimunBuscarInputDto
                {
                    codigo = codigo,
                    nombre = nombre,
                    descripcionContiene = descripcionContiene,
                }).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codtabulador", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("codtipopersona", typeof(string));
            dt.Columns.AddDedup("descripciontipopersona", typeof(string));
            dt.Columns.AddDedup("descripciontabulador", typeof(string));
            foreach (var item in lista)
            {
                dt.Rows.Add(
                    item.codtabulador ?? "",
                    item.descripcion ?? "",
                    item.codtipopersona ?? "",
                    item.descripciontipopersona ?? "",
                    item.descripciontabulador ?? ""
                );
            }
            dt.AcceptChanges();
            return dt;
        }
        #endregion

        /// <summary>
        /// Captures the property values at call time; changing a property afterwards does not alter
        /// a request already built.
        /// </summary>
        private TabuladorRimunDto BuildDto() => new TabuladorRimunDto
        {
            codtabulador = this.codtabulador,
            descripcion = this.descripcion,
            codtipopersona = this.codtipopersona,
        };

        /// <summary>
        /// A null list gives the five columns and no rows.
        /// </summary>
        private static DataTable GridToDt(List<TabuladorRimunGridDto> lista)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codtabulador", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            dt.Columns.AddDedup("codtipopersona", typeof(string));
            dt.Columns.AddDedup("descripciontipopersona", typeof(string));
            dt.Columns.AddDedup("descripciontabulador", typeof(string));
            // The columns are added before this check, so even an empty result has the expected
            // schema.
            if (lista == null)
                return dt;
            foreach (var item in lista)
            {
                dt.Rows.Add(
                    item.codtabulador ?? "",
                    item.descripcion ?? "",
                    item.codtipopersona ?? "",
                    item.descripciontipopersona ?? "",
                    item.descripciontabulador ?? ""
                );
            }
            return dt;
        }

    }
}
