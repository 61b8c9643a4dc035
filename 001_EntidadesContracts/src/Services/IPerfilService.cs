/*
 * Declares asynchronous operations on perfil records keyed by the perfil name alone, with no
 * company number. Lookup, listing and existence each have a variant that also takes a licencia
 * string. Other members check whether a perfil is in use, search through an input DTO and save
 * through a combined call that returns a result DTO.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IPerfilService
{
    Task<PerfilDto> Top1(string perfil);
    Task<PerfilDto> Top1ConLicencia(string perfil, string licencia);
    Task<int> CantReg();
    Task<List<PerfilDto>> ObtenerTodos();
    Task<List<PerfilDto>> ObtenerTodosConLicencia(string licencia);
    Task<bool> ExisteReg(string perfil);
    Task<bool> ExisteRegConLicencia(string perfil, string licencia);
    Task<bool> PerfilenUso(string perfil);
    Task Agregar(PerfilAgregarInputDto input);
    Task Modificar(PerfilDto input);
    Task Eliminar(string perfil);
    Task<PerfilGuardarAtomicoResultDto> GuardarAtomico(PerfilGuardarAtomicoInputDto input);
    Task<List<PerfilDto>> Buscar(PerfilBuscarInputDto input);
}
