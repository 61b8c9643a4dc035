/*
 * Declares the asynchronous contract for bank statement batches: saving a batch in one atomic
 * call, checking by hash whether a file is already loaded, listing and reading batches, and
 * annulling. CrearLote, AgregarDetalleBatch and AnularLote carry Obsolete attributes, so the
 * compiler warns at each use and names the atomic replacement.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IExtractoBancarioLoteService
    {
        [System.Obsolete("Ruta insegura deshabilitada. Use GuardarLoteAtomico.")]
        Task<CrearLoteResultDto> CrearLote(CrearLoteInputDto input);

        [System.Obsolete("Ruta insegura deshabilitada. Use GuardarLoteAtomico.")]
        Task AgregarDetalleBatch(AgregarDetalleBatchInputDto input);

        Task<GuardarLoteExtractoResultDto> GuardarLoteAtomico(GuardarLoteExtractoInputDto input);

        // Consulta para que el cliente decida antes de subir: ¿este archivo ya fue cargado a esta cuenta?
        Task<bool> ExisteArchivoHash(int codempresa, string codctabco, string hasharchivo);

        Task<ExtractoBancarioLoteTablaDto> ObtenerLotes(ObtenerLotesFiltroDto filtro);
        Task<ExtractoBancarioLoteTablaDto> ObtenerDetalleLote(int codlote, int codempresa);

        Task<AnularLoteExtractoResultDto> AnularLoteAtomico(AnularLoteExtractoInputDto input);

        [System.Obsolete("Use AnularLoteAtomico para conservar idempotencia y auditoria TX1.")]
        Task AnularLote(int codlote, int codempresa);
    }
}
