/*
 * Declares asynchronous commission operations keyed by vendor code and company. One call reads a
 * GalvefenTablaDto table, one reads a double rate in force at a date, one returns an int existence
 * result, and the rest add and delete entries.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IComisionService
    {
        Task<GalvefenTablaDto> ObtenerTodosAsync(string codvendedor, int codempresa);
        Task<double> ObtenerTasaAsync(System.DateTime fecha, string codvendedor, int codempresa);
        /// <summary>
        /// Existence is reported as an int, not a bool, so callers compare the number rather than
        /// test a flag.
        /// </summary>
        Task<int> ExisteAsync(System.DateTime fecha, string codvendedor, int codempresa);
        Task AgregarAsync(ComisionDto input);
        Task EliminarAsync(string codvendedor, System.DateTime fecha, int codempresa);
    }
}
