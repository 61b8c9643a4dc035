/*
 * Gives process permissions a DataTable and blocking surface over ServiceLocator.PermisoProceso.
 * Each read and write has a blocking form, which waits on the service task with
 * GetAwaiter().GetResult(), and an awaiting form. The permission check also has a form that
 * returns the service task directly. BuildProcesosDt reshapes process-permission lists into a
 * four-column table, and the article query becomes a one-column table of integers. The codproceso
 * and perfil properties feed only Agregar and AgregarAsync; queries and removals take their values
 * from parameters.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Client
{
    public class PermisoProceso
    {
        /// <summary>
        /// Read only by Agregar and AgregarAsync, where a null value is sent as an empty string.
        /// </summary>
        public string codproceso { get; set; }
        public string perfil { get; set; }

        public PermisoProceso() { }

        public bool TienePermiso(string codproceso, string perfil, int codempresa)
        {
            return ServiceLocator.PermisoProceso.TienePermiso(codproceso, perfil, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the service task without awaiting it. An exception thrown while starting the
        /// call therefore surfaces right here, not when the task is awaited.
        /// </summary>
        public Task<bool> TienePermisoAsync(string codproceso, string perfil, int codempresa)
        {
            return ServiceLocator.PermisoProceso.TienePermiso(codproceso, perfil, codempresa);
        }

        /// <summary>
        /// Unlike TienePermisoAsync, any exception thrown while starting the call, including one
        /// from ServiceLocator, is captured in the returned task instead of thrown at the call
        /// site.
        /// </summary>
        public async Task<bool> TienePermisoLegacyAsync(string codproceso, string perfil, int codempresa)
        {
            return await ServiceLocator.PermisoProceso.TienePermiso(codproceso, perfil, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Inputs are passed as given, without the null-to-empty replacement used by the add
        /// methods.
        /// </summary>
        public DataTable PermisoArticulo(string perfil, string permiso1, string permiso2)
        {
            var list = ServiceLocator.PermisoProceso.PermisoArticulo(new PermisoProcesoArticuloInputDto
            {
                perfil = perfil,
                permiso1 = permiso1,
                permiso2 = permiso2
            }).GetAwaiter().GetResult();
            var dt = new DataTable();
            // Each integer from the service becomes its own row in the cantreg column. A result
            // [3] gives one row with cantreg 3, and an empty result gives a table with no rows.
            dt.Columns.AddDedup("cantreg", typeof(int));
            foreach (var c in list)
                dt.Rows.Add(c);
            dt.AcceptChanges();
            return dt;
        }

        public async Task<DataTable> PermisoArticuloAsync(string perfil, string permiso1, string permiso2)
        {
            var list = await ServiceLocator.PermisoProceso.PermisoArticulo(new PermisoProcesoArticuloInputDto
            {
                perfil = perfil,
                permiso1 = permiso1,
                permiso2 = permiso2
            }).ConfigureAwait(false);
            // Same one-column layout as PermisoArticulo, so both forms return identically shaped
            // tables.
            var dt = new DataTable();
            dt.Columns.AddDedup("cantreg", typeof(int));
            foreach (var c in list)
                dt.Rows.Add(c);
            dt.AcceptChanges();
            return dt;
        }

        public DataTable ObtenerTodosProcesosPermisos(string perfil)
        {
            var list = ServiceLocator.PermisoProceso.ObtenerTodosProcesosPermisos(perfil).GetAwaiter().GetResult();
            return BuildProcesosDt(list);
        }

        public async Task<DataTable> ObtenerTodosProcesosPermisosAsync(string perfil)
        {
            var list = await ServiceLocator.PermisoProceso.ObtenerTodosProcesosPermisos(perfil).ConfigureAwait(false);
            return BuildProcesosDt(list);
        }

        /// <summary>
        /// Company-scoped overload that calls ObtenerTodosProcesosPermisosPorEmpresa and returns
        /// the same column layout as the profile-only version.
        /// </summary>
        public DataTable ObtenerTodosProcesosPermisos(string perfil, int codempresa)
        {
            var list = ServiceLocator.PermisoProceso.ObtenerTodosProcesosPermisosPorEmpresa(perfil, codempresa).GetAwaiter().GetResult();
            return BuildProcesosDt(list);
        }

        public async Task<DataTable> ObtenerTodosProcesosPermisosAsync(string perfil, int codempresa)
        {
            var list = await ServiceLocator.PermisoProceso.ObtenerTodosProcesosPermisosPorEmpresa(perfil, codempresa).ConfigureAwait(false);
            return BuildProcesosDt(list);
        }

        /// <summary>
        /// codempresa comes from the argument, while codproceso and perfil come from the
        /// properties, so set those properties before calling.
        /// </summary>
        public async Task AgregarAsync(int codempresa)
        {
            await ServiceLocator.PermisoProceso.Agregar(new PermisoProcesoDto { codproceso = codproceso ?? "", perfil = perfil ?? "", codempresa = codempresa }).ConfigureAwait(false);
        }

        public void Agregar(int codempresa)
        {
            ServiceLocator.PermisoProceso.Agregar(new PermisoProcesoDto { codproceso = codproceso ?? "", perfil = perfil ?? "", codempresa = codempresa }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The one-argument removals call Eliminar with the profile alone, and the two-argument
        /// overloads call EliminarPorEmpresa.
        /// </summary>
        public async Task EliminarAsync(string perfil)
        {
            await ServiceLocator.PermisoProceso.Eliminar(perfil).ConfigureAwait(false);
        }

        public void Eliminar(string perfil)
        {
            ServiceLocator.PermisoProceso.Eliminar(perfil).GetAwaiter().GetResult();
        }

        public async Task EliminarAsync(string perfil, int codempresa)
        {
            await ServiceLocator.PermisoProceso.EliminarPorEmpresa(perfil, codempresa).ConfigureAwait(false);
        }

        public void Eliminar(string perfil, int codempresa)
        {
            ServiceLocator.PermisoProceso.EliminarPorEmpresa(perfil, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Produces codproceso, nombre and formularios as string columns and permiso as an int
        /// column. Null strings become "", so those three columns hold empty strings instead of
        /// nulls.
        /// </summary>
        private static DataTable BuildProcesosDt(System.Collections.Generic.List<PermisoProcesoListaDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codproceso", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("formularios", typeof(string));
            dt.Columns.AddDedup("permiso", typeof(int));
            foreach (var r in list)
                dt.Rows.Add(r.codproceso ?? "", r.nombre ?? "", r.formularios ?? "", r.permiso);
            dt.AcceptChanges();
            return dt;
        }
    }
}
