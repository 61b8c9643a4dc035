/*
 * Declares asynchronous reads of CorreoFormularioDto, one by codformulario and one for all, with
 * no company parameter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ICorreoFormularioService
{
    Task<CorreoFormularioDto> Top1(string codformulario);
    Task<List<CorreoFormularioDto>> ObtenerTodos();
}
