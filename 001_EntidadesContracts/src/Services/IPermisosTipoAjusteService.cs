/*
 * Declares asynchronous tipo ajuste permission checks and updates for a user and company. Listings
 * come whole, filtered or per company, all returning the same list DTO. Adding has a simple input
 * form and a full input form, and removal takes either a user alone or a user and a company.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IPermisosTipoAjusteService
{
    Task<bool> TienePermiso(int codempresa, string usuario);
    Task<List<PermisoTipoAjusteListaDto>> ObtenerTodosEmpresasPermisos(string usuario, int codempresaState);
    Task<List<PermisoTipoAjusteListaDto>> ObtenerTodosEmpresasPermisosFiltrado(string usuario, int codempresa);
    Task<List<PermisoTipoAjusteListaDto>> ObtenerPermisoTipoAjuste(string usuario, int codempresa);
    Task AgregarSimple(PermisoTipoAjusteAgregarSimpleInputDto input);
    Task AgregarPermiso(PermisoTipoAjusteAgregarInputDto input);
    Task Eliminar(string usuario);
    Task EliminarPermisoSucursal(string usuario, int codempresa);
}
