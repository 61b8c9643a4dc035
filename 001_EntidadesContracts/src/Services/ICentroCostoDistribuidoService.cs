/*
 * Declares async reads and writes for rows addressed by origen, nroorigen and codempresa, some
 * also narrowed by a registro number. It also declares an atomic save and two updates that change
 * nroorigen.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ICentroCostoDistribuidoService
{
    Task<List<CentroCostoDistribuidoGridDto>> ObtenerTodosGridControl(int codempresa);
    /// <summary>
    /// nroorigen is an int here, while ValidadorContableInputDto and ICierreContableService carry
    /// it as long, so values above int.MaxValue cannot be passed.
    /// </summary>
    Task<List<CentroCostoDistribuidoGridDto>> ObtenerTodosGridControlPorOrigen(string origen, int nroorigen, int codempresa);
    Task<List<CentroCostoDistribuidoGridDto>> ObtenerTodosGridControlPorOrigenRegistro(string origen, int nroorigen, int registro, int codempresa);
    Task Agregar(CentroCostoDistribuidoDto input);
    Task Modificar(CentroCostoDistribuidoDto input);
    Task Eliminar(string origen, int nroorigen, int codempresa);
    Task EliminarPorRegistro(string origen, int nroorigen, int registro, int codempresa);
    /// <summary>
    /// ValorTotal returns a double rather than a decimal, so the total is a binary floating-point
    /// value.
    /// </summary>
    Task<double> ValorTotal(string origen, int nroorigen, int codempresa);
    Task<CentroCostoDistribuidoGuardarAtomicoResultDto> GuardarAtomico(CentroCostoDistribuidoGuardarAtomicoDto input);
    Task ActualizarNroOrigen(CentroCostoDistribuidoActualizarNroOrigenDto input);
    Task ActualizarNroOrigenProvision(CentroCostoDistribuidoActualizarNroOrigenProvisionDto input);
}
