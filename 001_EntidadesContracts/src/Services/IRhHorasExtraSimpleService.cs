/*
 * Async contract for simple horas extra. It provides a preview list, per-area rules read by
 * company and saved through an input DTO, and a processing call with a result DTO. It also has a
 * pending-rol lookup up to fechaCorte and a desde-hasta GalvefenTablaDto query.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhHorasExtraSimpleService
{
    Task<List<RhHorasExtraSimplePreviewDto>> ObtenerPreviewAsync(RhHorasExtraSimplePreviewInputDto input);
    Task<List<RhReglaHoraExtraSimpleAreaDto>> ObtenerReglasAsync(int codempresa);
    Task GuardarReglasAsync(RhReglaHoraExtraSimpleGuardarInputDto input);
    Task<RhHorasExtraSimpleProcesarResultDto> ProcesarAsync(RhHorasExtraSimpleProcesarInputDto input);
    Task<RhHorasExtraRolPendienteDto> ObtenerPendienteRolAsync(int codempresa, DateTime fechaCorte);
    Task<GalvefenTablaDto> ObtenerRegistradasAsync(int codempresa, DateTime desde, DateTime hasta);
}
