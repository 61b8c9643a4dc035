/*
 * Declares electronic-document operations. They cover operation listings, pending-document
 * queries, company lookups for workers, state and authorization-date updates keyed by access key,
 * logging, inserts and tax-data deletion. Return types are lists of DTOs, strings or bare tasks,
 * and the SqlString query instead returns a GalvefenTablaDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services;

public interface IFeService
{
    Task<List<FeOperacionDto>> ObtenerOperacion();
    Task<List<FeCboOperacionDto>> CboObtenerOperacion();
    Task<List<FePendienteDto>> ObtenerPendientesSP(FePendientesSPDto input);
    Task<GalvefenTablaDto> ObtenerPendientesSqlString(FePendientesSqlStringDto input);
    Task<List<FeTipoOpDto>> ObtenTipoOperacion(string pIdDoc, string psNoDoc, int codempresa);
    Task<List<FeDatosDto>> ObtenerDatos(int codempresa);
    /// <summary>
    /// Takes no arguments and returns a list of ints.
    /// </summary>
    Task<List<int>> ObtenerEmpresasFacturacion();
    /// <summary>
    /// Both worker queries take the company and a lookbackDays integer, and the _hoy variant keeps
    /// that same signature.
    /// </summary>
    Task<List<FePendienteWorkerDto>> ObtenerPendientesWorker(int codempresa, int lookbackDays);
    Task<List<FePendienteWorkerDto>> ObtenerPendientesWorker_hoy(int codempresa, int lookbackDays);
    Task UpFirmaClave(FeUpFirmaClaveInputDto input);
    Task Agregar(FeAgregarInputDto input);
    /// <summary>
    /// ObtenerEstadoDoc, ActualizarEstadoEnvio and MarcarSftpAutorizadoSubido select the document
    /// by its clave string alone, with no company argument.
    /// </summary>
    Task<string> ObtenerEstadoDoc(string clave);
    Task ActualizarEstadoEnvio(string clave, int resultado);
    /// <summary>
    /// ActualizarEstado and ActualizarFechaAu share FeActualizarClaveInputDto.
    /// ActualizarFechaAu_Estado uses its own DTO.
    /// </summary>
    Task ActualizarEstado(FeActualizarClaveInputDto input);
    Task ActualizarFechaAu(FeActualizarClaveInputDto input);
    Task ActualizarFechaAu_Estado(FeActualizarFechaEstadoInputDto input);
    Task MarcarSftpAutorizadoSubido(string clave);
    Task AgregarLog(FeAgregarLogInputDto input);
    Task Insertar(FeInsertarInputDto input);
    Task EliminarDatosTrib(int codempresa);
    Task<List<FeInfoDto>> ObtenerInfo(int codempresa);
}
