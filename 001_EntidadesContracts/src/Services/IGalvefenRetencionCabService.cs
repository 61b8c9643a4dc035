/*
 * Declares retention-header operations: a query by anio, mes and company, Agregar returning a
 * result DTO, Modificar, and Eliminar keyed only by idCab without a company.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IGalvefenRetencionCabService
{
    Task<GalvefenRetencionCabTablaDto> ObtenerCab(int anio, int mes, int codempresa);
    Task<GalvefenRetencionCabAgregarResultDto> Agregar(GalvefenRetencionCabDto input);
    Task Modificar(GalvefenRetencionCabDto input);
    Task Eliminar(int idCab);
}
