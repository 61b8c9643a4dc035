/*
 * Declares the asynchronous contract for supplier data: single-supplier lookups, counts,
 * table-shaped listings and combo sources, existence checks, and both plain and atomic writes.
 * Lookups name a supplier by a codproveedor string together with an int codempresa, so every read
 * is scoped to one company, while the writes take DTOs. Listings and combo sources come back as
 * ProveedorTablaDto, and searches, paged grids and atomic operations use their own DTOs. The
 * interface carries no implementation, so which queries run and how atomic calls group their steps
 * depend on the class bound to it.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services;

public interface IProveedorService
{
    /// <summary>
    /// The three single-supplier lookups differ only in their key: a supplier code for the first
    /// two and a ruc string for Top1ByRuc, each within one codempresa.
    /// </summary>
    Task<ProveedorDto> Top1ByCodigoConAux(string codproveedor, int codempresa);
    Task<ProveedorDto> Top1ByCodigo(string codproveedor, int codempresa);
    Task<ProveedorDto> Top1ByRuc(string ruc, int codempresa);
    Task<int> CantReg(int codempresa);
    Task<ProveedorTablaDto> ObtenerTodos(int codempresa);
    Task<ProveedorTablaDto> ObtenerTodosGridControl(int codempresa);
    Task<ProveedorTablaDto> ObtenerTodosGridControl2(int codempresa);
    /// <summary>
    /// Unlike the other listings, the paged grid takes one input DTO and returns a dedicated result
    /// type, so paging settings are not separate arguments.
    /// </summary>
    Task<ProveedorPaginadoResultDto> ObtenerGridPaginadoAsync(ProveedorPaginadoInputDto input);
    Task<ProveedorTablaDto> CboProveedor(int codempresa);
    Task<ProveedorTablaDto> CboProveedorMP(int codempresa);
    Task<ProveedorTablaDto> CboProveedorPorCategoria(string categoria, int codempresa);
    Task<ProveedorTablaDto> CboProveedorNacional(int codempresa);
    Task<ProveedorTablaDto> CboProveedorNacional_sinCxP(int codempresa);
    Task<ProveedorTablaDto> CboObtenerCajaChica(int codempresa);
    Task<ProveedorTablaDto> CboProveedorNacional_sinCxPCategoria(string categoria, int codempresa);
    Task<ProveedorTablaDto> CboProveedorNacionalPorCategoria(string categoria, int codempresa);
    Task<ProveedorTablaDto> CboProveedorNacional_Cat2(string categoria, string categoria2, int codempresa);
    Task<ProveedorTablaDto> CboProveedorNacional_Pronosticos(int codempresa);
    Task<ProveedorTablaDto> CboProveedorNacionalCaja(int codempresa);
    Task<ProveedorTablaDto> CboProveedorNacionalCaja_AdelantoOnly(int codempresa);
    Task<ProveedorTablaDto> CboProveedorNacionalCaja_AdelantoOnlyPorCategoria(string cat, int codempresa);
    Task<ProveedorTablaDto> CboProveedorImporta(int codempresa);
    Task<ProveedorTablaDto> ObtenerCuentasProveedor(string codproveedor, int codempresa);
    Task<ProveedorTablaDto> ObtenerCuentasProvSimple(string codproveedor, int codempresa);
    Task<string> ObtenerCuentaCxP(int codempresa);
    /// <summary>
    /// These three take codempresa first and codproveedor second, the reverse of the lookups above;
    /// because one is an int and the other a string, a swapped call fails to compile instead of
    /// mixing the keys.
    /// </summary>
    Task<string> ObtenerUltimaSerieProvi(int codempresa, string codproveedor);
    Task<string> ObtenerUltimaSerieProvi_Sinterminar(int codempresa, string codproveedor);
    Task<string> ObtenerUltimaSerieCompr(int codempresa, string codproveedor);

    /// <summary>
    /// Each existence check answers for one codproveedor and codempresa pair and returns only a
    /// bool, with no count or detail.
    /// </summary>
    Task<bool> ExisteReg(string codproveedor, int codempresa);
    Task<bool> ExistenMovimientos(string codproveedor, int codempresa);
    Task<bool> ExistenProvisiones(string codproveedor, int codempresa);
    Task<bool> ExistenMovimientosImportacion(string codproveedor, int codempresa);
    Task Agregar(ProveedorDto input);
    /// <summary>Importa un lote de proveedores de forma atómica.</summary>
    Task<Entidades.Contracts.Dtos.ImportarCatalogoResultDto> ImportarAtomico(List<ProveedorDto> items);
    Task Modificar(ProveedorDto input);
    /// <summary>Actualiza solo el campo correo del proveedor.</summary>
    Task ModificarCorreo(Entidades.Contracts.Dtos.ProveedorModificarCorreoInputDto input);
    /// <summary>
    /// Eliminar and EliminarCuenta return a bare Task and report nothing back, while
    /// EliminarAtomico takes the same two keys but returns a result DTO.
    /// </summary>
    Task Eliminar(string codproveedor, int codempresa);
    Task EliminarCuenta(string codproveedor, int codempresa);
    Task AgregarCuenta(ProveedorAgregarCuentaInputDto input);
    Task<int> ObtenerUltnum(int codempresa);
    /// <summary>
    /// SaldoAnticipo returns a double and ObtenerSaldoAdelanto an int, so the two balances reach
    /// callers in different numeric types.
    /// </summary>
    Task<double> SaldoAnticipo(string codproveedor, int codempresa);
    Task<bool> ExisteRuc(string ruc, int codempresa);
    Task<bool> ExistenFacturas(string codproveedor, int codempresa);
    Task<int> ObtenerSaldoAdelanto(string codproveedor, int codempresa);
    /// <summary>
    /// Buscar returns a List of ProveedorBuscarDto rather than the table DTO used by the listings.
    /// </summary>
    Task<List<ProveedorBuscarDto>> Buscar(ProveedorBuscarInputDto input);
    Task<ProveedorEliminarAtomicoResultDto> EliminarAtomico(string codproveedor, int codempresa);
    /// <summary>Guardado compuesto atómico del proveedor.</summary>
    Task<ProveedorGuardarAtomicoResultDto> GuardarAtomico(ProveedorGuardarAtomicoInputDto input);

    /// <summary>Devuelve la cuenta del proveedor en el año anterior al indicado.</summary>
    Task<ProveedorCuentaAnioAnteriorDto> ObtenerAnioAnteriorCuenta(int codempresa, int anioActual);

    /// <summary>Simula el cambio de cuenta y devuelve el diagnóstico.</summary>
    Task<ProveedorCuentaCambioResultDto> SimularCambioCuenta(ProveedorCuentaCambioInputDto input);

    /// <summary>Revierte el cambio de cuenta del proveedor.</summary>
    Task<ProveedorCuentaRevertirResultDto> RevertirCambioCuenta(ProveedorCuentaRevertirInputDto input);

    /// <summary>
    /// ObtenerTodosNombre filters by a nombre string within codempresa and returns the same table
    /// shape as ObtenerTodos.
    /// </summary>
    Task<ProveedorTablaDto> ObtenerTodosNombre(string nombre, int codempresa);
}
