/*
 * Asynchronous contract over payment form lines, keyed by payment code and company. It adds
 * planned-payment and provider queries plus cheque and transfer checks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetallePagoFormaService
{
    Task<DetallePagoFormaDto> Top1(int registro, int codpago, int codempresa);
    Task<int> CantReg(int codpago, int codempresa);
    Task<int> RegistroDoc(string nrodocumento, int codpago, int codempresa);
    Task<List<DetallePagoFormaListaDto>> ObtenerTodos(int codpago, int codempresa);
    /// <summary>
    /// The only read taking a single input DTO instead of scalar keys.
    /// </summary>
    Task<List<DetallePagoFormaPlanificadoDto>> ObtenerTodosPagoPlanificado(DetallePagoFormaPlanificadoInputDto input);
    /// <summary>
    /// Keyed by codcompra and a string tipo.
    /// </summary>
    Task<List<DetallePagoFormaConsultaProvDto>> ObtenerTodosConsultaProveedor(int codcompra, string tipo, int codempresa);
    Task<bool> ExisteReg(int registro, int codpago, int codempresa);
    Task Agregar(DetallePagoFormaAgregarInputDto input);
    /// <summary>
    /// Modify takes the same input DTO as Agregar.
    /// </summary>
    Task Modificar(DetallePagoFormaAgregarInputDto input);
    Task Eliminar(int codpago, int codempresa);
    /// <summary>
    /// Needs the bank account code alongside the cheque number.
    /// </summary>
    Task<bool> ChequeUsado(int registro, int codpago, string nrocheque, string codcuentabancaria, int codempresa);
    Task<bool> TransferenciaRegistrada(string formaPag, int codpago, string nrocheque, int codempresa);
}
