using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IValidadorContableService
{
    Task<ValidacionResultadoDto> ValidarPorOrigenAsync(string origen, long nroorigen, int codempresa);
}
