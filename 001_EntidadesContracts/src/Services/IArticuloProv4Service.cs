/*
 * Contract for a single nullable ArticuloProv4Dto lookup keyed by claveAac and company number.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IArticuloProv4Service
    {
        Task<ArticuloProv4Dto?> Top1(string claveAac, int codempresa);
    }
}
