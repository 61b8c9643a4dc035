/*
 * Declares the IOrdenPagoCajaChicaService contract, which defines no members for implementers to
 * supply.
 */
namespace Entidades.Contracts.CajaChicaCircuitos.A;

public interface IOrdenPagoCajaChicaService
{
}
