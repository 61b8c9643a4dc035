/*
 * Declares the asynchronous contract for provisions: single-record reads, GalvefenTablaDto
 * listings, paging and position queries, numbering, edits, cancellation, and atomic row
 * operations. Records are keyed by an int codprovision within an int codempresa, though a few
 * methods look up by an nroprovision string or by supplier code. Besides the plain writes there
 * are atomic variants and PreviewAsientoAsync, which computes a posting for a provision without
 * creating it.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services;

public interface IProvisionService
{
    Task<ProvisionDto> Top1ByCtorAsync(int codprovision, int codempresa);
    /// <summary>
    /// Top1DataTableAsync takes codempresa before codprovision, the reverse of Top1ByCtorAsync;
    /// both are ints, so a swapped call still compiles and passes each value as the other key.
    /// </summary>
    Task<GalvefenTablaDto> Top1DataTableAsync(int codempresa, int codprovision);
    Task<int> CantRegAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosCriteri2Async(string criterio, int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosCriterioAsync(string criterio, int codempresa);
    /// <summary>
    /// Paging passes the requested page, rows per page and an inicio value as separate ints;
    /// ObtenerPaginadoAsync below takes a single DTO instead.
    /// </summary>
    Task<GalvefenTablaDto> ObtenerTodosPaginadoAsync(int codempresa, int paginasolicitada, int registrospagina, int inicio);
    Task<GalvefenTablaDto> ObtenerTodosGridAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosGridCtasAsync(int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosGridCtasUsuarioAsync(string usuario, int codempresa);
    Task<GalvefenTablaDto> ObtenerTodosGridUsuarioAsync(string usuario, int codempresa);
    Task<bool> ExisteRegAsync(int codprovision, int codempresa);
    Task AgregarAsync(ProvisionDto input);
    Task<int> ObtenerNumeroAsync(int codempresa);
    Task<int> UltimoNumeroAsync(int codempresa);
    Task<ProvisionPosicionDto> ObtenerPosicionAsync(int codprovision, int codempresa, int registrospagina);
    Task ModificarAsync(ProvisionDto input);
    Task ModificarDatosFacturaAsync(ProvisionModificarDatosFacturaInputDto input);
    /// <summary>
    /// ModificarComentarioAsync changes only the descripcion text for one provision and returns
    /// nothing.
    /// </summary>
    Task ModificarComentarioAsync(int codprovision, int codempresa, string descripcion);
    /// <summary>
    /// CorregirDiarioConNumeroNuevoAsync returns a result DTO, unlike the bare-Task edits around
    /// it.
    /// </summary>
    Task<ProvisionCorregirDiarioResultDto> CorregirDiarioConNumeroNuevoAsync(ProvisionCorregirDiarioInputDto input);
    Task EliminarAsync(int codprovision, int codempresa);
    /// <summary>
    /// ExisteRegProvisionAsync checks by supplier code and document string rather than by
    /// codprovision.
    /// </summary>
    Task<bool> ExisteRegProvisionAsync(string codproveedor, string documento, int codempresa);
    /// <summary>
    /// Both cancellation calls take the same two keys and return a bare Task with no result.
    /// </summary>
    Task AnularProvisionAsync(int codprovision, int codempresa);
    Task AnularProvisionReversarAsync(int codprovision, int codempresa);
    /// <summary>
    /// ActualizarSaldoAsync takes the new saldo as a double first, then the record keys.
    /// </summary>
    Task ActualizarSaldoAsync(double saldo, int codprovision, int codempresa);
    /// <summary>
    /// These two look up by nroprovision as a string and return strings, not the int codprovision
    /// used elsewhere.
    /// </summary>
    Task<string> ObtenerRetencionAsync(string nroprovision, int codempresa);
    Task<string> ObtenerCodProvisionAsync(string nroprovision, int codempresa);

    /// <summary>Resuelve el documento original de una Nota de Crédito del proveedor.</summary>
    Task<ProvisionNcOrigenDto> ResolverOrigenNotaCreditoAsync(
        int codempresa, string codproveedor, string ruc, string numDocModificado);

    /// <summary>Candidatos del documento origen de una Nota de Crédito.</summary>
    Task<GalvefenTablaDto> BuscarOrigenNotaCreditoAsync(string criterio, string codproveedor, int codempresa);
    /// <summary>
    /// ObtenerCtaAsync looks up by supplier code within codempresa and returns the value as a
    /// string.
    /// </summary>
    Task<string> ObtenerCtaAsync(string codproveedor, int codempresa);
    Task<GalvefenTablaDto> IniciaProvisionAsync(int codempresa);
    Task<ProvisionPaginadoResultDto> ObtenerPaginadoAsync(ProvisionPaginadoInputDto input);

    /// <summary>Catálogo de activos que se pueden asignar al documento.</summary>
    Task<System.Collections.Generic.List<ProvAtomActivoDto>> ObtenerActivosAsync(
        int codprovision, int codempresa);

    /// <summary>Inserta los sustentos tributarios de activo fijo que falten. Devuelve filas insertadas.</summary>
    Task<int> AsegurarSustentosActivoFijoAsync(int codempresa);

    /// <summary>Alta o edición de una fila atómica.</summary>
    Task<ProvisionAtomicoResultDto> GuardarProvisionAtomica(ProvisionAtomicoInputDto input);

    /// <summary>Borra una fila atómica.</summary>
    Task<ProvisionAtomicoResultDto> EliminarProvisionAtomica(ProvisionAtomicoInputDto input);

    /// <summary>Cambia el estado de una fila atómica.</summary>
    Task<ProvisionAtomicoResultDto> CambiarEstadoProvisionAtomica(ProvisionAtomicoInputDto input);

    /// <summary>
    /// ObtenerParaCalculoPagoAsync takes an array of codprovision values, so several provisions of
    /// one company are read in a single call.
    /// </summary>
    Task<GalvefenTablaDto> ObtenerParaCalculoPagoAsync(int[] codprovisiones, int codempresa);

    /// <summary>Preview de asiento: calcula el asiento de una provisión sin crearla.</summary>
    Task<AsientoProvisionResultDto> PreviewAsientoAsync(AsientoProvisionPreviewInputDto input);
}
