/*
 * Declares three asynchronous writes: a single insert, a payment change through its own input DTO,
 * and a lote save.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IPagoTransporteService
{
    Task Agregar(PagoTransporteDto input);
    Task ModificaPago(PagoTransporteModificaPagoInputDto input);
    Task GuardarAtomico(PagoTransporteLoteInputDto input);
}
