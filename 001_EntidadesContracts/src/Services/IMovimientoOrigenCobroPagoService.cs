/*
 * Declares a query, an edit and a cancel for origin movements tied to a collection or payment, and
 * each of the three returns the same state DTO.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IMovimientoOrigenCobroPagoService
    {
        Task<MovimientoOrigenCobroPagoEstadoDto> ConsultarAsync(MovimientoOrigenCobroPagoConsultaDto input);
        Task<MovimientoOrigenCobroPagoEstadoDto> EditarAsync(MovimientoOrigenCobroPagoEditarDto input);
        Task<MovimientoOrigenCobroPagoEstadoDto> AnularAsync(MovimientoOrigenCobroPagoAnularDto input);
    }
}
