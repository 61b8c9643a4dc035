/*
 * Declares asynchronous access to CuentaIngresoEgreso records keyed by a string code and a company
 * code. Reads return typed DTO lists, and the two Existen* checks return bool.
 * SugerirVinculacionNomina returns a GalvefenTablaDto, while AplicarVinculacionNomina takes an
 * input DTO and returns a result DTO.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ICuentaIngresoEgresoService
{
    Task<CuentaIngresoEgresoDto> Top1(string codcuentaingresoegreso, int codempresa);
    Task<List<CuentaIngresoEgresoDto>> ObtenerTodos(int codempresa);
    Task<List<CuentaIngresoEgresoMovDto>> ObtenerTodosMovimientos(int codempresa);
    Task<List<CuentaIngresoEgresoMovDto>> ObtenerTodosMovimientosEmpleados(int codempresa);
    Task<List<CuentaIngresoEgresoNombreDto>> ObtenerTodosNombre(string nombre, int codempresa);
    Task<bool> ExisteReg(string codcuentaingresoegreso, int codempresa);
    Task<bool> ExistenMovimientosCja(string codcuentaingresoegreso, int codempresa);
    Task<bool> ExistenMovimientosBco(string codcuentaingresoegreso, int codempresa);
    /// <summary>
    /// Returns a string here, whereas ICuentaBancariaService's ObtenerUltnum returns an int.
    /// </summary>
    Task<string> ObtenerUltnum(int codempresa);
    Task<List<CuentaIngresoEgresoBuscarDto>> Buscar(CuentaIngresoEgresoBuscarInputDto input);
    Task<GalvefenTablaDto> SugerirVinculacionNomina(int codempresa);
    Task<int> CantReg(int codempresa);
    /// <summary>
    /// Agregar and Modificar take the same upsert DTO.
    /// </summary>
    Task Agregar(CuentaIngresoEgresoUpsertDto input);
    Task Modificar(CuentaIngresoEgresoUpsertDto input);
    Task Eliminar(string codcuentaingresoegreso, int codempresa);
    Task<CuentaIngresoEgresoAplicarNominaResultDto> AplicarVinculacionNomina(
        CuentaIngresoEgresoAplicarNominaInputDto input);
}
