/*
 * Declares form and menu queries keyed by form name, menu name or profile. ObtenerTodos is
 * overloaded: one overload takes only perfil, the other also takes codempresa. The remaining
 * members take no company.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IFormularioService
{
    Task<FormularioDto> Top1(string nombremenu);
    Task<List<FormularioPermisoDto>> ObtenerTodos(string perfil);
    Task<List<FormularioPermisoDto>> ObtenerTodos(string perfil, int codempresa);
    Task<List<FormularioMenuDto>> ObtenerTodos2();
    Task<bool> ExisteReg(string nombre);
    Task<bool> ExisteRegMenu(string nombremenu);
    Task<List<FormularioMenuInicioDto>> ObtenerMenuInicio(string perfil);
}
