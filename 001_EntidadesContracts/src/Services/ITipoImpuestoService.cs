using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ITipoImpuestoService
{
    Task<TipoImpuestoDto> Top1(string codimp);
    Task<List<TipoImpuestoDto>> ObtenerTodos();
    Task<List<TipoImpuestoCboDto>> CboImpuesto();
    Task<bool> ExisteReg(string codimp);
    Task<string> CodigoImpuestoExento();
    Task<string> CodigoImpuestoGeneral();
    Task<List<TipoImpuestoBuscarDto>> Buscar(TipoImpuestoBuscarInputDto input);
    Task<int> CantReg();
    Task<TipoImpuestoGuardarResultDto> Guardar(TipoImpuestoGuardarInputDto input);
    Task Eliminar(string codimp);
    Task ActualizarCodigoImpuestoPredeterminado(TipoImpuestoCodigoPredeterminadoInputDto input);
}
