/*
 * Declares asynchronous access to rows of additional information keyed by codremision, codempresa
 * and nombre; Eliminar takes no nombre, and Modificar uses its own input DTO.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services;

public interface IRemisionInfoAdicionalService
{
    Task<RemisionInfoAdicionalDto> Top1(int codremision, int codempresa, string nombre);
    Task<List<RemisionInfoAdicionalListaDto>> ObtenerTodos(int codremision, int codempresa);
    Task<bool> ExisteReg(int codremision, int codempresa, string nombre);
    Task Agregar(RemisionInfoAdicionalDto input);
    Task Modificar(RemisionInfoAdicionalModificarInputDto input);
    Task Eliminar(int codremision, int codempresa);
}
