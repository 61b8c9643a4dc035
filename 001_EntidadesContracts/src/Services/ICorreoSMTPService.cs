/*
 * Declares asynchronous reads and writes of CorreoSMTPDto keyed only by company code. CantReg is
 * the one member that takes no argument at all.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ICorreoSMTPService
{
    Task<CorreoSMTPDto> Top1(int codempresa);
    Task<int> CantReg();
    Task<List<CorreoSMTPDto>> ObtenerTodos(int codempresa);
    Task<bool> ExisteReg(int codempresa);
    Task Agregar(CorreoSMTPDto input);
    Task Modificar(CorreoSMTPDto input);
}
