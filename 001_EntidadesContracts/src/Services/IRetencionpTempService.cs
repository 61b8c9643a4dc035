/*
 * Declares async members to fetch, add and modify RetencionpTempDto records, and to get an int
 * number per tipodoc and company.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRetencionpTempService
{
    Task<RetencionpTempDto> Top1(int codRetencion, int codempresa);
    Task Agregar(RetencionpTempDto input);
    Task Modificar(RetencionpTempDto input);
    Task<int> ObtenerNumero(string tipodoc, int codempresa);
}
