/*
 * Sends an atomic quotation save through a DurableHttpPostClient built over a
 * DurableHttpOperationStore. Only the three-argument constructor validates its arguments. The
 * other constructors supply default clients and a new store.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Entidades.Contracts.Dtos;
using Entidades.Contracts.Services;

namespace Entidades.Client
{
    public class Cotizacion2AtomicoApiClient : ICotizacion2AtomicoService
    {
        private readonly HttpClient _http;
        private readonly HttpClient _atomicHttp;
        private readonly DurableHttpPostClient _durable;

        public Cotizacion2AtomicoApiClient()
            : this(HttpFactory.Instance, HttpFactory.LongInstance, new Outbox.DurableHttpOperationStore()) { }

        /// <summary>
        /// With a single client, that same instance fills both HTTP roles.
        /// </summary>
        public Cotizacion2AtomicoApiClient(HttpClient http)
            : this(http, http, new Outbox.DurableHttpOperationStore()) { }

        public Cotizacion2AtomicoApiClient(HttpClient http, HttpClient atomicHttp, Outbox.DurableHttpOperationStore operations)
        {
            _http = http ?? throw new System.ArgumentNullException(nameof(http));
            _atomicHttp = atomicHttp ?? throw new System.ArgumentNullException(nameof(atomicHttp));
            _durable = new DurableHttpPostClient(operations);
        }

        public async Task<Cotizacion2AtomicoResultDto> GuardarAtomica(Cotizacion2AtomicoInputDto input)
        {
            // A null input is replaced by an empty DTO. The save goes over _atomicHttp with 2 and
            // the status codes 400, 409 and 422, which DurableHttpPostClient interprets.
            return await _durable.PostForConfirmedResultAsync<Cotizacion2AtomicoResultDto>(
                _atomicHttp,
                "api/cotizacion2-atomico/guardar",
                input ?? new Cotizacion2AtomicoInputDto(),
                2,
                new[] { 400, 409, 422 }).ConfigureAwait(false);
        }

        public bool ConfirmarAplicacionDurable(string idempotencyKey) => _durable.MarkApplied(idempotencyKey);
    }
}
