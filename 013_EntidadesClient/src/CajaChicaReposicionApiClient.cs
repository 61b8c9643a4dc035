/*
 * Client for the reposiciones of a caja. Queries go as GETs on _http through CajaChicaHttp:
 * eligible gastos, a listing by date range, a single record, and the anulación state. Writes go
 * through one DurableHttpPostClient on _atomicHttp: registrar, autorizar, anular and
 * solicitar-anulación. That durable client is built once per instance over the
 * DurableHttpOperationStore passed to the constructor, and all four writes share it.
 * ConfirmarAplicacionDurable forwards an idempotency key to its MarkApplied.
 */
using Entidades.Contracts.CajaChicaCircuitos;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class CajaChicaReposicionApiClient : ICajaChicaReposicionService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// This client serves only the durable POSTs; the parameterless constructor fills it with
        /// HttpFactory.LongInstance.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        private readonly DurableHttpPostClient _post;

        /// <summary>
        /// These are public constants. EstadoAnulacionAsync and SolicitarAnulacionAsync build their
        /// requests from them, so changing a constant changes the request sent.
        /// </summary>
        public const string RutaAnulacionEstado = "api/caja-chica/reposiciones/anulacion-estado";
        public const string RutaSolicitarAnulacion = "api/caja-chica/reposiciones/solicitar-anulacion";

        /// <summary>
        /// Default wiring uses HttpFactory.Instance for reads, HttpFactory.LongInstance for writes
        /// and a new DurableHttpOperationStore for each client instance.
        /// </summary>
        public CajaChicaReposicionApiClient() : this(HttpFactory.Instance, HttpFactory.LongInstance, new Entidades.Client.Outbox.DurableHttpOperationStore())
        {
        }

        public CajaChicaReposicionApiClient(HttpClient http,
                                            HttpClient atomicHttp,
                                            Entidades.Client.Outbox.DurableHttpOperationStore operaciones)
        {
            // All three dependencies are required, and any null throws ArgumentNullException from
            // the constructor.
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _post = new DurableHttpPostClient(
                operaciones ?? throw new ArgumentNullException(nameof(operaciones)));
        }

        public async Task<List<CajaChicaGastoElegibleDto>> ListarGastosElegiblesAsync(int codempresa, string codcaja)
        {
            var ruta = $"api/caja-chica/reposiciones/gastos-elegibles?codempresa={codempresa}&codcaja={CajaChicaHttp.Q(codcaja)}";
            return await CajaChicaHttp.GetAsync<List<CajaChicaGastoElegibleDto>>(_http, ruta).ConfigureAwait(false);
        }

        public async Task<List<CajaChicaReposicionDto>> ListarReposicionesAsync(int codempresa, string codcaja, DateTime desde, DateTime hasta)
        {
            // Both range bounds pass through Fecha, so only their day part is sent.
            var ruta = $"api/caja-chica/reposiciones/listar?codempresa={codempresa}&codcaja={CajaChicaHttp.Q(codcaja)}" +
                       $"&desde={CajaChicaHttp.Fecha(desde)}&hasta={CajaChicaHttp.Fecha(hasta)}";
            return await CajaChicaHttp.GetAsync<List<CajaChicaReposicionDto>>(_http, ruta).ConfigureAwait(false);
        }

        public async Task<CajaChicaReposicionDto> ObtenerReposicionAsync(int codempresa, long idReposicion)
        {
            // Both parameters are numbers, so no escaping is applied here.
            var ruta = $"api/caja-chica/reposiciones/obtener?codempresa={codempresa}&idReposicion={idReposicion}";
            return await CajaChicaHttp.GetAsync<CajaChicaReposicionDto>(_http, ruta).ConfigureAwait(false);
        }

        public async Task<CajaChicaReposicionResultDto> RegistrarAsync(CajaChicaReposicionInputDto input)
        {
            // Each write in this class passes the same count 1 and the same HTTP status codes 400,
            // 403, 409 and 422 to PostForConfirmedResultAsync, and swaps a null input for an empty
            // DTO first.
            return await _post.PostForConfirmedResultAsync<CajaChicaReposicionResultDto>(
                _atomicHttp,
                "api/caja-chica/reposiciones/registrar",
                input ?? new CajaChicaReposicionInputDto(),
                1,
                new[] { 400, 403, 409, 422 })
                .ConfigureAwait(false);
        }

        public async Task<CajaChicaReposicionResultDto> AutorizarAsync(CajaChicaReposicionAutorizarInputDto input)
        {
            return await _post.PostForConfirmedResultAsync<CajaChicaReposicionResultDto>(
                _atomicHttp,
                "api/caja-chica/reposiciones/autorizar",
                input ?? new CajaChicaReposicionAutorizarInputDto(),
                1,
                new[] { 400, 403, 409, 422 })
                .ConfigureAwait(false);
        }

        public async Task<CajaChicaReposicionResultDto> AnularAsync(CajaChicaReposicionAnularInputDto input)
        {
            return await _post.PostForConfirmedResultAsync<CajaChicaReposicionResultDto>(
                _atomicHttp,
                "api/caja-chica/reposiciones/anular",
                input ?? new CajaChicaReposicionAnularInputDto(),
                1,
                new[] { 400, 403, 409, 422 })
                .ConfigureAwait(false);
        }

        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            // Returns MarkApplied's result for the given idempotency key unchanged.
            return _post.MarkApplied(idempotencyKey);
        }

        public async Task<CajaChicaReposicionAnulacionEstadoDto> EstadoAnulacionAsync(
            int codempresa,
            long idReposicion)
        {
            // The route comes from RutaAnulacionEstado, with only numeric parameters added.
            var ruta = $"{RutaAnulacionEstado}?codempresa={codempresa}&idReposicion={idReposicion}";
            return await CajaChicaHttp
                .GetAsync<CajaChicaReposicionAnulacionEstadoDto>(_http, ruta)
                .ConfigureAwait(false);
        }

        public async Task<CajaChicaSolicitudAnulacionResultDto> SolicitarAnulacionAsync(
            CajaChicaSolicitudAnulacionInputDto input)
        {
            return await _post
                .PostForConfirmedResultAsync<CajaChicaSolicitudAnulacionResultDto>(
                    _atomicHttp,
                    RutaSolicitarAnulacion,
                    input ?? new CajaChicaSolicitudAnulacionInputDto(),
                    1,
                    new[] { 400, 403, 409, 422 })
                .ConfigureAwait(false);
        }
    }
}
