/*
 * Declares the asynchronous contract for accounting comprobantes. They are addressed in three
 * ways: by number with month, year, ejercicio and company; by number and company alone; or through
 * an origen string and nroorigen. Reads return ComprobanteDto for single records and
 * ComprobanteTablaDto for tables. Writes range from plain add, modify and delete to atomic delete,
 * atomic entry save, and removing, excising and restoring the comprobantes tied to a movement.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    public interface IComprobanteService
    {
        /// <summary>
        /// Top1 uses the full key, while the two lookups below need only number and company or
        /// origen and nroorigen.
        /// </summary>
        Task<ComprobanteDto> Top1(int numerocomprobante, int mes, int año, int ejercicio, int codempresa);
        Task<ComprobanteDto> Top1ByNumero(int numerocomprobante, int codempresa);
        Task<ComprobanteDto> Top1ByOrigen(string origen, int nroorigen, int codempresa);
        Task<SelloTotalAsientoDto> SelloTotal(int numerocomprobante, int codempresa);
        Task<ComprobanteEstadoEdicionDto> EstadoEdicion(int numerocomprobante, int codempresa);
        /// <summary>
        /// Pending items are identified by a long id, not by a comprobante number.
        /// </summary>
        Task<ProyeccionDiarioPendienteDto> ProyeccionDiarioPendiente(long pendienteId, int codempresa);
        Task<DiarioManualPendienteResultDto> CrearDiarioManualPendiente(long pendienteId,
            DiarioManualPendienteInputDto input);
        /// <summary>
        /// Counts and numbering are scoped to month, year, ejercicio and company.
        /// </summary>
        Task<int> CantReg(int mes, int año, int ejercicio, int codempresa);
        Task<ComprobanteTablaDto> ObtenerTodos(System.DateTime ini, System.DateTime fin, int codempresa);
        Task<ComprobanteTablaDto> ObtenerPrimerFecha(int codempresa);
        Task<ComprobanteTablaDto> IniciaComprobante(System.DateTime fecha, int codempresa);
        Task<bool> ExisteReg(int numerocomprobante, int mes, int año, int ejercicio, int codempresa);
        Task<int> ObtenerNumeroComprobante(int mes, int año, int ejercicio, int codempresa);
        Task<ComprobanteTablaDto> BuscarErrores(int codempresa);
        Task<ComprobanteTablaDto> VerificaDescuadrePorMovimiento(int nroorigen, string origen, int codempresa);
        /// <summary>
        /// The year arrives here as a string, unlike the int year elsewhere.
        /// </summary>
        Task<ComprobanteTablaDto> ListaDescuadre(string anio, int codempresa);
        Task<ComprobanteTablaDto> ObtenerDetalleDeDiario(int numerocomprobante, int codempresa);
        /// <summary>
        /// Returns a list of tables, and takes the date and source as strings.
        /// </summary>
        Task<List<ComprobanteTablaDto>> VisorDiario(int codempresa, int numerocomprobante, string fecha, string fuente);
        Task Agregar(ComprobanteAgregarInputDto input);
        Task AgregarOrigen(ComprobanteAgregarOrigenInputDto input);
        Task Modificar(ComprobanteModificarInputDto input);
        Task ModificarProvision(ComprobanteModificarProvisionInputDto input);
        Task Eliminar(int numerocomprobante, int mes, int año, int ejercicio, int codempresa);
        Task<ComprobanteEliminarAtomicoResultDto> EliminarAtomico(ComprobanteEliminarAtomicoInputDto input);
        /// <summary>
        /// Eliminar, Extirpar and Restaurar share the same origen, nroorigen and company key, so
        /// one movement can be removed and later restored.
        /// </summary>
        Task EliminarComprobanteMovimiento(int nroorigen, string origen, int codempresa);
        Task ExtirparComprobanteMovimiento(int nroorigen, string origen, int codempresa);
        Task RestaurarComprobanteMovimiento(int nroorigen, string origen, int codempresa);
        /// <summary>
        /// These contable variants locate the comprobante by number instead of by origen.
        /// </summary>
        Task EliminarComprobanteContableMovimiento(int numerocomprobante, int codempresa);
        Task RestaurarComprobanteContableMovimiento(int numerocomprobante, int codempresa);
        Task EliminarTipo(string codtipo, int mes, int año, int ejercicio, int codempresa);
        /// <summary>
        /// Takes both the prior and the new comprobante numbers plus a free-text comment, and
        /// returns a table.
        /// </summary>
        Task<ComprobanteTablaDto> Reversar(int comprobanteAnterior, int nuevoComprobante, int codempresa, string comentario);
        Task<AsientoAtomicoResultDto> GuardarAsientoAtomico(AsientoAtomicoInputDto input);
        /// <summary>
        /// The two flags select substring matching and whether origen fields are searched.
        /// </summary>
        Task<ComprobanteTablaDto> Buscar(int codempresa, string termino, bool contiene, bool incluirOrigen);
        /// <summary>
        /// nroorigen is a long in these three lookups, while the movement methods above take an
        /// int.
        /// </summary>
        Task<ComprobanteTablaDto> ObtenerTodosDocumento(string origen, long nroorigen, int codempresa);
        Task<ComprobanteTablaDto> ObtenerUnico(string origen, long nroorigen, int codempresa);
        Task<bool> TieneSoloDiariosDadosDeBaja(string origen, long nroorigen, int codempresa);
        Task<ComprobanteTablaDto> ObtenerTodosCriterios(ComprobanteCriteriosFiltroDto filtro);
        Task<ComprobanteTablaDto> ObtenerDiariosRelacionados(string tipo, int codDoc, int codempresa);
    }
}
