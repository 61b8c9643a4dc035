/*
 * Declares two asynchronous calculations, Calcular103 and Calcular104, each mapping its own
 * request DTO to its own result DTO.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IFormulariosSriService
{
    Task<Formulario103ResultDto> Calcular103(Formulario103RequestDto request);
    Task<Formulario104ResultDto> Calcular104(Formulario104RequestDto request);
}
