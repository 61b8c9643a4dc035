/*
 * Declares asynchronous operations on history records scoped by a company number and an account
 * code. Top1 may return null. It identifies one record by company, account, date and comprobante
 * string together. A ranged read takes from and to dates. Removal of one record goes through an
 * input DTO, and a separate removal takes only company and account.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IMovimientoBancoHistorialService
{
    Task<MovimientoBancoHistorialDto?> Top1(int codempresa, string codcuenta, DateTime fecha, string comprobante);
    Task<int> CantReg(int codempresa, string codcuenta);
    Task<List<MovimientoBancoHistorialListaDto>> ObtenerTodos(int codempresa, string codcuenta);
    Task<List<MovimientoBancoHistorialDto>> ObtenerPorRangoFechas(int codempresa, string codcuenta, DateTime desde, DateTime hasta);
    Task Agregar(MovimientoBancoHistorialDto input);
    Task Modificar(MovimientoBancoHistorialDto input);
    Task Eliminar(MovimientoBancoHistorialEliminarInputDto input);
    Task EliminarPorCuenta(int codempresa, string codcuenta);
}
