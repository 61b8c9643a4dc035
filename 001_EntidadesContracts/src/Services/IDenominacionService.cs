/*
 * Declares asynchronous access to denominaciones keyed by coddenominacion and a company code.
 * Every member has the Async suffix except Buscar, which takes one input DTO and returns a typed
 * list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDenominacionService
{
    Task<DenominacionDto> Top1Async(string coddenominacion, int codempresa);
    Task<int> CantRegAsync(int codempresa);
    /// <summary>
    /// Returns a GalvefenTablaDto table rather than a typed list.
    /// </summary>
    Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
    Task<bool> ExisteRegAsync(string coddenominacion, int codempresa);
    Task AgregarAsync(DenominacionDto input);
    Task ModificarAsync(DenominacionDto input);
    Task EliminarAsync(string coddenominacion, int codempresa);
    Task<List<DenominacionBuscarDto>> Buscar(DenominacionBuscarInputDto input);
}
