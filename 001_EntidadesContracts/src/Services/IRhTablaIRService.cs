/*
 * Contract for a company's yearly IR table. Rows are keyed by year, numreg and company, and
 * SiguienteNumregAsync supplies the next numreg. It also offers whole-year delete and copy, and
 * CalcularImpuestoAsync applies a year's table to a base amount.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IRhTablaIRService
    {
        Task<RhTablaIRDto> Top1Async(int anio, int numreg, int codempresa);
        Task<bool> ExisteRegAsync(int anio, int numreg, int codempresa);
        Task<int> SiguienteNumregAsync(int anio, int codempresa);
        Task<GalvefenTablaDto> ObtenerPorAnioAsync(int anio, int codempresa);
        Task<GalvefenTablaDto> AniosDisponiblesAsync(int codempresa);
        Task AgregarAsync(RhTablaIRDto input);
        Task ModificarAsync(RhTablaIRDto input);
        Task EliminarAsync(int anio, int numreg, int codempresa);
        Task EliminarAnioAsync(int anio, int codempresa);
        Task CopiarDesdeAnioAsync(RhTablaIRCopiarInputDto input);
        /// <summary>
        /// The base and the result are double rather than decimal, so the tax comes back as a
        /// floating-point value.
        /// </summary>
        Task<double> CalcularImpuestoAsync(int anio, int codempresa, double baseImponible);
    }
}
