using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface ICompraXmlProcesadorService
    {
        /// <summary>
        /// Procesa todos los XML/ZIP pendientes de una empresa.
        /// </summary>
        Task<ProcesarResultDto> ProcesarEmpresaAsync(int codempresa);

        /// <summary>Confirma un borrador.</summary>
        Task<ConfirmarBorradorResultDto> ConfirmarBorradorAsync(int idborrador, int codempresa, ConfirmarBorradorInputDto input);
        /// <summary>Datos de revisión de un borrador.</summary>
        Task<CompraXmlRevisionDto> ObtenerRevisionAsync(int idborrador, int codempresa);
        /// <summary>Descarta un borrador.</summary>
        Task DescartarBorradorAsync(int idborrador, int codempresa);
        /// <summary>Lista borradores de la empresa.</summary>
        Task<List<ProvisionBorradorDto>> ObtenerBorradoresAsync(int codempresa);
        /// <summary>Líneas de asiento de un borrador.</summary>
        Task<List<BorradorAsientoLineaDto>> ObtenerAsientoAsync(int idborrador, int codempresa);
        /// <summary>Artículos del proveedor faltantes.</summary>
        Task<List<ArticuloProvFaltanteDto>> ObtenerFaltantesAsync(int codempresa, string codproveedor);
        /// <summary>Homologaciones del proveedor.</summary>
        Task<List<ArticuloProvCuentaDto>> ObtenerHomologacionesAsync(int codempresa, string codproveedor);
        Task UpsertHomologacionAsync(ArticuloProvCuentaDto input);
        Task EliminarHomologacionAsync(int codempresa, string codproveedor, string codigoprov, string codigoAuxiliar, string descripcion);
        /// <summary>Resumen por cuenta.</summary>
        Task<ResumenCuentaDto> ResumenCuentaAsync(string codcuenta, int codempresa);
        /// <summary>Lee la configuración XML de la empresa.</summary>
        Task<CompraXmlConfigDto> GetConfigAsync(int codempresa);
        /// <summary>Guarda la configuración XML de la empresa.</summary>
        Task SaveConfigAsync(CompraXmlConfigDto input);
        /// <summary>
        /// Procesa los archivos de una carpeta para la empresa.
        /// </summary>
        Task<ProcesarResultDto> IngestarCarpetaAsync(int codempresa, string ruta);
    }
}
