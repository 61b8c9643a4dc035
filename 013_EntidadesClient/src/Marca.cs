/*
 * Exposes the brand operations of ServiceLocator.Marca through an object that carries codmarca,
 * nombre and codempresa. Each operation comes in an async form and in a blocking form that waits
 * with GetAwaiter().GetResult(). Lookups and counts pass their arguments straight through. List
 * results are copied into DataTables with fixed string columns, and null fields are replaced by
 * empty strings. Agregar and Modificar, with their async forms, send the current property values,
 * so those properties must be set first, either directly or by loading an existing brand through
 * the (codmarca, codempresa) constructor or CreateAsync.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    /// <summary>
    /// The instance state is only the three properties at the end; the lookup, list and delete
    /// methods ignore it and use their own arguments.
    /// </summary>
    public class Marca
    {
        public async Task<bool> ExisteRegAsync(string codmarca, int codempresa)
        {
            return await ServiceLocator.Marca.ExisteReg(codmarca, codempresa).ConfigureAwait(false);
        }

        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.Marca.CantReg(codempresa).ConfigureAwait(false);
        }

        public async Task<bool> ExisteRegDescriAsync(string descripcion, int codempresa)
        {
            return await ServiceLocator.Marca.ExisteRegDescri(descripcion, codempresa).ConfigureAwait(false);
        }

        public async Task<string> ObtCodigoAsync(string descripcion, int codempresa)
        {
            return await ServiceLocator.Marca.ObtCodigo(descripcion, codempresa).ConfigureAwait(false);
        }

        public async Task<string> ObtenerUltnumAsync(int codempresa)
        {
            return await ServiceLocator.Marca.ObtenerUltnum(codempresa).ConfigureAwait(false);
        }

        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var list = await ServiceLocator.Marca.ObtenerTodos(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            // ObtenerTodos, BuscarAsync and Buscar build the same three-column layout, so a change
            // here should be mirrored in each of them.
            dt.Columns.AddDedup("codmarca", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            foreach (var x in list)
            {
                // Null fields are stored as "" rather than DBNull, so a cell can be read as a
                // string without a DBNull check.
                dt.Rows.Add(x.codmarca ?? "", x.nombre ?? "", x.descripcion ?? "");
            }
            // AcceptChanges marks the loaded rows Unchanged, so GetChanges on the returned table
            // reports only edits made after loading.
            dt.AcceptChanges();
            return dt;
        }

        public async Task<DataTable> CboMarcasAsync(int codempresa)
        {
            var list = await ServiceLocator.Marca.CboMarcas(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            // Combo tables use the capitalized Codigo/Nombre columns, unlike the codmarca/nombre
            // columns of the other tables.
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            foreach (var x in list)
            {
                dt.Rows.Add(x.Codigo ?? "", x.Nombre ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        public async Task AgregarAsync()
        {
            // Sends the current properties, not arguments, with null strings sent as ""; no
            // descripcion value is set here.
            await ServiceLocator.Marca.Agregar(
                new MarcaDto { codmarca = codmarca ?? "", nombre = nombre ?? "", codempresa = codempresa }).ConfigureAwait(false);
        }

        public async Task<ImportarCatalogoResultDto> ImportarMarcasArticuloAtomicoAsync(List<ArticuloMarcaImportItemDto> items)
        {
            // A null list is sent as an empty list so the import call always receives a
            // collection.
            return await ServiceLocator.Marca.ImportarMarcasArticuloAtomico(items ?? new List<ArticuloMarcaImportItemDto>()).ConfigureAwait(false);
        }

        public async Task ModificarAsync()
        {
            // Sends the same three properties as AgregarAsync; only the service call differs.
            await ServiceLocator.Marca.Modificar(
                new MarcaDto { codmarca = codmarca ?? "", nombre = nombre ?? "", codempresa = codempresa }).ConfigureAwait(false);
        }

        public async Task EliminarAsync(string codmarca, int codempresa)
        {
            // Deletes by the arguments given, independent of this instance's codmarca and
            // codempresa.
            await ServiceLocator.Marca.Eliminar(codmarca, codempresa).ConfigureAwait(false);
        }

        public async Task<DataTable> BuscarAsync(int codempresa, string codigo, string nombre, bool descripcionContiene)
        {
            // codigo and nombre are passed through unchanged, including null.
            var list = await ServiceLocator.Marca.Buscar(new MarcaBuscarInputDto
            {
                codempresa = codempresa,
                codigo = codigo,
                nombre = nombre,
                descripcionContiene = descripcionContiene
            }).ConfigureAwait(false);
            var dt = new DataTable();
            dt.Columns.AddDedup("codmarca", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            foreach (var x in list)
            {
                dt.Rows.Add(x.codmarca ?? "", x.nombre ?? "", x.descripcion ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }
        private async Task InitializeFromApiAsync(string codmarca, int codempresa)
        {
            // codempresa is set before the lookup, so it keeps the requested value even when no
            // brand is found.
            this.codempresa = codempresa;
            var dto = await ServiceLocator.Marca.Top1(codmarca, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.codmarca = dto.codmarca ?? "";
                this.nombre = dto.nombre ?? "";
            }
            else
            {
                // When Top1 returns null both names are cleared, e.g. an unknown code leaves
                // codmarca as "" rather than the requested code.
                this.codmarca = "";
                this.nombre = "";
            }
        }

        /// <summary>
        /// Async alternative to the loading constructor, since a constructor cannot await the Top1
        /// call.
        /// </summary>
        public static async Task<Marca> CreateAsync(string codmarca, int codempresa)
        {
            var instance = new Marca();
            await instance.InitializeFromApiAsync(codmarca, codempresa).ConfigureAwait(false);
            return instance;
        }
      
        /// <summary>
        /// Leaves the strings null and codempresa 0; Agregar and Modificar would then send empty
        /// strings and 0.
        /// </summary>
        public Marca()
        {
        }

        public Marca(string codmarca, int codempresa)
        {
            this.codempresa = codempresa;
            // Blocks the constructing thread until Top1 completes; GetResult rethrows the call's
            // own exception instead of wrapping it in AggregateException.
            var dto = ServiceLocator.Marca.Top1(codmarca, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codmarca = dto.codmarca ?? "";
                this.nombre = dto.nombre ?? "";
            }
            else
            {
                this.codmarca = "";
                this.nombre = "";
            }
        }

        /// <summary>
        /// From here on, the blocking counterparts wait on the same service calls as their Async
        /// versions and shape results the same way.
        /// </summary>
        public bool ExisteReg(string codmarca, int codempresa)
        {
            return ServiceLocator.Marca.ExisteReg(codmarca, codempresa).GetAwaiter().GetResult();
        }

        public int CantReg(int codempresa)
        {
            return ServiceLocator.Marca.CantReg(codempresa).GetAwaiter().GetResult();
        }

        public bool ExisteRegDescri(string descripcion, int codempresa)
        {
            return ServiceLocator.Marca.ExisteRegDescri(descripcion, codempresa).GetAwaiter().GetResult();
        }

        public string ObtCodigo(string descripcion, int codempresa)
        {
            return ServiceLocator.Marca.ObtCodigo(descripcion, codempresa).GetAwaiter().GetResult();
        }

        public string ObtenerUltnum(int codempresa)
        {
            return ServiceLocator.Marca.ObtenerUltnum(codempresa).GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodos(int codempresa)
        {
            var list = ServiceLocator.Marca.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codmarca", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            foreach (var x in list)
            {
                dt.Rows.Add(x.codmarca ?? "", x.nombre ?? "", x.descripcion ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        public DataTable CboMarcas(int codempresa)
        {
            var list = ServiceLocator.Marca.CboMarcas(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("Codigo", typeof(string));
            dt.Columns.AddDedup("Nombre", typeof(string));
            foreach (var x in list)
            {
                dt.Rows.Add(x.Codigo ?? "", x.Nombre ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }

        public void Agregar()
        {
            // Reads the current properties just as AgregarAsync does; the Marca must be filled in
            // before calling.
            ServiceLocator.Marca.Agregar(
                new MarcaDto { codmarca = codmarca ?? "", nombre = nombre ?? "", codempresa = codempresa }).GetAwaiter().GetResult();
        }

        public ImportarCatalogoResultDto ImportarMarcasArticuloAtomico(List<ArticuloMarcaImportItemDto> items)
        {
            return ServiceLocator.Marca.ImportarMarcasArticuloAtomico(items ?? new List<ArticuloMarcaImportItemDto>()).GetAwaiter().GetResult();
        }

        public void Modificar()
        {
            ServiceLocator.Marca.Modificar(
                new MarcaDto { codmarca = codmarca ?? "", nombre = nombre ?? "", codempresa = codempresa }).GetAwaiter().GetResult();
        }

        public void Eliminar(string codmarca, int codempresa)
        {
            // Uses the arguments, not the instance properties, like EliminarAsync.
            ServiceLocator.Marca.Eliminar(codmarca, codempresa).GetAwaiter().GetResult();
        }

        public DataTable Buscar(int codempresa, string codigo, string nombre, bool descripcionContiene)
        {
            var list = ServiceLocator.Marca.Buscar(new MarcaBuscarInputDto
            {
                codempresa = codempresa,
                codigo = codigo,
                nombre = nombre,
                descripcionContiene = descripcionContiene
            }).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codmarca", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("descripcion", typeof(string));
            foreach (var x in list)
            {
                dt.Rows.Add(x.codmarca ?? "", x.nombre ?? "", x.descripcion ?? "");
            }
            dt.AcceptChanges();
            return dt;
        }
        /// <summary>
        /// Filled by the loading constructor or CreateAsync, or set directly, and read by Agregar
        /// and Modificar.
        /// </summary>
        public string codmarca { get; set; }
        public string nombre { get; set; }

        /// <summary>
        /// Kept even when the brand lookup finds nothing, and sent as-is on add and modify.
        /// </summary>
        public int codempresa { get; set; }
    }
}
