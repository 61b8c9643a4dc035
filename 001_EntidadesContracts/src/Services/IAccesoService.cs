/*
 * Declares two async calls, one loading login data for a licencia string and one validating a
 * login request object.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IAccesoService
{
    Task<AccesoLoginDto> CargarDatosLogin(string licencia);
    Task<LoginValidacionDto> ValidarLogin(LoginValidacionRequest req);
}
