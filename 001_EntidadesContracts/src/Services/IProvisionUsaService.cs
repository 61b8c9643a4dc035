/*
 * Declares async provisionusa operations: parameterless catalog and summary reads, a detail read
 * by id, and save and cancel calls returning ProvisionUsaResultDto; no method takes codempresa.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services;

public interface IProvisionUsaService
{
    Task<ProvisionUsaCatalogosDto> Catalogos();
    Task<List<ProvisionUsaResumenDto>> Listado();
    Task<ProvisionUsaDetalleDto> Obtener(int codprovisionusa);
    Task<ProvisionUsaResultDto> Guardar(ProvisionUsaGuardarInputDto input);
    Task<ProvisionUsaResultDto> Anular(ProvisionUsaAnularInputDto input);
}
