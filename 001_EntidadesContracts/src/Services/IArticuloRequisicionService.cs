/*
 * Two async queries that each take one input DTO and return a nullable generic table. The second
 * takes an input type named for a string-based query.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IArticuloRequisicionService
    {
        Task<GalvefenTablaDto?> ObtenerConsulta(ArticuloRequisicionConsultaInputDto input);
        Task<GalvefenTablaDto?> ObtenerConsultaCadena(ArticuloRequisicionConsultaCadenaInputDto input);
    }
}
