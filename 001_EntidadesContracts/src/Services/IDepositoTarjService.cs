/*
 * Declares asynchronous access to DepositoTarj records keyed by coddepositotarj and a company
 * code. Unlike the cheque contract, lists come back as typed DTOs, and paging, ActualizarArqueo
 * and ObtenerMontoCobrado each take one input DTO.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDepositoTarjService
{
    /// <summary>
    /// Returns a nullable DTO, so callers must handle null for a missing record.
    /// </summary>
    Task<DepositoTarjDto?> Top1(int coddepositotarj, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<List<DepositoTarjListaDto>> ObtenerTodos(int codempresa);
    Task<DepositoTarjPaginadoResultDto> ObtenerTodosPaginado(DepositoTarjPaginadoInputDto input);
    Task<bool> ExisteReg(int coddepositotarj, int codempresa);
    Task Agregar(DepositoTarjDto input);
    Task<DepositoTarjAtomicoResultDto> AgregarDepositoTarjAtomicoAsync(DepositoTarjAtomicoInputDto input);
    Task<int> ObtenerNumero(int codempresa);
    Task<DepositoTarjPosicionDto> ObtenerPosicion(int coddepositotarj, int codempresa, int registrosPagina);
    Task Modificar(DepositoTarjDto input);
    Task Eliminar(int coddepositotarj, int codempresa);
    Task AnularCobro(int coddepositotarj, int codempresa);
    Task<DepositoTarjActivarCobroResultDto> ActivarCobro(int coddepositotarj, int codempresa);
    /// <summary>
    /// Returns an int and links one cobro registro to the deposit.
    /// </summary>
    Task<int> VincularDetalleTarjeta(int coddepositotarj, int codcobro, int registro, int codempresa);
    /// <summary>
    /// AnularDepositoTarjeta and ActivarDepositoTarjeta return an int, while AnularCobro returns
    /// nothing and ActivarCobro returns a DTO.
    /// </summary>
    Task<int> AnularDepositoTarjeta(int coddepositotarj, int codempresa);
    Task<int> ActivarDepositoTarjeta(int coddepositotarj, int codempresa);
    Task ActualizarArqueo(DepositoTarjActualizarArqueoInputDto input);
    /// <summary>
    /// Returns a double, so the amount is binary floating point.
    /// </summary>
    Task<double> ObtenerMontoCobrado(DepositoTarjMontoCobradoInputDto input);
}
