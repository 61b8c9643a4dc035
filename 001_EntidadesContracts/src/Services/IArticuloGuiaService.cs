/*
 * Async contract to list ArticuloGuiaDto rows for a company and to insert, update or delete one.
 * Deletion is keyed by article code, tipocuenta and company number.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IArticuloGuiaService
    {
        Task<List<ArticuloGuiaDto>> ObtenerTodos(int codempresa);
        Task Insertar(ArticuloGuiaDto input);
        Task Actualizar(ArticuloGuiaDto input);
        Task Eliminar(string codarticulo, string tipocuenta, int codempresa);
    }
}
