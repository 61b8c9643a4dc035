/*
 * Async contract for RhCuentasDto keyed by tipo and company. Top1 may return null, the grid comes
 * back as a list, and GuardarAtomico saves through its own input and result DTOs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IRhCuentasService
{
    Task<RhCuentasDto?> Top1(string tipo, int codempresa);
    /// <summary>
    /// Parameter order here is company then tipo, the reverse of Top1 and Eliminar.
    /// </summary>
    Task<bool> ExisteReg(int codempresa, string tipo);
    Task<List<RhCuentasGridDto>> Cuentas(int codempresa);
    Task Agregar(RhCuentasDto input);
    Task Modificar(RhCuentasDto input);
    Task Eliminar(string tipo, int codempresa);
    Task<RhCuentasAtomicoResultDto> GuardarAtomico(RhCuentasAtomicoInputDto input);
}
