/*
 * Declares the asynchronous contract for reimbursements: filtered searches and queue listings as
 * GalvefenTablaDto, combo sources, header and state operations, payments and loan collection, and
 * edits to detail lines and attachments. A reimbursement is keyed by int codreembolso and
 * codempresa, and its lines and attachments add an int registro. Insert methods return an int
 * while state operations return a string.
 */
using Entidades.Contracts.Dtos;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services;

/// <summary>
/// Contrato del backend para el reembolso de caja chica.
/// </summary>
public interface IReembolsoService
{
    /// <summary>
    /// The date bounds desde and hasta arrive as strings, so their format is settled between caller
    /// and implementation rather than by the type.
    /// </summary>
    Task<GalvefenTablaDto> BuscarPersonalizado(int codempresa, string codempleado, string tipo, string estado, string desde, string hasta);
    Task<GalvefenTablaDto> ObtenerCabecera(int codreembolso, int codempresa);
    Task<GalvefenTablaDto> ObtenerDetalle(int codreembolso, int codempresa);
    Task<GalvefenTablaDto> ObtenerPendientesAprobacion(int codempresa);
    Task<GalvefenTablaDto> ObtenerPendientesContabilizacion(int codempresa);
    Task<GalvefenTablaDto> ObtenerAprobadosPendientesPago(int codempresa);
    Task<GalvefenTablaDto> ObtenerMisSolicitudes(int codempresa, string tipo, string estado);
    Task<GalvefenTablaDto> ObtenerLinea(int codreembolso, int registro, int codempresa);
    Task<GalvefenTablaDto> ObtenerAdjuntos(int codreembolso, int codempresa);

    /// <summary>Monto hasta el cual un reembolso no requiere aprobación.</summary>
    Task<decimal> MontoMaxSinAprobacion(int codempresa);

    /// <summary>
    /// ComboEmpleados and ComboTiposMovEgreso take no codempresa, unlike the other combo sources.
    /// </summary>
    Task<GalvefenTablaDto> ComboEmpleados();
    Task<GalvefenTablaDto> ComboCuentasIngresoEgreso(int codempresa);
    Task<GalvefenTablaDto> ComboCajasChica(int codempresa);
    Task<GalvefenTablaDto> ComboTiposMovEgreso();
    Task<GalvefenTablaDto> ComboBancos(int codempresa);

    Task<int> Insertar(ReembolsoInsertDto input);
    Task ActualizarCabecera(ReembolsoActualizarCabeceraDto input);
    /// <summary>
    /// Solicitar, Aprobar and Rechazar share ReembolsoAccionDto and, like Anular, Contabilizar and
    /// Rendir, return a string rather than a result DTO.
    /// </summary>
    Task<string> Solicitar(ReembolsoAccionDto input);
    Task<string> Aprobar(ReembolsoAccionDto input);
    Task<string> Rechazar(ReembolsoAccionDto input);
    Task<string> Anular(int codreembolso, int codempresa);
    Task<string> Contabilizar(ReembolsoContabilizarDto input);

    Task<string> Rendir(ReembolsoRendirDto input);

    Task<ReembolsoLiquidarResultDto> Liquidar(ReembolsoLiquidarDto input);
    Task<string> RegistrarPagoOtros(ReembolsoPagoOtrosDto input);

    /// <summary>Cobro de un préstamo personal concedido al empleado.</summary>
    Task<ReembolsoPrestamoCobroResultDto> RegistrarCobroPrestamo(ReembolsoPrestamoCobroDto input);

    /// <summary>
    /// Lines and attachments are addressed by codreembolso, registro and codempresa; each add
    /// returns an int and each delete takes that key triple.
    /// </summary>
    Task<int> DetalleAgregar(DetalleReembolsoInsertDto input);
    Task DetalleModificar(DetalleReembolsoUpdateDto input);
    Task DetalleEliminar(int codreembolso, int registro, int codempresa);
    Task<int> AdjuntoAgregar(ReembolsoAdjuntoInsertDto input);
    Task AdjuntoEliminar(int codreembolso, int registro, int codempresa);
}
