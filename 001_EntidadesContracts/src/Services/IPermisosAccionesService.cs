/*
 * Declares asynchronous accion permission checks and updates. TienePermiso takes a perfil,
 * TienePermiso2 takes a user, and a count variant returns an int. Listing and removal come per
 * perfil or per perfil and company.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IPermisosAccionesService
{
    Task<bool> TienePermiso(string accion, string perfil);
    Task<bool> TienePermiso2(string accion, string usuario);
    Task<List<PermisosAccionesListaDto>> ObtenerTodasAccionesPermisos(string perfil);
    Task<List<PermisosAccionesListaDto>> ObtenerTodasAccionesPermisosPorEmpresa(string perfil, int codempresa);
    Task<int> TienePermisoCantReg(string accion, string perfil);
    Task Agregar(PermisosAccionesDto input);
    Task Eliminar(string perfil);
    Task EliminarPorEmpresa(string perfil, int codempresa);
}
