/*
 * Declares async operations. ListarFacturasDelDia takes fecha as a DateTime, not a string,
 * GenerarAtomicoAsync takes one input DTO, and ObtenerPorFacturaAsync looks up by codfactura.
 */
using System;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IRetencionLoteria2Service
    {
        Task<GalvefenTablaDto> ListarFacturasDelDia(int codempresa, DateTime fecha, string sucursal);
        Task<RetencionLoteria2AtomicoResultDto> GenerarAtomicoAsync(RetencionLoteria2AtomicoInputDto input);
        Task<RetencionLoteria2PorFacturaDto> ObtenerPorFacturaAsync(int codfactura, int codempresa);
    }
}
