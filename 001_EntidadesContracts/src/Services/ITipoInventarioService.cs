using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ITipoInventarioService
{
    Task<TipoInventarioDto> Top1(string codtipo);
    Task<List<TipoInventarioDto>> ObtenerTodos();
    Task<bool> ExisteReg(string codtipo);
}
