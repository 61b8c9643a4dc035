/*
 * Declares the asynchronous contract for almacen records, identified by a string codalmacen within
 * an int codempresa. Lookups return DTOs, combo lists, flags, counts or strings. Agregar and
 * Modificar share one AlmacenWriteDto, and Buscar takes a single input DTO in place of separate
 * keys.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IAlmacenService
{
    /// <summary>
    /// The result is nullable, so callers must handle a missing almacen.
    /// </summary>
    Task<AlmacenDto?> Top1(string codalmacen, int codempresa);
    Task<List<AlmacenDto>> ObtenerTodos(int codempresa);
    Task<List<AlmacenCboDto>> ObtenerAlmacenCbo(int codempresa);
    Task<List<AlmacenCboDto>> ObtenerAlmacenCboProd(int codempresa);
    /// <summary>
    /// The origen and destino combo lists, in both plain and PorEmpresa forms, also take a usuario
    /// string; the other combo lists take only codempresa.
    /// </summary>
    Task<List<AlmacenCboDto>> ObtenerAlmacenCboOrigen(int codempresa, string usuario);
    Task<List<AlmacenCboDto>> ObtenerAlmacenCboOrigenPorEmpresa(int codempresa, string usuario);
    Task<List<AlmacenCboDto>> ObtenerAlmacenCboDestino(int codempresa, string usuario);
    Task<List<AlmacenCboDto>> ObtenerAlmacenCboDestinoPorEmpresa(int codempresa, string usuario);
    Task<bool> ExisteReg(string codalmacen, int codempresa);
    Task<bool> ExistenMovimientos(string codalmacen, int codempresa);
    /// <summary>
    /// These two return a string rather than a typed value, so callers interpret the text
    /// themselves.
    /// </summary>
    Task<string> ObtenerVentas(int codempresa);
    Task<string> ObtenerCompras(int codempresa);
    Task<int> ObtenerUltnum(int codempresa);
    Task<List<AlmacenBuscarDto>> Buscar(AlmacenBuscarInputDto input);
    Task<int> CantReg(int codempresa);
    Task Agregar(AlmacenWriteDto input);
    Task Modificar(AlmacenWriteDto input);
    Task Eliminar(string codalmacen, int codempresa);
}
