/*
 * Declares two per-company list queries. The selection query also filters by codcotizacion.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IGuiaSubService
{
    Task<List<GuiaSubListaDto>> ObtenerTodos(int codempresa);
    Task<List<GuiaSubSeleccionDto>> ObtenerTodosSeleccion(int codcotizacion, int codempresa);
}
