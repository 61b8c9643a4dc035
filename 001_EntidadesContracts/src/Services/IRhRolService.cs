/*
 * Contract for a company's monthly payroll role. It covers lookup by month and year or by role
 * code, plain and paged listings, loan-installment discount calculation, accounting, IR
 * recalculation and reports. Two write paths sit side by side: simple CRUD through AgregarAsync,
 * ModificarAsync and EliminarAsync, and the atomic operations that return process or deletion
 * result DTOs. Most methods take codempresa, so a role code is looked up within a company.
 */
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IRhRolService
    {
        Task<RhRolDto> Top1ByMesAnioAsync(int mes, int anio, int codempresa);
        Task<RhRolDto> Top1ByCodRolAsync(int codRol, int codempresa);
        Task<int> CantRegAsync(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
        Task<int> ObtenerUltimoAsync(int codempresa);
        Task<GalvefenTablaDto> CalculaDescuentoCuotasAsync(int codempresa, int mes, int anio, int codrol, string comentario);
        Task<GalvefenTablaDto> VerificarCuotasPrestamoAsync(int codempresa, int mes, int anio);
        Task<GalvefenTablaDto> CalculaDescuentoCuotasRetroactivaAsync(int codempresa, int mes, int anio, int codrol, string comentario);
        Task<GalvefenTablaDto> ContabilizaRolAsync(int codempresa, int mes, int anio, int codrol, string comentario);
        Task<GalvefenTablaDto> ContabilizaRolxEmpleadoAsync(int codempresa, int mes, int anio, int codrol, string comentario);
        Task<int> MarcarAdelantosDescontadosAsync(int codempresa, int mes, int anio, int codrol);
        Task<GalvefenTablaDto> EliminaRolAsync(int codempresa, int mes, int anio, int codrol, int solosicoincide);
        Task<GalvefenTablaDto> RecalcularIRMensualAsync(int codempresa, int mes, int anio);
        /// <summary>
        /// codempresa and anio are required, but codempleado is declared nullable, so callers may
        /// pass null for it.
        /// </summary>
        Task<GalvefenTablaDto> ObtenerProvisionVsPagadoAsync(int codempresa, int anio, string? codempleado);
        Task<GalvefenTablaDto> ObtenerResumenContableAsync(int codempresa, int codrol, int mes, int anio);
        /// <summary>
        /// The result is declared nullable, so callers must handle a null table.
        /// </summary>
        Task<GalvefenTablaDto?> ObtenerMayorCuentaMesAsync(int codempresa, string codcuenta, int mes, int anio);

        // Paginación + gest. espec.
        Task<RhRolPaginadoResultDto> ObtenerTodosPaginadoAsync(int codempresa, int paginasolicitada, int registrospagina);
        /// <summary>
        /// Takes the page size along with the role keys. The result is nullable and must be checked
        /// before use.
        /// </summary>
        Task<RhRolPosicionDto?> ObtenerPosicionAsync(int codRol, int codempresa, int registrospagina);
        Task<bool> ExisteRegAsync(int codRol, int codempresa);
        /// <summary>
        /// Adding and modifying share the same input DTO type.
        /// </summary>
        Task AgregarAsync(RhRolAgregarInputDto input);
        Task ModificarAsync(RhRolAgregarInputDto input);
        Task EliminarAsync(int codRol, int codempresa);

        // Nuevo flujo transaccional e idempotente del rol mensual.
        Task<RhRolMensualProcesoResultDto> GuardarRolAtomicoAsync(RhRolGuardarAtomicoInputDto input);
        Task<RhRolMensualProcesoResultDto> GuardarRolPorOrdenAsync(RhRolGuardarPorOrdenInputDto input);
        Task<RhRolMensualProcesoResultDto> ContabilizarMensualAtomicoAsync(int codempresa, int codrol, bool usarCuotasRetroactivas);
        /// <summary>
        /// Both atomic removals return the same deletion result DTO. Annulment also takes a
        /// comment, which atomic deletion does not.
        /// </summary>
        Task<RhRolEliminarMensualResultDto> EliminarMensualAtomicoAsync(int codRol, int codempresa);
        Task<RhRolEliminarMensualResultDto> AnularMensualAtomicoAsync(int codRol, int codempresa, string comentario);
        /// <summary>
        /// Month state can be requested by year and month, or by role code through the next method.
        /// Both return the same DTO.
        /// </summary>
        Task<RhRolEstadoMesDto> ObtenerEstadoMesAsync(int codempresa, int anio, int mes);
        Task<RhRolEstadoMesDto> ObtenerEstadoPagoRolAsync(int codempresa, int codRol);
    }
}
