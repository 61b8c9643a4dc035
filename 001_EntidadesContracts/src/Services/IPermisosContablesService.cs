/*
 * Declares one asynchronous existence check on company, user and proceso.
 */
using System.Threading.Tasks;

namespace Entidades.Contracts.Services;

public interface IPermisosContablesService
{
    Task<bool> ExisteReg(int codempresa, string usuario, string proceso);
}
