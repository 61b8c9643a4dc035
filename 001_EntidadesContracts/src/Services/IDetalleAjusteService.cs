/*
 * Declares asynchronous access to ajuste detail rows. Reads return lists of string-to-object
 * dictionaries read by column name, Agregar takes a DTO, and Eliminar takes codajuste and a
 * company code.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IDetalleAjusteService
{
    /// <summary>
    /// Keyed by codcompra rather than codajuste, unlike the other reads.
    /// </summary>
    Task<List<Dictionary<string, object>>> ObtenerTodosParaBuscar(int codcompra, int codempresa);
    Task<List<Dictionary<string, object>>> ObtenerTodos(int codajuste, int codempresa);
    Task<List<Dictionary<string, object>>> ObtenerExistencias(string almacen, int codajuste, int codempresa);
    Task Agregar(DetalleAjusteAgregarDto input);
    Task Eliminar(int codajuste, int codempresa);
}
