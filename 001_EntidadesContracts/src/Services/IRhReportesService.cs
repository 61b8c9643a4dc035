/*
 * Read-only HR reporting contract. Each method is scoped by a company code and returns the shared
 * GalvefenTablaDto table shape, so callers read every report through one generic result type.
 * Filters differ per report and include employee code, year, date range, loan code and status
 * strings.
 */
using System;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IRhReportesService
    {
        Task<GalvefenTablaDto> ListaEmpleadosAsync(int codempresa, string status, string area, string cargo);
        Task<GalvefenTablaDto> SueldosEmpleadosActivosAsync(int codempresa);
        Task<GalvefenTablaDto> AreasDisponiblesAsync(int codempresa);
        Task<GalvefenTablaDto> CargosDisponiblesAsync(int codempresa);
        Task<GalvefenTablaDto> SueldoMatrizAsync(int codempresa, int anio);
        Task<GalvefenTablaDto> BeneficiosLeyAsync(int codempresa, int anio, string codempleado);
        Task<GalvefenTablaDto> SalarioDignoAsync(int codempresa, int anio);
        Task<GalvefenTablaDto> ConsultaPrestamosAsync(int codempresa, string codempleado, string estado);
        Task<GalvefenTablaDto> ConsultaAdelantosAsync(int codempresa, DateTime fechaini, DateTime fechafin, string estado);
        /// <summary>
        /// Both loan reports here are keyed by the integer loan code within the given company.
        /// </summary>
        Task<GalvefenTablaDto> ConsultaCuotasPrestamoAsync(int codempresa, int codigoPrestamo);
        Task<GalvefenTablaDto> MovimientoOriginalPrestamoAsync(int codempresa, int codigoPrestamo);
        Task<GalvefenTablaDto> FaltasMultasAsync(int codempresa, DateTime desde, DateTime hasta, string codempleado);
    }
}
