using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ITipoActivoService
{
    Task<TipoActivoDto?> Top1(string codtipo, int codempresa);
    Task<List<TipoActivoDto>> ObtenerTodos(int codempresa);
    Task<bool> ExisteReg(string codtipo, int codempresa);
    Task<List<TipoActivoBuscarDto>> Buscar(TipoActivoBuscarInputDto input);
    Task<int> CantReg(int codempresa);
    Task<TipoActivoGuardarResultDto> Guardar(TipoActivoGuardarInputDto input);
    Task Eliminar(string codtipo, int codempresa);
}
