/*
 * Declares the asynchronous contract for bank statement templates: one template by codplantilla,
 * save with a result, annulment, and lookups either per account or per account and tipobanco.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IExtractoBancoPlantillaService
    {
        Task<ExtractoBancoPlantillaDto> Top1(int codplantilla, int codempresa);
        Task<ExtractoBancoPlantillaGuardarResultDto> Guardar(ExtractoBancoPlantillaGuardarInputDto input);
        Task Anular(int codplantilla, int codempresa);
        Task<ExtractoBancoPlantillaTablaDto> ObtenerPorCuentaYBanco(int codempresa, string codctabco, string tipobanco);
        Task<ExtractoBancoPlantillaTablaDto> ObtenerPorCuenta(int codempresa, string codctabco);
    }
}
