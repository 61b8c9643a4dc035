/*
 * Declares the async operations on caja records keyed by a codcaja string within a codempresa.
 * These cover single and list reads, existence checks, account lookups, a balance, table-shaped
 * reports and writes. Besides plain Agregar, Modificar and Eliminar, it has members named Atomico,
 * each taking its own input DTO and returning its own result DTO.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ICajaService
{
    Task<CajaDto> Top1(string codcaja, int codempresa);
    Task<CajaDto> PrimeraCaja(int codempresa);
    Task<List<CajaDto>> ObtenerTodos(int codempresa);
    Task<List<CajaDto>> ObtenerTodos2(int codempresa);
    /// <summary>
    /// This method and its Admin variant take a usuario along with codempresa and return combo rows
    /// rather than full CajaDto records.
    /// </summary>
    Task<List<CajaCboDto>> ObtenerCajaxSucursales(string usuario, int codempresa);
    Task<List<CajaCboDto>> ObtenerCajaxSucursalesAdmin(string usuario, int codempresa);
    Task<List<CajaCboDto>> CboCaja(int codempresa);
    Task<List<CajaMovDto>> ObtenerTodosMovCja(int codempresa);
    Task<List<CajaMovDto>> ObtenerTodosMovCjaUnica(string codcaja, int codempresa);
    Task<bool> ExisteReg(string codcaja, int codempresa);
    Task<bool> ExistenMovimientos(string codcaja, int codempresa);
    Task<bool> ExisteCuentaCaja(string codcaja, int codempresa);
    Task<bool> ExisteCuentaCajaValida(string codcaja, int codempresa);
    Task<string> ObtenerCtaCaja(string codcaja, int codempresa);
    Task<string> ObtenerCodArqueoCaja(string codcaja, string usuario, int codempresa);
    Task<int> ObtenerUltnum(int codempresa);
    /// <summary>
    /// The balance comes back as a decimal, while ObtenerUltnum and CantReg return int.
    /// </summary>
    Task<decimal> SaldoCaja(string codcaja, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<string> BuscaCuentaContable(string cuenta, int codempresa);
    Task<List<CajaBuscarDto>> Buscar(CajaBuscarInputDto input);
    Task<CajaTablaDto> HistorialCorreccion(int codarqueo, int codempresa);
    Task<CajaTablaDto> DatosDeposito(int codarqueo, int codempresa);
    /// <summary>
    /// The reference date hoy is passed in as an argument, together with sucursal and codarqueo.
    /// </summary>
    Task<CajaTablaDto> DatosDepositoPendientes(DateTime hoy, string sucursal, int codarqueo, int codempresa);
    /// <summary>
    /// desde and hasta are nullable DateTime, so callers can pass null for either bound; tolerancia
    /// is a decimal.
    /// </summary>
    Task<CajaTablaDto> ReporteSaldosCajaVsMayor(int codempresa, string codcaja, decimal tolerancia, DateTime? desde, DateTime? hasta);
    Task Agregar(CajaDto dto);
    Task<CajaGuardarAtomicoResultDto> GuardarAtomico(CajaGuardarAtomicoInputDto i);
    Task<CajaConfigurarAtomicoResultDto> ConfigurarCajaAtomico(CajaConfigurarAtomicoInputDto input);
    Task<CajaAbrirPronosticoAtomicoResultDto> AbrirPronosticoAtomico(CajaAbrirPronosticoAtomicoInputDto input);
    /// <summary>
    /// Takes codempresa first, followed by codcaja and codsucursal, unlike most members here, which
    /// put codempresa last.
    /// </summary>
    Task<CajaAperturaPronosticoVistaPreviaDto> VistaPreviaAperturaPronostico(
        int codempresa, string codcaja, string codsucursal);
    Task Modificar(CajaDto dto);
    Task Eliminar(string codcaja, int codempresa);
    Task ModificarEstado(CajaDto dto);
    Task AgregarCuenta(string codcaja, string cuenta, int codempresa);
    Task EliminarCtaCaja(string codcaja, int codempresa);
}
