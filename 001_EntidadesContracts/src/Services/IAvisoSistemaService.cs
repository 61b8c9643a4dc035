/*
 * Declares an interface with no members, so implementing it requires nothing.
 */
namespace Entidades.Contracts.Services;

public interface IAvisoSistemaService
{
}
