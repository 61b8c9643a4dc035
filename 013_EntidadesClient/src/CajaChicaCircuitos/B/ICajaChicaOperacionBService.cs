/*
 * Client contract for Operation B. It lists, previews, registers and reopens cash closings, reads
 * a movement's classification and completes its sustento.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.CajaChicaCircuitos.B;

namespace Entidades.Client.CajaChicaCircuitos.B
{
    // Cierres y completado de sustento (Operacion B).
    public interface ICajaChicaOperacionBService
    {
        Task<List<Entidades.Contracts.CajaChicaCircuitos.CajaChicaCierreDto>> ListarCierresAsync(int codempresa, string codcaja);
        /// <summary>
        /// The preview takes a cut-off date and returns the same closing DTO that the list uses.
        /// </summary>
        Task<Entidades.Contracts.CajaChicaCircuitos.CajaChicaCierreDto> PrevisualizarCierreAsync(int codempresa, string codcaja, System.DateTime fechaCorte);
        Task<CajaChicaCierreResultDto> RegistrarCierreAsync(CajaChicaCierreRegistrarInputDto input);
        Task<CajaChicaCierreResultDto> ReabrirCierreAsync(CajaChicaCierreReabrirInputDto input);
        Task<CajaChicaMovimientoClasificacionDto> ObtenerClasificacionAsync(int codempresa, int codmovimiento);
        Task<CajaChicaSustentoCompletarResultDto> CompletarSustentoAsync(CajaChicaSustentoCompletarInputDto input);
        /// <summary>
        /// Takes an idempotency key and returns a bool, the same shape as the other clients'
        /// durable confirmation.
        /// </summary>
        bool ConfirmarAplicacionDurable(string idempotencyKey);
    }
}
