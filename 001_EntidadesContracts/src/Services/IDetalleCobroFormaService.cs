/*
 * Declares asynchronous access to DetalleCobroForma rows keyed by registro, codcobro and a company
 * code. Agregar, Agregar2 and Modificar share one input DTO. ActualizarDeposito and
 * ActualizarDepositoRecaudacion take their own input DTOs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleCobroFormaService
{
    Task<DetalleCobroFormaDto> Top1(int registro, int codcobro, int codempresa);
    Task<List<DetalleCobroFormaListaDto>> ObtenerTodos(int codcobro, int codempresa);
    Task<bool> ExisteReg(int registro, int codcobro, int codempresa);
    Task Agregar(DetalleCobroFormaAgregarInputDto input);
    Task Agregar2(DetalleCobroFormaAgregarInputDto input);
    Task Modificar(DetalleCobroFormaAgregarInputDto input);
    Task EliminarRegistro(int registro, int codcobro, int codempresa);
    Task ActualizarDeposito(DetalleCobroFormaActualizarDepositoInputDto input);
    Task ActualizarDepositoRecaudacion(DetalleCobroFormaActualizarRecaudacionInputDto input);
    /// <summary>
    /// Takes loose keys, recaudacion, codcobro and company code, rather than a DTO like the other
    /// two deposit updates.
    /// </summary>
    Task ActualizarDepositoRecaudacionSolo(int recaudacion, int codcobro, int codempresa);
}
