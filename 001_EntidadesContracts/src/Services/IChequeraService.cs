/*
 * Declares async reads and writes for chequera records keyed by a codchequera string. It also
 * declares cheque-number queries keyed by a cuenta code within a codempresa.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IChequeraService
{
    Task<ChequeraDto> Top1(string codchequera, int codempresa);
    Task<List<ChequeraDto>> ObtenerTodos(string codcuenta, int codempresa);
    Task<int> ObtenerUltnum(int codempresa);
    Task<int> ObtenerUltCheque(string codcuenta, int codempresa);
    Task<List<ChequeraChequePrincipalDto>> ObtenerCheques(string codcuenta, int codempresa);
    Task<List<ChequeraListadoDto>> ListadoCheques(string codcuenta, int codempresa);
    Task<bool> ExisteReg(string codchequera, int codempresa);
    /// <summary>
    /// ChequeActivo and ChequeYaEmitido take the cheque number as an int and name the account
    /// codcuentabancaria, while the other cheque queries call it codcuenta.
    /// </summary>
    Task<bool> ChequeActivo(int nrocheque, string codcuentabancaria, int codempresa);
    Task<string> ObtenerSiguienteCheque(string codcuenta, int codempresa);
    Task<int> ObtenerPrimerCheque(string codcuenta, int codempresa);
    Task<bool> ChequeYaEmitido(int nrocheque, string codcuentabancaria, int codempresa);
    /// <summary>
    /// ObtenerSiguienteCheque and this method return the cheque number as a string, while
    /// ObtenerUltCheque and ObtenerPrimerCheque return it as an int.
    /// </summary>
    Task<string> ObtenerSiguienteChequeDisponible(string codcuenta, int codempresa);
    Task<List<ChequeraBuscarDto>> Buscar(ChequeraBuscarInputDto input);
    Task<int> CantReg(int codempresa);
    Task Agregar(ChequeraDto dto);
    Task Modificar(ChequeraDto dto);
    Task Eliminar(string codchequera, int codempresa);
    /// <summary>
    /// Takes the requested action as an accion string and returns an int rather than a bool.
    /// </summary>
    Task<int> ActivarDesactivarChequera(string codchequera, string accion, int codempresa);
}
