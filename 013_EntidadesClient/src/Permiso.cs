/*
 * Client-side permission entity that forwards every call to the permission service, in async and
 * blocking pairs. The blocking twins wait on the same service calls with GetAwaiter().GetResult().
 * The codformulario and perfil properties are the state sent when adding one permission. List
 * results go through two private helpers that turn the service lists into DataTables with fixed
 * string columns. The multi-permission save is static and needs no instance.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class Permiso
    {
        public async Task<DataTable> ObtenerTodos2Async(string usuario)
        {
            var lista = await ServiceLocator.Permiso.ObtenerTodos2(usuario).ConfigureAwait(false);
            // The user-menu list becomes a two-column table of usuario and nombremenu; see
            // UsuarioMenuToDt.
            return UsuarioMenuToDt(lista);
        }

        public async Task<DataTable> ObtenerMenusAsync(string usuario, int codempresa)
        {
            var lista = await ServiceLocator.Permiso.ObtenerMenus(usuario, codempresa).ConfigureAwait(false);
            // The service list becomes a one-column codformulario table; see MenuFaltanteToDt.
            return MenuFaltanteToDt(lista);
        }

        public async Task<bool> TienePermisoAsync(string nombre, string usuario)
        {
            return await ServiceLocator.Permiso.TienePermiso(nombre, usuario).ConfigureAwait(false);
        }

        public async Task<bool> TienePermisoAsync(string nombre, string tipo, string usuario)
        {
            return await ServiceLocator.Permiso.TienePermiso(nombre, usuario).ConfigureAwait(false);
        }

        public async Task<bool> TienePermisoMenuAsync(string nombremenu, string usuario)
        {
            return await ServiceLocator.Permiso.TienePermisoMenu(nombremenu, usuario).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the codformulario and perfil properties as they currently stand, with the company
        /// code taken from the argument.
        /// </summary>
        public async Task AgregarAsync(int codempresa)
        {
            await ServiceLocator.Permiso.Agregar(new Contracts.Dtos.PermisoAgregarInputDto
            {
                codformulario = codformulario,
                perfil = perfil,
                codempresa = codempresa
            }).ConfigureAwait(false);
        }

        public async Task EliminarAsync(string perfil)
        {
            // This overload always sends codempresa 0; the two-argument overload sends the given
            // company.
            await ServiceLocator.Permiso.Eliminar(new Contracts.Dtos.PermisoEliminarInputDto { perfil = perfil, codempresa = 0 }).ConfigureAwait(false);
        }

        public async Task EliminarAsync(string perfil, int codempresa)
        {
            await ServiceLocator.Permiso.Eliminar(new Contracts.Dtos.PermisoEliminarInputDto { perfil = perfil, codempresa = codempresa }).ConfigureAwait(false);
        }

        /// <summary>
        /// Static, so it needs no Permiso instance. A null perfil is sent as "", while the three
        /// lists are passed through as given, null included.
        /// </summary>
        public static async Task GuardarPermisosAtomicoAsync(string perfil, int codempresa,
            List<int> codformularios, List<string> codprocesos, List<string> acciones)
        {
            await ServiceLocator.Permiso.GuardarPerfilAtomico(new Contracts.Dtos.PermisosPerfilGuardarInputDto
            {
                perfil = perfil ?? "",
                codempresa = codempresa,
                codformularios = codformularios,
                codprocesos = codprocesos,
                acciones = acciones
            }).ConfigureAwait(false);
        }

        public int codformulario { get; set; }
        /// <summary>
        /// Starts as "", so Agregar sends an empty string rather than null unless the property is
        /// later set to null.
        /// </summary>
        public string perfil { get; set; } = "";

        public Permiso()
        {
        }
        /// <summary>
        /// Blocking twin of ObtenerTodos2Async, producing the same table.
        /// </summary>
        public DataTable ObtenerTodos2(string usuario)
        {
            var lista = ServiceLocator.Permiso.ObtenerTodos2(usuario).GetAwaiter().GetResult();
            return UsuarioMenuToDt(lista);
        }

        public DataTable ObtenerMenus(string usuario, int codempresa)
        {
            var lista = ServiceLocator.Permiso.ObtenerMenus(usuario, codempresa).GetAwaiter().GetResult();
            return MenuFaltanteToDt(lista);
        }

        public bool TienePermiso(string nombre, string usuario)
        {
            return ServiceLocator.Permiso.TienePermiso(nombre, usuario).GetAwaiter().GetResult();
        }

        public bool TienePermiso(string nombre, string tipo, string usuario)
        {
            return ServiceLocator.Permiso.TienePermiso(nombre, usuario).GetAwaiter().GetResult();
        }

        public bool TienePermisoMenu(string nombremenu, string usuario)
        {
            return ServiceLocator.Permiso.TienePermisoMenu(nombremenu, usuario).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same payload as AgregarAsync, sent on the calling thread.
        /// </summary>
        public void Agregar(int codempresa)
        {
            ServiceLocator.Permiso.Agregar(new Contracts.Dtos.PermisoAgregarInputDto
            {
                codformulario = codformulario,
                perfil = perfil,
                codempresa = codempresa
            }).GetAwaiter().GetResult();
        }

        public void Eliminar(string perfil)
        {
            // As in EliminarAsync(string), the company code is fixed at 0.
            ServiceLocator.Permiso.Eliminar(new Contracts.Dtos.PermisoEliminarInputDto { perfil = perfil, codempresa = 0 }).GetAwaiter().GetResult();
        }

        public void Eliminar(string perfil, int codempresa)
        {
            ServiceLocator.Permiso.Eliminar(new Contracts.Dtos.PermisoEliminarInputDto { perfil = perfil, codempresa = codempresa }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocking form of GuardarPermisosAtomicoAsync with the same payload rules.
        /// </summary>
        public static void GuardarPermisosAtomico(string perfil, int codempresa,
            List<int> codformularios, List<string> codprocesos, List<string> acciones)
        {
            ServiceLocator.Permiso.GuardarPerfilAtomico(new Contracts.Dtos.PermisosPerfilGuardarInputDto
            {
                perfil = perfil ?? "",
                codempresa = codempresa,
                codformularios = codformularios,
                codprocesos = codprocesos,
                acciones = acciones
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// A null list yields an empty table that still has both columns, so bound grids keep their
        /// layout. AcceptChanges is not called here, so the rows stay in the Added state.
        /// </summary>
        private static DataTable UsuarioMenuToDt(List<Contracts.Dtos.PermisoUsuarioMenuDto> lista)
        {
            DataTable dt = new DataTable();
            dt.Columns.AddDedup("usuario", typeof(string));
            dt.Columns.AddDedup("nombremenu", typeof(string));
            if (lista != null)
            {
                foreach (var row in lista)
                {
                    dt.Rows.Add(row.usuario ?? "", row.nombremenu ?? "");
                }
            }
            return dt;
        }

        /// <summary>
        /// A null list yields an empty one-column table. The column is typed string even though the
        /// Permiso.codformulario property is an int.
        /// </summary>
        private static DataTable MenuFaltanteToDt(List<Contracts.Dtos.PermisoMenuFaltanteDto> lista)
        {
            DataTable dt = new DataTable();
            dt.Columns.AddDedup("codformulario", typeof(string));
            if (lista != null)
            {
                foreach (var row in lista)
                {
                    dt.Rows.Add(row.codformulario ?? "");
                }
            }
            return dt;
        }
    }
}
