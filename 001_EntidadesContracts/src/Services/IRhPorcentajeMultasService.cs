/*
 * Async contract for RhPorcentajeMultasDto keyed by company then tipo. It offers a single fetch,
 * count, existence, full and per-tipo lists, add, modify, a separate ModificarClave with its own
 * input DTO, and delete.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhPorcentajeMultasService
{
    Task<RhPorcentajeMultasDto> Top1(int codempresa, string tipo);
    Task<int> CantReg(int codempresa);
    Task<bool> ExisteReg(int codempresa, string tipo);
    Task<List<RhPorcentajeMultasDto>> ObtenerTodos(int codempresa);
    Task<List<RhPorcentajeMultasDto>> ObtenerPorTipo(int codempresa, string tipo);
    Task Agregar(RhPorcentajeMultasDto input);
    Task Modificar(RhPorcentajeMultasDto input);
    Task ModificarClave(RhPorcentajeMultasModificarClaveInputDto input);
    Task Eliminar(int codempresa, string tipo);
}
