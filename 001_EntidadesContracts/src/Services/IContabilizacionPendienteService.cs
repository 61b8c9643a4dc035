/*
 * Declares a service contract with no members, so an implementation has nothing to provide.
 */
namespace Entidades.Contracts.Services;

public interface IContabilizacionPendienteService
{
}
