/*
 * Declares the ICajaChicaReposicionService contract, which defines no members for implementers to
 * supply.
 */
namespace Entidades.Contracts.CajaChicaCircuitos;

public interface ICajaChicaReposicionService
{
}
