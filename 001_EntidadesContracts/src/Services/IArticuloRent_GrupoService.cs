/*
 * Contract for one nullable ArticuloRent_GrupoDto lookup keyed by codgrupo and company number.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IArticuloRent_GrupoService
    {
        Task<ArticuloRent_GrupoDto?> Top1(string codgrupo, int codempresa);
    }
}
