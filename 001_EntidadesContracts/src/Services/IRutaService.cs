/*
 * Contract for routes per company. It provides lookups and a combo list by route code, save,
 * delete and reactivate recorded with the acting user, usage and agent queries, validity at a
 * given date, a movement report and document reassignment. Reads and agent queries use the string
 * codruta, while Eliminar and Reactivar use the integer idruta.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;

namespace Entidades.Contracts.Services
{
    public interface IRutaService
    {
        Task<List<RutaDto>> ObtenerTodos(int codempresa);
        Task<List<RutaCboDto>> Cbo(int codempresa);
        /// <summary>
        /// The result is nullable, so callers must handle a null route.
        /// </summary>
        Task<RutaDto?> Top1(string codruta, int codempresa);
        Task<bool> ExisteReg(string codruta, int codempresa);
        Task<RutaGuardarResultadoDto> Guardar(RutaWriteDto input);
        Task<RutaGuardarResultadoDto> Eliminar(int idruta, int codempresa, string usuario);
        Task<RutaGuardarResultadoDto> Reactivar(int idruta, int codempresa, string usuario);
        Task<RutaUsoDto> Uso(string codruta, int codempresa);
        Task<List<RutaAgenteDto>> Agentes(string codruta, int codempresa);
        Task<List<RutaAgenteSinRutaDto>> AgentesSinRuta(int codempresa);
        Task<RutaVigenciaDto> VerificarVigencia(string codruta, int codempresa, DateTime fecha);
        Task<RutaReporteDto> Movimientos(int codempresa, string codruta, DateTime desde, DateTime hasta, bool incluirAnulados, bool incluirTraslados);
        /// <summary>
        /// Identifies the document by type and number and takes a boolean simular alongside the new
        /// route code and user.
        /// </summary>
        Task<RutaReasignacionResultadoDto> Reasignar(int codempresa, string tipoDocumento, int numero, string codrutaNueva, string usuario, bool simular);
    }
}
