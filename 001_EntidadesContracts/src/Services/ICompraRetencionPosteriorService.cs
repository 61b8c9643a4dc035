/*
 * Declares the asynchronous contract for issuing a retention on an existing purchase. The same
 * context DTO can be loaded by purchase code or by document type and number. EmitirAsync, the
 * anticipo account save and the difference-permission request each take an input DTO and return a
 * result DTO.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface ICompraRetencionPosteriorService
    {
        Task<CompraRetencionContextoDto> ObtenerContextoAsync(int codcompra, int codempresa);
        Task<CompraRetencionContextoDto> ObtenerContextoDocumentoAsync(string tipodoc, int numero, int codempresa);
        Task<CompraRetencionEmitirResultDto> EmitirAsync(CompraRetencionEmitirInputDto input);
        /// <summary>
        /// codproveedor has a default, so callers may omit it and pass only the company.
        /// </summary>
        Task<CompraRetencionPreparacionDto> ObtenerPreparacionAsync(int codempresa, string codproveedor = "");
        Task<List<CompraRetencionCuentaDto>> ObtenerCuentasAnticipoAsync(int codempresa);
        Task<CompraRetencionCuentaAnticipoResultDto> GuardarCuentaAnticipoProveedorAsync(CompraRetencionCuentaAnticipoInputDto input);
        /// <summary>
        /// Requests permission for a difference and reports the outcome through its own result DTO.
        /// </summary>
        Task<CompraRetencionSolicitudPermisoResultDto> SolicitarPermisoDiferenciaAsync(CompraRetencionSolicitudPermisoInputDto input);
    }
}
