/*
 * Declares the per-company account operations that callers use without knowing how they are
 * carried out. Each read takes a company code and returns either a typed list or a
 * `GalvefenTablaDto` table. Each update takes one request DTO and returns a bare `Task`, so
 * nothing beyond completion or failure comes back.
 */
using Entidades.Contracts.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Entidades.Contracts.Services
{
    /// <summary>
    /// Implementations must keep the split between list reads, table reads and updates. Callers
    /// await each result and get no status code back.
    /// </summary>
    public interface ICuentaService
    {
        /// <summary>
        /// The company code is the only filter on every read. Implementations decide what an
        /// unknown or zero code yields.
        /// </summary>
        Task<List<CuentaTipoArticuloDto>> ObtenerTipoArticulo(int codempresa);
        Task<List<CuentaTipoArticuloMPDto>> ObtenerTipoArticulo_MP(int codempresa);
        /// <summary>
        /// Returns the same element type as `ObtenerTipoArticuloCuentaCompra`, so callers tell the
        /// two sets apart only by which method they called.
        /// </summary>
        Task<List<CuentaTipoArticuloCuentaDto>> ObtenerTipoArticuloCuenta(int codempresa);
        Task<List<CuentaTipoArticuloCuentaDto>> ObtenerTipoArticuloCuentaCompra(int codempresa);
        Task<List<CuentaAuxiliarDto>> CuentasAuxiliares(int codempresa);

        /// <summary>
        /// These reads share one return type, so a caller needs the method name to know which
        /// account mapping the table holds.
        /// </summary>
        Task<GalvefenTablaDto> ObtenerTodosCuentaBancariaCuenta(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosCajaCuenta(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosClienteCuenta(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosDocumentoCuenta(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosConceptosRetencionesCuenta(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosImpuestoCuenta(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosProveedorCuenta(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosTipoAjusteCuenta(int codempresa);
        Task<GalvefenTablaDto> ObtenerTodosTipoArticuloCuenta(int codempresa);
        Task<GalvefenTablaDto> ObtenerCuentasGenerales(int codempresa);
        Task<GalvefenTablaDto> CuentasExportacionImportacion(int codempresa);

        /// <summary>
        /// No update returns the stored record. Callers that need fresh data must call the matching
        /// read again.
        /// </summary>
        Task ActualizarBancoCuenta(CuentaActualizarBancoDto dto);
        Task ActualizarCajaCuenta(CuentaActualizarCajaDto dto);
        Task ActualizarClienteCuenta(CuentaActualizarClienteDto dto);
        Task ActualizarDocumentoCuenta(CuentaActualizarDocumentoDto dto);
        Task ActualizarConceptoRetencionesCuenta(CuentaActualizarConceptoDto dto);
        Task ActualizarImpuestoCuenta(CuentaActualizarImpuestoDto dto);
        Task ActualizarProveedorCuenta(CuentaActualizarProveedorDto dto);
        Task ActualizarTipoAjusteCuenta(CuentaActualizarTipoAjusteDto dto);
		Task ActualizarTipoArticulo(CuentaActualizarTipoArticuloDto dto);
        Task ActualizarGenerales(CuentaActualizarGeneralesDto dto);

    }
}
