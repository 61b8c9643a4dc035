/*
 * Declares one asynchronous read of DetalleComprobanteFiscalDto rows by numerocomprobante, mes,
 * anio, ejercicio and a company code.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleComprobanteFiscalService
{
    Task<List<DetalleComprobanteFiscalDto>> ObtenerTodos(int numerocomprobante, int mes, int anio, int ejercicio, int codempresa);
}
