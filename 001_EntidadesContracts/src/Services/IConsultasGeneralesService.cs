/*
 * Declares five asynchronous queries that each take a company code and a year and return a
 * GalvefenTablaDto. The descuadres query also takes two integer filters, variacion and descuadres.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IConsultasGeneralesService
{
    Task<GalvefenTablaDto> ObtenerNoContabilizado(int codempresa, int anio);
    Task<GalvefenTablaDto> ObtenerContabilizados(int codempresa, int anio);
    Task<GalvefenTablaDto> ObtenerSinRetencion(int codempresa, int anio);
    Task<GalvefenTablaDto> ObtenerAnulados(int codempresa, int anio);
    Task<GalvefenTablaDto> ObtenerContabilizadoDescuadres(int codempresa, int anio, int variacion, int descuadres);
}
