/*
 * Asynchronous contract over lines of a cheque deposit, keyed by deposit code and company.
 * Listings return GalvefenTablaDto.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleDepositocheqService
{
    Task<DetalleDepositocheqDto> Top1Async(int registro, int coddepositocheq, int codempresa);
    Task<int> CantRegAsync(int coddepositocheq, int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosAsync(int coddepositocheq, int codempresa);
    /// <summary>
    /// Keyed by nroorigen rather than the deposit code. The same shape is repeated in the Cja
    /// variant below.
    /// </summary>
    Task<GalvefenTablaDto> ObtenerMovimientosBcoAsync(int nroorigen, int codempresa);
    Task<GalvefenTablaDto> ObtenerMovimientosCjaAsync(int nroorigen, int codempresa);
    Task<bool> ExisteRegAsync(int registro, int coddepositocheq, int codempresa);
    Task AgregarAsync(DetalleDepositocheqDto input);
    Task ModificarAsync(DetalleDepositocheqDto input);
    /// <summary>
    /// Takes a narrower input DTO than ModificarAsync, separate from the full line record.
    /// </summary>
    Task ModificarValorAsync(DetalleDepositocheqModificarValorInputDto input);
    Task EliminarAsync(int coddepositocheq, int codempresa);
}
