/*
 * Lists pending order authorizations for one company and caja and sends authorizations. The list
 * is a plain GET on _http through CajaChicaHttp. AutorizarAsync posts through a
 * DurableHttpPostClient that is built over the given DurableHttpOperationStore and uses
 * _atomicHttp. ConfirmarAplicacionDurable passes an idempotency key back to that same durable
 * client through MarkApplied.
 */
using Entidades.Contracts.CajaChicaCircuitos;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Entidades.Client
{
    public class CajaChicaOrdenAutorizacionApiClient : ICajaChicaOrdenAutorizacionService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// This client is used only for the durable POST; the parameterless constructor supplies
        /// HttpFactory.LongInstance here.
        /// </summary>
        private readonly HttpClient _atomicHttp;
        private readonly DurableHttpPostClient _post;

        public CajaChicaOrdenAutorizacionApiClient() : this(HttpFactory.Instance, HttpFactory.LongInstance,new Entidades.Client.Outbox.DurableHttpOperationStore())
        {
        }

        public CajaChicaOrdenAutorizacionApiClient(HttpClient http,
                                                   HttpClient atomicHttp,
                                                   Entidades.Client.Outbox.DurableHttpOperationStore operaciones)
        {
            // Every dependency is required here, unlike the optional HttpClient in the read-only
            // clients.
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _post = new DurableHttpPostClient(
                operaciones ?? throw new ArgumentNullException(nameof(operaciones)));
        }

        public async Task<List<CajaChicaAutorizacionPendienteDto>> ListarPendientesAsync(int codempresa, string codcaja)
        {
            var ruta = $"api/ordenpago/caja-chica/pendientes?codempresa={codempresa}&codcaja={CajaChicaHttp.Q(codcaja)}";
            return await CajaChicaHttp.GetAsync<List<CajaChicaAutorizacionPendienteDto>>(_http, ruta).ConfigureAwait(false);
        }

        public async Task<CajaChicaAutorizarOrdenResultDto> AutorizarAsync(CajaChicaAutorizarOrdenInputDto input)
        {
            return await _post.PostForConfirmedResultAsync<CajaChicaAutorizarOrdenResultDto>(
                _atomicHttp,
                "api/ordenpago/caja-chica/autorizar",
                input ?? new CajaChicaAutorizarOrdenInputDto(),
                1,
                new[] { 400, 403, 409, 422 })
                .ConfigureAwait(false);
        }

        public bool ConfirmarAplicacionDurable(string idempotencyKey)
        {
            return _post.MarkApplied(idempotencyKey);
        }
    }
}
