/*
 * Gives callers that expect ADO.NET DataTables or blocking calls access to company permissions,
 * forwarding each operation to ServiceLocator.PermisoEmpresa. Most operations come in pairs. The
 * async form awaits the service. The synchronous form blocks on the same task with
 * GetAwaiter().GetResult(), which rethrows the original exception rather than an
 * AggregateException. List results are copied into new DataTables with fixed column names and
 * types, null strings become empty strings, and AcceptChanges leaves every row Unchanged. The
 * codempresa and usuario properties are read only by the add methods; every other method works
 * from its own parameters.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class PermisoEmpresa
    {
        /// <summary>
        /// Instance state used when building the DTOs for Agregar, AgregarPermisoSucursal and their
        /// async forms, so set it before calling them.
        /// </summary>
        public int codempresa { get; set; }
        public string usuario { get; set; }

        public PermisoEmpresa() { }

        /// <summary>
        /// The parameters shadow the properties of the same name, so the instance's codempresa and
        /// usuario play no part here.
        /// </summary>
        public async Task<bool> TienePermisoAsync(int codempresa, string usuario)
        {
            return await ServiceLocator.PermisoEmpresa.TienePermiso(codempresa, usuario).ConfigureAwait(false);
        }

        public bool TienePermiso(int codempresa, string usuario)
        {
            // Blocks the calling thread until the service task completes, then returns its bool or
            // rethrows its exception.
            return ServiceLocator.PermisoEmpresa.TienePermiso(codempresa, usuario).GetAwaiter().GetResult();
        }

        public async Task<DataTable> ObtenerTodosEmpresasPermisosAsync(string usuario)
        {
            var list = await ServiceLocator.PermisoEmpresa.ObtenerTodosEmpresasPermisos(usuario).ConfigureAwait(false);
            return BuildEmpresasDt(list);
        }

        public DataTable ObtenerTodosEmpresasPermisos(string usuario)
        {
            var list = ServiceLocator.PermisoEmpresa.ObtenerTodosEmpresasPermisos(usuario).GetAwaiter().GetResult();
            return BuildEmpresasDt(list);
        }

        /// <summary>
        /// Calls the filtered service method with codempresa. The table has the same shape as the
        /// unfiltered overload because both go through BuildEmpresasDt.
        /// </summary>
        public async Task<DataTable> ObtenerTodosEmpresasPermisosAsync(string usuario, int codempresa)
        {
            var list = await ServiceLocator.PermisoEmpresa.ObtenerTodosEmpresasPermisosFiltrado(usuario, codempresa).ConfigureAwait(false);
            return BuildEmpresasDt(list);
        }

        public DataTable ObtenerTodosEmpresasPermisos(string usuario, int codempresa)
        {
            var list = ServiceLocator.PermisoEmpresa.ObtenerTodosEmpresasPermisosFiltrado(usuario, codempresa).GetAwaiter().GetResult();
            return BuildEmpresasDt(list);
        }

        public async Task<DataTable> ObtenerPermisoSucursalAsync(string usuario, int codempresa)
        {
            var list = await ServiceLocator.PermisoEmpresa.ObtenerPermisoSucursal(usuario, codempresa).ConfigureAwait(false);
            // Column order must match the Rows.Add argument order below. A DTO with codsucursal
            // null, sucursal "Centro" and permiso 1 becomes the row ("", "Centro", 1).
            var dt = new DataTable();
            dt.Columns.AddDedup("codsucursal", typeof(string));
            dt.Columns.AddDedup("sucursal", typeof(string));
            dt.Columns.AddDedup("permiso", typeof(int));
            foreach (var r in list)
                dt.Rows.Add(r.codsucursal ?? "", r.sucursal ?? "", r.permiso);
            // Marks the loaded rows Unchanged, so later GetChanges or RowState checks report only
            // edits the caller makes.
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerPermisoSucursal(string usuario, int codempresa)
        {
            // Builds the same table as ObtenerPermisoSucursalAsync, but inline rather than through
            // a shared helper, so a column change must be made in both places.
            var list = ServiceLocator.PermisoEmpresa.ObtenerPermisoSucursal(usuario, codempresa).GetAwaiter().GetResult();
            var dt = new DataTable();
            dt.Columns.AddDedup("codsucursal", typeof(string));
            dt.Columns.AddDedup("sucursal", typeof(string));
            dt.Columns.AddDedup("permiso", typeof(int));
            foreach (var r in list)
                dt.Rows.Add(r.codsucursal ?? "", r.sucursal ?? "", r.permiso);
            dt.AcceptChanges();
            return dt;
        }

        public async Task AgregarAsync()
        {
            // A null usuario property is sent as an empty string, and codempresa is 0 if it was
            // never set.
            await ServiceLocator.PermisoEmpresa.Agregar(new PermisoEmpresaDto { codempresa = codempresa, usuario = usuario ?? "" }).ConfigureAwait(false);
        }

        public void Agregar()
        {
            ServiceLocator.PermisoEmpresa.Agregar(new PermisoEmpresaDto { codempresa = codempresa, usuario = usuario ?? "" }).GetAwaiter().GetResult();
        }

        public async Task AgregarPermisoSucursalAsync(string codsucursal)
        {
            // codsucursal comes from the argument, while codempresa and usuario come from the
            // properties; any null string is sent as empty.
            await ServiceLocator.PermisoEmpresa.AgregarPermisoSucursal(new PermisoSucursalAgregarInputDto { codempresa = codempresa, codsucursal = codsucursal ?? "", usuario = usuario ?? "" }).ConfigureAwait(false);
        }

        public void AgregarPermisoSucursal(string codsucursal)
        {
            ServiceLocator.PermisoEmpresa.AgregarPermisoSucursal(new PermisoSucursalAgregarInputDto { codempresa = codempresa, codsucursal = codsucursal ?? "", usuario = usuario ?? "" }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Removes by the usuario argument, not by the instance property.
        /// </summary>
        public async Task EliminarAsync(string usuario)
        {
            await ServiceLocator.PermisoEmpresa.Eliminar(usuario).ConfigureAwait(false);
        }

        public void Eliminar(string usuario)
        {
            ServiceLocator.PermisoEmpresa.Eliminar(usuario).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Removal scoped to one user and company; the instance properties are not used.
        /// </summary>
        public async Task EliminarPermisoSucursalAsync(string usuario, int codempresa)
        {
            await ServiceLocator.PermisoEmpresa.EliminarPermisoSucursal(usuario, codempresa).ConfigureAwait(false);
        }

        public void EliminarPermisoSucursal(string usuario, int codempresa)
        {
            ServiceLocator.PermisoEmpresa.EliminarPermisoSucursal(usuario, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Shared by both company-list overloads. It produces codempresa (int), nombre (string,
        /// null becomes "") and permiso (int). An empty list yields a table with the three columns
        /// and no rows.
        /// </summary>
        private static DataTable BuildEmpresasDt(System.Collections.Generic.List<PermisoEmpresaListaDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codempresa", typeof(int));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("permiso", typeof(int));
            foreach (var r in list)
                dt.Rows.Add(r.codempresa, r.nombre ?? "", r.permiso);
            dt.AcceptChanges();
            return dt;
        }
    }
}
