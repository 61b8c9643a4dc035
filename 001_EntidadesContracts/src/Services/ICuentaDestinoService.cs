/*
 * Declares asynchronous access to CuentaDestinoDto rows keyed by codpais and a company code.
 * EliminarTodos takes only the company code, and GuardarAtomico takes one input DTO and returns a
 * result DTO.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ICuentaDestinoService
{
    Task<List<CuentaDestinoDto>> ObtenerTodos(int codempresa);
    Task<List<CuentaDestinoDto>> ObtenerPorPais(string codpais, int codempresa);
    Task<bool> Existe(string codpais, int codempresa);
    Task Agregar(CuentaDestinoDto input);
    Task Actualizar(CuentaDestinoDto input);
    Task Eliminar(string codpais, int codempresa);
    Task EliminarTodos(int codempresa);
    Task<CuentaDestinoGuardarAtomicoResultDto> GuardarAtomico(CuentaDestinoGuardarAtomicoInputDto input);
}
