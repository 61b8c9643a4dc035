/*
 * Contract for employee vacation balances, movements and requests. A request is created first and
 * then moved through transitions: request, approve, reject, apply, cancel and reverse. Each
 * transition takes the same input DTO and returns the updated request. RegistrarAperturaAsync
 * records an opening and returns the balance DTO. Listings come back as read-only lists.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IRhVacacionService
    {
        Task<RhVacacionSaldoDto> ObtenerSaldoAsync(int codempresa, string codempleado);
        Task<IReadOnlyList<RhVacacionSolicitudDto>> ListarSolicitudesAsync(int codempresa, string codempleado, string estado);
        Task<IReadOnlyList<RhVacacionMovimientoDto>> ListarMovimientosAsync(int codempresa, string codempleado);
        Task<RhVacacionSolicitudDto> CrearSolicitudAsync(RhVacacionSolicitudCrearInputDto input);
        Task<RhVacacionSolicitudDto> SolicitarAsync(RhVacacionTransicionInputDto input);
        Task<RhVacacionSolicitudDto> AprobarAsync(RhVacacionTransicionInputDto input);
        Task<RhVacacionSolicitudDto> RechazarAsync(RhVacacionTransicionInputDto input);
        Task<RhVacacionSolicitudDto> AplicarAsync(RhVacacionTransicionInputDto input);
        Task<RhVacacionSolicitudDto> AnularAsync(RhVacacionTransicionInputDto input);
        Task<RhVacacionSolicitudDto> ReversarAsync(RhVacacionTransicionInputDto input);
        Task<RhVacacionSaldoDto> RegistrarAperturaAsync(RhVacacionAperturaInputDto input);
    }
}
