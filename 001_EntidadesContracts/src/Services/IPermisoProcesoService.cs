/*
 * Declares asynchronous permission checks and updates keyed by proceso code, perfil and company.
 * Listing and removal each come in a perfil-only form and a perfil-plus-company form. An article
 * query turns an input DTO into a list of integers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IPermisoProcesoService
{
    Task<bool> TienePermiso(string codproceso, string perfil, int codempresa);
    Task<List<int>> PermisoArticulo(PermisoProcesoArticuloInputDto input);
    Task<List<PermisoProcesoListaDto>> ObtenerTodosProcesosPermisos(string perfil);
    Task<List<PermisoProcesoListaDto>> ObtenerTodosProcesosPermisosPorEmpresa(string perfil, int codempresa);
    Task Agregar(PermisoProcesoDto input);
    Task Eliminar(string perfil);
    Task EliminarPorEmpresa(string perfil, int codempresa);
}
