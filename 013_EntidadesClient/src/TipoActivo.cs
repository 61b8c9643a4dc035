/*
 * Holds one asset-type record (code, description, company) and serves it through paired blocking
 * and async members that all delegate to the service from ServiceLocator.TipoActivo. A record is
 * loaded either by the two-argument constructor or by CreateAsync, both copying the Top1 result
 * into the properties. List and search calls turn the returned DTO lists into three-column string
 * DataTables. Agregar and Modificar send the current property values through one save call told
 * apart by a new-record flag, while deletion and the list, existence and count queries use only
 * their arguments.
 */
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class TipoActivo
    {
        #region Properties

        /// <summary>
        /// Start as empty strings, so an instance that was never loaded, or whose record was not
        /// found, holds "" rather than null here.
        /// </summary>
        public string codtipo { get; set; } = "";
        public string descripcion { get; set; } = "";
        public int codempresa { get; set; }

        #endregion

        #region Constructors

        public TipoActivo()
        {
        }

        public TipoActivo(string codtipo, int codempresa)
        {
            // Blocks the calling thread until Top1 finishes, and GetAwaiter().GetResult() rethrows
            // the original exception rather than an AggregateException. When Top1 returns null the
            // properties keep their defaults, so a missing record yields empty strings and
            // codempresa 0, not an exception.
            var dto = ServiceLocator.TipoActivo.Top1(codtipo, codempresa).GetAwaiter().GetResult();
            if (dto != null)
            {
                this.codtipo = dto.codtipo ?? "";
                this.descripcion = dto.descripcion ?? "";
                this.codempresa = dto.codempresa;
            }
        }

        /// <summary>
        /// Patrón async para inicialización desde API
        /// </summary>
        private async Task InitializeFromApiAsync1(string codtipo, int codempresa)
        {
            // Because of ConfigureAwait(false), the properties below may be assigned on a
            // thread-pool thread rather than on the caller's context.
            var dto = await ServiceLocator.TipoActivo.Top1(codtipo, codempresa).ConfigureAwait(false);
            if (dto != null)
            {
                this.codtipo = dto.codtipo ?? "";
                this.descripcion = dto.descripcion ?? "";
                this.codempresa = dto.codempresa;
            }
        }

        /// <summary>
        /// Async counterpart of the loading constructor, since a constructor cannot await; it fills
        /// an empty instance and leaves the defaults in place when the record is not found.
        /// </summary>
        public static async Task<TipoActivo> CreateAsync(string codtipo, int codempresa)
        {
            var instance = new TipoActivo();
            await instance.InitializeFromApiAsync1(codtipo, codempresa).ConfigureAwait(false);
            return instance;
        }

        #endregion

        #region Methods

        public DataTable ObtenerTodos(int codempresa)
        {
            // Uses only the codempresa argument, not this instance's properties; a null list is
            // treated as empty, giving a table with columns but no rows.
            var list = ServiceLocator.TipoActivo.ObtenerTodos(codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            DataColumnDedupExtensions.AddDedup(dt.Columns, "codtipo", typeof(string));
            DataColumnDedupExtensions.AddDedup(dt.Columns, "descripcion", typeof(string));
            DataColumnDedupExtensions.AddDedup(dt.Columns, "descripciontipo", typeof(string));
            // Row values are positional, so their order must match the three columns added above;
            // null values become empty strings.
            if (list != null)
                foreach (var r in list)
                    dt.Rows.Add(r.codtipo ?? "", r.descripcion ?? "", r.descripciontipo ?? "");
            // No AcceptChanges here, so the rows stay in the Added state, unlike the table
            // returned by Buscar.
            return dt;
        }

        /// <summary>
        /// Patrón async para ObtenerTodos
        /// </summary>
        public async Task<DataTable> ObtenerTodosAsync(int codempresa)
        {
            var list = await ServiceLocator.TipoActivo.ObtenerTodos(codempresa).ConfigureAwait(false);
            var dt = new DataTable();
            DataColumnDedupExtensions.AddDedup(dt.Columns, "codtipo", typeof(string));
            DataColumnDedupExtensions.AddDedup(dt.Columns, "descripcion", typeof(string));
            DataColumnDedupExtensions.AddDedup(dt.Columns, "descripciontipo", typeof(string));
            if (list != null)
                foreach (var r in list)
                    dt.Rows.Add(r.codtipo ?? "", r.descripcion ?? "", r.descripciontipo ?? "");
            return dt;
        }

        public bool ExisteReg(string codtipo, int codempresa)
        {
            return ServiceLocator.TipoActivo.ExisteReg(codtipo, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Patrón async para ExisteReg
        /// </summary>
        public async Task<bool> ExisteRegAsync(string codtipo, int codempresa)
        {
            return await ServiceLocator.TipoActivo.ExisteReg(codtipo, codempresa).ConfigureAwait(false);
        }

        public DataTable Buscar(int codempresa, string termino)
        {
            var list = ServiceLocator.TipoActivo.Buscar(new TipoActivoBuscarInputDto { codempresa = codempresa, termino = termino }).GetAwaiter().GetResult();
            var dt = new DataTable();
            DataColumnDedupExtensions.AddDedup(dt.Columns, "codtipo", typeof(string));
            DataColumnDedupExtensions.AddDedup(dt.Columns, "descripcion", typeof(string));
            DataColumnDedupExtensions.AddDedup(dt.Columns, "descripciontipo", typeof(string));
            if (list != null)
                foreach (var r in list)
                    dt.Rows.Add(r.codtipo ?? "", r.descripcion ?? "", r.descripciontipo ?? "");
            // AcceptChanges marks every added row as Unchanged, so a later GetChanges on this
            // table finds nothing pending from the load.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Patrón async para Buscar
        /// </summary>
        public async Task<DataTable> BuscarAsync(int codempresa, string termino)
        {
            var list = await ServiceLocator.TipoActivo.Buscar(new TipoActivoBuscarInputDto { codempresa = codempresa, termino = termino }).ConfigureAwait(false);
            var dt = new DataTable();
            DataColumnDedupExtensions.AddDedup(dt.Columns, "codtipo", typeof(string));
            DataColumnDedupExtensions.AddDedup(dt.Columns, "descripcion", typeof(string));
            DataColumnDedupExtensions.AddDedup(dt.Columns, "descripciontipo", typeof(string));
            if (list != null)
                foreach (var r in list)
                    dt.Rows.Add(r.codtipo ?? "", r.descripcion ?? "", r.descripciontipo ?? "");
            dt.AcceptChanges();
            return dt;
        }

        public int CantReg(int codempresa)
        {
            return ServiceLocator.TipoActivo.CantReg(codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Patrón async para CantReg
        /// </summary>
        public async Task<int> CantRegAsync(int codempresa)
        {
            return await ServiceLocator.TipoActivo.CantReg(codempresa).ConfigureAwait(false);
        }

        public void Agregar()
        {
            Guardar(esNuevo: true);
        }

        public void Modificar()
        {
            Guardar(esNuevo: false);
        }

        public Task AgregarAsync()
        {
            return GuardarAsync(esNuevo: true);
        }

        public Task ModificarAsync()
        {
            return GuardarAsync(esNuevo: false);
        }

        /// <summary>
        /// Shared by Agregar and Modificar, where EsNuevo is the only difference between inserting
        /// and updating; null properties are sent as empty strings.
        /// </summary>
        private void Guardar(bool esNuevo)
        {
            var input = new TipoActivoGuardarInputDto
            {
                EsNuevo = esNuevo,
                codtipo = codtipo ?? "",
                descripcion = descripcion ?? "",
                codempresa = codempresa
            };
            var result = ServiceLocator.TipoActivo.Guardar(input).GetAwaiter().GetResult();
            // Both a null result and Success false raise a plain Exception, carrying the server's
            // Error text when there is one and the fixed message otherwise.
            if (result == null || !result.Success)
                throw new Exception(result?.Error ?? "No se pudo guardar el tipo de activo.");
        }

        private async Task GuardarAsync(bool esNuevo)
        {
            var input = new TipoActivoGuardarInputDto
            {
                EsNuevo = esNuevo,
                codtipo = codtipo ?? "",
                descripcion = descripcion ?? "",
                codempresa = codempresa
            };
            // Same checks as Guardar, but the exception comes out of the returned task rather than
            // being thrown on the caller's thread.
            var result = await ServiceLocator.TipoActivo.Guardar(input).ConfigureAwait(false);
            if (result == null || !result.Success)
                throw new Exception(result?.Error ?? "No se pudo guardar el tipo de activo.");
        }

        /// <summary>
        /// Deletes by the arguments, not by this instance's properties, so the code and company
        /// must be passed even for an object that is already loaded.
        /// </summary>
        public void Eliminar(string codtipo, int codempresa)
        {
            ServiceLocator.TipoActivo.Eliminar(codtipo, codempresa).GetAwaiter().GetResult();
        }

        public async Task EliminarAsync(string codtipo, int codempresa)
        {
            await ServiceLocator.TipoActivo.Eliminar(codtipo, codempresa).ConfigureAwait(false);
        }

        #endregion
    }
}
