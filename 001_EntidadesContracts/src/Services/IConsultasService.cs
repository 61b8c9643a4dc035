/*
 * Declares asynchronous report queries that each take one input DTO rather than loose parameters.
 * Six of them return a GalvefenTablaDto, and CobrosPorDocumento returns its own DTO.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IConsultasService
{
    Task<GalvefenTablaDto> ObtenerStockUnAlmacenConsulta(ConsultasStockInputDto input);
    Task<GalvefenTablaDto> ObtenerTodosConsultaComp(ConsultasFechaProveedorInputDto input);
    Task<GalvefenTablaDto> ObtenerConsultaDocumentosTransporte(ConsultasTransporteInputDto input);
    Task<GalvefenTablaDto> ObtenerTodosConsultaFact(ConsultasFactInputDto input);
    Task<GalvefenTablaDto> Retenciones15Porc(ConsultasSucursalInputDto input);
    Task<GalvefenTablaDto> FacturasObmetro(ConsultasSucursalInputDto input);
    Task<CobrosPorDocumentoDto> CobrosPorDocumento(CobrosPorDocumentoInputDto input);
    /// <summary>
    /// Returns a nullable int, so callers must handle a null result before using it.
    /// </summary>
    Task<int?> IdDocumccFactura(IdDocumccFacturaInputDto input);
}
