/*
 * Async contract for SucursalDto keyed by codsucursal and company. It covers lookups, lists and
 * combo sources, some filtered by usuario, plataforma permissions, daily presupuesto, existence
 * and movimiento checks, the last code and a serie change. It also has atomic saves sharing one
 * result DTO, auxiliary permission add and delete, and plain add and modify.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface ISucursalService
{
    /// <summary>
    /// CargarPorPK, Top1 and ObtenerSucursal take the same key and return the same SucursalDto
    /// type.
    /// </summary>
    Task<SucursalDto> CargarPorPK(string codsucursal, int codempresa);
    Task<SucursalDto> Top1(string codsucursal, int codempresa);
    Task<List<SucursalDto>> ObtenerTodos(int codempresa);
    Task<List<SucursalDto>> ObtenerSucursales(string usuario, int codempresa);
    Task<SucursalDto> ObtenerSucursal(string codsucursal, int codempresa);
    Task<List<SucursalCboDto>> CboSucursalNuevo(int codempresa);
    Task<List<SucursalCboDto>> CboSucursalRRUU(int codempresa);
    Task<List<SucursalCboDto>> CboSucursalEstatico(string usuario, int codempresa);
    /// <summary>
    /// The only member here without a codempresa parameter.
    /// </summary>
    Task<List<SucursalCboDto>> CboSucursalEstaticoPronosticos(string usuario);
    Task<List<SucursalPermisoPlataformaDto>> ObtenerPermisoPlataforma(string aux, string tipo1, string tipo2, int codempresa);
    Task<List<SucursalPresupuestoDto>> PresupuestoDiario(string usuario, int codempresa);
    Task<bool> ExisteReg(string codsucursal, int codempresa);
    Task<bool> ExistenMovimientos(string codsucursal, int codempresa);
    Task<string> ObtenerUltimoCod(int codempresa);
    Task ModificarSerie(SucursalModificarSerieDto input);
    /// <summary>
    /// Returns the same SucursalGuardarAtomicoResultDto as GuardarPermisoPlataformaAtomico.
    /// </summary>
    Task<SucursalGuardarAtomicoResultDto> GuardarAtomico(SucursalGuardarAtomicoInputDto input);
    Task Eliminar(string codsucursal, int codempresa);
    Task AgregarPermisosAuxiliar(SucursalPermisoAuxiliarDto input);
    Task EliminarPermisoAuxiliar(SucursalEliminarPermisoAuxiliarDto input);
    Task<SucursalGuardarAtomicoResultDto> GuardarPermisoPlataformaAtomico(SucursalPermisoPlataformaGuardarAtomicoInputDto input);
    Task Agregar(SucursalWriteInputDto input);
    Task Modificar(SucursalWriteInputDto input);
}
