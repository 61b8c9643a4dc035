/*
 * Declares access to FE configuration: folders and email data per company, global data, adding
 * folders and mail, and deletion. Eliminar takes no company code, while EliminarCorreo does.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IFeConfService
    {
        Task<List<FeConfCarpetasDto>> ObtenerCarpetas(int codempresa);
        Task<List<FeConfEmailDto>> MuestraDatosEmail(int codempresa);
        Task<List<FeConfDatosDto>> ObtenerDatos();
        Task AgregarCarperas(FeConfAgregarCarpetasInputDto input);
        Task AgregarCorreo(FeConfAgregarCorreoInputDto input);
        Task Eliminar();
        Task EliminarCorreo(int codempresa);
    }
}
