namespace Entidades.Contracts.Services;

public interface ITipoCuentaBancariaService
{
}
