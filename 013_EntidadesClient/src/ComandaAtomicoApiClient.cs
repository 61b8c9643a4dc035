/*
 * Sends an atomic comanda save as one durable POST, through a DurableHttpPostClient over the given
 * operation store, using _atomicHttp for the request. ConfirmarAplicacionDurable passes an
 * idempotency key to that same durable client, so both share the store.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Entidades.Client.Outbox;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class ComandaAtomicoApiClient : IComandaAtomicoService
    {
        private readonly HttpClient _http;
        private readonly HttpClient _atomicHttp;
        private readonly DurableHttpPostClient _durable;

        public ComandaAtomicoApiClient() : this(HttpFactory.Instance, HttpFactory.LongInstance, new DurableHttpOperationStore()) { }
        /// <summary>
        /// The single-client overload uses the same HttpClient for both roles and creates a fresh
        /// operation store.
        /// </summary>
        public ComandaAtomicoApiClient(HttpClient http) : this(http, http, new DurableHttpOperationStore()) { }
        public ComandaAtomicoApiClient(HttpClient http, HttpClient atomicHttp, DurableHttpOperationStore operations)
        {
            _http = http ?? throw new ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new ArgumentNullException(nameof(atomicHttp));
            _durable = new DurableHttpPostClient(operations ?? throw new ArgumentNullException(nameof(operations)));
        }

        public async Task<ComandaAtomicoResultDto> GuardarComandaAtomica(ComandaAtomicoInputDto input)
        {
            input ??= new ComandaAtomicoInputDto(); // _durable rechaza null; validación server-side conserva el contrato.
            // The route, the value 1 and the status codes 400, 409 and 422 go to the durable
            // client, which produces the result. This list differs from the 400, 403 and 409 used
            // by the external-payment client.
            return await _durable.PostForConfirmedResultAsync<ComandaAtomicoResultDto>(
                _atomicHttp,
                "api/comanda-atomico/guardar",
                input,
                1,
                new[] { 400, 409, 422 })
                .ConfigureAwait(false);
        }

        public bool ConfirmarAplicacionDurable(string idempotencyKey) =>
            _durable.MarkApplied(idempotencyKey);
    }
}
