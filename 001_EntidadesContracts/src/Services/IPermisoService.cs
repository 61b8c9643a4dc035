/*
 * Declares asynchronous menu permission reads per user, permission checks by name or by menu name,
 * add and remove through input DTOs, and a combined perfil save.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IPermisoService
{
    Task<List<PermisoUsuarioMenuDto>> ObtenerTodos2(string usuario);
    Task<List<PermisoMenuFaltanteDto>> ObtenerMenus(string usuario, int codempresa);
    Task<bool> TienePermiso(string nombre, string usuario);
    Task<bool> TienePermisoMenu(string nombremenu, string usuario);
    Task Agregar(PermisoAgregarInputDto input);
    Task Eliminar(PermisoEliminarInputDto input);
    Task GuardarPerfilAtomico(PermisosPerfilGuardarInputDto input);
}
