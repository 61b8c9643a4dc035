using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface ITipoArticuloCuentaService
    {
        Task<TipoArticuloCuentaDto> Top1Async(string codigo, int codempresa);
        Task<GalvefenTablaDto> CodigosUsadosAsync(int codempresa);
        Task AgregarAsync(TipoArticuloCuentaDto input);
    }
}
