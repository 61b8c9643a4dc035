/*
 * Declares the async contract for cobro records keyed by an int codcobro within a codempresa. It
 * covers reads returning CobroDto, CobroTablaDto tables or paged results, along with existence
 * checks, lookups, plain writes, annul and activate calls, and cruce operations. Each member whose
 * name ends in Atomico or AtomicoAsync takes an input DTO and returns a matching result DTO. The
 * plain writes return only a Task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ICobroService
{
    /// <summary>
    /// Each adelanto member takes one input DTO and returns a result DTO, so any outcome data comes
    /// back in that result object.
    /// </summary>
    Task<AdelantoAtomicoResultDto> AgregarAdelantoAtomicoAsync(AdelantoAtomicoInputDto input);
    Task<AdelantoAnularResultDto> AnularAdelantoAtomicoAsync(AdelantoAnularInputDto input);
    Task<AdelantoEditarResultDto> EditarAdelantoAtomicoAsync(AdelantoEditarInputDto input);
    Task<CobroDto> Top1(int codcobro, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<CobroTablaDto> ObtenerTodos(int codempresa);
    Task<CobroTablaDto> ObtenerTodosPaginado(int codempresa);
    Task<CobroPaginadoResultDto> ObtenerTodosPaginadoBusqueda(CobroPaginadoBusquedaInputDto input);
    Task<CobroTablaDto> CobrosMultiplesFacturas(int numero, int codempresa);
    Task<bool> ExisteReg(int codcobro, int codempresa);
    Task<bool> ExisteRegPorCliente(int codcobro, string codcliente, int codempresa);
    Task<int> ObtenerNumero(int codempresa);
    Task<CobroPosicionDto> ObtenerPosicion(int codcobro, int codempresa, int registrospagina);
    /// <summary>
    /// ObtenerMontoCobrado returns a double while ObtenerMontoAbonoDetalle returns a decimal, and
    /// C# has no implicit conversion between the two, so comparing them needs an explicit cast.
    /// </summary>
    Task<double> ObtenerMontoCobrado(string forma, int codfactura, int codempresa);
    Task<string> ObtenerCodbanco(string codcuenta, int codempresa);
    Task<CobroTablaDto> ObtenerFacturasAplicadasCobro(int codcobro, int codempresa);
    Task<CobroTablaDto> ObtenerFormasPagoCobroExtendido(int codcobro, int codempresa);
    Task<CobroTablaDto> ObtenerRetencionesCobro(int codcobro, int codempresa);
    Task<CobroTablaDto> ObtenerCobrosPorFacturaExtendido(int codfactura, int codempresa);
    Task<CobroTablaDto> ObtenerTodosCruces(int codempresa);
    Task<List<CruceCuentasRelacionDto>> ObtenerRelacionesCruceAsync(int codempresa);
    Task<CobroTablaDto> ObtenerDetalleDocumcc(int codcobro, int codempresa);
    Task<CobroTablaDto> ObtenerDetalleFormas(int codcobro, int codempresa);
    Task<decimal> ObtenerMontoAbonoDetalle(int registro, int codcobro, int codempresa);
    Task<VerificarSaldoCobroResultDto> VerificarSaldoCobro(VerificarSaldoCobroInputDto input);
    Task Agregar(CobroAgregarInputDto input);
    Task Modificar(CobroModificarInputDto input);
    Task ModificarComentario(CobroModificarComentarioInputDto input);
    Task ModificarOtrosIngresos(CobroModificarOtrosIngresosInputDto input);
    Task ActualizaMultiplesFacturas(CobroActualizaMultiplesFacturasInputDto input);
    Task Eliminar(int codcobro, int codempresa);
    Task ActualizarArqueo(CobroActualizarArqueoInputDto input);
    /// <summary>
    /// AnularCobro and the two AnularCobroMovimientos variants return only a Task, while
    /// ActivarCobro returns a CobroActivarResultDto.
    /// </summary>
    Task AnularCobro(int codcobro, int codempresa);
    Task AnularCobroMovimientos(int codcobro, int codempresa);
    Task AnularCobroMovimientosRevertir(int codcobro, int codempresa);
    Task<CobroActivarResultDto> ActivarCobro(int codcobro, int codempresa);
    /// <summary>
    /// motivo is an optional nullable string that defaults to null, so calls with two arguments
    /// still compile.
    /// </summary>
    Task AnularCobroIntegrado(int codcobro, int codempresa, string? motivo = null);
    Task<CobroActivarResultDto> ActivarCobroIntegrado(int codcobro, int codempresa);
    /// <summary>
    /// Returns an ActivacionContableResultDto instead of the CobroActivarResultDto that the other
    /// activation calls use.
    /// </summary>
    Task<ActivacionContableResultDto> ActivarCobroIntegradoContable(int codcobro, int codempresa);
    Task<CobroActivarResultDto> DocumccVerificaANU(int codcobro, int codempresa);
    Task AgregarCruce(CobroCruceAgregarInputDto input);
    Task EditarCruce(CobroCruceEditarInputDto input);
    Task EliminarCruce(CobroCruceEliminarInputDto input);
    Task<CobroStandaloneAtomicoResultDto> AgregarStandaloneAtomicoAsync(
        CobroStandaloneAtomicoInputDto input);
    Task<CruceCuentasAtomicoResultDto> CruzarCuentasAtomicoAsync(
        CruceCuentasAtomicoInputDto input);
    Task<CruceCuentasAnularResultDto> AnularCruceCuentasAtomicoAsync(
        CruceCuentasAnularInputDto input);
    Task<CobroGlobalAtomicoResultDto> AgregarGlobalAtomicoAsync(
        CobroGlobalAtomicoInputDto input);
    /// <summary>
    /// Takes tipo and nrodocumento as strings plus codempresa and returns a bool.
    /// </summary>
    Task<bool> TransferenciaRegistradaCobro(string tipo, string nrodocumento, int codempresa);
}
