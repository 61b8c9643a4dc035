/*
 * Declares a service contract in Entidades.Contracts.Services that has no members.
 */
namespace Entidades.Contracts.Services;

public interface ISriCuadreRecibidoService
{
}
