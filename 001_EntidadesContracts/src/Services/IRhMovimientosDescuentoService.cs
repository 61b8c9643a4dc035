/*
 * Async contract for RhMovimientosDescuentoDto per company, keyed by an int codigo. It has queries
 * by employee, origin movimiento and pending state, a saldo update, and cuota consult and
 * single-cuota revert, both returning GalvefenTablaDto.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhMovimientosDescuentoService
{
    /// <summary>
    /// Looks up by codmovimientoOrigen, not by the codigo key that ExisteRegAsync, EliminarAsync
    /// and ActualizarSaldoAsync take.
    /// </summary>
    Task<RhMovimientosDescuentoDto> Top1Async(int codmovimientoOrigen, int codempresa);
    Task<bool> ExisteRegAsync(int codigo, int codempresa);
    Task<int> CantRegAsync(int codempresa);
    Task AgregarAsync(RhMovimientosDescuentoDto input);
    Task ModificarAsync(RhMovimientosDescuentoDto input);
    Task EliminarAsync(int codigo, int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerPorEmpleadoAsync(int codempresa, string codempleado);
    Task<GalvefenTablaDto> ObtenerPorMovimientoOrigenAsync(int codempresa, int codmovOrigen);
    /// <summary>
    /// Writes nuevoSaldo as a double for one codigo.
    /// </summary>
    Task ActualizarSaldoAsync(int codigo, int codempresa, double nuevoSaldo);
    Task<GalvefenTablaDto> ObtenerPendientesEmpleadoAsync(int codempresa, string codempleado);
    Task<GalvefenTablaDto> ConsultarCuotasAsync(int codigoPrestamo, int codempresa);
    Task<GalvefenTablaDto> RevertirCuotaIndividualAsync(int idCuota, int codempresa);
}
