/*
 * Lists pending items for a company, then confirms or reverts them; Confirmar and Revertir share
 * one input DTO and one result type.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IAnulacionSriSeguimientoService
{
    Task<AnulacionSriPendientesDto> ListarPendientes(int codempresa);
    Task<AnulacionSriProcesarResultDto> Confirmar(AnulacionSriProcesarInputDto input);
    Task<AnulacionSriProcesarResultDto> Revertir(AnulacionSriProcesarInputDto input);
}
