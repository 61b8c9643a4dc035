/*
 * Declares asynchronous listing of retencion records, with a flag to limit it to pending ones. It
 * also lists candidate invoices per client and filter string, links records through an input DTO
 * and runs the UsuarioRecibe check per user and company.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRetencionPendienteService
{
    Task<GalvefenTablaDto> Listar(int codempresa, bool soloPendientes);
    Task<GalvefenTablaDto> ListarFacturasCandidatas(string codcliente, int codempresa, string filtro);
    Task<RetencionVincularResultDto> Vincular(RetencionVincularInputDto input);
    Task<bool> UsuarioRecibe(string usuario, int codempresa);
}
