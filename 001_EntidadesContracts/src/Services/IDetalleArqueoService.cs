/*
 * Declares asynchronous access to arqueo detail rows keyed by codarqueo and a company code. Reads
 * and deletes come in separate Inicial and Final pairs, while a single Agregar takes a
 * DetalleArqueoDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleArqueoService
{
    Task<List<DetalleArqueoDenominacionDto>> ObtenerTodosInicial(int codarqueo, int codempresa);
    Task<List<DetalleArqueoDenominacionDto>> ObtenerTodosFinal(int codarqueo, int codempresa);
    /// <summary>
    /// Returns bool, and its name is spelled ExisteCierr.
    /// </summary>
    Task<bool> ExisteCierr(int codarqueo, int codempresa);
    Task Agregar(DetalleArqueoDto input);
    Task EliminarInicial(int codarqueo, int codempresa);
    Task EliminarFinal(int codarqueo, int codempresa);
}
