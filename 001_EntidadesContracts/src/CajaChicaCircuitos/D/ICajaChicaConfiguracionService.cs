/*
 * Declares the ICajaChicaConfiguracionService contract, which defines no members for implementers
 * to supply.
 */
namespace Entidades.Contracts.CajaChicaCircuitos.D;

public interface ICajaChicaConfiguracionService
{
}
