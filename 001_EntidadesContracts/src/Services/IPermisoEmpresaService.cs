/*
 * Declares asynchronous checks and updates of the companies and sucursales a user is permitted.
 * Company listings come for all companies or filtered by one, and sucursal permissions are read
 * and added per user and company. Eliminar takes only the user, while the sucursal removal also
 * takes a company.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IPermisoEmpresaService
{
    Task<bool> TienePermiso(int codempresa, string usuario);
    Task<List<PermisoEmpresaListaDto>> ObtenerTodosEmpresasPermisos(string usuario);
    Task<List<PermisoEmpresaListaDto>> ObtenerTodosEmpresasPermisosFiltrado(string usuario, int codempresa);
    Task<List<PermisoSucursalDto>> ObtenerPermisoSucursal(string usuario, int codempresa);
    Task Agregar(PermisoEmpresaDto input);
    Task AgregarPermisoSucursal(PermisoSucursalAgregarInputDto input);
    Task Eliminar(string usuario);
    Task EliminarPermisoSucursal(string usuario, int codempresa);
}
