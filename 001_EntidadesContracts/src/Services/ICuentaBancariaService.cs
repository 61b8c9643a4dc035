/*
 * Declares the asynchronous contract for bank accounts and their conciliaciones. Reads take a
 * company code plus, where needed, a codcuenta, a cuenta string, a cheque number or a date range.
 * They return single DTOs, typed lists for grids and combo lists, bools for Existe* checks, or
 * strings. The conciliación reads return GalvefenTablaDto tables. Writes take a DTO or key fields;
 * among them only Modificar returns an int, and GuardarMaestroAtomicoAsync returns its own result
 * DTO.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ICuentaBancariaService
{
    Task<CuentaBancariaDto> Top1(string codcuenta, int codempresa);
    /// <summary>
    /// Looks up by the cuenta string, while Top1 uses codcuenta, so the two keys are not
    /// interchangeable.
    /// </summary>
    Task<CuentaBancariaDto> PorCuenta(string cuenta, int codempresa);
    Task<List<CuentaBancariaDto>> ObtenerTodos(int codempresa);
    Task<List<CuentaBancariaDto>> ObtenerTodos2(int codempresa);
    Task<List<CuentaBancariaDto>> ObtenerTodosCorriente(int codempresa);
    Task<List<CuentaBancariaDto>> ObtenerTodosCorrienteActiva(int codempresa);
    Task<List<CuentaBancariaCboDto>> CboCuenta(int codempresa);
    Task<List<CuentaBancariaCboDto>> CboCuentaPronosticos(int codempresa);
    Task<List<CuentaBancariaCboDto>> CboCuenta2(int codempresa);
    Task<List<CuentaBancariaCboDto>> Cbo(int codempresa);
    Task<List<CuentaBancariaMovDto>> ObtenerTodosMov(int codempresa);
    Task<List<CuentaBancariaMovDto>> CuentaBcaria(string codcuenta, int codempresa);
    Task<List<CuentaBancariaMovDto>> ObtenerCuentas(int codempresa);
    Task<List<CuentaBancariaPagoDto>> ObtenerParaPagoGlobal(int codempresa);
    Task<bool> ExisteReg(string codcuenta, int codempresa);
    Task<bool> ExistenMovimientos(string codcuenta, int codempresa);
    /// <summary>
    /// Returns only a bool for the cheque number, while ChequeRegistradoAnulado returns a DTO for
    /// the same inputs.
    /// </summary>
    Task<bool> ChequeRegistrado(int cheque, string codcuenta, int codempresa);
    Task<CuentaBancariaChequeAnuladoDto> ChequeRegistradoAnulado(int cheque, string codcuenta, int codempresa);
    Task<bool> ExisteCuenta(string cuenta, int codempresa);
    Task<bool> ExisteCuentaConChequera(string cuenta, int codempresa);
    Task<string> ObtenerCuenta(string cuenta, int codempresa);
    /// <summary>
    /// The result is a string, not a number.
    /// </summary>
    Task<string> ObtenerSdoCuenta(string cuenta, int codempresa);
    Task<string> BuscaCuentaContable(string cuenta, int codempresa);
    Task<int> ObtenerUltnum(int codempresa);
    /// <summary>
    /// Takes a date range from fini to ffin, with the company code last.
    /// </summary>
    Task<string> ObtenerSdoCuentaBetween(string cuenta, DateTime fini, DateTime ffin, int codempresa);
    Task<string> ObtenerSdoCuentaBancoBetween(string cuenta, DateTime fini, DateTime ffin, int codempresa);
    Task<int> ObtenerNumeroConciliacion(int codempresa);
    Task<GalvefenTablaDto> ObtenerConciliaciones(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosConciliacion(int codconciliacion, int codempresa);
    /// <summary>
    /// Returns an int, unlike ModificarCuenta, which returns nothing.
    /// </summary>
    Task<int> Modificar(CuentaBancariaDto dto);
    Task<List<CuentaBancariaBuscarDto>> Buscar(CuentaBancariaBuscarInputDto input);
    Task<int> CantReg(int codempresa);
    /// <summary>
    /// Despite its name, this returns an int rather than a bool for the mes and anio pair, so
    /// callers read a count-like value, not a flag.
    /// </summary>
    Task<int> ExistePeriodoConciliado(string codcuenta, int mes, int anio, int codempresa);
    Task Agregar(CuentaBancariaDto dto);
    Task Eliminar(string codcuenta, int codempresa);
    /// <summary>
    /// The *Cuenta writes use CuentaBancariaCuentaDto, separate from the CuentaBancariaDto used by
    /// Agregar and Modificar.
    /// </summary>
    Task AgregarCuenta(CuentaBancariaCuentaDto dto);
    Task ModificarCuenta(CuentaBancariaCuentaDto dto);
    Task EliminarCuenta(string codcuenta, int codempresa);
    Task ActualizarSaldoConciliacion(CuentaBancariaSaldoConciliacionDto dto);
    Task AgregarConciliacion(CuentaBancariaConciliacionDetalleDto dto);
    Task EliminarConciliacion(int codconciliacion, int codempresa);
    Task<CuentaBancariaMaestroAtomicoResultDto> GuardarMaestroAtomicoAsync(
        CuentaBancariaMaestroAtomicoInputDto input);
}
