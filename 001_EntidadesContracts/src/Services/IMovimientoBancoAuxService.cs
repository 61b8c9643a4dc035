/*
 * Declares asynchronous reads and writes for MovimientoBancoAux records keyed by a movement number
 * and a company number. Top1 may return null, and a separate query returns the next number for a
 * company.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IMovimientoBancoAuxService
{
    Task<MovimientoBancoAuxDto?> Top1(int codmovimiento, int codempresa);
    Task<List<MovimientoBancoAuxDto>> ObtenerTodos(int codempresa);
    Task<List<MovimientoBancoAuxDto>> ObtenerTodosPorMovimiento(int codmovimiento, int codempresa);
    Task Agregar(MovimientoBancoAuxDto input);
    Task Modificar(MovimientoBancoAuxDto input);
    Task Eliminar(int codmov, int codemp);
    Task<int> ObtenerSiguienteNumero(int codempresa);
}
