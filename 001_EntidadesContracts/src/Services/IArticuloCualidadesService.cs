/*
 * Async contract to read one nullable ArticuloCualidadesDto by article code and company, and to
 * add or modify one using that same DTO type.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IArticuloCualidadesService
    {
        Task<ArticuloCualidadesDto?> Top1(string codarticulo, int codempresa);
        Task Agregar(ArticuloCualidadesDto input);
        Task Modificar(ArticuloCualidadesDto input);
    }
}
