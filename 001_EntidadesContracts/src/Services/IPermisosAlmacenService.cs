/*
 * Declares asynchronous almacen permission calls for a user: separate Ori and Des checks,
 * per-company listings, the granted almacen codes as strings, an add through an input DTO and a
 * per-user removal.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IPermisosAlmacenService
{
    Task<bool> TienePermisoOri(string almacen, string usuario);
    Task<bool> TienePermisoDes(string almacen, string usuario);
    Task<List<PermisosAlmacenObtenerDto>> ObtenerPermisos(string usuario, int codempresa);
    Task<List<string>> AlmacenesConcedidos(string usuario, int codempresa);
    Task Agregar(PermisosAlmacenAgregarInputDto input);
    Task Eliminar(string usuario);
}
