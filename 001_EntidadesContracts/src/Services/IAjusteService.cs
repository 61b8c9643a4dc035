/*
 * Declares the asynchronous contract for ajuste documents, each identified by an int codajuste
 * within an int codempresa. Every member returns a Task: reads yield DTOs, lists, flags or
 * numbers, and writes take dedicated input DTOs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IAjusteService
{
    Task<AjusteDto?> Top1(int codajuste, int codempresa);
    Task<List<AjusteCriterioDto>> ObtenerTodosCriterio(string criterio, int codempresa);
    /// <summary>
    /// Optional search text and the desde/hasta date bounds are nullable so each filter can be left
    /// out, while sortColumn and sortDir are required strings.
    /// </summary>
    Task<AjustePaginadoDto> ObtenerPaginadoNuevo(
        int codempresa, int page, int pageSize,
        string? search, DateTime? desde, DateTime? hasta,
        string sortColumn, string sortDir);
    Task<List<AjusteAuxDto>> ObtenerAux(int codajuste, int codempresa);
    Task<bool> ExisteReg(int codajuste, int codempresa);
    Task<int> ObtenerNumero(int codempresa);
    Task<AjustePosicionDto> ObtenerPosicion(int codajuste, int codempresa, int registrospagina);
    Task Agregar(AjusteAgregarDto input);
    Task AgregarAux(AjusteAgregarAuxDto input);
    Task Modificar(AjusteModificarDto input);
    Task Eliminar(int codajuste, int codempresa);
    /// <summary>
    /// Unlike Eliminar and Agregar, these atomic variants return a result DTO instead of a bare
    /// Task.
    /// </summary>
    Task<InventoryMutationResultDto> EliminarAtomicoAsync(InventoryDocumentActionDto input);
    Task<AjusteAtomicoResultDto> AgregarAjusteAtomicoAsync(AjusteAtomicoInputDto input);
}
