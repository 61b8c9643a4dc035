/*
 * Forwards each Lotería 3 operation to ServiceLocator.RetencionLoteria3 without changing its
 * arguments or results. Svc reads the locator on every access, so a replaced registration takes
 * effect on the next call. GenerarAtomicoAsync is the only method that inspects the
 * implementation: the idempotency key reaches the server only when the service is
 * RetencionLoteria3ApiClient.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    /// <summary>
    /// Façade delgado para Retención Lotería 3.
    /// Todos los métodos delegan en <see cref="ServiceLocator.RetencionLoteria3"/>.
    /// </summary>
    public class RetencionLoteria3
    {
        private static IRetencionLoteria3Service Svc => ServiceLocator.RetencionLoteria3;

        public Task<RetencionLoteria3ContextoDto> ContextoAsync(int codempresa)
            => Svc.ContextoAsync(codempresa);

        public Task<List<RetencionLoteria3FacturaDto>> FacturasAsync(int codempresa, string sucursal, DateTime desde, DateTime hasta, string numero)
            => Svc.FacturasAsync(codempresa, sucursal, desde, hasta, numero);

        /// <summary>
        /// Null desde or hasta values are passed through unchanged, and the HTTP client then leaves
        /// those filters out of the URL.
        /// </summary>
        public Task<List<RetencionLoteria3SolicitudDto>> SolicitudesAsync(int codempresa, string ambito, string sucursal, DateTime? desde, DateTime? hasta)
            => Svc.SolicitudesAsync(codempresa, ambito, sucursal, desde, hasta);

        public Task<RetencionLoteria3OperacionResultDto> CrearSolicitudAsync(RetencionLoteria3SolicitudCrearInputDto input)
            => Svc.CrearSolicitudAsync(input);

        public Task<RetencionLoteria3OperacionResultDto> ResponderAsync(RetencionLoteria3ResponderInputDto input)
            => Svc.ResponderAsync(input);

        public Task<RetencionLoteria3OperacionResultDto> CancelarAsync(RetencionLoteria3CancelarInputDto input)
            => Svc.CancelarAsync(input);

        public Task<RetencionLoteria3SupervisoresDto> SupervisoresAsync(int codempresa)
            => Svc.SupervisoresAsync(codempresa);

        public Task<RetencionLoteria3OperacionResultDto> GuardarSupervisorAsync(RetencionLoteria3SupervisorGuardarInputDto input)
            => Svc.GuardarSupervisorAsync(input);

        /// <summary>
        /// With any other implementation the key is discarded and the interface overload runs. Svc
        /// is read once for the type test and again in the fallback branch.
        /// </summary>
        public Task<RetencionLoteria3AtomicoResultDto> GenerarAtomicoAsync(RetencionLoteria3AtomicoInputDto input, string idempotencyKey)
            => Svc is RetencionLoteria3ApiClient api
                ? api.GenerarAtomicoAsync(input, idempotencyKey)
                : Svc.GenerarAtomicoAsync(input);
    }
}
