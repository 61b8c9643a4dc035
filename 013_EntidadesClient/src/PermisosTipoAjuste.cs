/*
 * Exposes type-of-adjustment permission operations to callers as DataTables and plain calls,
 * forwarding each one to the service reached through ServiceLocator.PermisosTipoAjuste. Every
 * operation comes in an async form and in a blocking form that waits on the same service call.
 * List results pass through BuildDt, which turns DTO lists into a three-column table. The
 * codempresa and usuario properties hold state read by Agregar, AgregarAsync and the one-argument
 * ObtenerTodosEmpresasPermisos overloads, so they need to be set before those calls.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    /// <summary>
    /// Facade sobre IPermisosTipoAjusteService (API).
    /// </summary>
    public class PermisosTipoAjuste
    {
        public async Task<bool> TienePermisoAsync(int codempresa, string usuario)
        {
            return await ServiceLocator.PermisosTipoAjuste
                .TienePermiso(codempresa, usuario).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes codempresa from the instance property rather than a parameter, so a
        /// default-constructed object sends 0 unless codempresa was set first.
        /// </summary>
        public async Task<DataTable> ObtenerTodosEmpresasPermisosAsync(string usuario)
        {
            return BuildDt(await ServiceLocator.PermisosTipoAjuste
                .ObtenerTodosEmpresasPermisos(usuario, this.codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Unlike the one-argument overload, this calls the filtered service method with the given
        /// codempresa and ignores the instance property.
        /// </summary>
        public async Task<DataTable> ObtenerTodosEmpresasPermisosAsync(string usuario, int codempresa)
        {
            return BuildDt(await ServiceLocator.PermisosTipoAjuste
                .ObtenerTodosEmpresasPermisosFiltrado(usuario, codempresa).ConfigureAwait(false));
        }

        public async Task<DataTable> ObtenerPermisoTipoAjusteAsync(string usuario, int codempresa)
        {
            return BuildDt(await ServiceLocator.PermisosTipoAjuste
                .ObtenerPermisoTipoAjuste(usuario, codempresa).ConfigureAwait(false));
        }

        /// <summary>
        /// Sends only the instance's codempresa and usuario; a null usuario goes out as an empty
        /// string.
        /// </summary>
        public async Task AgregarAsync()
        {
            await ServiceLocator.PermisosTipoAjuste.AgregarSimple(new PermisoTipoAjusteAgregarSimpleInputDto
            {
                codempresa = this.codempresa,
                usuario = this.usuario ?? ""
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// A null codtipoajuste or usuario is replaced with an empty string before the DTO is sent.
        /// </summary>
        public async Task AgregarPermisoAsync(string codtipoajuste, int codempresa, string usuario)
        {
            await ServiceLocator.PermisosTipoAjuste.AgregarPermiso(new PermisoTipoAjusteAgregarInputDto
            {
                codtipoajuste = codtipoajuste ?? "",
                codempresa = codempresa,
                usuario = usuario ?? ""
            }).ConfigureAwait(false);
        }

        public async Task EliminarAsync(string usuario)
        {
            await ServiceLocator.PermisosTipoAjuste.Eliminar(usuario).ConfigureAwait(false);
        }

        public async Task EliminarPermisoSucursalAsync(string usuario, int codempresa)
        {
            await ServiceLocator.PermisosTipoAjuste.EliminarPermisoSucursal(usuario, codempresa).ConfigureAwait(false);
        }

        /// <summary>
        /// Instance state read by Agregar, AgregarAsync and the one-argument list overloads; the
        /// methods that take codempresa as a parameter do not read it.
        /// </summary>
        public int codempresa { get; set; }
        public string usuario { get; set; }

        public PermisosTipoAjuste() { }

        /// <summary>
        /// Blocks the calling thread with GetAwaiter().GetResult() until the service call
        /// completes, so exceptions surface directly instead of wrapped in an AggregateException.
        /// </summary>
        public bool TienePermiso(int codempresa, string usuario)
        {
            return ServiceLocator.PermisosTipoAjuste
                .TienePermiso(codempresa, usuario).GetAwaiter().GetResult();
        }

        public DataTable ObtenerTodosEmpresasPermisos(string usuario)
        {
            return BuildDt(ServiceLocator.PermisosTipoAjuste
                .ObtenerTodosEmpresasPermisos(usuario, this.codempresa).GetAwaiter().GetResult());
        }

        public DataTable ObtenerTodosEmpresasPermisos(string usuario, int codempresa)
        {
            return BuildDt(ServiceLocator.PermisosTipoAjuste
                .ObtenerTodosEmpresasPermisosFiltrado(usuario, codempresa).GetAwaiter().GetResult());
        }

        public DataTable ObtenerPermisoTipoAjuste(string usuario, int codempresa)
        {
            return BuildDt(ServiceLocator.PermisosTipoAjuste
                .ObtenerPermisoTipoAjuste(usuario, codempresa).GetAwaiter().GetResult());
        }

        public void Agregar()
        {
            ServiceLocator.PermisosTipoAjuste.AgregarSimple(new PermisoTipoAjusteAgregarSimpleInputDto
            {
                codempresa = this.codempresa,
                usuario = this.usuario ?? ""
            }).GetAwaiter().GetResult();
        }

        public void AgregarPermiso(string codtipoajuste, int codempresa, string usuario)
        {
            ServiceLocator.PermisosTipoAjuste.AgregarPermiso(new PermisoTipoAjusteAgregarInputDto
            {
                codtipoajuste = codtipoajuste ?? "",
                codempresa = codempresa,
                usuario = usuario ?? ""
            }).GetAwaiter().GetResult();
        }

        public void Eliminar(string usuario)
        {
            ServiceLocator.PermisosTipoAjuste.Eliminar(usuario).GetAwaiter().GetResult();
        }

        public void EliminarPermisoSucursal(string usuario, int codempresa)
        {
            ServiceLocator.PermisosTipoAjuste.EliminarPermisoSucursal(usuario, codempresa).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Builds columns codtipoajuste (string), nombre (string) and permiso (int), then adds one
        /// row per DTO in list order with null strings turned into "": a DTO with codtipoajuste
        /// "A1", nombre null and permiso 1 becomes the row ("A1", "", 1). An empty list gives the
        /// columns and no rows.
        /// </summary>
        private static DataTable BuildDt(List<PermisoTipoAjusteListaDto> list)
        {
            var dt = new DataTable();
            dt.Columns.AddDedup("codtipoajuste", typeof(string));
            dt.Columns.AddDedup("nombre", typeof(string));
            dt.Columns.AddDedup("permiso", typeof(int));
            foreach (var r in list)
                dt.Rows.Add(r.codtipoajuste ?? "", r.nombre ?? "", r.permiso);
            // Marks the added rows as Unchanged so the returned table reports no pending changes.
            dt.AcceptChanges();
            return dt;
        }
    }
}
