/*
 * Declares the asynchronous contract for on-hold invoices per company: reads by invoice or user, a
 * number lookup, add, atomic save, delete and state update.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IFacturaEsperaService
    {
        Task<FacturaEsperaDto> Top1Async(int codfactura, int codempresa);
        Task<int> CantRegAsync(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodos2Async(string usuario, int codempresa);
        Task<bool> ExisteRegAsync(string usuario, int codempresa);
        Task AgregarAsync(FacturaEsperaDto input);
        Task<int> ObtenerNumeroAsync(int codempresa);
        Task GuardarEsperaAtomicoAsync(FacturaEsperaGuardarAtomicoInputDto input);
        Task EliminarAsync(int codfactura, int codempresa);
        /// <summary>
        /// ActualizarEstadoAsync keys the update by numero, not by codfactura as Top1Async and
        /// EliminarAsync do.
        /// </summary>
        Task ActualizarEstadoAsync(string Estado, int numero, int codempresa);
    }
}
