using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    // Resuelve la URL del documento a partir de su tipo y su id.
    public interface IComprobantePublicoService
    {
        Task<string> ObtenerUrl(int tipoOp, long idDoc);
    }
}
