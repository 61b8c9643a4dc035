/*
 * Asynchronous contract over debit note lines, keyed by note code and company. Add and modify take
 * separate input DTOs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleNotadeDebitoService
{
    /// <summary>
    /// Null result means no line matches the line number, note code and company.
    /// </summary>
    Task<DetalleNotadeDebitoDto?> Top1Async(int registro, int codnotadedebito, int codempresa);
    Task<int> CantRegAsync(int codnotadedebito, int codempresa);
    Task<List<DetalleNotadeDebitoListaDto>> ObtenerTodosAsync(int codnotadedebito, int codempresa);
    Task<List<DetalleNotadeDebitoParaBuscarDto>> ObtenerTodosParaBuscarAsync(int codnotadedebito, int codempresa);
    /// <summary>
    /// Takes the note code as an int throughout.
    /// </summary>
    Task<bool> ExisteRegAsync(int registro, int codnotadedebito, int codempresa);
    Task AgregarAsync(DetalleNotadeDebitoAgregarInputDto input);
    Task ModificarAsync(DetalleNotadeDebitoModificarInputDto input);
    Task EliminarAsync(int codnotadedebito, int codempresa);
}
