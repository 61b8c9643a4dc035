namespace Entidades.Contracts.Services;

public interface IVersionEmpresaService
{
}
