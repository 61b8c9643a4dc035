/*
 * Declares asynchronous access to DepositoCheq records keyed by coddepositocheq and a company
 * code. Several list queries return rows as lists of string-to-object dictionaries, so callers
 * read columns by name and cast each value. The *AtomicoAsync members return
 * DepositoCheqAtomicoResultDto, while most plain writes return nothing; ActivarCobro instead
 * returns its own result DTO.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDepositoCheqService
{
    Task<DepositoCheqDto> Top1(int coddepositocheq, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<List<Dictionary<string, object>>> ObtenerTodos(int codempresa);
    /// <summary>
    /// Takes only the company code, with no page number or page size.
    /// </summary>
    Task<List<Dictionary<string, object>>> ObtenerTodosPaginado(int codempresa);
    Task<bool> ExisteReg(int coddepositocheq, int codempresa);
    Task Agregar(DepositoCheqAgregarDto input);
    Task<DepositoCheqAtomicoResultDto> AgregarDepositoCheqAtomicoAsync(DepositoCheqAtomicoInputDto input);
    Task<DepositoCheqAtomicoResultDto> AnularDepositoCheqAtomicoAsync(DepositoCheqAnularInputDto input);
    Task<DepositoCheqAtomicoResultDto> EliminarDepositoCheqAtomicoAsync(DepositoCheqEliminarInputDto input);
    Task<int> ObtenerNumero(int codempresa);
    Task<DepositoCheqPosicionDto> ObtenerPosicion(int coddepositocheq, int codempresa, int registrospagina);
    Task Modificar(DepositoCheqModificarDto input);
    /// <summary>
    /// Puts codempresa first, unlike Eliminar and AnularCobro, so positional callers must follow
    /// this order.
    /// </summary>
    Task ModificarFecha(int codempresa, int coddepositocheq, DateTime fecha);
    Task<DepositoCheqAtomicoResultDto> ModificarFechaAtomicoAsync(int codempresa, int coddepositocheq, DateTime fecha);
    Task Eliminar(int coddepositocheq, int codempresa);
    Task AnularCobro(int coddepositocheq, int codempresa);
    Task<DepositoCheqActivarResultadoDto> ActivarCobro(int coddepositocheq, int codempresa);
    /// <summary>
    /// Takes an origen string and the deposit number in addition to codarqueo and the company code.
    /// </summary>
    Task ActualizarArqueo(int codarqueo, string origen, int depositocheq, int codempresa);
    /// <summary>
    /// Returns a double, so the amount is binary floating point.
    /// </summary>
    Task<double> ObtenerMontoCobrado(string forma, int codfactura, int codempresa);
    Task<List<Dictionary<string, object>>> ObtenerChequePorDepositar(DateTime fechdeposito, string codbanco, int codempresa);
    Task<List<Dictionary<string, object>>> ObtenerChequePorDepositarTodos(DateTime fechdeposito, int codempresa);
    /// <summary>
    /// nrodeposito comes after codempresa.
    /// </summary>
    Task<List<Dictionary<string, object>>> ObtenerChequesDepositados(DateTime fechdeposito, int codempresa, int nrodeposito);
}
