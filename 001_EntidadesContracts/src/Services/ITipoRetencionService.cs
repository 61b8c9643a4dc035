namespace Entidades.Contracts.Services;

public interface ITipoRetencionService
{
}
