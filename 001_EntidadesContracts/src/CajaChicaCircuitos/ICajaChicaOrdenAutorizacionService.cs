using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.CajaChicaCircuitos;

/// <summary>Consulta visible de autorizaciones pendientes.</summary>
public interface ICajaChicaOrdenAutorizacionService
{
    Task<List<CajaChicaAutorizacionPendienteDto>> ListarPendientesAsync(
        int codempresa,
        string codcaja);

    /// <summary>Evalúa identidad y condiciones antes de cualquier escritura.</summary>
    Task<CajaChicaAutorizarOrdenResultDto> AutorizarAsync(
        CajaChicaAutorizarOrdenInputDto input);
}
