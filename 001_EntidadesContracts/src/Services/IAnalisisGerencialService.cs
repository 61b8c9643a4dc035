/*
 * Declares the asynchronous contract for per-company management figures and stored monthly rows
 * keyed by mes, anio and codempresa. Most figures come back as strings, and the tabular rows and
 * type list come back as typed DTO lists.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IAnalisisGerencialService
{
    Task<bool> ExisteReg(int mes, int anio, int codempresa);
    Task AnalisisGeren(int codempresa);
    Task<string> ObtenerValorInvCero(int codempresa);
    Task<string> ObtenerValorInvIVA(int codempresa);
    /// <summary>
    /// Dates are passed as strings and amounts returned as strings, so caller and implementation
    /// must agree on both formats.
    /// </summary>
    Task<string> ObtenerSaldoCxC(string fecha, int codempresa);
    Task<string> ObtenerSaldoCxP(string fecha, int codempresa);
    Task<string> ObtenerUndVendidas(string fechaini, string fechafin, int codempresa);
    Task<string> ObtenerVentas(string fechaini, string fechafin, int codempresa);
    Task<string> ObtenerCompras(string fechaini, string fechafin, int codempresa);
    Task<string> ObtenerCostodeVentas(string fechaini, string fechafin, int codempresa);
    Task<List<AnalisisGerencialFilaDto>> ObtenerTodos(int codempresa);
    /// <summary>
    /// Tipo is the only member that takes no codempresa.
    /// </summary>
    Task<List<AnalisisGerencialTipoDto>> Tipo();
}
