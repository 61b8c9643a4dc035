/*
 * Declares async ISD retention XML operations. Parsear and Guardar take raw XML text per company,
 * Consultar lists by anio and mes, and Obtener fetches by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IRetencionIsdXmlService
    {
        Task<RetencionIsdXmlComprobanteDto> Parsear(int codempresa, string contenidoXml);
        Task<RetencionIsdXmlResultadoGuardadoDto> Guardar(int codempresa, string contenidoXml);
        Task<List<RetencionIsdXmlListaDto>> Consultar(int codempresa, int anio, int mes);
        Task<RetencionIsdXmlObtenerDto> Obtener(int codempresa, int idRetencionIsd);
    }
}
