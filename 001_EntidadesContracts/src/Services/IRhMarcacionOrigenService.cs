/*
 * Imports marcaciones into origen through a DTO and previews them by company, month and year.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhMarcacionOrigenService
{
    Task<RhMarcacionOrigenImportResultDto> ImportarAOrigen(RhMarcacionOrigenImportInputDto input);
    Task<RhMarcacionOrigenPreviewDto> ObtenerPreview(int codempresa, int mes, int anio);
}
