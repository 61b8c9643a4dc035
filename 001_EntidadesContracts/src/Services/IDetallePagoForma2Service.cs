/*
 * Asynchronous contract over payment form lines, keyed by payment code and company, with cheque
 * and transfer checks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetallePagoForma2Service
{
    Task<DetallePagoForma2Dto> Top1(int registro, int codpago, int codempresa);
    Task<int> CantReg(int codpago, int codempresa);
    Task<List<DetallePagoForma2ListaDto>> ObtenerTodos(int codpago, int codempresa);
    Task<bool> ExisteReg(int registro, int codpago, int codempresa);
    Task Agregar(DetallePagoForma2Dto input);
    Task Modificar(DetallePagoForma2Dto input);
    Task Eliminar(int codpago, int codempresa);
    /// <summary>
    /// Returns an int for a document number within a payment.
    /// </summary>
    Task<int> RegistroDoc(string nrodocumento, int codpago, int codempresa);
    /// <summary>
    /// Takes the line number, payment, cheque number and bank account along with the company.
    /// </summary>
    Task<bool> ChequeUsado(int registro, int codpago, string nrocheque, string codcuentabancaria, int codempresa);
    /// <summary>
    /// Takes a payment form string and a cheque number, with no bank account.
    /// </summary>
    Task<bool> TransferenciaRegistrada(string formaPag, int codpago, string nrocheque, int codempresa);
}
