/*
 * Async contract around a staging step. ImportarAStaging takes an input DTO, while preview,
 * per-pin and per-date exclusion, and Promover all work on one company, month and year. Both
 * import calls return RhMarcacionImportResultDto.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhMarcacionImportService
{
    Task<RhMarcacionImportResultDto> ImportarAStaging(RhMarcacionImportInputDto input);
    Task<List<RhMarcacionPreviewItemDto>> ObtenerPreview(int codempresa, int mes, int anio);
    /// <summary>
    /// The excluir flag sets or clears the exclusion for that pin and date.
    /// </summary>
    Task ExcluirDia(int codempresa, int mes, int anio, string pin, DateTime fecha, bool excluir);
    Task<RhMarcacionImportResultDto> Promover(int codempresa, int mes, int anio);
}
