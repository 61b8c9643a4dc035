/*
 * Declares a single add that takes a GuiaHouseFactDto and returns an int.
 */
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IGuiaHouseFactService
{
    System.Threading.Tasks.Task<int> AgregarAsync(GuiaHouseFactDto input);
}
