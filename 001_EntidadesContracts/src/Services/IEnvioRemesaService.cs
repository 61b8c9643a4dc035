/*
 * Declares the asynchronous contract for remittance sends: catalogs, paged sender search, sender
 * details and previous beneficiaries by codcliente, filtered paging, detail by idEnvio, and
 * registration and annulment sharing one result type.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IEnvioRemesaService
    {
        Task<EnvioRemesaCatalogosDto> Catalogos();
        Task<RemitentePaginaDto> BuscarRemitentes(string texto, int pagina, int tamanoPagina);
        Task<RemitenteDetalleDto> ObtenerRemitente(string codcliente);
        Task<System.Collections.Generic.List<BeneficiarioPrevioDto>> BeneficiariosPrevios(string codcliente);
        Task<EnvioRemesaPaginaDto> Paginado(EnvioRemesaFiltroDto filtro);
        Task<EnvioRemesaDetalleDto> Obtener(int idEnvio);
        Task<EnvioRemesaResultDto> Registrar(EnvioRemesaRegistrarInputDto input);
        Task<EnvioRemesaResultDto> Anular(EnvioRemesaAnularInputDto input);
    }
}
