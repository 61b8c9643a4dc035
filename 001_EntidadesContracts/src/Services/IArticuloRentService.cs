/*
 * Contract for a single nullable ArticuloRentDto lookup keyed only by company number.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
namespace Entidades.Contracts.Services
{
    public interface IArticuloRentService
    {
        Task<ArticuloRentDto?> Top1(int codempresa);
    }
}
