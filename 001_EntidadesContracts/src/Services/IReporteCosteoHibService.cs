/*
 * Declares an empty service contract with no members for implementers.
 */
namespace Entidades.Contracts.Services;

public interface IReporteCosteoHibService
{
}
