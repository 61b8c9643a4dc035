/*
 * Declares the asynchronous contract for a company's bank movements. It covers lookups and
 * listings by movement code, account, branch or origin, plus numbering, creation, edits, cancel
 * and activate, reconciliation flags and balances. Most members take codempresa to scope the call
 * to one company, while the create and edit members take an input DTO instead. Older single-step
 * members sit beside atomic variants that return result DTOs, for standalone creation, the
 * cancel/activate cycle and origin movements that have a collection or payment.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IMovimientoBancoService
    {
        Task<MovimientoBancoDto> Top1(int codmovimiento, int codempresa);
        Task<int> CantReg(int codempresa);
        Task<MovimientoBancoTablaDto> ObtenerTodos(int codempresa);
        Task<MovimientoBancoTablaDto> ObtenerTodosOrigen(string origen, int nroOrigen, int codempresa);
        Task<Boolean> TieneComprobanteReversadoBAN(int codmovimiento, int codempresa);
        /// <summary>
        /// This member and the next both start from the current movement code and return a single
        /// row DTO, not the table DTO used by the listing members.
        /// </summary>
        Task<MovimientoBancoFilaDto> ObtenerParReversoSiExiste(int codmovimientoActual, int codempresa);
        Task<MovimientoBancoFilaDto> ObtenerDocumentoOriginalSiEsReverso(int codmovimientoActual, int codempresa);
        /// <summary>
        /// paginasolicitada and registrospagina pick the page. incluirPendientesPrevios is optional
        /// and defaults to false, so calls that leave it out still compile.
        /// </summary>
        Task<MovimientoBancoTablaDto> ObtenerTodosPaginadoConciliacion(string codcuenta, int mes, int ano, int codempresa, int paginasolicitada, int registrospagina, string codtipo, bool incluirPendientesPrevios = false);
        Task<MovimientoBancoTablaDto> ObtenerTodosPorSucursal(string sucursal, int codempresa);
        Task<MovimientoBancoTablaDto> ObtenerTodosPorRelacionar(string sucursal, int codempresa);
        Task<MovimientoBancoTablaDto> ObtenerMovimiento(int codmovimiento, int codempresa);
        Task<MovimientoBancoTablaDto> ObtenerTodosNoANU(string sucursal, int codempresa);
        Task<int> ObtenerNumero(int codempresa);
        Task AnularMovimientoBanco(int codmovimiento, int codempresa);
        /// <summary>
        /// Activation returns a result DTO, while AnularMovimientoBanco returns a plain Task, so
        /// only activation reports an outcome to the caller.
        /// </summary>
        Task<MovimientoBancoActivarResultadoDto> ActivarMovimientoBanco(int codmovimiento, int codempresa);
        Task<Boolean> ExisteReg(int codmovimiento, int codempresa);
        /// <summary>
        /// Agregar, AgregarSp and Agregar2 all take the same input DTO. Only Agregar2 returns a
        /// result.
        /// </summary>
        Task Agregar(MovimientoBancoAgregarInputDto input);
        Task AgregarSp(MovimientoBancoAgregarInputDto input);
        Task<MovimientoBancoAgregar2ResultDto> Agregar2(MovimientoBancoAgregarInputDto input);
        Task Modificar(MovimientoBancoAgregarInputDto input);
        /// <summary>
        /// Here the conciliado flag is passed as an int; ModificarConciliado2 takes a DTO instead.
        /// </summary>
        Task ModificarConciliado(int codmovimiento, int conciliado, int codempresa);
        Task ModificarOrigen(string origen, int numorigen, int codmovi, int codempresa);
        Task ModificarConciliado2(MovimientoBancoModificarConciliado2InputDto input);
        Task Eliminar(int codmovimiento, int codempresa);
        /// <summary>
        /// fecha is a string here, while ObtenerAvisoPeriodoConciliadoAsync takes a DateTime.
        /// </summary>
        Task<string> ObtenerConsultaBanco(string fecha, int codempresa);
        Task<double> ObtenerSaldo(string codcuenta, int codempresa);
        Task<MovimientoBancoTablaDto> ObtenerDatosProveedor(string codmovimiento, int codempresa);
        Task<MovimientoBancoTablaDto> ObtenerMovimientosRealizados(int codempresa);
        Task AgregarProveedor(string codproveedor, string codcompra, int codmovimiento, int codempresa, double monto);
        Task SaldoImportacion(int codcompra, int codempresa, double monto, string op);
        Task ActualizarComentario(MovimientoBancoActualizarComentarioInputDto input);
        Task ModificarDatos(MovimientoBancoModificarDatosInputDto input);
        Task<MovimientoBancoPaginadoResultDto> ObtenerPaginadoAsync(MovimientoBancoPaginadoInputDto input);

        // Atómico standalone+contable (Patrón A, v3.7.0)
        Task<MovimientoBancoStandaloneAtomicoResultDto> AgregarStandaloneAtomicoAsync(MovimientoBancoStandaloneAtomicoInputDto input);

        Task<AvisoPeriodoConciliadoDto> ObtenerAvisoPeriodoConciliadoAsync(string codcuenta, DateTime fecha, int codempresa);

        /// <summary>
        /// Cancel and activate share one input type and one result type, so a single DTO shape
        /// drives both directions.
        /// </summary>
        Task<MovimientoBancoCicloAtomicoResultDto> AnularAtomicoAsync(MovimientoBancoCicloAtomicoInputDto input);
        Task<MovimientoBancoCicloAtomicoResultDto> ActivarAtomicoAsync(MovimientoBancoCicloAtomicoInputDto input);

        // Atómico edición/anulación del movimiento origen cuando tiene cobro o pago (v3.9.13)
        Task<MovimientoOrigenCobroPagoAtomicoResultDto> EditarOrigenCobroPagoAtomicoAsync(MovimientoOrigenCobroPagoEditarDto input);
        /// <summary>
        /// Editing and cancelling use different input DTOs but the same result type.
        /// IMovimientoOrigenCobroPagoService accepts these same two input types.
        /// </summary>
        Task<MovimientoOrigenCobroPagoAtomicoResultDto> AnularOrigenCobroPagoAtomicoAsync(MovimientoOrigenCobroPagoAnularDto input);
    }
}
