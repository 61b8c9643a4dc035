/*
 * Declares asynchronous reads of DetalleComanda rows by registro, codComanda and a company code,
 * plus AgregarM, which takes a DetalleComandaDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleComandaService
{
    Task<DetalleComandaDto> Top1(int registro, int codComanda, int codempresa);
    Task<List<DetalleComandaListaDto>> ObtenerTodos(int codComanda, int codempresa);
    Task AgregarM(DetalleComandaDto input);
}
