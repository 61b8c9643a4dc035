/*
 * Asynchronous contract over transfer lines, keyed by transfer code and company. It adds a
 * confirmation listing and an OP modify path.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleTransferenciaService
{
    Task<DetalleTransferenciaDto> Top1(int registro, int codtransferencia, int codempresa);
    Task<int> CantReg(int codtransferencia, int codempresa);
    Task<List<DetalleTransferenciaListaDto>> ObtenerTodos(int codtransferencia, int codempresa);
    Task<List<DetalleTransferenciaBuscarDto>> ObtenerTodosParaBuscar(int codtransferencia, int codempresa);
    /// <summary>
    /// Returns its own DTO, distinct from the other listings.
    /// </summary>
    Task<List<DetalleTransferenciaConfirmarDto>> ObtenerParaConfirmar(int codtransferencia, int codempresa);
    Task<List<DetalleTransferenciaBuscar3Dto>> ObtenerTodosParaBuscar3(int codtransferencia, int codempresa);
    /// <summary>
    /// The transfer code is a string here and an int elsewhere.
    /// </summary>
    Task<bool> ExisteReg(int registro, string codtransferencia, int codempresa);
    Task Agregar(DetalleTransferenciaAgregarInputDto input);
    Task Modificar(DetalleTransferenciaDto input);
    /// <summary>
    /// Takes a dedicated input DTO, unlike Modificar, which takes the full line DTO.
    /// </summary>
    Task ModificarOP(DetalleTransferenciaModificarOPInputDto input);
    Task Eliminar(int codtransferencia, int codempresa);
}
