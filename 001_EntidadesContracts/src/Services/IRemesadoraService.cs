/*
 * Declares the asynchronous contract for remesadora records identified by an int idRemesadora:
 * paged and list reads, catalogs, configuration, and edits that each take one input DTO and return
 * RemesadoraResultDto. Tax validity periods get separate create, close and annul calls, and none
 * of the methods takes a codempresa.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services;

public interface IRemesadoraService
{
    Task<RemesadoraPaginaDto> Paginado(RemesadoraFiltroDto filtro);
    Task<RemesadoraDetalleDto> Obtener(int idRemesadora);
    Task<RemesadoraCatalogosDto> Catalogos();
    Task<List<RemesadoraFilaDto>> Activas();
    Task<List<RemesadoraOpcionEnvioDto>> ParaEnvio();
    Task<List<RemesaPaisDto>> Paises();
    Task<RemesadoraConfiguracionV1Dto> Configuracion(int idRemesadora);
    Task<RemesadoraResultDto> Guardar(RemesadoraGuardarInputDto input);
    Task<RemesadoraResultDto> CambiarEstado(RemesadoraCambiarEstadoInputDto input);
    Task<RemesadoraResultDto> GuardarCuentas(RemesadoraCuentasInputDto input);
    Task<RemesadoraResultDto> NuevaVigenciaImpuesto(RemesadoraImpuestoNuevaInputDto input);
    Task<RemesadoraResultDto> CerrarVigenciaImpuesto(RemesadoraImpuestoCerrarInputDto input);
    Task<RemesadoraResultDto> AnularVigenciaImpuesto(RemesadoraImpuestoAnularInputDto input);
    Task<RemesadoraResultDto> GuardarOrdenPaises(RemesaPaisOrdenInputDto input);
}
