using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IUsuariosService
{
    Task<UsuariosDto?> PorUsuario(string usuario);
    Task<bool> ClaveCorrecta(string usuario, string clave);
    Task<int> CantReg();
    Task<UsuariosTop1Dto?> ObtenerTop1(string usuario);
    Task<List<UsuarioAccesoDto>> ObtenerAcceso();
    Task<List<UsuarioAccesoDto>> ObtenerAccesoPorLicencia(string licencia);
    Task<List<UsuarioAccesoDto>> ObtenerAccesoPorEmpresa(int codempresa);
    Task<List<UsuariosListaDto>> ObtenerTodos();
    Task<List<UsuariosListaDto>> ObtenerTodosPorEmpresa(int codempresa);
    Task<List<UsuariosSimpleDto>> ObtenerTodos2();
    Task<List<UsuariosPermisoAlmacenDto>> ObtenerTodosPermisoAlmacen();
    Task<List<UsuariosPermisoAlmacenDto>> ObtenerTodosPermisoAlmacenPorEmpresa(int codempresa);
    Task<List<UsuarioAccesoDto>> ObtenerCbo();
    Task<List<UsuarioAccesoDto>> ObtenerCboPorPerfil(string perfil, int codempresa);
    Task<List<UsuariosCboNombreDto>> ObtenerCboExcepto(string perfil, int codempresa);
    Task<List<UsuariosCboNombreDto>> ObtenerCboNombre();
    Task<List<UsuariosPerfilUsersDto>> ObtenerPerfilUsers(string usuario);
    Task<bool> ExisteReg(string usuario);
    Task<bool> EstaActivo(string usuario);
    Task<bool> ClaveAutorizacion(string password);
    Task<bool> ClaveAutorizacionVendedor(int codempresa, string codvendedor, string password);
    Task Agregar(UsuariosDto input);
    Task Modificar(UsuariosDto input);
    Task<UsuarioPermisosDto?> ObtenerPermisos(string usuario, int codempresa);
    Task AgregarConPermisos(UsuariosDto usuario, UsuarioPermisosDto permisos);
    Task ModificarConPermisos(UsuariosDto usuario, UsuarioPermisosDto permisos);
    Task Eliminar(string usuario);
    Task EnLinea(int estado, string usuario);
    Task Notificacion(string notificacion, string usuario);
    Task<List<UsuariosEnLineaDto>> ObtenerEnLinea();
    Task<List<UsuarioAccesoDto>> ObtenerUsersXperfil(string perfil);
    Task<List<UsuariosBuscarDto>> Buscar(UsuariosBuscarInputDto input);
}
