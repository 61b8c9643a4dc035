/*
 * Declares asynchronous access to CorreoFormularioDetalleDto records keyed by codformulario and a
 * company code. CantReg and ObtenerTodos take only the company code, and Agregar and Modificar
 * share one input DTO.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ICorreoFormularioDetalleService
{
    Task<CorreoFormularioDetalleDto> Top1(
        string codformulario,
        int codempresa);
    Task<int> CantReg(int codempresa);
    Task<List<CorreoFormularioDetalleDto>> ObtenerTodos(int codempresa);
    Task<bool> ExisteReg(string codformulario, int codempresa);
    Task Agregar(CorreoFormularioDetalleAgregarDto input);
    Task Modificar(CorreoFormularioDetalleAgregarDto input);
}
