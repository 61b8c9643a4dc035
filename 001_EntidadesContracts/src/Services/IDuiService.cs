/*
 * Declares an interface with no members, so any implementing type needs to provide no methods.
 */
namespace Entidades.Contracts.Services;

public interface IDuiService
{
}
