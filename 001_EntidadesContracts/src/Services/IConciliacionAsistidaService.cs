/*
 * Declares assisted bank reconciliation operations on one bank account within a company, month and
 * year. It runs a match and lists suggestions and pending movements within date and amount
 * tolerances. It confirms single or grouped matches, undoes a match, ignores a row, creates a
 * movement or posts an adjustment from a statement line, and reads the statement's final balance.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IConciliacionAsistidaService
    {
        Task<EjecutarMatchResultDto> EjecutarMatch(EjecutarMatchInputDto input);
        /// <summary>
        /// Suggestions take a day tolerance as an int and an amount tolerance as a decimal.
        /// </summary>
        Task<ConciliacionAsistidaTablaDto> ObtenerSugerencias(int codempresa, string codctabco, int mes, int anio, int toleranciaDias, decimal toleranciaMonto);
        /// <summary>
        /// Pending movements use only the day tolerance.
        /// </summary>
        Task<ConciliacionAsistidaTablaDto> ObtenerMovimientosPendientes(int codempresa, string codctabco, int mes, int anio, int toleranciaDias);
        Task<ConciliacionAsistidaResultDto> ConfirmarMatch(ConfirmarMatchInputDto input);
        /// <summary>
        /// Grouped confirmation takes its own input DTO but returns the same result shape as single
        /// confirmation.
        /// </summary>
        Task<ConciliacionAsistidaResultDto> ConfirmarMatchGrupo(ConfirmarMatchGrupoInputDto input);
        Task<ConciliacionAsistidaResultDto> Desmatch(DesmatchInputDto input);
        Task<ConciliacionAsistidaResultDto> IgnorarFila(IgnorarFilaInputDto input);
        Task<ConciliacionAsistidaResultDto> CrearMovimientoDesdeExtracto(CrearMovDesdeExtractoInputDto input);

        // Conciliacion contable: ajustes y regularizaciones desde un extracto
        Task<CatalogoAjusteExtractoDto> ObtenerCatalogoAjuste(int codempresa, string codctabco, string operacion);
        /// <summary>
        /// Posting an adjustment returns the shared ConciliacionAsistidaResultDto, while the
        /// catalog read above takes an operacion string.
        /// </summary>
        Task<ConciliacionAsistidaResultDto> ContabilizarAjusteDesdeExtracto(ContabilizarAjusteExtractoInputDto input);

        /// <summary>
        /// The final balance is read per account, month and year.
        /// </summary>
        Task<SaldoFinalExtractoDto> ObtenerSaldoFinalExtracto(int codempresa, string codctabco, int mes, int anio);
    }
}
