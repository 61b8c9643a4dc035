/*
 * Declares the asynchronous contract for a company's cash movements. It covers listings by cash
 * box and date range or by origin, numbering, several create and edit forms, cancel and activate,
 * links to cash counts (arqueo), and comment or data updates. Most members take codempresa to
 * scope the call to one company. The atomic members take input DTOs and return result DTOs, and
 * the atomic cancel and activate members share one pair of types.
 */
using Entidades.Contracts.Dtos;
using System;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IMovimientoCajaService
    {
        Task<MovimientoCajaDto> Top1(int codmovimiento, int codempresa);
        Task<int> CantReg(int codempresa);
        Task<MovimientoCajaTablaDto> ObtenerTodos(int codempresa);
        /// <summary>
        /// inicio and fin bound the date range; ObtenerTodosNoVinculados takes the same box and
        /// range parameters.
        /// </summary>
        Task<MovimientoCajaTablaDto> ObtenerTodosPorCaja(string codcaja, DateTime inicio, DateTime fin, int codempresa);
        Task<MovimientoCajaTablaDto> ObtenerUnMovimiento(int codmovimiento, int codempresa);
        Task<MovimientoCajaTablaDto> ObtenerTodosNoVinculados(string codcaja, DateTime inicio, DateTime fin, int codempresa);
        /// <summary>
        /// fecha is a string here, unlike the DateTime ranges of the box listings.
        /// </summary>
        Task<MovimientoCajaTablaDto> IngresoNoJustificado(string fecha, string sucursal, int codempresa);
        Task<int> ObtenerNumero(int codempresa);
        Task AnularMovimientoCaja(int codmovimiento, int codempresa);
        Task<MovimientoCajaActivarResultadoDto> ActivarMovimientoCaja(int codmovimiento, int codempresa);
        Task<Boolean> ExisteReg(int codmovimiento, int codempresa);
        Task Agregar(MovimientoCajaAgregarInputDto input);
        /// <summary>
        /// AgregarSp and ModificarSp share one input DTO type.
        /// </summary>
        Task AgregarSp(MovimientoCajaAgregarSpInputDto input);
        Task ModificarSp(MovimientoCajaAgregarSpInputDto input);
        Task AgregarMov2(MovimientoCajaAgregarMov2InputDto input);
        /// <summary>
        /// valor is a decimal here, while ExisteCodMovimiento takes monto as a double.
        /// </summary>
        Task<Boolean> VerificarMovimientoAdicionalRegistrado(int codempresa, string codcliente, decimal valor, DateTime fecha);
        Task<MovimientoCajaTablaDto> PremiosporVendedor(int codempresa, DateTime fecha, string sucursal, string vendedor);
        Task Modificar(MovimientoCajaModificarInputDto input);
        Task ModificarMov2(MovimientoCajaModificarMov2InputDto input);
        Task Eliminar(int codmovimiento, int codempresa);
        Task ActualizarArqueo(int codarqueo, int movimiento, int codempresa);
        /// <summary>
        /// Takes the same arqueo and movement codes as ActualizarArqueo, plus caja and usuario.
        /// </summary>
        Task ActualizarArqueoPorCaja(string caja, string usuario, int codarqueo, int movimiento, int codempresa);
        Task ActualizarComentario(MovimientoCajaActualizarComentarioInputDto input);
        Task ModificarOrigen(string origen, int numorigen, int codmovi, int codempresa);
        Task ModificarDatos(MovimientoCajaModificarDatosInputDto input);
        Task<MovimientoCajaTablaDto> ExisteCodMovimiento(DateTime fecha, string tipodoc, double monto, int codempresa);
        /// <summary>
        /// Activation reuses the Anular input and result DTOs, the same types that AnularAtomico
        /// declares.
        /// </summary>
        Task<MovimientoCajaAnularAtomicoResultDto> ActivarAtomico(MovimientoCajaAnularAtomicoInputDto input);
        Task<MovimientoCajaTablaDto> ObtenerTodosOrigen(string origen, int nroOrigen, int codempresa);

        Task<MovimientoCajaPaginadoResultDto> ObtenerPaginadoAsync(MovimientoCajaPaginadoInputDto input);

        // Atómico editar (Q4.0 recovery)
        Task<MovimientoCajaGuardarAtomicoResultDto> GuardarAtomico(MovimientoCajaGuardarAtomicoInputDto input);

        // Atómico anulación (Q4.7 cohort)
        Task<MovimientoCajaAnularAtomicoResultDto> AnularAtomico(MovimientoCajaAnularAtomicoInputDto input);
    }
}
